/*
 * Ties an authorization Guid to a course, with a creation time and a status of type
 * UserCourseStatus, under the table name CourseAuthorization.
 */
using System;
using Eldavel.Mobile.Shared.Data.Base;

namespace Eldavel.Mobile.Shared.Models.Manager
{
    [Table("CourseAuthorization")]
    public class CourseAuthorization
    {   
        private const String TABLENAME = "CourseAuthorization";

        public Guid AuthorizationToken { get; set; }
        public int CourseId { get; set; }
        public DateTime CreatedDatetime { get; set; }
        public UserCourseStatus UserCourseStatusId { get; set; }
    }
}
