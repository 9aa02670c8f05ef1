/*
 * Carries one notification as received from the service, with CreatedDatetime as a DateTime and
 * the notification type as a plain int. AdditionalKeyValuePairs parses the JSON string on every
 * read and keeps no cache, so edits to the returned dictionary are lost. Null or empty JSON gives
 * null.
 */
using System;
using System.Collections.Generic;
using Eldavel.Mobile.Shared.Data.Base;
using Newtonsoft.Json;

namespace Eldavel.Mobile.Shared.Models.Manager
{
    public class NotificationServiceModel
	{        
		public Guid NotificationId { get; set; }
		public string Title { get; set; }
		public string Description { get; set; }
		public string Tag { get; set; }
		public int NotificationTypeId { get; set; }
		public DateTime CreatedDatetime { get; set; }
		public string JsonAdditionalKeyValuePairs { get; set; }
		[JsonIgnore]
		public IDictionary<string, string> AdditionalKeyValuePairs
		{
			get
			{				
				if(JsonAdditionalKeyValuePairs != null && JsonAdditionalKeyValuePairs != string.Empty)
				{
					return JsonConvert.DeserializeObject<IDictionary<string, string>>(JsonAdditionalKeyValuePairs);
				}
				return null;
			}
		}
		public string AdditionalData { get; set; }
	}
}
