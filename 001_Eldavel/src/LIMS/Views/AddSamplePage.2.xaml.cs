using Eldavel.Mobile.Library.Shared.CustomViews;
using LIMS.Helpers;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LIMS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddSamplePage : ContentPage
    {
        public AddSamplePage()
        {
            InitializeComponent();
        }

        private DataTemplate CreateSiteItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var glSub1 = new Grid
                {
                    BackgroundColor = (Color)GetStaticResource("white"),
                    HeightRequest = 10d,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) }
                    }
                };

                var tapGesture = new TapGestureRecognizer();
                // The binding's source is the page, not the cell, so the command resolves from the
                // page's BindingContext; a row's own BindingContext is the site item, which has no
                // such command.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SelectedSiteCommand", source: this));
                // The tapped row's Grid is passed, so the command reaches the site through the
                // Grid's BindingContext rather than receiving the item itself.
                tapGesture.CommandParameter = glSub1;
                glSub1.GestureRecognizers.Add(tapGesture);

                var siteLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = (Color)GetStaticResource("black"),
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(siteLabel, 1);
                siteLabel.SetBinding(Label.TextProperty, "SiteName");
                glSub1.Children.Add(siteLabel);

                return new ViewCell { View = glSub1 };
            });
        }

        private object GetStaticResource(string key)
        {
            // Page resources take precedence; the application dictionary is read only when the
            // page lacks the key, and its indexer throws if the key is absent there too.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
