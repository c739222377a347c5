namespace LormeBex.Helper.Enum
{
    /// <summary>
    /// Popup screens shown through IDialogService.ShowPopup: the welcome popup and the two coach marks.
    /// </summary>
    public enum PopupType
    {
        WelcomeView = 1,
        SwipeToMarkAckCoachMark = 2,
        Transfer_Screen_CoachMark = 3
    }
}
