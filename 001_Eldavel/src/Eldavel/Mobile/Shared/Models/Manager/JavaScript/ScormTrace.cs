using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace Eldavel.Mobile.Shared.Models.Manager.JavaScript
{
	/// <summary>
	/// A SCORM trace from a course session, tied to the authorization, the course and the
	/// notification.
	/// </summary>
	public class ScormTrace
	{		
		public Guid Authorization { get; set; }
		public int CourseId { get; set; }
		public Guid NotificationId { get; set; }
		public string Trace { get; set; }

		public List<string> SuccessCheckString { get; set; }

		[JsonIgnore]
		public ScormResultBase ScormResultBase
		{
			get 
			{
				// Empty or null trace gives null instead of a parse error.
				if(Trace != string.Empty && Trace != null)
				{
						return JsonConvert.DeserializeObject<ScormResultBase>(Trace);
				}
				return null;
			}
		}

		[JsonIgnore]
		public ScormResult ScormResult
		{
			get
			{
				if (Trace != string.Empty && Trace != null)
				{			
					// Parses in two stages: the trace, then its suspend-data string. If the trace
					// has no such field, Result is null and so is this property.
					var result = ScormResultBase?.Result;
					return result == null ? null : JsonConvert.DeserializeObject<ScormResult>(result);
				}
				return null;
			}
		}

		

	}
}
