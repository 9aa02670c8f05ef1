namespace Eldavel.Mobile.Shared.Models
{
    /// <summary>
    /// A message the server sends with a download; shown once per run unless forced.
    /// </summary>
    public class SyncAlert
    {
        public string Message { get; set; }
        public bool IsForceMessage { get; set; }
    }

    /// <summary>
    /// Row of a query that selects one integer AS PropInt.
    /// </summary>
    public class IntCast
    {
        public int PropInt { get; set; }
    }

    public class RejectReason
    {
    }

    public class ContactType
    {
    }
}
