/*
 * Holds an organisation's ID and company name; OrgLookup adds address, post code and country.
 */
namespace Eldavel.Mobile.Shared.Models.SharedLmvTM
{
    public class Org
    {
        public int OrgID { get; set; }
        public string CompanyName { get; set; }
    }
    public class OrgLookup : Org
    {
        public string Address { get; set; }
        public string PostCode { get; set; }
        public string Country { get; set; }
    }

}
