/*
 * Maps the JSON reported by a SCORM course. ScormResultBase reads only the cmi.suspend_data field,
 * as a raw string. That string is itself JSON, and ScormResult maps it into typed fields through
 * underscore-prefixed keys such as _progress and _score.
 */
using System;
using Newtonsoft.Json;

namespace Eldavel.Mobile.Shared.Models.Manager.JavaScript
{
	public class ScormResultBase
	{		
		[JsonProperty("cmi.suspend_data")]
		public string Result { get; set; }
	}

	public class ScormResult
	{  		
		/// <summary>
		/// Each JsonProperty fixes the key, so renaming a C# property does not change which JSON
		/// field it reads. When a key is absent from the data, its property keeps the default value
		/// of null, false or 0.
		/// </summary>
		[JsonProperty(PropertyName = "_progress")]
		public string Progress { get; set; }
		
		[JsonProperty(PropertyName = "_isComplete")]
		public bool IsComplete { get; set; }
		
		[JsonProperty(PropertyName = "_status")]
		public string Status { get; set; }
		
		[JsonProperty(PropertyName = "_sessionTime")]
		public int SessionTime { get; set; }
		
		[JsonProperty(PropertyName = "_state")]
		public string State { get; set; }
		
		[JsonProperty(PropertyName = "_isPassed")]
		public bool IsPassed { get; set; }
		
		[JsonProperty(PropertyName = "_assessmentAttemptsTaken")]
		public int AssessmentAttemptsTaken { get; set; }
		
		[JsonProperty(PropertyName = "_score")]
		public int Score { get; set; }
		
		[JsonProperty(PropertyName = "_isAssessmentComplete")]
		public bool IsAssessmentComplete { get; set; }
		
		[JsonProperty(PropertyName = "_assessmentCompletedQuestionsCount")]
		public int AssessmentCompletedQuestionsCount { get; set; }
		
		[JsonProperty(PropertyName = "_assessmentCorrectQuestionsCount")]
		public int AssessmentCorrectQuestionsCount { get; set; }
		
		[JsonProperty(PropertyName = "_lastCompletedComponentId")]
		public string LastCompletedComponentId { get; set; }
	}
}
