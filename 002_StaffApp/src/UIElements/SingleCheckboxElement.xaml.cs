/*
 * Checkbox input that keeps its state in a private Checkbox and copies its image and text into
 * checkboxImage and checkboxLabel on the main thread after each change. Tapping flips the state
 * and fires OnChangedAction only while enabled.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.UIElements
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SingleCheckboxElement : InputElement
	{
		public override string LabelText
		{
			get => checkbox.Text;
			set
			{
				checkbox.Text = value;
				Refresh();
			}
		}

		private readonly Checkbox checkbox = new Checkbox();

		public SingleCheckboxElement() => InitializeComponent();

		private void Toggle(object sender, EventArgs args)
		{
			if (IsEnabled)
			{
				checkbox.Toggled = !checkbox.Toggled;
				OnChangedAction?.Invoke();
			}

			Refresh();
		}

		private void Refresh()
		{
			Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
			{
				checkboxImage.Source = checkbox.ImageSource;
				checkboxLabel.Text = checkbox.Text;
			});
		}

		public override string Value
		{
			get => checkbox.Toggled ? "yes" : "no";
			set
			{
				// Any other string, including null or "Yes", leaves the box unchecked.
				checkbox.Toggled = "yes" == value;
				Refresh();
			}
		}

		protected override void UpdateErrorDisplay()
		{
			//Not used in this element
		}
	}
}
