/*
 * Summarises a task for listing; unlike TaskRecord, it keeps the due date as an unparsed string.
 */
namespace Eldavel.Mobile.Shared.Models.SharedLmvTM
{
    public class TaskView
    {
        public int TaskID { get; set; }
        public string TaskPlanTitle { get; set; }
        public string TaskDescription { get; set; }
        public int Priority { get; set; }
        public string DueDate { get; set; }
        public int TaskStatusID { get; set; }
    }
}
