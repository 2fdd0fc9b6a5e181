/// <summary>
/// Possible answers of a popup window: none, accept or cancel.
/// </summary>
public enum PopupWindowAnswer
{
    NONE,
    ACCEPT,
    CANCEL
}
