/*
 * Holds a matrix type's ID and its name text.
 */
namespace Eldavel.Mobile.Shared.Models.LIMS
{
    public class SysMatrixType
    {
        public int MatrixTypeId { get; set; }
        public string MatrixType { get; set; }
    }
}
