/*
 * Bundles downloaded notifications with a sync alert and the last sync date as a string.
 */
namespace Eldavel.Mobile.Shared.Models.Manager
{
	public class MobileManagerDownloadData
    {
		public NotificationServiceModel[] MobileNotifications { get; set; }
		public SyncAlert Alert { get; set; }
		public string LastSyncDate { get; set; }

		public bool HasNotifications()
		{
			return MobileNotifications != null && MobileNotifications.Length > 0;
		}

		/// <summary>
		/// Tests the same condition as HasNotifications: the array must be non-null and have at
		/// least one element.
		/// </summary>
		public bool HasData()
		{
			return MobileNotifications != null &&
				(MobileNotifications.Length > 0);
		}
	}
}
