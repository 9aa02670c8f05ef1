/*
 * Holds one notification for display and derives its text fields from stored strings.
 * DisplayCreatedDatetime and RemainingTime both parse the CreatedDatetime string on each read, the
 * first into a display format and the second into a rough age label. Extra key-value data arrives
 * as JSON in two strings: one is parsed once and cached, the other is parsed on every read.
 */
using System;
using System.Collections.Generic;
using Eldavel.Mobile.Shared.Data.Base;
using Newtonsoft.Json;

namespace Eldavel.Mobile.Shared.Models.Manager
{
    public class Notification
    {
        private const int SECOND = 1;
        private const int MINUTE = 60;
        private const int HOUR = 3600;
        private const int DAY = 86400;
        /// <summary>
        /// These are time units in seconds, and MONTH is 30 days (30 × 86400). The values from
        /// TWO_MINS to TWELVE_MONTH are counts that RemainingTime multiplies by these units.
        /// </summary>
        private const int MONTH = 2592000;
        private const int TWO_MINS = 2;
        private const int FOURTYFIVE_MINS = 45;
        private const int NINETY_MINS = 90;
        private const int TWENTYFOUR_HRS = 24;
        private const int FOURTYEIGHT_HRS = 48;
        private const int THIRTY_DAYS = 30;
        private const int TWELVE_MONTH = 12;

        /// <summary>
        /// Each instance builds its own pair of dictionaries. One maps notification types to name
        /// strings, the other maps web app values to bracketed token strings.
        /// </summary>
        public Notification()
        {
            NotificationTypes = new Dictionary<NotificationType, string>()
            {
                {NotificationType.Course, "Course" },
                {NotificationType.Qualification, "Qualification" },
                {NotificationType.Report, "Report" },
                {NotificationType.Alert, "Alert" },
                {NotificationType.Html, "Html" },
                {NotificationType.Html_Source, "Html_Source" }                
            };

            WebAppsTypes = new Dictionary<WebApps, string>() {
                {WebApps.Api, "[URL_Api]" },
                {WebApps.Manager, "[URL_Manager]" },
                {WebApps.Elearning, "[URL_Elearning]" },
                {WebApps.FileViewer, "[URL_FileViewer]" },
                {WebApps.Lims, "[URL_Lims]" },
            };             
        }

        public Guid NotificationId { get; set; }
        public Guid NotificationGroupId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Tag { get; set; }
        public string CreatedDatetime { get; set; }
        public string DisplayCreatedDatetime 
        {
            get 
            {
				// A null string gives an empty display value instead of being parsed.
				if (CreatedDatetime != null)
				{
					return CreatedDatetime.ParseDateTime().ToDateTimeString(Constants.FORMAT_DATEDISPLAY);
				}else{
					return string.Empty;
				}
                
            } 
        }
        
        public String RemainingTime
        {
            get
            {
                // Duration() makes the span non-negative, so a creation time in the future is
                // labelled by its distance just like one in the past.
                TimeSpan timeSpan = new TimeSpan(DateTime.Now.Ticks -
                    CreatedDatetime.ParseDateTime().Ticks).Duration();
                double secs = System.Math.Abs(timeSpan.TotalSeconds);

                // The thresholds are checked in ascending order and the first match wins. An age
                // of 1800 seconds is not under 60 or 120 but is under 45 × 60 = 2700, so the
                // result is "30 mins". An age of 100 days (8,640,000 seconds) is not under 30 ×
                // 86400 but is under 12 × 2,592,000, so the result is "3 months", because 100 / 30
                // uses integer division.
                if (secs < MINUTE)
                    return timeSpan.Seconds.ToString() + " secs";
                if (secs < TWO_MINS * MINUTE)
                    return "a min";
                if (secs < FOURTYFIVE_MINS * MINUTE)
                    return timeSpan.Minutes.ToString() + " mins";
                if (secs < NINETY_MINS * MINUTE)
                    return "an hr";
                if (secs < TWENTYFOUR_HRS * HOUR)
                    return timeSpan.Hours.ToString() + " hrs";
                if (secs < FOURTYEIGHT_HRS * HOUR)
                    return "yesterday";
                if (secs < THIRTY_DAYS * DAY)
                    return timeSpan.Days.ToString() + " days";
                if (secs < TWELVE_MONTH * MONTH)
                    return (timeSpan.Days / THIRTY_DAYS).ToString() + " months";

                // Ages of 31,104,000 seconds (360 days) or more return an empty string.
                return String.Empty;
            }
        }

        public NotificationType NotificationTypeId { get; set; }
        public NotificationType AdditionalNotificationTypeId { get; set; }
        
        public string JsonAdditionalKeyValuePairs { get; set; }
        public string AdditionalData { get; set; }
        /// <summary>
        /// This caches AdditionalKeyValuePairs. Once it is filled, later changes to
        /// JsonAdditionalKeyValuePairs are not seen until the property is set back to null.
        /// </summary>
        private IDictionary<string, string> _additionalKeyValuePairs;
        [JsonIgnore]
        public IDictionary<string, string> AdditionalKeyValuePairs
        {
            get 
            {
                if(  _additionalKeyValuePairs != null)
                {
                    return _additionalKeyValuePairs;
                }

				// Null or empty JSON returns null and leaves the cache empty, so the next read
				// tries to parse again.
				if (JsonAdditionalKeyValuePairs != null && JsonAdditionalKeyValuePairs != string.Empty)
				{
                    _additionalKeyValuePairs = JsonConvert.DeserializeObject<IDictionary<string, string>>(JsonAdditionalKeyValuePairs);
                    return _additionalKeyValuePairs;					
				}
                return null;
            }
            set
            {
                _additionalKeyValuePairs = value;
            }
        }

        /// <summary>
        /// This is parsed afresh on every read and never cached, so changes made to the returned
        /// dictionary are lost.
        /// </summary>
        [JsonIgnore]
        public IDictionary<string, string> AdditionalDataKeyValuePairs
        {
            get
            {
                if (AdditionalData != null && AdditionalData != string.Empty)
                {
                    return JsonConvert.DeserializeObject<IDictionary<string, string>>(AdditionalData);
                }
                return null;
            }
        }

        public Dictionary<NotificationType, string> NotificationTypes { get; set; }
        public Dictionary<WebApps, string> WebAppsTypes { get; set; }

    }
}
