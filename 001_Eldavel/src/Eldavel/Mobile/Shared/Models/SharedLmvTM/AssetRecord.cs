/*
 * Holds a flattened asset row, keyed on AssetID, with its type, space, site, building and area as
 * display strings beside the matching IDs. Health and OrgID are plain ints.
 */
using Eldavel.Mobile.Shared.Data.Base;
using Newtonsoft.Json;

namespace Eldavel.Mobile.Shared.Models.SharedLmvTM
{
    public class AssetRecord
    {

        /// <summary>
        /// Every JsonProperty repeats the property's own name, which fixes the JSON key. Renaming a
        /// property therefore leaves its key unchanged, while editing the attribute changes which
        /// JSON field is read.
        /// </summary>
        [PrimaryKey]
        [JsonProperty(PropertyName = "AssetID")]
        public int AssetID { get; set; }

        [JsonProperty(PropertyName = "AssetName")]
        public string AssetName { get; set; }

        [JsonProperty(PropertyName = "AssetType")]
        public string AssetType { get; set; }

        [JsonProperty(PropertyName = "Space")]
        public string Space { get; set; }

		[JsonProperty(PropertyName = "Barcode")]
		public string Barcode { get; set; }

		[JsonProperty(PropertyName = "Asset")]
		public int Asset { get; set; }

		[JsonProperty(PropertyName = "Site")]
		public string Site { get; set; }

		[JsonProperty(PropertyName = "Building")]
		public string Building { get; set; }

		[JsonProperty(PropertyName = "Area")]
		public string Area { get; set; }

		[JsonProperty(PropertyName = "Health")]
		public int Health { get; set; }

		[JsonProperty(PropertyName = "OrgID")]
		public int OrgID { get; set; }

		[JsonProperty(PropertyName = "SiteID")]
		public int SiteID { get; set; }

		[JsonProperty(PropertyName = "AssetAreaID")]
		public int AssetAreaID { get; set; }

		[JsonProperty(PropertyName = "BuildingID")]
		public int BuildingID { get; set; }      
	}

}
