/*
 * Stores app settings as one record keyed on ID: the selected site, area and building, the
 * grouping, expand, complete-task and order choices, the current organisation and a
 * LastUpdatedCocNo string. GroupBy and CurrentOrg are nullable, so they can hold no value at all.
 */
using System;
using Eldavel.Mobile.Shared.Data.Base;

namespace Eldavel.Mobile.Shared.Models.SharedLmvTM
{
    public class ApplicationSettings
    {
        [PrimaryKey]
        public int ID { get; set; }
        public int Site { get; set; }
        public int Area { get; set; }
        public int Building { get; set; }
        public Nullable<int> GroupBy { get; set; }
        public int ExpandCollapse { get; set; }
        public int CompleteTask { get; set; }
        public int OrderBy { get; set; }
        public int? CurrentOrg { get; set; }
        public string LastUpdatedCocNo { get; set; }
    }
}
