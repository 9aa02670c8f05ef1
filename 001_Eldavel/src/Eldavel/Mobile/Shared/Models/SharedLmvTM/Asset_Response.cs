/*
 * Records a Response and a RAGResult string for an asset and a TaskObsID, keyed by an
 * auto-increment ResponseID.
 */
using Eldavel.Mobile.Shared.Data.Base;

namespace Eldavel.Mobile.Shared.Models.SharedLmvTM
{
    public class Asset_Response
    {

        [PrimaryKey, AutoIncrement]
        public int ResponseID { get; set; }
        public string Response { get; set; }
        public string RAGResult { get; set; }
        public int AssetID { get; set; }
        public int TaskObsID { get; set; }

    }
}
