using LIMS.Helpers;
using LIMS.Models;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LIMS.Views
{
    public partial class SampleDetailsPage : ContentPage
    {
        private DataTemplate CreateAreaItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // Star widths split the row 10% / 80% / 10%, so the label keeps a margin on each
                // side.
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
                // The source is SampleDetails so the command resolves on its BindingContext, not
                // on the cell's area item, which has no such command.
                tapArea.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.SelectedAreaCommand", source: SampleDetails));
                // The parameter is the grid itself, not the area item; the handler gets the row's
                // item from the grid's BindingContext.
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

        /// <summary>
        /// Page resources take precedence over application ones; a key missing from both throws.
        /// </summary>
        private Color FindResourceColor(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (Color)value;
            }

            return (Color)Application.Current.Resources[key];
        }
    }
}
