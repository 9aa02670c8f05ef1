/*
 * Holds an organisation's ID and company name, with IsClient stored as an int flag.
 */
namespace Eldavel.Mobile.Shared.Models.LIMS
{
    public class Organisation
    {
        public int OrgID { get; set; }
        public string CompanyName { get; set; }
        public int IsClient { get; set; }
    }
}
