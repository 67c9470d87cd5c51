using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Com.Sage.AllaRix.Reusable.AppCommons;

namespace StaffApp.UIElements
{
    /// <summary>
    /// A display item that shows a text information with the desciption in a label and the text in an automatic sized field.
    /// Use <see cref="Value"/> this to display a string that gets translate with the language translation.
    /// Some data will not be translate and just be displayed. If so use <see cref="DisplayValue"/>
    /// When setting this you can set both values, <see cref="DisplayValue"/> will get priority.
    /// </summary>
    public class TextDisplayElement : DisplayElement
    {
        /// <summary>
        /// This label holds the text value.
        /// </summary>
        protected readonly Label fieldValue;

        /// <summary>
        /// The description label that also holds the error message.
        /// </summary>
        private readonly Label label;

        /// <summary>
        /// This is a string that does not need translation, an id will not be added and may be used only in this view's system.
        /// </summary>
        public override string DisplayValue
        {
            // This returns the stored string, not the label text, so it is current even before the
            // main-thread update has run.
            get => displayValue;
            set
            {
                displayValue = value;
                // The lambda reads the field when it runs, so a later set that happens before it
                // executes wins.
                Device.BeginInvokeOnMainThread(() => fieldValue.Text = displayValue);
            }
        }

        /// <summary>
        /// This is a string taht gets translated with the language translation. On Text id is stored and used to generate the translation.
        /// </summary>
        public override string Value
        {
            get => internalValue;
            set
            {
                internalValue = value;
                // DisplayValue has priority. Value only reaches the label while no display value
                // is set. Setting DisplayValue back to empty does not restore Value by itself.
                if (string.IsNullOrEmpty(displayValue))
                {
                    Device.BeginInvokeOnMainThread(() => fieldValue.Text = internalValue);
                }
            }
        }

        /// <summary>
        /// The text of the description label that also holds error messages.
        /// </summary>
        public override string LabelText
        {
            get => label.Text;
            set => label.Text = value;
        }

        /// <summary>
        /// The value that gets displayed.
        /// </summary>
        protected string displayValue;

        /// <summary>
        /// The value that gets displayed.
        /// </summary>
        protected string internalValue;

        /// <summary>
        /// Standard constructor. Build the gui.
        /// </summary>
        public TextDisplayElement()
        {
            // The oversized width lets the text take the full row. StartAndExpand keeps it left
            // aligned.
            fieldValue = new Label()
            {
                WidthRequest = 5000, //Breaks with this width. So it is unlimited in size.
                Margin = new Thickness(5, -5, 0, 0),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Entry)),
                TextColor = App.AccentedText,
                HorizontalOptions = LayoutOptions.StartAndExpand,
            };

            label = new Label() { FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)), TextColor = App.PrimaryText, Margin = new Thickness(5, 0, 0, 0)};

            // The order of adding places the description label above the value.
            elementLayout.Children.Add(label);
            elementLayout.Children.Add(fieldValue);
        }
    }
}
