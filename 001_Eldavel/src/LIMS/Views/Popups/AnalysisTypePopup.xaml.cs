/*
 * Defines a popup page whose layout comes from its XAML, compiled at build time.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LIMS.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnalysisTypePopup : PopupPage
    {
        public AnalysisTypePopup()
        {
            // Loads the XAML content; named elements are null before this call.
            InitializeComponent();
        }
    }
}
