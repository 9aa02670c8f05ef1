/*
 * Describes a sample for selection as one flat row, with its asset, area, space, asset type and
 * analysis details. Collection is a bool while IsCollected is an int, and the test count is a
 * string.
 */
namespace Eldavel.Mobile.Shared.Models.LIMS
{
    public class SelectSamples
    {
        public int SampleId { get; set; }
        public string CocNo { get; set; }
        public string AssetDetails { get; set; }
        public string NoOfTests { get; set; }
        public int MatrixTypeId { get; set; }
        public string AssetName { get; set; }
        public string AreaName { get; set; }
        public string SpaceName { get; set; }
        public string AssetTypeName { get; set; }
        public bool Collection { get; set; }
        public int IsCollected { get; set; }
        public int AnalysisTypeId { get; set; }
        public string AnalysisTypeName { get; set; }
    }
}
