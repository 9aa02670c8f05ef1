using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LIMS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectSamplesPage : ContentPage
    {
        /// <summary>
        /// Binding context comes from the XAML Locator resource; the opener then fills it through
        /// SelectSamplesPageViewModel.LoadDataAction.
        /// </summary>
        public SelectSamplesPage()
        {
            InitializeComponent();
        }
    }
}
