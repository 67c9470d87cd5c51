using System.Collections.Generic;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.UIElements
{
    /// <summary>
    /// A switch element that is used in GroupboxInput.
    /// <seealso cref="Switchbox"/>
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SwitchElement : GroupboxInputElement
    {
        /// <summary>
        /// The containing switchboxes.
        /// </summary>
        private List<Switchbox> switchboxes = null;

        /// <summary>
        /// The shown text label.
        /// </summary>
        public override string LabelText
        {
            get => label.Text;
            set => label.Text = value;
        }

        /// <summary>
        /// The content of just the switchboxes.
        /// </summary>
        public List<Switchbox> Switchboxes
        {
            get => switchboxes;
            set
            {
                // The current checked state, read through Value before the field is replaced, is
                // carried over onto the new list.
                switchboxes = ModifyCheckboxes(Value, value);
                // ItemsSource and HeightRequest are set on the main thread, so this setter may be
                // called from any thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    listView.ItemsSource = switchboxes;
                    // The list is sized to show every row without scrolling. For example, 4
                    // switchboxes at a RowHeight of 30 give 120.
                    listView.HeightRequest = value.Count * listView.RowHeight;
                });
            }
        }

        /// <summary>
        /// The value of all that is checked between all checkboxes.
        /// </summary>
        public override string Value
        {
            get => ComputeValue(switchboxes);
            set
            {
                // OldValue must be read before the field is replaced, because the Value getter
                // computes from the current switchboxes.
                OldValue = Value;
                switchboxes = ModifyCheckboxes(value, switchboxes);
                Device.BeginInvokeOnMainThread(() => listView.ItemsSource = switchboxes);
                // The caption is shown only while at least one value is present. An empty or null
                // value hides it.
                label.IsVisible = !string.IsNullOrEmpty(value);
            }
        }

        /// <summary>
        /// Standard Constructor.
        /// </summary>
        public SwitchElement()
        {
            InitializeComponent();
            label.Margin = new Thickness(5, 0, 0, 0);
            // On Android the markers and the list are pulled up with negative top margins. Other
            // platforms keep a plain left indent.
            if (Device.RuntimePlatform == Device.Android)
            {
                requiredMarker.Margin = new Thickness(5, -10, 0, 0);
                errorMarker.Margin = new Thickness(5, -10, 0, 0);
                listView.Margin = new Thickness(0, -15, 0, 0);
            }
            else
            {
                requiredMarker.Margin = new Thickness(5, 0, 0, 0);
                errorMarker.Margin = new Thickness(5, 0, 0, 0);
            }
        }
    }
}
