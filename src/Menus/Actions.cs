namespace Menus
{
    /// <summary>
    /// Rewired action ids of the UI navigation axes.
    /// </summary>
    public enum Actions
    {
        UIVertical = 1,
        UIHorizontal = 4
    }
}
