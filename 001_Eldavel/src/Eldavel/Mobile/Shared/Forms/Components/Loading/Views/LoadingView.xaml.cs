/*
 * Builds the XAML-defined loading view, then colours its indicator black with an alpha taken from
 * a shared constant.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Eldavel.Mobile.Shared.Forms.Components.Loading.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingView : ContentView
    {
        public LoadingView()
        {
            InitializeComponent();

            // This must follow InitializeComponent, which creates gl_indicator from the XAML.
            gl_indicator.BackgroundColor = new Color(0, 0, 0, Constants.MAGICNUMBER_ZEROPOINTTHREE);
        }
    }
}
