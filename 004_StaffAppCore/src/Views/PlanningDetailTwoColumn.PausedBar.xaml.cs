/*
 * Builds in code the 60-unit-high horizontal bar shown while registration is paused. It holds a
 * bold localized caption, a colon, the elapsed time and a teal button that resumes registration.
 * All texts and the command bind through the BindingContext of bottomButtonBar, so the bar follows
 * whatever view model that control carries.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views
{
	public partial class PlanningDetailTwoColumn : ContentView
	{
		private View LoadPausedBar()
		{
			var layout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Padding = new Thickness(0),
				Spacing = 0,
				HeightRequest = 60
			};

			// This label has no text and only sets a fixed width of 18, so it works as a left
			// indent.
			var spacerLabel = new Label
			{
				Style = GetStyle("TimeInfoStyle"),
				WidthRequest = 18
			};
			layout.Children.Add(spacerLabel);

			var captionLabel = new Label
			{
				Style = GetStyle("TimeInfoStyle"),
				FontAttributes = FontAttributes.Bold
			};
			captionLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.Localizations[Planning_Elapsed_Time]", source: bottomButtonBar));
			layout.Children.Add(captionLabel);

			var separatorLabel = new Label
			{
				Style = GetStyle("TimeInfoStyle"),
				Text = ": ",
				FontAttributes = FontAttributes.Bold
			};
			layout.Children.Add(separatorLabel);

			// FillAndExpand makes this label take the remaining width, which pushes the button to
			// the right edge.
			var elapsedTimeLabel = new Label
			{
				Style = GetStyle("TimeInfoStyle"),
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			elapsedTimeLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.TimeManager.FormattedElapsedTime", source: bottomButtonBar));
			layout.Children.Add(elapsedTimeLabel);

			var restartButton = new Button
			{
				BackgroundColor = Color.FromRgb(0, 150, 136),
				TextColor = Color.White,
				WidthRequest = 100,
				CornerRadius = 0,
				BorderWidth = 0,
				Margin = new Thickness(0),
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			restartButton.SetBinding(Button.TextProperty, new Binding("BindingContext.Localizations[Planning_Restart_Button]", source: bottomButtonBar));
			restartButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.ResumeRegistrationCommand", source: bottomButtonBar));
			layout.Children.Add(restartButton);

			return layout;
		}

		private Style GetStyle(string key)
		{
			object value;
			// The view's own resources are checked first, then the application's. A missing key,
			// or a value that is not a Style, gives null, and the label then keeps its default
			// look.
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value as Style;
			if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value as Style;
			return null;
		}
	}
}
