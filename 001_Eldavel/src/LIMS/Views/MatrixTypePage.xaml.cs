/*
 * Xamarin.Forms page whose layout is defined in XAML compiled at build time.
 */
using LIMS.CustomClasses;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LIMS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MatrixTypePage : ContentPage
    {
        public MatrixTypePage()
        {
            // Builds the controls declared in XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
