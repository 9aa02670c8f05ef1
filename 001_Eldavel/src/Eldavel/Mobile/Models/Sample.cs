namespace Eldavel.Mobile.Models
{
    /// <summary>
    /// A sample of an asset as listed: the names of its analysis and matrix types instead of their
    /// ids.
    /// </summary>
    public class Sample
    {
        public int SampleID { get; set; }
        public string DocumentTypeName { get; set; }
        public string MatrixType { get; set; }
        public string DateofSample { get; set; }
    }

    /// <summary>
    /// Row of sys_MatrixType with its default flag.
    /// </summary>
    public class SysMatrixType : Shared.Models.LIMS.SysMatrixType
    {
        public bool IsDefaultMatrixType { get; set; }
    }
}
