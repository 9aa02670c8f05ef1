using System.Linq;
using Xamarin.Forms;

namespace LIMS.Views
{
    public partial class AddSamplePage : ContentPage
    {
        private sealed partial class AreaCellTemplate
        {
            /// <summary>
            /// Builds one list row: a white three-column grid with the area name in the wide middle
            /// column. A fresh view tree is made on every call, so no two rows share views.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Grid for heading
                Grid headingGrid = new Grid { StyleId = "glSub4" };
                // Star widths split the row 10/80/10, leaving the outer columns as padding.
                headingGrid.ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star)},
                    new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star)},
                    new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star)}
                };
                headingGrid.BackgroundColor = (Color)Application.Current.Resources["white"];

                // Tap Gesture Recognizer for the grid
                TapGestureRecognizer tapGesture = new TapGestureRecognizer();
                // The command is bound through the page found in parentValues, not the row,
                // because the row's BindingContext is the area item. If no AddSamplePage is found,
                // the source is null and a tap runs nothing.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.SelectedAreaCommand", source: parentValues.OfType<AddSamplePage>().FirstOrDefault()));
                // The parameter is the grid itself, so the command receives the tapped view and
                // must read the area from its BindingContext.
                tapGesture.CommandParameter = headingGrid;
                headingGrid.GestureRecognizers.Add(tapGesture);

                // Label within the grid (AreaName)
                Label areaNameLabel = new Label();
                areaNameLabel.SetValue(Grid.ColumnProperty, 1);
                areaNameLabel.SetBinding(Label.TextProperty, new Binding("AreaName"));
                areaNameLabel.FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("Small");
                areaNameLabel.TextColor = (Color)Application.Current.Resources["black"];
                areaNameLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);

                headingGrid.Children.Add(areaNameLabel);

                // ViewCell
                ViewCell viewCell = new ViewCell
                {
                    View = headingGrid
                };
                return viewCell;
            }
        }

        private sealed partial class TemplateScope
        {
            internal object[] parentValues;
            internal AddSamplePage root;

            public TemplateScope()
            {
            }
        }
    }
}
