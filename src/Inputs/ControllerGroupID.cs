namespace Inputs
{
    /// <summary>
    /// Passed as the second (vertical) action id of GetAxis2D; 1 is the vertical UI axis, as in
    /// the menus' GetAxis2D(4, 1).
    /// </summary>
    public enum ControllerGroupID
    {
        OldKeyboard = 1
    }
}
