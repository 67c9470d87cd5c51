/*
 * Builds in code the visual tree for one employee row: a three-column grid holding a circular
 * photo with the name, a phone icon and an attachment button. The photo, name, icon and button
 * visibility, and the command parameters bind to the row's own item. The call and download
 * commands instead bind through the BindingContext of the element named Employees_Container. Named
 * elements and resources are found by walking parentValues in order; resources fall back to
 * application-level resources.
 */
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Newtonsoft.Json;
using StaffApp.Core.Models;
using StaffApp.Core.Models.Employee;
using StaffApp.Core.Models.Event;
using StaffApp.Core.Models.Planning;
using StaffApp.Core.Utils;
using StaffApp.Core.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
    public partial class PlanningDetail : ContentView
    {
        private sealed partial class EmployeeTemplate
        {
            /// <summary>
            /// Each call builds a fresh view tree, so no controls are shared between rows.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid();
                // The star column takes whatever the two fixed columns leave; a 300-unit-wide row
                // gives 300 − 55 − 40 = 205 units to the photo and name.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(55) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });

                var employeeLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetColumn(employeeLayout, 0);

                var employeeImage = new CachedImage
                {
                    ErrorPlaceholder = "employee.png",
                    WidthRequest = 42d,
                    HeightRequest = 42d,
                    DownsampleToViewSize = true,
                    HorizontalOptions = LayoutOptions.Start
                };
                // The converter is looked up by key at build time; the image shows
                // ErrorPlaceholder when loading fails.
                employeeImage.SetBinding(CachedImage.SourceProperty,
                    new Binding("Image", converter: (IValueConverter)FindResource("employeeImageConverter")));
                // The circle transformation crops the downsampled 42×42 image into a round avatar.
                employeeImage.Transformations.Add(new CircleTransformation());
                employeeLayout.Children.Add(employeeImage);

                var nameLabel = new Label
                {
                    Style = (Style)FindResource("ContentBoldStyle"),
                    Margin = new Thickness(5d, 0d, 0d, 0d)
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                employeeLayout.Children.Add(nameLabel);

                grid.Children.Add(employeeLayout);

                // The container is resolved once and reused as the binding source for both row
                // commands.
                object employeesContainer = FindByName("Employees_Container");

                var phoneLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    Text = "\uF095",
                    FontSize = 20d,
                    TextColor = Color.FromRgb(59, 181, 234),
                    FontAttributes = FontAttributes.Bold
                };
                Grid.SetColumn(phoneLabel, 1);
                // The icon is hidden for items without a phone number, so its tap can only fire
                // when one is shown.
                phoneLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasPhoneNumber"));

                var callTap = new TapGestureRecognizer();
                // The row's BindingContext is the employee item, so the command comes from the
                // container's BindingContext, while the parameter comes from the item's
                // MobilePhoneNumber.
                callTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.CallEmployeeCommand", source: employeesContainer));
                callTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("MobilePhoneNumber"));
                phoneLabel.GestureRecognizers.Add(callTap);

                string iconFontFamily = null;
                // Font family names differ per platform; any other platform keeps FontFamily null,
                // the default font.
                if (Device.RuntimePlatform == Device.iOS)
                    iconFontFamily = "Font Awesome 5 Free";
                else if (Device.RuntimePlatform == Device.Android)
                    iconFontFamily = "Font Awesome 5 Free-Solid-900.otf#Font Awesome 5 Free Solid";
                phoneLabel.FontFamily = iconFontFamily;

                grid.Children.Add(phoneLabel);

                var attachmentButton = new Button
                {
                    ImageSource = "Attachment.png",
                    WidthRequest = 20d,
                    BackgroundColor = Color.Transparent,
                    BorderColor = Color.Transparent,
                    HorizontalOptions = LayoutOptions.Start
                };
                Grid.SetColumn(attachmentButton, 2);
                // The button only shows for items whose HasAttachments is true.
                attachmentButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasAttachments"));
                attachmentButton.SetBinding(Button.CommandProperty,
                    new Binding("BindingContext.DownloadDocumentCommand", source: employeesContainer));
                // "." passes the whole item, not a single property, to DownloadDocumentCommand.
                attachmentButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                grid.Children.Add(attachmentButton);

                // The grid is wrapped in a ContentView, which becomes the row's content.
                return new ContentView { Content = grid };
            }

            private object FindByName(string name)
            {
                // Scopes are checked in parentValues order; the first scope that resolves the name
                // wins.
                foreach (object parent in parentValues)
                {
                    if (parent is BindableObject bindable && NameScope.GetNameScope(bindable) is INameScope scope)
                    {
                        object found = scope.FindByName(name);
                        if (found != null)
                            return found;
                    }
                }
                // Returns null when no scope knows the name.
                return null;
            }

            private object FindResource(string key)
            {
                // The first parent whose Resources contain the key wins, so a closer definition
                // shadows later ones.
                foreach (object parent in parentValues)
                {
                    if (parent is VisualElement element && element.Resources != null
                        && element.Resources.TryGetValue(key, out object value))
                        return value;
                }

                // Application resources are consulted only after every parent misses.
                if (Application.Current?.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out object appValue))
                    return appValue;

                // A miss yields null; the casts at the call sites then produce a null converter or
                // style.
                return null;
            }
        }
    }
}
