using Eldavel.Mobile.Message;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace LIMS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddSamplePage : ContentPage
    {
        public AddSamplePage()
        {
            InitializeComponent();

            BindingContext = new AddSamplePageVM();
        }

        private sealed partial class es
        {
            internal object LoadDataTemplate()
            {
                var viewCell = new ViewCell();
                var nameScope = new NameScope();
                NameScope.SetNameScope(viewCell, nameScope);

                // The star widths 10:80:10 give the label the middle 80% of the row.
                var glSub3 = new Grid
                {
                    StyleId = "glSub3",
                    ColumnDefinitions = new ColumnDefinitionCollection
                    {
                        new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) }
                    }
                };
                nameScope.RegisterName("glSub3", glSub3);
                // A null lookup result throws here on the unboxing cast, so the "white" key must
                // exist in some parent's resources or in the application resources.
                glSub3.BackgroundColor = (Color)FindResource("white");

                var tapGesture = new TapGestureRecognizer();
                // The binding source is the element named "AddSample", so the command comes from
                // the page's view model rather than from the row's asset, whose context lacks it.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.SelectedAssetCommand", source: FindReference(nameScope, "AddSample")));
                // The parameter is the row grid itself, not the bound asset, so the command
                // receives the view and reads the asset from the grid's binding context.
                tapGesture.CommandParameter = FindReference(nameScope, "glSub3");
                glSub3.GestureRecognizers.Add(tapGesture);

                var assetLabel = new Label();
                Grid.SetColumn(assetLabel, 1);
                assetLabel.SetBinding(Label.TextProperty, "AssetName");
                assetLabel.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                assetLabel.TextColor = (Color)FindResource("black");
                assetLabel.VerticalOptions = LayoutOptions.Center;
                glSub3.Children.Add(assetLabel);

                viewCell.View = glSub3;
                return viewCell;
            }

            private object FindResource(string key)
            {
                // Parent resources are searched in the order of parentValues, so the first element
                // defining the key wins; application resources are only a fallback.
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value))
                        return value;
                }

                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;

                return null;
            }

            private object FindReference(INameScope localScope, string name)
            {
                // The cell's own scope is searched first, which is why "glSub3" is registered
                // before this lookup runs.
                var found = localScope.FindByName(name);
                if (found != null)
                    return found;

                foreach (var parent in parentValues)
                {
                    if (parent is BindableObject bindable)
                    {
                        // Parents without a name scope are skipped rather than failing the search.
                        var scope = NameScope.GetNameScope(bindable);
                        found = scope?.FindByName(name);
                        if (found != null)
                            return found;
                    }
                }

                return null;
            }
        }
    }
}
