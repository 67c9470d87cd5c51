/*
 * Custom radio-button list in which each string in ItemsSource becomes a horizontal row with a
 * check image and a label. Tapping a row checks it, unchecks every other row and records its text
 * as the selection. Replacing ItemsSource rebuilds all rows and clears the selection, which
 * callers read through FetchSelectedItem, not through a bindable property.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Custom
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RadioList : StackLayout
    {
        /// <summary>
        /// These image file names mark a row's state; the tap handler swaps a row's first child
        /// between them.
        /// </summary>
        private const string UNCHECKED = "radio_unchecked.png";
        private const string CHECKED = "radio_checked.png";

        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
            "ItemsSource",
            typeof(List<string>),
            typeof(RadioList),
            default(List<string>),
            propertyChanged: ItemsSourcePropertyChangedInitializer);

        public RadioList()
        {
            InitializeComponent();
        }

        public List<string> ItemsSource
        {
            get { return (List<string>)GetValue(ItemsSourceProperty); }
            set
            {
                if (Equals(ItemsSource, value))
                    return;

                SetValue(ItemsSourceProperty, value);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// An empty string means nothing is chosen; it is reset whenever the rows are rebuilt.
        /// </summary>
        private string selectedItem = "";

        private static void ItemsSourcePropertyChangedInitializer(BindableObject bindable, object oldValue, object newValue)
        {
            var self = bindable as RadioList;

            if (self == null)
                return;

            // This writes the value back through the setter. The Equals check there returns early
            // because the stored value already matches, so the callback does not run again.
            self.ItemsSource = (List<string>)newValue;

            self.Children.Clear();
            self.selectedItem = "";

            if (self.ItemsSource == null)
                return;

            foreach (var item in self.ItemsSource)
            {
                var container = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(0, 0, 0, 20)
                };

                container.Children.Add(new Image { Source = UNCHECKED, WidthRequest = 20, HeightRequest = 20 });
                container.Children.Add(new Label { Text = item });

                var tgr = new TapGestureRecognizer();
                tgr.Tapped += (s, e) => 
                {
                    // Every row is reset before the tapped one is checked. The casts rely on each
                    // child being a StackLayout whose first child is the Image, as built in this
                    // loop.
                    foreach (StackLayout child in self.Children)
                    {
                        ((Image)child.Children.First()).Source = UNCHECKED;
                    }

                    ((Image)container.Children.First()).Source = CHECKED;

                    // The item is captured for each iteration, so each row's handler records its
                    // own text.
                    self.selectedItem = item;
                };

                container.GestureRecognizers.Add(tgr);
                self.Children.Add(container);
            }
        }

        public string FetchSelectedItem() {
            return selectedItem;
        }
    }
}
