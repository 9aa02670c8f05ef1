/*
 * Builds the add-sample page. The constructor gives each of four suggestion lists (site, building,
 * area, asset) a row template, then sets an AddSamplePageViewModel as binding context. Every row
 * is a three-column grid with a centered label in the middle column, bound to the item's name
 * property. A tap recognizer on the grid runs a Selected*Command, found through the page's
 * BindingContext, and passes the tapped grid as the parameter. Colors are looked up in the page's
 * resources first and then in the application's; the area template reads only the application's.
 */
using LIMS.Interfaces;
using LIMS.Models;
using LIMS.Services;
using LIMS.Utilities;
using LIMS.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;
using Eldavel.Mobile.Shared.Logging;

namespace LIMS.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AddSamplePage : ContentPage
	{
        public AddSamplePage()
        {
            // Any exception here is logged and swallowed, so a failure in InitializeComponent
            // leaves the page without its view model.
            try
            {
                InitializeComponent();

                // Each suggestion list gets its row template; the rows pass their Grid to the
                // view model's Selected*Command.
                lst_site.ItemTemplate = CreateSiteItemTemplate();
                // The building rows find their command source by the element name "AddSample" when
                // each row is built, while the site rows use the page directly.
                lst_building.ItemTemplate = CreateBuildingTemplate();
                // The area and asset templates are helper objects whose parentValues array holds
                // this page; they use it to reach the command source and resources.
                lst_area.ItemTemplate = new DataTemplate(new AreaCellTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
                lst_asset.ItemTemplate = new DataTemplate(new AssetCellTemplate { parentValues = new object[] { this } }.LoadDataTemplate);

                // Set after the templates are installed. The tap bindings have paths that start at
                // BindingContext, so they resolve the commands once this view model is assigned.
                BindingContext = new AddSamplePageViewModel();
            }
            catch (Exception ex)
            {
                Logger.LogException("AddSamplePage", "AddSamplePage", ex.Message, ex, ex.StackTrace);
            }
        }

        /// <summary>
        /// Site rows: the template lambda runs once per displayed item and builds a fresh grid,
        /// recognizer and label each time.
        /// </summary>
        private DataTemplate CreateSiteItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // The star widths 10/80/10 split the row width 10%, 80% and 10%, so column 1 holds
                // the text with side margins.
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
                // The source is the page rather than the cell because the cell's own
                // BindingContext is the site item, which does not have the command.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SelectedSiteCommand", source: this));
                // Passing the grid lets the command read the tapped item from the grid's
                // BindingContext.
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

        /// <summary>
        /// Page resources take priority. If the key is absent there, the application dictionary's
        /// indexer is used, and that throws when the key is missing too.
        /// </summary>
        private object GetStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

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

                var tapGesture = new TapGestureRecognizer { CommandParameter = glSub2 };
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.SelectedBuildingCommand", source: FindByName("AddSample")));
                glSub2.GestureRecognizers.Add(tapGesture);

                var buildingLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    TextColor = GetColorResource("black"),
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(buildingLabel, 1);
                buildingLabel.SetBinding(Label.TextProperty, "BuildingName");
                glSub2.Children.Add(buildingLabel);

                return new ViewCell { View = glSub2 };
            });
        }

        /// <summary>
        /// Same lookup order as GetStaticResource, but the result is cast to Color, so a resource
        /// of another type throws InvalidCastException.
        /// </summary>
        private Color GetColorResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
            {
                return (Color)value;
            }
            return (Color)Application.Current.Resources[key];
        }

        private sealed partial class AreaCellTemplate
        {
            internal object[] parentValues;

            /// <summary>
            /// Returns one ViewCell per item; white and black come only from application resources,
            /// so the indexer throws if either key is absent.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Grid for heading
                Grid headingGrid = new Grid { StyleId = "glSub4" };
                headingGrid.ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star)},
                    new ColumnDefinition { Width = new GridLength(80, GridUnitType.Star)},
                    new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star)}
                };
                headingGrid.BackgroundColor = (Color)Application.Current.Resources["white"];

                // Tap Gesture Recognizer for the grid
                TapGestureRecognizer tapGesture = new TapGestureRecognizer();
                // The source is the first AddSamplePage in parentValues, or null if the array has
                // none.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.SelectedAreaCommand", source: parentValues.OfType<AddSamplePage>().FirstOrDefault()));
                tapGesture.CommandParameter = headingGrid;
                headingGrid.GestureRecognizers.Add(tapGesture);

                // Label within the grid (AreaName)
                Label areaNameLabel = new Label();
                areaNameLabel.SetValue(Grid.ColumnProperty, 1);
                areaNameLabel.SetBinding(Label.TextProperty, new Binding("AreaName"));
                // FontSizeConverter turns the "Small" name into the platform's small font size,
                // the same value Device.GetNamedSize gives the other rows.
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

        private sealed partial class AssetCellTemplate
        {
            internal object[] parentValues;

            /// <summary>
            /// Asset rows give each cell its own NameScope so the grid can be found by name when
            /// the binding source and command parameter are resolved.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var viewCell = new ViewCell();
                var nameScope = new NameScope();
                NameScope.SetNameScope(viewCell, nameScope);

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
                ((INameScope)nameScope).RegisterName("glSub3", glSub3);
                // FindResource returns null for a missing key, and unboxing null into Color throws
                // here.
                glSub3.BackgroundColor = (Color)FindResource("white");

                var tapGesture = new TapGestureRecognizer();
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.SelectedAssetCommand", source: FindReference(nameScope, "AddSample")));
                // Resolves to glSub3 itself through the local scope, so the command receives the
                // tapped grid, as in the other templates.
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

            /// <summary>
            /// Checks each VisualElement in parentValues in array order, then the application
            /// resources, and returns the first match or null.
            /// </summary>
            private object FindResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources.TryGetValue(key, out var value))
                        return value;
                }

                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return appValue;

                return null;
            }

            /// <summary>
            /// The local scope is searched first, then the name scope attached to each
            /// BindableObject in parentValues. Objects without a scope are skipped, and null is
            /// returned when nothing matches.
            /// </summary>
            private object FindReference(INameScope localScope, string name)
            {
                var found = localScope.FindByName(name);
                if (found != null)
                    return found;

                foreach (var parent in parentValues)
                {
                    if (parent is BindableObject bindable)
                    {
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
