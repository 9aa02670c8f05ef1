namespace Eldavel.Mobile.Shared.Forms.Interfaces
{
    /// <summary>
    /// How long an alert stays on screen.
    /// </summary>
    public enum TSpan
    {
        TShort,
        TLong,
        Day
    }

    /// <summary>
    /// Where IMenuNavigation takes the app: Pop leaves the current screen, Main opens the app's
    /// main page.
    /// </summary>
    public enum ActivityList
    {
        Pop,
        Main
    }
}
