/*
 * Holds an asset keyed by an auto-increment AssetID. AssetName carries the column name Name, and
 * AssetStatusID is left out of JSON. The space, status and flag fields are nullable ints.
 */
using Eldavel.Mobile.Shared.Data.Base;
using Newtonsoft.Json;

namespace Eldavel.Mobile.Shared.Models.SharedLmvTM
{
	public class Asset
	{
		[PrimaryKey, AutoIncrement]
		public int AssetID { get; set; }

		[Column("Name")]
		public string AssetName { get; set; }

		public string Barcode { get; set; }

		public int BuildingID { get; set; }

		public int AssetTypeID { get; set; }

		public int? AssetSpaceID { get; set; }

		[JsonIgnore]
		public int? AssetStatusID { get; set; }

		public string Description { get; set; }
		public string FurtherComments { get; set; }
		public int? Flag { get; set; }
		public string OldBarcode { get; set; }
	}
}
