namespace Eldavel.Mobile.Shared.Forms.Properties
{
    /// <summary>
    /// Target of SignOut.cs's alias; inside that namespace the name AppSettings finds
    /// Eldavel.Mobile.Shared.AppSettings first.
    /// </summary>
    public static class Settings
    {
    }
}
