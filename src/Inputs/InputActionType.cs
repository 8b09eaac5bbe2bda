namespace Inputs
{
    /// <summary>
    /// Rewired action ids of the UI axes and the pad buttons. UISelectAxis is the horizontal UI
    /// axis (4, as in the menus' GetAxis2D(4, 1)); Start is the same action as
    /// KeyboardControlsIndexes.Start.
    /// </summary>
    public enum InputActionType
    {
        UISelectAxis = 4,
        Start = 7,
        UINavigationFourAxis = 16,
        ToggleInfo = 17,
        TabForward = 18,
        TabBack = 19
    }
}
