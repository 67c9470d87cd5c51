/*
 * Builds the product-list row template in code and resolves its converter and style by key,
 * searching this view, then its ancestors, then the application resources.
 */
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PlanningDetailTwoColumn : ContentView
	{
		private DataTemplate CreateProductItemTemplate()
		{
			// The factory runs once for each row created, so the resource lookups happen at that
			// point rather than when the template itself is made.
			return new DataTemplate(() =>
			{
				var container = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					HorizontalOptions = LayoutOptions.FillAndExpand
				};

				var image = new CachedImage
				{
					ErrorPlaceholder = "material.png",
					WidthRequest = 42d,
					HeightRequest = 42d,
					DownsampleToViewSize = true,
					HorizontalOptions = LayoutOptions.Start
				};
				image.SetBinding(CachedImage.SourceProperty, new Binding("Image", converter: (IValueConverter)FindResource("materialImageConverter")));
				image.Transformations.Add(new CircleTransformation());
				container.Children.Add(image);

				var nameLabel = new Label();
				nameLabel.SetBinding(Label.TextProperty, "Name");
				nameLabel.Style = (Style)FindResource("ContentBoldStyle");
				container.Children.Add(nameLabel);

				var attachmentButton = new Button
				{
					Image = "Attachment.png",
					WidthRequest = 20d,
					HorizontalOptions = LayoutOptions.End,
					BackgroundColor = Color.Transparent,
					BorderColor = Color.Transparent
				};
				attachmentButton.SetBinding(VisualElement.IsVisibleProperty, "HasAttachments");
				// A row's BindingContext is the product, so the command is taken from the view
				// model behind Products_Container instead.
				attachmentButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.DownloadDocumentCommand", source: Products_Container));
				// "." passes the product itself as the command parameter.
				attachmentButton.SetBinding(Button.CommandParameterProperty, new Binding("."));
				container.Children.Add(attachmentButton);

				var spacer = new BoxView
				{
					WidthRequest = 10d,
					HeightRequest = 50d,
					HorizontalOptions = LayoutOptions.End,
					BackgroundColor = Color.Transparent
				};
				container.Children.Add(spacer);

				return container;
			});
		}

		private object FindResource(string key)
		{
			Element element = this;
			while (element != null)
			{
				// The nearest element that defines the key wins, shadowing any definition further
				// up or at application level.
				if (element is VisualElement visual && visual.Resources != null && visual.Resources.TryGetValue(key, out var value))
				{
					return value;
				}
				element = element.Parent;
			}

			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
			{
				return appValue;
			}

			// Returned when no level defines the key, so the casts in the template then yield
			// null.
			return null;
		}
	}
}
