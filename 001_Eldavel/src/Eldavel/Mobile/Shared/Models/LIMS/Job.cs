/*
 * Holds a job with an auto-increment JobId, a reference, a building ID, an update time and a saved
 * flag stored as an int.
 */
using System;
using Eldavel.Mobile.Shared.Data.Base;

namespace Eldavel.Mobile.Shared.Models.LIMS
{
    public class Job
    {
        [PrimaryKey, AutoIncrement]
        public int JobId { get; set; }
        public string JobRef { get; set; }
        public int BuildingId { get; set; }
        public DateTime UpdatedDateTime { get; set; }

        public int IsSaved { get; set; }
    }
}
