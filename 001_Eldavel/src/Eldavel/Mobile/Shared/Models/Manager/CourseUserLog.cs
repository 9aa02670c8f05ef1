/*
 * Logs a tag string against an authorization Guid, together with the time it was created.
 */
using System;
using Eldavel.Mobile.Shared.Data.Base;

namespace Eldavel.Mobile.Shared.Models.Manager
{
    public class CourseUserLog
    {
        public Guid AuthorizationToken { get; set; }
        public string Tag { get; set; }        
        public DateTime CreatedDatetime { get; set; }
    }
}
