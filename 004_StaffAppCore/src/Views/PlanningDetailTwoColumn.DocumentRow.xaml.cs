/*
 * Builds the template for each important-document entry: a horizontal row holding one borderless
 * button that shows the entry's Filename and, when tapped, runs the container's download command
 * with that entry as its parameter.
 */
using Xamarin.Forms;

namespace StaffApp.Core.Views
{
    public partial class PlanningDetailTwoColumn : ContentView
    {
        private DataTemplate CreateImportantDocumentTemplate()
        {
            return new DataTemplate(() =>
            {
                var documentLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Fill
                };

                var documentButton = new Button
                {
                    Image = (FileImageSource)"document.png",
                    HorizontalOptions = LayoutOptions.Start,
                    BackgroundColor = Color.Transparent,
                    BorderColor = Color.Transparent,
                    TextColor = new Color(0.0, 0.0, 0.0, 0.38823530077934265),
                    FontSize = 14,
                    FontAttributes = FontAttributes.Bold,
                    VerticalOptions = LayoutOptions.Center
                };
                documentButton.SetBinding(Button.TextProperty, new Binding("Filename"));
                // The item's own binding context is the document entry, so the command path is
                // resolved against ImportantDocuments_Container's BindingContext instead.
                documentButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.DownloadDocumentCommand", source: ImportantDocuments_Container));
                // The "." path passes the whole entry rather than only its file name.
                documentButton.SetBinding(Button.CommandParameterProperty, new Binding("."));

                documentLayout.Children.Add(documentButton);
                return documentLayout;
            });
        }
    }
}
