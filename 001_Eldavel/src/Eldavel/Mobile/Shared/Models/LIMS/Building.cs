/*
 * Holds a building's ID and name and the ID of its site.
 */
namespace Eldavel.Mobile.Shared.Models.LIMS
{
    public class Building
    {
        public int BuildingId { get; set; }
        public string BuildingName { get; set; }
        public int SiteId { get; set; }
    }
}
