namespace Eldavel.Mobile.Models.AssetAuditor
{
    /// <summary>
    /// One building task in the audit list. Health is 'Completed', 'Started' or 'Yet to Start';
    /// Reserved, Completed and NoAccess are 0 or 1.
    /// </summary>
    public class BuildingList
    {
        public int BuildingID { get; set; }
        public int EntityID { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public string Postcode { get; set; }
        public string DueDate { get; set; }
        public string DueTime { get; set; }
        public int TaskID { get; set; }
        public string Health { get; set; }
        public int Reserved { get; set; }
        public int Completed { get; set; }
        public int NoAccess { get; set; }
    }

    public class TaskSchedule
    {
        public string Started { get; set; }
        public string Completed { get; set; }
    }
}
