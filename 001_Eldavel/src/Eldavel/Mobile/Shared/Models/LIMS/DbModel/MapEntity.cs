/*
 * Row model for the Map_Entity table linking site, building and asset ids under an EntityType
 * string. EntityId is the auto-incremented key.
 */
using Eldavel.Mobile.Shared.Data.Base;

namespace Eldavel.Mobile.Shared.Models.LIMS.DbModel
{
    [Table("Map_Entity")]
    public class MapEntity
    {
        [PrimaryKey]
        [AutoIncrement]
        public int EntityId { get; set; }

        public int SiteId { get; set; }
        public int BuildingId { get; set; }
        public int AssetId { get; set; }
        public string EntityType { get; set; }

        private const string TABLENAME = "Map_Entity";
    }
}
