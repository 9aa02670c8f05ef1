/*
 * Carries the Guid of a notification.
 */
using System;

namespace Eldavel.Mobile.Shared.Models.Manager.JavaScript
{
	public class Download
	{		
		public Guid NotificationId { get; set; }
	}
}
