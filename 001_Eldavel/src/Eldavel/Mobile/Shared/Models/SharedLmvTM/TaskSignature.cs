/*
 * Stores a signature under the table name Signature: a SignatureBase string, the signer's name and
 * the signing time, keyed by an auto-increment ID.
 */
using System;
using Eldavel.Mobile.Shared.Data.Base;

namespace Eldavel.Mobile.Shared.Models.SharedLmvTM
{
    [Table("Signature")]
    public class TaskSignature
    {
        private const String TABLENAME = "Signature";

        /// <summary>
		/// Database Identifier
		/// </summary>
        [PrimaryKey, AutoIncrement]
        public int SignatureID { get; set; }
        public string SignatureBase { get; set; }
        public string SignedPerson { get; set; }
        public DateTime SignedDatetime { get; set; }
    }
}
