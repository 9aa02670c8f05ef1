/*
 * Plain carrier of one task's id, entity, status, priority and completion comment.
 */
namespace Eldavel.Mobile.Models.Report
{
    public class TaskReport
    {
        public int TaskID { get; set; }
        public int EntityID { get; set; }
        public int TaskStatusID { get; set; }
        public int Priority { get; set; }
        public string CompletionComment { get; set; }
    }
}
