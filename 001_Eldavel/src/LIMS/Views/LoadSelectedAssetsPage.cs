using Xamarin.Forms;

namespace LIMS.Views
{
    /// <summary>
    /// Type of SampleDetailsPage.loadSelectedAssetsRef, which nothing reads or writes yet.
    /// </summary>
    public class LoadSelectedAssetsPage : ContentPage
    {
    }
}
