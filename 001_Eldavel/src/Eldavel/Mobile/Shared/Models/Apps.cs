using System.ComponentModel;

namespace Eldavel.Mobile.Shared.Models
{
    /// <summary>
    /// The app that runs the shared library.
    /// </summary>
    public enum Apps
    {
        LIMS,
        Legionella
    }

    /// <summary>
    /// The application name the sign-in sends; the member names are the server's values.
    /// </summary>
    public enum LoggedApp
    {
        LIMS,
        MANAGER
    }

    /// <summary>
    /// The descriptions are the URL placeholders that StringExtensions.ReplaceUrl fills.
    /// </summary>
    public enum WebApps
    {
        [Description("[URL_Api]")]
        Api,
        [Description("[URL_Manager]")]
        Manager,
        [Description("[URL_Elearning]")]
        Elearning,
        [Description("[URL_FileViewer]")]
        FileViewer,
        [Description("[URL_Lims]")]
        Lims
    }

    public enum LocalTags
    {
        [Description("[Recipientname]")]
        Recipientname,
        [Description("[NotificationId]")]
        NotificationId
    }

    public enum RAG
    {
        Red,
        Amber,
        Green,
        Blue
    }
}
