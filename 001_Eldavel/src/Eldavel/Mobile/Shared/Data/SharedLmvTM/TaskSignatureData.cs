/*
 * Saves one signature and links it to the given tasks through a single multi-row insert into
 * Map_Signature_Task.
 */
using Eldavel.Mobile.Data;
using Eldavel.Mobile.Shared.Models.SharedLmvTM;
using System.Text;

namespace Eldavel.Mobile.Shared.Data.SharedLmvTM
{
    public static class TaskSignatureData
    {
        public static void InsertSignatureTask(int[] taskids, TaskSignature signature)
        {
            // The value ExecuteInsert returns is written as the SignatureID of every mapping row.
            int noofrowsaffected = DataService.ExecuteInsert(signature);
            // An empty array stores only the signature.
            if (taskids.Length > 0)
            {
                StringBuilder sb = new StringBuilder("INSERT INTO Map_Signature_Task (SignatureID, TaskID) VALUES");
                foreach (int ids in taskids)
                {
                    sb.Append($" ({noofrowsaffected},{ids}),");
                }
                string query = sb.ToString();
                // Drops the loop's trailing comma, so task IDs 4 and 7 give VALUES (n,4), (n,7).
                query = query.Substring(0, query.Length - 1);

                DataService.ExecuteNonQuery(query);
            }
        }
    }
}
