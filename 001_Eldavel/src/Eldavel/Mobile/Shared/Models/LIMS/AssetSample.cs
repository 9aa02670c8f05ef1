/*
 * Lists a sample against its asset, with the analysis type name, the sample date as a string and
 * the CocNo.
 */
namespace Eldavel.Mobile.Shared.Models.LIMS
{
    public class AssetSample
    {
        public int SampleId { get; set; }
        public int AssetId { get; set; }
        public string AssetName { get; set; }
        public string AnalysisTypeName { get; set; }
        public string DateOfSample { get; set; }
        public string CocNo { get; set; }
    }
}
