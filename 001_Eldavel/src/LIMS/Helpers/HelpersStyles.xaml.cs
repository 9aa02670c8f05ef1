/*
 * Code-behind for a resource dictionary whose entries come from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace LIMS.Helpers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Styles : ResourceDictionary
    {
        public Styles() : base()
        {
            // Without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
