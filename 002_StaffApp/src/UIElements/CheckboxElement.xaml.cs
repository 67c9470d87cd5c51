/*
 * Shows a labelled group of tappable checkbox rows, each an image beside a text, and exposes their
 * combined state as a string Value. The Checkboxes and Value setters both pass the current string
 * and list through ModifyCheckboxes, store the result in the checkboxes field, and then rebuild
 * the visual stack from it. Value reads back through ComputeValue over that same field. A tap
 * flips Toggled on an enabled checkbox and rebuilds the stack. The required marker and the error
 * marker take turns in requiredLayout, and UpdateErrorDisplay swaps them.
 */
using StaffApp.Models;
using Xamarin.Forms.Xaml;

namespace StaffApp.UIElements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CheckboxElement : GroupboxInputElement
	{
        /// <summary>
        /// Holds the list the rows were last built from; both setters replace it, and Value is
        /// computed from it.
        /// </summary>
        protected System.Collections.Generic.List<Checkbox> checkboxes;

		public override string LabelText 
        {
            get => label.Text;
            set
            {
                label.Text = value;
                // An empty or null text hides the label instead of showing an empty one.
                label.IsVisible = !string.IsNullOrEmpty(value);
            }
        }

        public System.Collections.Generic.List<Checkbox> Checkboxes
        {
            get => checkboxes;

            set 
            {
                // The current Value, still computed from the old list, is passed along with the
                // new list, so the previous selection reaches ModifyCheckboxes.
                checkboxes = this.ModifyCheckboxes(Value, value);
                RefreshCheckboxStack(checkboxes);
            }
        }

        private void RefreshCheckboxStack(System.Collections.Generic.List<Checkbox> checkboxes) 
        {
            // Children are changed on the main thread, so the rebuild is queued there and may run
            // after the setter returns; each call clears and recreates every row rather than
            // updating one.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() => 
            {
                checkboxStack.Children.Clear();

                foreach (var checkbox in checkboxes) 
                {
                    var image = new Xamarin.Forms.Image() {
                        Aspect = Xamarin.Forms.Aspect.AspectFit,
                        HeightRequest = 36,
                        HorizontalOptions = Xamarin.Forms.LayoutOptions.Start,
                        Margin = new Xamarin.Forms.Thickness(0),
                        Source = checkbox.ImageSource
                    };
                    var label = new Xamarin.Forms.Label
                    {
                        Text = checkbox.Text,
                        FontSize = Xamarin.Forms.Device.GetNamedSize(Xamarin.Forms.NamedSize.Medium, typeof(Xamarin.Forms.Label)),
                        TextColor = Com.Sage.AllaRix.Reusable.AppCommons.App.AccentedText,
                        VerticalOptions = Xamarin.Forms.LayoutOptions.Center,
                        HorizontalOptions = Xamarin.Forms.LayoutOptions.StartAndExpand,
                        Margin = new Xamarin.Forms.Thickness(10, 0, 0, 0)
                    };

                    Xamarin.Forms.StackLayout checkboxRow = new Xamarin.Forms.StackLayout {
                        Orientation = Xamarin.Forms.StackOrientation.Horizontal
                    };

                    checkboxRow.Children.Add(image);
                    checkboxRow.Children.Add(label);

                    var gestureRecognizer = new Xamarin.Forms.TapGestureRecognizer();
                    
                    // The handler captures this row's checkbox and the list passed in, and a
                    // disabled checkbox ignores taps. After the toggle the whole stack is rebuilt
                    // so the row is drawn again from the checkbox, and Check runs again only while
                    // ErrorAfterCheck is set.
                    gestureRecognizer.Tapped += (s, e) => 
                    {
                        if (checkbox.IsEnabled)
                        {
                            checkbox.Toggled = !checkbox.Toggled;
                            RefreshCheckboxStack(checkboxes);
                            if (ErrorAfterCheck)
                            {
                                Check();
                            }
                        }
                    };

                    checkboxRow.GestureRecognizers.Add(gestureRecognizer);
                    checkboxStack.Children.Add(checkboxRow);
                }
            });
        }

        public override string Value 
        {
            get => this.ComputeValue(checkboxes);
            set 
            {
                // OldValue takes the string from before the change, so it must be read before the
                // field is replaced.
                OldValue = Value;
                checkboxes = this.ModifyCheckboxes(value, checkboxes);
                RefreshCheckboxStack(checkboxes);
            }
        }

		public CheckboxElement()
		{
            InitializeComponent();

            label.Margin = new Xamarin.Forms.Thickness(5, 0, 0, 0);
            // Android gets a negative top margin on both markers; the checkbox stack margin is the
            // same on either branch.
            if (Xamarin.Forms.Device.RuntimePlatform == "Android") 
            {
                requiredMarker.Margin = new Xamarin.Forms.Thickness(5, -5, 0, 5);
                errorMarker.Margin = new Xamarin.Forms.Thickness(5, -5, 0, 5);
                checkboxStack.Margin = new Xamarin.Forms.Thickness(5, -10, 0, 0);
            }
            else 
            {
                requiredMarker.Margin = new Xamarin.Forms.Thickness(5, 0, 0, 5);
                errorMarker.Margin = new Xamarin.Forms.Thickness(5, 0, 0, 5);
                checkboxStack.Margin = new Xamarin.Forms.Thickness(5, -10, 0, 0);
            }

            // The required marker starts in requiredLayout; UpdateErrorDisplay later swaps it for
            // the error marker and back.
            requiredLayout.Children.Add(requiredMarker);
		}

        public override bool Required 
        {
            // Required is the marker's visibility, which keeps its value even while the error
            // marker has taken its place in the layout.
            get => requiredMarker.IsVisible;
            set => requiredMarker.IsVisible = value;
        }

        protected override void UpdateErrorDisplay() 
        {
            if (ErrorAfterCheck) 
            {
                errorMarker.Text = ErrorText;
                // Remove returns true only if the marker was present, so the swap happens once and
                // repeated calls only refresh the error text.
                if (requiredLayout.Children.Remove(requiredMarker))
                {
                    requiredLayout.Children.Add(errorMarker);
                }
            } 
            else 
            {
                if (requiredLayout.Children.Remove(errorMarker))
                {
                    requiredLayout.Children.Add(requiredMarker);
                }
            }
        }
    }
}
