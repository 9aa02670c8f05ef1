namespace Eldavel.Mobile.Models
{
    /// <summary>
    /// Row of Map_TaskObservation joined with Asset_Observation: the observation with the id of
    /// its link to the task.
    /// </summary>
    public class AssetTaskObservation : AssetObservation
    {
        public int TaskObsID { get; set; }
    }

    /// <summary>
    /// Row of Asset_Observation, also sent in the LMV download.
    /// </summary>
    public class AssetObservation
    {
        public int ObservationID { get; set; }
        public string Observation { get; set; }
        public string ResponseList { get; set; }
        public int AssetTypeID { get; set; }
        public int OrgID { get; set; }
    }
}
