/*
 * Holds the page's named map and panel fields, and the row builder that the opening-hours ListView
 * calls for each item in Store.OpeningHours. InitializeComponent sets the builder's fields and
 * hands LoadDataTemplate to the DataTemplate.
 */
namespace DrareVia.Pages
{
    using DrareVia.CustomControls;
    using DrareVia.Views.Custom;

    using Xamarin.Forms;

    public partial class LocatePage
    {
        /// <summary>
        /// InitializeComponent assigns this the CustomMap registered as "map", which fills the
        /// whole page.
        /// </summary>
        private CustomMap map;

        /// <summary>
        /// The PancakeView registered as "MyDraggableView": the bottom panel, 120 high, holding the
        /// flyout handle, the search bar and the store details.
        /// </summary>
        private PancakeView MyDraggableView;

        /// <summary>
        /// Builds one row of the opening-hours list: the day and its hours on the row's BGCol; a
        /// tap on the row goes to Hours_ItemTapped.
        /// </summary>
        private sealed class OpeningHoursTemplate
        {
            /// <summary>
            /// InitializeComponent fills this with the template, the list and each enclosing layout
            /// up to the page, innermost first.
            /// </summary>
            internal object[] parentValues;

            /// <summary>
            /// Must be set before the list builds any rows, because each row subscribes
            /// root.Hours_ItemTapped.
            /// </summary>
            internal LocatePage root;

            /// <summary>
            /// Runs each time the list needs a new row, so every row gets its own cell, grid and
            /// labels, and their bindings resolve against that row's item.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var viewCell = new ViewCell();
                viewCell.Tapped += root.Hours_ItemTapped;

                var grid = new Grid { Padding = new Thickness(0d) };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // Star widths split the row 40:60. On a row 300 wide, for example, the day gets
                // 120 and the hours get 180.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60, GridUnitType.Star) });

                var dayName = new Label
                {
                    FontFamily = "BeatriceSemibold",
                    Padding = new Thickness(2d, 5d, 2d, 5d),
                    TextColor = Color.Black,
                    HorizontalTextAlignment = TextAlignment.Start,
                    FontAttributes = FontAttributes.Bold,
                    FontSize = 16d
                };
                dayName.SetBinding(VisualElement.BackgroundColorProperty, "BGCol");
                dayName.SetBinding(Label.TextProperty, "DayName");
                // The font, size and colour set above are local values, so they outrank any
                // setters in this style.
                dayName.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");
                Grid.SetColumn(dayName, 0);
                grid.Children.Add(dayName);

                var displayHours = new Label
                {
                    FontFamily = "BeatriceSemibold",
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Padding = new Thickness(2d, 5d, 2d, 5d),
                    TextColor = Color.Black,
                    FontSize = 16d
                };
                displayHours.SetBinding(VisualElement.BackgroundColorProperty, "BGCol");
                displayHours.SetBinding(Label.TextProperty, "DisplayHours");
                displayHours.SetDynamicResource(VisualElement.StyleProperty, "ListItemTextStyle");
                Grid.SetColumn(displayHours, 1);
                grid.Children.Add(displayHours);

                viewCell.View = grid;
                return viewCell;
            }
        }
    }
}
