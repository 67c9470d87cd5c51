/*
 * Builds, in code, the row template for a tablet page's list of HR absence requests. Each row is a
 * grid with a colored state bar, a column of labels and a column of indicator images, with a
 * separator underneath. Converters are looked up by key through parentValues before falling back
 * to the application resources. Bindings read ApprovalState and UnavailableReasonDescription, or
 * the whole item. Both parentValues and root must be set before LoadDataTemplate runs, because
 * every lookup walks parentValues.
 */
using Xamarin.Forms;

namespace StaffApp.Core.Views
{
    public partial class HrRequestsVacationTablet : ContentPage
    {
        private CollectionView HRMenuView;
        private Custom.NotificationBar NotificationBar;
        private StackLayout NoDataPane;
        private Grid absenceGrid;
        private Grid newAbsenceGrid;

        public HrRequestsVacationTablet()
        {
            // Builds the page from its XAML before any row template is loaded.
            InitializeComponent();
        }

        private sealed partial class HrRequestItemTemplateLoader
        {
            /// <summary>
            /// Searched in array order by both lookup helpers. The first match wins, and an empty
            /// array sends every resource lookup straight to the application dictionary.
            /// </summary>
            internal object[] parentValues;
            internal HrRequestsVacationTablet root;

            internal object LoadDataTemplate()
            {
                var colorConverter = (IValueConverter)FindResource("colorConverter");

                // The fixed height of 115 gives every row the same height, whatever its label
                // text.
                var grid = new Grid
                {
                    Margin = new Thickness(0),
                    ColumnSpacing = 0,
                    Padding = new Thickness(0),
                    RowSpacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HeightRequest = 115
                };
                // Column 0 is a fixed 6-unit strip for the state bar, column 1 takes all remaining
                // width for the details, and column 2 sizes to the indicator images. Row 0
                // stretches, while row 1 fits the 1-unit separator.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var stateBar = new BoxView
                {
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The same colorConverter also colors the state label text, so the bar and the
                // state text always get the same color for a given ApprovalState.
                stateBar.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("ApprovalState", BindingMode.OneWay, colorConverter));
                grid.Children.Add(stateBar, 0, 0);

                var details = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(10, 0, 0, 0),
                    Spacing = 0
                };

                var reasonLabel = new Label
                {
                    FontSize = 16,
                    FontAttributes = FontAttributes.Bold,
                    TextColor = Color.FromHex("#DE000000"),
                    Margin = new Thickness(0, 10, 0, 0)
                };
                reasonLabel.SetBinding(Label.TextProperty, "UnavailableReasonDescription");
                details.Children.Add(reasonLabel);

                var datesLabel = new Label
                {
                    FontSize = 14,
                    TextColor = Color.FromHex("#63000000"),
                    Margin = new Thickness(0, 10, 0, 0)
                };
                // The "." path hands the whole request object to dateConverter rather than a
                // single property, so that converter decides which fields make up the text.
                datesLabel.SetBinding(Label.TextProperty,
                    new Binding(".", converter: (IValueConverter)FindResource("dateConverter")));
                details.Children.Add(datesLabel);

                var stateLabel = new Label
                {
                    FontSize = 14,
                    Margin = new Thickness(0, 10, 0, 0)
                };
                // Besides ApprovalState, a Binding object aimed at the element named HRMenuView is
                // passed as the converter parameter. FindByName returns null when no parent holds
                // that name.
                stateLabel.SetBinding(Label.TextProperty,
                    new Binding("ApprovalState",
                        converter: (IValueConverter)FindResource("localizationConverter"),
                        converterParameter: new Binding(".", source: FindByName("HRMenuView"))));
                stateLabel.SetBinding(Label.TextColorProperty,
                    new Binding("ApprovalState", BindingMode.OneWay, colorConverter));
                details.Children.Add(stateLabel);

                // This empty, transparent label expands to absorb leftover vertical space, which
                // keeps the three text labels packed at the top of the row.
                details.Children.Add(new Label
                {
                    BackgroundColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                });
                grid.Children.Add(details, 1, 0);

                var indicators = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 2, 16, 0),
                    Orientation = StackOrientation.Horizontal
                };
                // The sync-problem image starts hidden, and nothing in this template binds its
                // visibility.
                indicators.Children.Add(new ContentView
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    IsVisible = false,
                    Margin = new Thickness(0, 0, 12, 0),
                    Content = new Image
                    {
                        Source = "SyncProblem2.png",
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        IsOpaque = true,
                        WidthRequest = 12
                    }
                });
                indicators.Children.Add(new ContentView
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Content = new Image
                    {
                        Source = "ArrowLeft.png",
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center,
                        IsOpaque = true,
                        WidthRequest = 10
                    }
                });
                grid.Children.Add(indicators, 2, 0);

                var separator = new BoxView
                {
                    HeightRequest = 1,
                    BackgroundColor = Color.FromHex("#F7F7F7"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Margin = new Thickness(0)
                };
                // Spanning all 3 columns lets the separator run under the bar, the details and the
                // indicators alike.
                Grid.SetColumnSpan(separator, 3);
                grid.Children.Add(separator, 0, 1);

                return grid;
            }

            private object FindResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    // A parent counts only if it is a VisualElement whose Resources dictionary is
                    // non-null and contains the key. Other parents are skipped rather than causing
                    // an error.
                    if (parent is VisualElement element
                        && element.Resources != null
                        && element.Resources.TryGetValue(key, out var value))
                    {
                        return value;
                    }
                }
                // With no match among the parents, the application dictionary's indexer is used,
                // and it throws if the key is missing there too.
                return Application.Current.Resources[key];
            }

            private object FindByName(string name)
            {
                foreach (var parent in parentValues)
                {
                    if (parent is Element element)
                    {
                        // Each Element parent searches its own name scope. The loop stops at the
                        // first non-null result, so an earlier parent shadows a later one that
                        // uses the same name.
                        var found = element.FindByName<object>(name);
                        if (found != null)
                        {
                            return found;
                        }
                    }
                }
                return null;
            }
        }
    }
}
