/*
 * Holds a document type's ID and name. The category ID has an internal setter, so only code in
 * this assembly can set it.
 */
namespace Eldavel.Mobile.Shared.Models.SharedLmvTM
{
    public class SysDocumentType
    {
        public int DocumentCategoryID { get; internal set; }
        public int DocumentTypeID { get; set; }
        public string DocumentTypeName { get; set; }
    }
}
