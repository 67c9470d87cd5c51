/*
 * Builds the item template for the important-documents list, where each row is one bold,
 * icon-bearing button showing the item's file name whose tap runs the container's download command
 * with that item.
 */
using System.ComponentModel;
using Xamarin.Forms;

namespace StaffApp.Core.Views
{
    public partial class PlanningDetail : ContentView, INotifyPropertyChanged
    {
        private DataTemplate CreateImportantDocumentTemplate()
        {
            // The factory runs once per list item, so each row gets its own layout and button.
            return new DataTemplate(() =>
            {
                StackLayout stackLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HorizontalOptions = LayoutOptions.Fill,
                    Spacing = 0,
                    Margin = new Thickness(0),
                    Padding = new Thickness(0)
                };

                Button button = new Button
                {
                    ImageSource = "document.png",
                    HorizontalOptions = LayoutOptions.Start,
                    BackgroundColor = Color.Transparent,
                    BorderColor = Color.Transparent,
                    TextColor = new Color(0, 0, 0, 0.38823530077934265),
                    FontSize = 14,
                    FontAttributes = FontAttributes.Bold,
                    Margin = new Thickness(0),
                    VerticalOptions = LayoutOptions.Center
                };
                button.SetBinding(Button.TextProperty, "Filename");
                // Inside the template the binding context is the document item, so the command is
                // read from the container's BindingContext instead.
                button.SetBinding(Button.CommandProperty, new Binding("BindingContext.DownloadDocumentCommand", source: ImportantDocuments_Container));
                // "." passes the whole item, telling the command which document to download.
                button.SetBinding(Button.CommandParameterProperty, new Binding("."));

                stackLayout.Children.Add(button);
                return stackLayout;
            });
        }
    }
}
