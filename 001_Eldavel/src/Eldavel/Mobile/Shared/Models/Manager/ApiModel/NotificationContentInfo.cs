/*
 * Shapes the JSON exchanged for notification templates and notification contents. The Param type
 * carries lists of the primary-data classes, which hold only an ID and the last update time. The
 * Info type carries arrays of the full table classes, which inherit from those primary-data
 * classes and share their table names. Each timestamp appears twice: once as a DateTime property
 * hidden from JSON, and once as a string property that carries the JSON key LastUpdateDateTime.
 */
using System;
using System.Collections.Generic;
using Eldavel.Mobile.Shared.Data.Base;
using Newtonsoft.Json;

namespace Eldavel.Mobile.Shared.Models.Manager.ApiModel
{
	public class NotificationContentInfoParam
	{
		public List<NotificationContentPrimaryDataTable> Sys_NotificationContent { get; set; }
		public List<NotificationTemplatePrimaryDataTable> Sys_NotificationTemplate { get; set; }
	}

	public class NotificationContentInfo
	{
		public NotificationContentTable[] Sys_NotificationContent { get; set; }
		public NotificationTemplateTable[] Sys_NotificationTemplate { get; set; }
	}

	[Table("sys_NotificationTemplate")]
	public class NotificationTemplatePrimaryDataTable
	{
		protected const string TABLENAME = "sys_NotificationTemplate";

		[PrimaryKey]
		public int NotificationTemplateID { get; set; }

		private DateTime _lastUpdateDateTime;

		[JsonIgnore]
		public DateTime LastUpdateDateTime
		{
			// Every read re-parses LastUpdateDateTimeApi and overwrites the backing field, so the
			// string is what counts. A value assigned here keeps only what
			// Constants.FORMAT_DATETIMESYNC writes out.
			get 
			{
				_lastUpdateDateTime = LastUpdateDateTimeApi.ParseDateTime();
				return _lastUpdateDateTime;
			}
			set 
			{
				_lastUpdateDateTime = value;
				LastUpdateDateTimeApi = value.ToDateTimeString(Constants.FORMAT_DATETIMESYNC); 
			}
		}

		[Ignore, JsonProperty(PropertyName = "LastUpdateDateTime")]
		public string LastUpdateDateTimeApi { get; set; }

	}

	[Table("sys_NotificationTemplate")]
	public class NotificationTemplateTable : NotificationTemplatePrimaryDataTable
	{
		public string TemplateName { get; set; }
		public string Body { get; set; }
		public DateTime CreatedDateTime { get; set; }

	}

	[Table("sys_NotificationContent")]
	public class NotificationContentPrimaryDataTable
	{
		protected const string TABLENAME = "sys_NotificationContent";

		[PrimaryKey]
		public int NotificationContentID { get; set; }

		private DateTime? _lastUpdateDateTime;

		[JsonIgnore]
		public DateTime? LastUpdateDateTime
		{
			get 
			{
				_lastUpdateDateTime = LastUpdateDateTimeApi.ParseDateTime();
				return _lastUpdateDateTime;
			}
			set 
			{
				_lastUpdateDateTime = value;
				// A null value sets the string to null through the null-conditional call instead
				// of formatting it.
				LastUpdateDateTimeApi = value?.ToDateTimeString(Constants.FORMAT_DATETIMESYNC);
			}
		}

		[Ignore, JsonProperty(PropertyName = "LastUpdateDateTime")]
		public string LastUpdateDateTimeApi { get; set; }

	}

	[Table("sys_NotificationContent")]
	public class NotificationContentTable : NotificationContentPrimaryDataTable
	{
		public string ContentName { get; set; }
		public string Body { get; set; }
		public bool HasAdditionalData { get; set; }
		public int NotificationTemplateID { get; set; }
		public DateTime CreatedDateTime { get; set; }

	}
}
