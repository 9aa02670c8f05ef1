/*
 * Holds a course training record in two shapes that have the same fields. Training has no
 * attributes. TrainingTable carries the table name Training and is keyed on CourseId, so there is
 * one row per course. Renewal date, completion date and result are all kept as strings.
 */
using System;
using Eldavel.Mobile.Shared.Data.Base;

namespace Eldavel.Mobile.Shared.Models.Manager
{
    public class Training
    {
        public int CourseId { get; set; }
        public string CourseTitle { get; set; }
        public string AssignedBy { get; set; }
        public string RenewalPeriodName { get; set; }
        public string CourseTypeName { get; set; }        
        public string RenewalDate { get; set; }
        public string CompletionDate { get; set; }
        public string Result { get; set; }        
    }

	[Table("Training")]
	public class TrainingTable
	{
		private const String TABLENAME = "Training";

		[PrimaryKey]
		public int CourseId { get; set; }
		public string CourseTitle { get; set; }
		public string AssignedBy { get; set; }
		public string RenewalPeriodName { get; set; }
		public string CourseTypeName { get; set; }
		public string RenewalDate { get; set; }
		public string CompletionDate { get; set; }
		public string Result { get; set; }
	}
}
