namespace Inputs
{
    /// <summary>
    /// Rewired action ids of the keyboard and pad buttons. The input map is not in the repository:
    /// MenuSelect is the confirm action (3, MenuController.MainAction) and Start the back/cancel
    /// action (7, MenuController.CancelAction); the other ids only need to differ.
    /// </summary>
    public enum KeyboardControlsIndexes
    {
        MenuSelect = 3,
        Start = 7,
        MenuHide = 8,
        MenuUp = 9,
        MenuDown = 10,
        Help = 11,
        Inventory = 12,
        ChangeLetter = 13,
        UISwitchForward = 14,
        UISwitchBack = 15
    }
}
