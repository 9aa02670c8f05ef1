// The head's resource ids, as Debian's aapt numbers them in R.java from Resources/
// (`aapt package -m -J <dir> -S Resources -M <manifest>`; the framework jar is not on this machine,
// so give aapt a manifest without android: attributes). Copy the values again when Resources/ changes.
namespace LIMS.Droid
{
    public partial class Resource
    {
        public partial class Layout
        {
            public const int Tabbar = 0x7f020000;
            public const int Toolbar = 0x7f020001;
        }
    }
}
