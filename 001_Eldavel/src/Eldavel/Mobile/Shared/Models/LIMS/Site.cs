/*
 * Holds a site's ID and name.
 */
namespace Eldavel.Mobile.Shared.Models.LIMS
{
    public class Site
    {
        public int SiteId { get; set; }
        public string SiteName { get; set; }
    }
}
