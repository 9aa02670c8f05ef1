/*
 * Builds the sample details page and supplies the row templates for its area and asset suggestion
 * lists. Each row is a three-column Grid with a centred name label in the middle column and a tap
 * gesture; the gesture's command is bound through SampleDetails to its BindingContext, and the
 * tapped Grid itself is passed as the parameter. Colours come from the page's resources first and
 * from the application's resources otherwise. Pressing back pops the page and asks the
 * sample-selection view model to reload using the matrix and job values shown in this page's
 * labels.
 */
using LIMS.CustomClasses;
using LIMS.ViewModels;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
namespace LIMS.Views
{ /*<summary>
  * SampleDetailsPage - This class is responsible for the sample details page, where the user can view the sample details
 </summary>*/
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SampleDetailsPage : ContentPage
    {
        public LoadSelectedAssetsPage loadSelectedAssetsRef;

        public SampleDetailsPage()
        {
            InitializeComponent();

            // The two suggestion lists get their row templates here; the rows pass their Grid to
            // the view model's SelectedAreaCommand and SelectedAssetCommand.
            lst_area.ItemTemplate = CreateAreaItemTemplate();
            // AssetItemTemplate builds a new DataTemplate on every read, so this list keeps the
            // one instance created here.
            lst_asset.ItemTemplate = AssetItemTemplate;
        }

        protected override bool OnBackButtonPressed()
        {
            MainMasterDetailPage.PopPageAction?.Invoke();
            // Convert.ToInt32 turns null label text into 0 but throws FormatException on
            // non-numeric text, after the page has already been popped.
            SelectSamplesPageViewModel.LoadDataAction?.Invoke(Convert.ToInt32(matrixId.Text), matrixName.Text, Convert.ToInt32(jobId.Text));
            // Returning true marks the press as handled, so the platform does not run its own back
            // navigation as well.
            return (true);
        }

        private DataTemplate CreateAreaItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // Star widths 10/80/10 split the row by ratio, e.g. a 400-unit row gives columns
                // of 40, 320 and 40.
                var glSub4 = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) }
                    },
                    BackgroundColor = FindResourceColor("white")
                };

                var tapArea = new TapGestureRecognizer();
                // Inside a cell the binding context is the list item, so the command path is
                // resolved on SampleDetails instead.
                tapArea.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.SelectedAreaCommand", source: SampleDetails));
                // Passing the Grid lets the command read the tapped row's BindingContext, which is
                // the selected item.
                tapArea.CommandParameter = glSub4;
                glSub4.GestureRecognizers.Add(tapArea);

                var areaLabel = new Label();
                Grid.SetColumn(areaLabel, 1);
                areaLabel.SetBinding(Label.TextProperty, "AreaName");
                areaLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                areaLabel.TextColor = FindResourceColor("black");
                areaLabel.VerticalOptions = LayoutOptions.Center;
                glSub4.Children.Add(areaLabel);

                return new ViewCell { View = glSub4 };
            });
        }

        private Color FindResourceColor(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                // The cast throws InvalidCastException if the resource under this key is not a
                // Color.
                return (Color)value;
            }

            // Falls back to application-level resources; the indexer throws if the key is not
            // defined there either.
            return (Color)Application.Current.Resources[key];
        }

        public DataTemplate AssetItemTemplate => new DataTemplate(CreateAssetCell);

        private ViewCell CreateAssetCell()
        {
            var glSub3 = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) }
                },
                BackgroundColor = (Color)FindResource("white")
            };

            var tapGesture = new TapGestureRecognizer();
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.SelectedAssetCommand", source: this.FindByName<Element>("SampleDetails")));
            tapGesture.CommandParameter = glSub3;
            glSub3.GestureRecognizers.Add(tapGesture);

            var assetNameLabel = new Label();
            Grid.SetColumn(assetNameLabel, 1);
            assetNameLabel.SetBinding(Label.TextProperty, "AssetName");
            assetNameLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            assetNameLabel.TextColor = (Color)FindResource("black");
            assetNameLabel.VerticalOptions = LayoutOptions.Center;
            glSub3.Children.Add(assetNameLabel);

            return new ViewCell { View = glSub3 };
        }

        /// <summary>
        /// Same page-then-application lookup as FindResourceColor, but returns the raw object so
        /// the caller does the cast.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
