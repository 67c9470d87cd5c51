/*
 * Builds, in code, the row view for one product: a circular cached picture, a bold name label, an
 * attachment button and a transparent spacer laid out side by side. Each control binds to
 * properties of the row's own binding context, while styles, the image converter and the download
 * command come from outside the row through two lookup helpers. FindResource searches the resource
 * dictionaries of the elements in parentValues before the application's resources; FindReference
 * searches those elements for a named element.
 */
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.Forms;

namespace StaffApp.Core.Views
{
    public partial class PlanningDetail : ContentView
    {
        /// <summary>
        /// Builds a product row: picture, name and attachment button.
        /// </summary>
        private sealed partial class ProductTemplate
        {
            internal object LoadDataTemplate()
            {
                var productLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.FillAndExpand
                };

                var productImage = new CachedImage
                {
                    ErrorPlaceholder = ImageSource.FromFile("material.png"),
                    WidthRequest = 42d,
                    HeightRequest = 42d,
                    DownsampleToViewSize = true,
                    HorizontalOptions = LayoutOptions.Start
                };
                // When the converter key is not found, FindResource returns null and the binding
                // passes Image through unconverted; a failed load shows ErrorPlaceholder instead.
                productImage.SetBinding(CachedImage.SourceProperty, new Binding("Image", converter: FindResource("materialImageConverter") as IValueConverter));
                // Crops the downsampled 42 by 42 picture to a circle.
                productImage.Transformations.Add(new CircleTransformation());
                productLayout.Children.Add(productImage);

                var nameLabel = new Label
                {
                    Style = FindResource("ContentBoldStyle") as Style
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));
                productLayout.Children.Add(nameLabel);

                var attachmentButton = new Button
                {
                    ImageSource = ImageSource.FromFile("Attachment.png"),
                    WidthRequest = 20d,
                    HorizontalOptions = LayoutOptions.End,
                    BackgroundColor = Color.Transparent,
                    BorderColor = Color.Transparent
                };
                // The button appears only for items whose HasAttachments is true.
                attachmentButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasAttachments"));
                // The command belongs to the container's view model rather than the row item, so
                // the binding reads BindingContext from the element named Products_Container.
                attachmentButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.DownloadDocumentCommand", source: FindReference("Products_Container")));
                // The path "." passes the row item itself to the command.
                attachmentButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
                productLayout.Children.Add(attachmentButton);

                // Keeps a 10-unit gap after the button and requests a 50-unit height, which the
                // horizontal row has to make room for.
                var spacer = new BoxView
                {
                    WidthRequest = 10d,
                    HeightRequest = 50d,
                    HorizontalOptions = LayoutOptions.End,
                    BackgroundColor = Color.Transparent
                };
                productLayout.Children.Add(spacer);

                return productLayout;
            }

            /// <summary>
            /// Returns the first match in parentValues order, so an earlier parent's key shadows
            /// later parents and the application; null when parentValues is null or no dictionary
            /// holds the key.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                        {
                            return value;
                        }
                    }
                }

                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var applicationValue))
                {
                    return applicationValue;
                }

                return null;
            }

            private object FindReference(string name)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        if (parent is Element element)
                        {
                            // The first element whose name scope resolves the name wins.
                            var found = element.FindByName<object>(name);
                            if (found != null)
                            {
                                return found;
                            }
                        }
                    }
                }

                return null;
            }
        }
    }
}
