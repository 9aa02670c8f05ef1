/*
 * Holds one task row, keyed on TaskID, with its asset, location, health, plan title, attempt count
 * and due date. IsChecked carries the Ignore attribute. DueDate can only be set by assigning
 * DueDateText, which parses the text.
 */
using System;
using Eldavel.Mobile.Shared.Data.Base;

namespace Eldavel.Mobile.Shared.Models.SharedLmvTM
{
    public class TaskRecord : ICloneable
    {
        string _duedatetext;

        [PrimaryKey]
        public int TaskID { get; set; }
        public int AssetID { get; set; }
        public string AssetName { get; set; }
        public int AssetTypeID { get; set; }
        public string AssetType { get; set; }
        public string Space { get; set; }
        public string Barcode { get; set; }
        public string Site { get; set; }
        public string Building { get; set; }
        public string Area { get; set; }
        public int Health { get; set; }
        public int OrgID { get; set; }
        public int SiteID { get; set; }
        public int AssetAreaID { get; set; }
        public int BuildingID { get; set; }
        public string TaskPlanTitle { get; set; }
        [Ignore]
        public bool IsChecked { get; set; }
        public int AttemptCount { get; set; }
        public string DueDateText
        {
            get { return _duedatetext; }
            set 
            { 
                _duedatetext = value;
                // ParseExact accepts only the exact dd/MM/yyyy form, so null or any other form
                // throws. Because the text is assigned first, a failed parse leaves the new text
                // next to the old DueDate.
                DueDate = DateTime.ParseExact(value, "dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        public DateTime DueDate { get; private set; }

        /// <summary>
        /// This is a shallow copy, but every field here is a value type or a string, so the copy
        /// can be changed without touching the original.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
