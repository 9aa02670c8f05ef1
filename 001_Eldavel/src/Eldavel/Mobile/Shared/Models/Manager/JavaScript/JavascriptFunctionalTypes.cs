namespace Eldavel.Mobile.Shared.Models.Manager.JavaScript
{
    /// <summary>
    /// The "functiontype" number of a message from the web page's script.
    /// </summary>
    public enum JavascriptFunctionalTypes
    {
        ScormTrace,
        AlertPopup,
        Report,
        WebPageEventTriggered,
        Ignore
    }
}
