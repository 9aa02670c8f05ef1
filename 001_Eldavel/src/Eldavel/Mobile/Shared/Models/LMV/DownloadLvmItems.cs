using Eldavel.Mobile.Models;
using Eldavel.Mobile.Shared.Models.SharedLmvTM;

namespace Eldavel.Mobile.Shared.Models.LMV
{
    /// <summary>
    /// Payload of one monitoring-visit download; every array may be null when the server omits it.
    /// LastSyncDate comes as "dd-MM-yyyy HH:mm:ss".
    /// </summary>
    public class DownloadLvmItems
    {
        public string LastSyncDate { get; set; }
        public SyncAlert Alert { get; set; }
        public int[] RemoveTasks { get; set; }

        public DownloadLvmTask[] Tasks { get; set; }
        public MapTaskObservation[] MapTaskObservations { get; set; }
        public AssetAttributeValue[] AssetAttributeValues { get; set; }
        public AssetObservation[] AssetObservation { get; set; }
        public OrgLookup[] OrgLookups { get; set; }
        public SysDocumentType[] SysDocumentType { get; set; }
        public EntitySchematic[] EntitySchematic { get; set; }
        public NoAccessReason[] NoAccessReason { get; set; }
        public AssetSpace[] AssetSpace { get; set; }
        public SamplesTaken[] AssetSample { get; set; }
        public LvmAssetType[] AssetType { get; set; }
        public AssetArea[] AssetArea { get; set; }
        public LvmSysMatrixType[] SysMatrixTypes { get; set; }

        /// <summary>
        /// Alert and RemoveTasks are not data to store, so they are not checked.
        /// </summary>
        public bool HasData()
        {
            return Tasks?.Length > 0 || MapTaskObservations?.Length > 0 || AssetAttributeValues?.Length > 0
                || AssetObservation?.Length > 0 || OrgLookups?.Length > 0 || SysDocumentType?.Length > 0
                || EntitySchematic?.Length > 0 || NoAccessReason?.Length > 0 || AssetSpace?.Length > 0
                || AssetSample?.Length > 0 || AssetType?.Length > 0 || AssetArea?.Length > 0 || SysMatrixTypes?.Length > 0;
        }
    }

    /// <summary>
    /// A task with the asset it is for, nested down to the asset's building and site.
    /// </summary>
    public class DownloadLvmTask
    {
        public int TaskID { get; set; }
        public int OrgID { get; set; }
        public int EntityID { get; set; }
        public int? TaskStatusID { get; set; }
        public int? Priority { get; set; }
        public string DueDate { get; set; }
        public string DueTime { get; set; }
        public string TaskTitle { get; set; }
        public string TaskDescription { get; set; }
        public MappedAssetEntity MappedAssetEntity { get; set; }
    }

    public class MappedAssetEntity
    {
        public int EntityID { get; set; }
        public int AssetID { get; set; }
        public LvmAsset Asset { get; set; }
    }

    /// <summary>
    /// An Asset row as downloaded, with its area and building.
    /// </summary>
    public class LvmAsset : Asset
    {
        public int? AssetAreaID { get; set; }
        public LvmBuilding Building { get; set; }
    }

    /// <summary>
    /// A Building row as downloaded, with the id of its building entity and its site.
    /// </summary>
    public class LvmBuilding : Building
    {
        public int BuildingEntityID { get; set; }
        public Site Site { get; set; }
    }

    public class MapTaskObservation
    {
        public int TaskObsID { get; set; }
        public int TaskID { get; set; }
        public int ObservationID { get; set; }
    }

    public class AssetSpace
    {
        public int AssetSpaceID { get; set; }
        public string AssetSpaceName { get; set; }
        public int OrgID { get; set; }
        public int AssetAreaID { get; set; }
    }

    public class LvmAssetType
    {
        public int AssetTypeID { get; set; }
        public string AssetTypeName { get; set; }
        public int OrgID { get; set; }
        public string AssetCategoryName { get; set; }
        public int AssetCategoryID { get; set; }
    }

    /// <summary>
    /// A matrix type as downloaded; stored with IsDefault in the IsDefaultMatrixType column.
    /// </summary>
    public class LvmSysMatrixType : LIMS.SysMatrixType
    {
        public bool IsDefault { get; set; }
    }
}
