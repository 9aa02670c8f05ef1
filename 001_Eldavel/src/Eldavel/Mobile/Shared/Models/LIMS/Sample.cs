/*
 * Stores one sample under the table name Asset_Sample, keyed by an auto-increment SampleId. It
 * links the asset, analysis type, matrix type, two organisations and the job by their IDs. The
 * sample date is kept as a string and the collected state as an int flag.
 */
using System;
using Eldavel.Mobile.Shared.Data.Base;

namespace Eldavel.Mobile.Shared.Models.LIMS
{
    [Table("Asset_Sample")]
    public class Sample
    {
        private const String TABLENAME = "Asset_Sample";

        [PrimaryKey, AutoIncrement]
        public int SampleId { get; set; }
        public int AssetId { get; set; }
        public int AnalysisTypeId { get; set; }
        public string DateOfSample { get; set; }
        public int MatrixTypeId { get; set; }
        public int PrimaryOrgId { get; set; }
        public int SecondaryOrgId { get; set; }

        public string CocNo { get; set; }
        public decimal Temperature { get; set; }
        public string ClientReference { get; set; }
        public string Customer { get; set; }

        public int JobId { get; set; }

        public int IsCollected { get; set; }
    }
}
