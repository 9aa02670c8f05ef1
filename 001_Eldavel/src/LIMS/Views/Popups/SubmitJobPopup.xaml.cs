/*
 * Defines a popup page for Rg.Plugins.Popup whose layout comes entirely from its XAML.
 */
namespace LIMS.Views.Popups
{
    using Rg.Plugins.Popup.Enums;
    using Rg.Plugins.Popup.Pages;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SubmitJobPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public SubmitJobPopup()
        {
            // Builds the XAML-defined layout; named elements stay null until this runs.
            this.InitializeComponent();
        }
    }
}
