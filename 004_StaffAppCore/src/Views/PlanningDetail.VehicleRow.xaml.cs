/*
 * Builds in code the row template for a list of vehicles in the planning detail view, and looks up
 * styles and converters by key. Each row lays out, left to right, a round 42-unit thumbnail, the
 * bold vehicle name, an attachment button and a 10-unit transparent spacer. FindResource serves
 * the template's style and converter lookups.
 */
using System.ComponentModel;
using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.Forms;
namespace StaffApp.Core.Views{
	/// <summary>
	/// Interaction logic for PlanningDetail.xaml
	/// </summary>
	public partial class PlanningDetail : ContentView, INotifyPropertyChanged{
		private DataTemplate CreateVehiclesTemplate(){
			// The delegate runs once for each row created, so every row gets its own controls.
			DataTemplate vehiclesTemplate = new DataTemplate(delegate(){
				StackLayout stackLayout = new StackLayout();
				stackLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
				stackLayout.Orientation = StackOrientation.Horizontal;
				{
					CachedImage cachedImage = new CachedImage();
					// If the converter key is not found, FindResource returns null and the Image
					// value is bound without conversion.
					cachedImage.SetBinding(CachedImage.SourceProperty, new Binding("Image", converter: (IValueConverter)FindResource("vehicleImageConverter")));
					cachedImage.ErrorPlaceholder = ImageSource.FromFile("vehicle.png");
					cachedImage.WidthRequest = 42;
					cachedImage.HeightRequest = 42;
					cachedImage.DownsampleToViewSize = true;
					cachedImage.HorizontalOptions = LayoutOptions.Start;
					cachedImage.Transformations.Add(new CircleTransformation());
					stackLayout.Children.Add(cachedImage); }
				{
					Label label = new Label();
					label.SetBinding(Label.TextProperty, new Binding("Name"));
					label.Style = (Style)FindResource("ContentBoldStyle");
					stackLayout.Children.Add(label); }
				{
					Button button = new Button();
					button.ImageSource = "Attachment.png";
					button.WidthRequest = 20;
					button.HorizontalOptions = LayoutOptions.End;
					button.BackgroundColor = Color.Transparent;
					button.BorderColor = Color.Transparent;
					// The attachment button shows only for items whose HasAttachments is true.
					button.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasAttachments"));
					// The command is read from the Vehicles_Container element's binding context,
					// not the row's, because the row's context is the vehicle item; "." then
					// passes that item as the parameter.
					button.SetBinding(Button.CommandProperty, new Binding("BindingContext.DownloadDocumentCommand", source: this.FindByName<Element>("Vehicles_Container")));
					button.SetBinding(Button.CommandParameterProperty, new Binding("."));
					stackLayout.Children.Add(button); }
				{
					BoxView boxView = new BoxView();
					boxView.WidthRequest = 10;
					boxView.HeightRequest = 50;
					boxView.HorizontalOptions = LayoutOptions.End;
					boxView.BackgroundColor = Color.Transparent;
					stackLayout.Children.Add(boxView); }
				return stackLayout; });
			return vehiclesTemplate; }
		private object FindResource(string key){
			object value;
			// Keys in this view's resources win over application-level ones with the same key;
			// null comes back when neither dictionary holds the key.
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value;
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null; }
	}
}
