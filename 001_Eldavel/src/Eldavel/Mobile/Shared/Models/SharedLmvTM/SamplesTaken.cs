/*
 * Holds a taken sample with a result ID, a result date string, a matrix type and a temperature. It
 * uses the same table name, Asset_Sample, as the LIMS Sample class but declares a different set of
 * properties.
 */
using System;
using Eldavel.Mobile.Shared.Data.Base;
namespace Eldavel.Mobile.Shared.Models.SharedLmvTM
{
    [Table("Asset_Sample")]
    public class SamplesTaken
    {
        private const String TABLENAME = "Asset_Sample";

        [AutoIncrement, PrimaryKey]
        public int SampleID { get; set; }
        public int AnalysisTypeID { get; set; }
        public int AssetID { get; set; }
        public string DateOfSample { get; set; }
        public int SampleResultID { get; set; }
        public string DateOfResult { get; set; }
        public int MatrixTypeId { get; set; }
        public decimal Temperature { get; set; }
    }
}
