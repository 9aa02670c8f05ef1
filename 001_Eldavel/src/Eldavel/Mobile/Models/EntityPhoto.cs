using Eldavel.Mobile.Shared.Data.Base;

namespace Eldavel.Mobile.Models
{
    [Table("Entity_Photo")]
    public class EntityPhoto
    {
        [PrimaryKey, AutoIncrement]
        public int PhotoID { get; set; }
        public int EntityID { get; set; }
        public int TaskID { get; set; }
        public string ImageFileName { get; set; }
        public string ImageExtension { get; set; }
        public string Timestamp { get; set; }
    }

    [Table("Entity_Note")]
    public class EntityNote
    {
        [PrimaryKey, AutoIncrement]
        public int NoteID { get; set; }
        public int EntityID { get; set; }
        public int TaskID { get; set; }
        public string Note { get; set; }
        public string Timestamp { get; set; }
    }

    /// <summary>
    /// A note as listed on screen; it is an Entity_Note row, and the table attribute is repeated
    /// because sqlite-net reads it from the object's own type.
    /// </summary>
    [Table("Entity_Note")]
    public class Notes : EntityNote
    {
    }
}
