namespace Eldavel.Mobile.Shared.Models.SharedLmvTM
{
    /// <summary>
    /// An area belongs to one building and one organisation through the two ids below.
    /// </summary>
    public class AssetArea
    {
        public int AssetAreaID { get; set; }
        public string AssetAreaName { get; set; }
        public int OrgID { get; set; }
        public int BuildingID { get; set; }
    }
}
