/*
 * Extends a building with its site name and a BuildingSiteName string.
 */
namespace Eldavel.Mobile.Shared.Models.LIMS
{
    public class BuildingSite : Building
    {        
        public string SiteName { get; set; }
        public string BuildingSiteName { get; set; }
    }
}
