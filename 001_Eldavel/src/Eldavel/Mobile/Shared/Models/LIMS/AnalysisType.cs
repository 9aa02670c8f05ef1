/*
 * Holds an analysis type's ID and name, and the derived class adds a flag for whether that type is
 * selected.
 */
namespace Eldavel.Mobile.Shared.Models.LIMS
{
    public class AnalysisType
    {
        public int AnalysisTypeId { get; set; }
        public string AnalysisTypeName { get; set; }
    }

    public class AnalysisTypeSamples : AnalysisType
    {
        public bool IsAnalysisSelected { get; set; }
    }
}
