namespace Eldavel.Mobile.Shared.Api.Base
{
    /// <summary>
    /// HTTP verb of a RESTService call.
    /// </summary>
    public enum RequestType
    {
        GET,
        POST,
        PUT,
        DELETE
    }
}
