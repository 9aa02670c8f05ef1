/*
 * Pairs a matrix type with a sample count, which is held both as an int and as a total string.
 */
namespace Eldavel.Mobile.Shared.Models.LIMS
{
    public class MatrixTypeSample
    {
        public int MatrixTypeId { get; set; }
        public string MatrixType { get; set; }
        public int NoOfSamples { get; set; }
        public string TotalSampleCount { get; set; }
    }
}
