/*
 * Supplies sample lookups and writes. It lists analysis and matrix types, inserts SamplesTaken
 * rows, and counts stored samples that match an analysis, matrix, date and asset. The date
 * comparison in that count depends on the IsValid flag of the selected client's Org row.
 */
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Models;
using Eldavel.Mobile.Shared.Models.SharedLmvTM;
using Eldavel.Mobile.Data.LMV;
using System.Collections.Generic;

namespace Eldavel.Mobile.Shared.Data.SharedLmvTM
{
    public class AssetSample
    {
        /// <summary>
        /// The list is queried again on every read and sorted by type name.
        /// </summary>
        public static List<SysDocumentType> AnalysisTypes => DataService.ExecuteQuery<SysDocumentType>(@"SELECT DocumentTypeID, DocumentTypeName, DocumentCategoryID FROM sys_DocumentType ORDER BY DocumentTypeName");

        public static void InsertSamplesTaken(SamplesTaken samples)
        {
            DataService.ExecuteInsert(samples);
        }

        public static int CheckExistingSampleData(int analysisId, int matrixTypeId, string sampleDate, int assetId)
        {
            // IsValid on the selected client's Org row decides which date comparison the count
            // uses.
            var ValidDateSql = "SELECT IsValid FROM Org Where OrgID = " + LvmUtil.SelectedClient;
            var isValidDate = DataService.ExecuteScalar<int>(ValidDateSql);
            // Single quotes are doubled so the date stays inside its SQL string literal; a null
            // date stays null and is interpolated as empty text.
            var safeSampleDate = sampleDate?.Replace("'", "''");
            // Any value other than 1 compares only the calendar day through DATE(), so two samples
            // taken at different times on the same day count as a match.
            if (isValidDate != 1)
            {
                var query = @"SELECT COUNT(SampleID) FROM Asset_Sample " +
                            $@"WHERE AnalysisTypeID = {analysisId} AND MatrixTypeId = {matrixTypeId} AND DATE(DateofSample) = DATE('{safeSampleDate}') AND AssetID = {assetId};";

                return DataService.ExecuteScalar<int>(query);
            }
            else
            {
                var query = @"SELECT COUNT(SampleID) FROM Asset_Sample " +
                            $@"WHERE AnalysisTypeID = {analysisId} AND MatrixTypeId = {matrixTypeId} AND DateofSample = '{safeSampleDate}' AND AssetID = {assetId};";

                return DataService.ExecuteScalar<int>(query);
            }
        }

        public static List<SysMatrixType> MatrixTypes => DataService.ExecuteQuery<SysMatrixType>(@"SELECT MatrixTypeId, MatrixType, IsDefaultMatrixType FROM sys_MatrixType ORDER BY MatrixType");
    }
}
