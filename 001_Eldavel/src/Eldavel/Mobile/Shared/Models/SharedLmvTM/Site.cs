/*
 * Holds a site's ID and name.
 */
namespace Eldavel.Mobile.Shared.Models.SharedLmvTM
{
    public class Site
    {
        public int SiteID { get; set; }
        public string SiteName { get; set; }
    }
}
