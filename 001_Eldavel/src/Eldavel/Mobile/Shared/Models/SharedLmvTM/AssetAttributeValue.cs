namespace Eldavel.Mobile.Shared.Models.SharedLmvTM
{
    public class AssetAttributeValue
    {
        public int AssetAttributeID { get; set; }
        public int AssetID { get; set; }
        public int AttributeValueID { get; set; }
        public string AttributeName { get; set; }
        /// <summary>
        /// Typed as object, so the value can be of any type and callers must cast it.
        /// </summary>
        public object AttributeValue { get; set; }
    }
}
