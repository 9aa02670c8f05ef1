using Eldavel.Mobile.Shared.Data.Base;

namespace Eldavel.Mobile.Models
{
    /// <summary>
    /// The LMV and asset-auditor row of the Building table; the LIMS Building model maps the same
    /// table name with other columns.
    /// </summary>
    [Table("Building")]
    public class Building
    {
        [PrimaryKey]
        public int BuildingID { get; set; }
        public string BuildingName { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public string Postcode { get; set; }
        public string LongLat { get; set; }
        public int SiteID { get; set; }
    }

    /// <summary>
    /// Row of Map_Entity with its entity type: 'A' for an asset, 'B' for a building.
    /// </summary>
    public class MapEntity
    {
        public int EntityID { get; set; }
        public int BuildingID { get; set; }
        public int AssetID { get; set; }
        public string EntityType { get; set; }
    }

    public class EntitySchematic
    {
        public int EntitySchematicID { get; set; }
        public string EntitySchematicName { get; set; }
        public int OrgID { get; set; }
    }
}
