/*
 * Shared base for inputs with a caption label, a required marker and an error marker that share
 * one slot in elementLayout. Required is stored as the marker's visibility. UpdateErrorDisplay
 * swaps the required marker for the error marker while ErrorAfterCheck holds, and swaps it back
 * otherwise. Each swap happens only if the marker being removed was present, so repeated calls add
 * no duplicates. Subclasses add label and requiredMarker to the layout themselves.
 */
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Localization;
using Xamarin.Forms;

namespace StaffApp.UIElements
{
	public abstract class StandardRequiredBehaviorInputElement : InputElement
	{
		protected string valueAfterCompletion;
		protected readonly Label label;
		protected readonly Label requiredMarker;
		protected readonly Label errorMarker;

		public override bool Required
		{
			get => requiredMarker.IsVisible;
			set => requiredMarker.IsVisible = value;
		}

		public StandardRequiredBehaviorInputElement()
		{
			valueAfterCompletion = null;
			label = new Label()
			{
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
			};
			requiredMarker = new Label()
			{
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
				Text = Language.GetTextById(11, "Pflichtfeld"),
				TextColor = App.PrimaryText,
				IsVisible = false
			};

			errorMarker = new Label()
			{
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
				TextColor = App.Error
			};

			// This calls the virtual Value getter before the subclass constructor has run.
			valueAfterCompletion = Value;

			label.Margin = new Thickness(5, 0, 0, 0);
			if (Device.RuntimePlatform == "Android")
			{
				requiredMarker.Margin = new Thickness(5, -10, 0, 0);
				errorMarker.Margin = new Thickness(5, -10, 0, 0);
			}
			else
			{
				requiredMarker.Margin = new Thickness(5, 0, 0, 0);
				errorMarker.Margin = new Thickness(5, 0, 0, 0);
			}

		}

		protected override void UpdateErrorDisplay()
		{
			if (ErrorAfterCheck)
			{
				errorMarker.Text = ErrorText;
				if (elementLayout.Children.Remove(requiredMarker))
				{
					elementLayout.Children.Add(errorMarker);
				}
			}
			else
			{
				if (elementLayout.Children.Remove(errorMarker))
				{
					elementLayout.Children.Add(requiredMarker);
				}
			}
		}
	}
}
