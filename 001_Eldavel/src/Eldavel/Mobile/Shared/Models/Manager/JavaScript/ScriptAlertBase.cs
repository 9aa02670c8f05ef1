/*
 * Carries a title and a message for an alert.
 */
namespace Eldavel.Mobile.Shared.Models.Manager.JavaScript
{
	public class ScriptAlertBase
	{
		public string Title { get; set; }
		public string Message { get; set; }
	}
}
