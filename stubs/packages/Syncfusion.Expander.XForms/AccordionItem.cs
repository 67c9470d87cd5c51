// Stand-in for Syncfusion.XForms.Accordion.AccordionItem (not served by NuGet here).
// A header that is always shown and a content shown while the item is expanded; tapping the header
// expands or collapses it (through the accordion, which applies its ExpandMode).
using Xamarin.Forms;

namespace Syncfusion.XForms.Accordion
{
    public class AccordionItem : StackLayout
    {
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(AccordionItem), false, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((AccordionItem)b).Arrange());

        private View _header;
        private View _content;

        public AccordionItem()
        {
            Spacing = 0;
        }

        internal SfAccordion Accordion { get; set; }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public View Header
        {
            get => _header;
            set
            {
                _header = value;
                _header?.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Accordion?.Toggle(this)) });
                Arrange();
            }
        }

        public View Content
        {
            get => _content;
            set
            {
                _content = value;
                Arrange();
            }
        }

        private void Arrange()
        {
            Children.Clear();
            if (_header != null)
            {
                Children.Add(_header);
            }
            if (_content != null && IsExpanded)
            {
                Children.Add(_content);
            }
        }
    }
}
