/*
 * Row model for the Job table: a job reference tied to a building by BuildingId, with its last
 * update time.
 */
using Eldavel.Mobile.Shared.Data.Base;
using System;

namespace Eldavel.Mobile.Shared.Models.LIMS.DbModel
{
    [Table("Job")]
    public class JobTable
    {
        [PrimaryKey]
        public int JobId { get; set; }
        public string JobRef { get; set; }
        public int BuildingId { get; set; }
        public DateTime UpdatedDateTime { get; set; }

        protected const string TABLENAME = "Job";
    }
}
