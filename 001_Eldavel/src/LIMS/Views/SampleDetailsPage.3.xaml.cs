using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LIMS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SampleDetailsPage : ContentPage
    {
        public LoadSelectedAssetsPage loadSelectedAssetsRef;

        public SampleDetailsPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds a new DataTemplate on every read, so each access yields a separate template
        /// instance; the factory runs once per realized row.
        /// </summary>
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
            // Binds through the named page element's BindingContext, because the row's own
            // BindingContext is the asset item, not the page view model.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.SelectedAssetCommand", source: this.FindByName<Element>("SampleDetails")));
            // The command receives the row's Grid itself, not the bound item; the handler must
            // read the Grid's BindingContext to get the asset.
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

        private object FindResource(string key)
        {
            // Page resources take precedence; otherwise the application dictionary is used, whose
            // indexer throws if the key is absent there too.
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }
}
