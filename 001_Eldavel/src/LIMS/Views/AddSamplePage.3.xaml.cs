using LIMS.Model;
using LIMS.Services;
using LIMS.ViewModels;
using Xamarin.Forms;

namespace LIMS.Views
{
    public partial class AddSamplePage : ContentPage
    {
        private DataTemplate CreateBuildingTemplate()
        {
            return new DataTemplate(() =>
            {
                var glSub2 = new Grid
                {
                    StyleId = "glSub2",
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star) },
                        new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) }
                    },
                    BackgroundColor = GetColorResource("white")
                };

                // The parameter is the row's Grid itself, not its bound data item, so the command
                // receives the view and must read its BindingContext to reach the building.
                var tapGesture = new TapGestureRecognizer { CommandParameter = glSub2 };
                // The command is bound against the element named "AddSample", not the row, because
                // each row's BindingContext is a building item without the command.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.SelectedBuildingCommand", source: FindByName("AddSample")));
                glSub2.GestureRecognizers.Add(tapGesture);

                var buildingLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = GetColorResource("black"),
                    VerticalOptions = LayoutOptions.Center
                };
                // Column 1 is the middle 80-star column, leaving 10% margins on each side.
                Grid.SetColumn(buildingLabel, 1);
                buildingLabel.SetBinding(Label.TextProperty, "BuildingName");
                glSub2.Children.Add(buildingLabel);

                return new ViewCell { View = glSub2 };
            });
        }

        private Color GetColorResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (Color)value;
            }
            // Falls back to application resources; an absent key there throws rather than
            // returning a default colour.
            return (Color)Application.Current.Resources[key];
        }
    }
}
