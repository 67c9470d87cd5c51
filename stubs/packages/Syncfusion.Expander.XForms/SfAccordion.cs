// Stand-in for Syncfusion.XForms.Accordion.SfAccordion (not served by NuGet here).
// Its items one below the other; ExpandMode decides whether expanding one collapses the others and
// whether the last open one may close.
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.XForms.Accordion
{
    public class SfAccordion : ContentView
    {
        private readonly StackLayout _layout = new StackLayout { Spacing = 0 };

        public SfAccordion()
        {
            Items.CollectionChanged += (s, e) =>
            {
                _layout.Children.Clear();
                foreach (var item in Items)
                {
                    item.Accordion = this;
                    _layout.Children.Add(item);
                }
            };
            Content = _layout;
        }

        public ObservableCollection<AccordionItem> Items { get; } = new ObservableCollection<AccordionItem>();

        public ExpandMode ExpandMode { get; set; }

        /// <summary>
        /// AutoScrollPosition, DynamicSizeMode and AnimationDuration are only stored in this stub,
        /// so nothing scrolls, resizes or animates, unlike Syncfusion's accordion.
        /// </summary>
        public AutoScrollPosition AutoScrollPosition { get; set; }

        public DynamicSizeMode DynamicSizeMode { get; set; }

        public int AnimationDuration { get; set; }

        internal void Toggle(AccordionItem item)
        {
            var single = ExpandMode == ExpandMode.Single || ExpandMode == ExpandMode.SingleOrNone;
            var mayCloseAll = ExpandMode == ExpandMode.SingleOrNone || ExpandMode == ExpandMode.MultipleOrNone;
            if (item.IsExpanded)
            {
                if (mayCloseAll || Items.Count(i => i.IsExpanded) > 1)
                {
                    item.IsExpanded = false;
                }
                return;
            }
            if (single)
            {
                foreach (var other in Items.Where(i => i != item))
                {
                    other.IsExpanded = false;
                }
            }
            item.IsExpanded = true;
        }
    }
}
