/*
 * Builds in code the 60-unit-high horizontal bar for a paused day: a bold elapsed-time caption,
 * the elapsed time, and a restart button. LoadDataTemplate first finds the element named
 * "dayRegistrationBar" among parentValues. Every binding uses that element as its source, so the
 * texts, the elapsed time and the button command all come from its BindingContext.
 */
using Xamarin.Forms;

namespace StaffApp.Core.Views
{
	public partial class PlanningList : ContentView
	{
		private sealed partial class DayPausedTemplateLoader
		{
			internal object[] parentValues;
			internal PlanningList root;

			internal object LoadDataTemplate()
			{
				// Null when parentValues is null or no parent finds the name; the bindings below
				// are still created with this value as their source.
				var dayRegistrationBar = FindDayRegistrationBar();

				var stackLayout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Padding = new Thickness(0.0),
					Spacing = 0.0,
					HeightRequest = 60.0
				};

				// This label has no text; its fixed 18-unit width only indents the row from the
				// left edge.
				var spacerLabel = new Label();
				spacerLabel.SetDynamicResource(VisualElement.StyleProperty, "TimeInfoStyle");
				spacerLabel.WidthRequest = 18.0;
				stackLayout.Children.Add(spacerLabel);

				var captionLabel = new Label();
				captionLabel.SetDynamicResource(VisualElement.StyleProperty, "TimeInfoStyle");
				captionLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.Localizations[Planning_Elapsed_Time]", source: dayRegistrationBar));
				captionLabel.FontAttributes = FontAttributes.Bold;
				stackLayout.Children.Add(captionLabel);

				var separatorLabel = new Label();
				separatorLabel.SetDynamicResource(VisualElement.StyleProperty, "TimeInfoStyle");
				separatorLabel.Text = ": ";
				separatorLabel.FontAttributes = FontAttributes.Bold;
				stackLayout.Children.Add(separatorLabel);

				var elapsedTimeLabel = new Label();
				elapsedTimeLabel.SetDynamicResource(VisualElement.StyleProperty, "TimeInfoStyle");
				elapsedTimeLabel.SetBinding(Label.TextProperty, new Binding("BindingContext.DayTimeRegistrationViewModel.TimeManager.FormattedElapsedTime", source: dayRegistrationBar));
				// FillAndExpand lets this label take the leftover width, which pushes the 85-unit
				// restart button to the right end.
				elapsedTimeLabel.HorizontalOptions = LayoutOptions.FillAndExpand;
				stackLayout.Children.Add(elapsedTimeLabel);

				var restartButton = new Button();
				restartButton.SetDynamicResource(VisualElement.StyleProperty, "ActionButtonStyle");
				restartButton.SetBinding(Button.TextProperty, new Binding("BindingContext.Localizations[Planning_Restart_Button]", source: dayRegistrationBar));
				restartButton.BackgroundColor = new Color(0.0, 0.5882353186607361, 0.5333333611488342, 1.0);
				restartButton.SetBinding(Button.CommandProperty, new Binding("BindingContext.DayTimeRegistrationViewModel.ResumeRegistrationCommand", source: dayRegistrationBar));
				restartButton.WidthRequest = 85.0;
				stackLayout.Children.Add(restartButton);

				return stackLayout;
			}

			private object FindDayRegistrationBar()
			{
				if (parentValues == null)
				{
					return null;
				}

				// Parents are searched in array order, and the first non-null match wins. Entries
				// that are not Elements are skipped.
				foreach (var parent in parentValues)
				{
					if (parent is Element element)
					{
						var found = element.FindByName<object>("dayRegistrationBar");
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
