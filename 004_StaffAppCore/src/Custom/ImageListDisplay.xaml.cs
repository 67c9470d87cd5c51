/*
 * Shows a list of image source strings as images inside the ImageDisplay layout. Assigning
 * ItemsSource, directly or through a binding, fires a static change callback. That callback clears
 * the layout and adds one CachedImage per string, so the shown images follow the most recently
 * assigned list.
 */
using FFImageLoading.Forms;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Custom
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImageListDisplay : ContentView
    {
        /// <summary>
        /// A one-way binding with a null default; the change callback registered here is what
        /// rebuilds the images.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create("ItemsSource", typeof(List<string>), typeof(ImageListDisplay), null, BindingMode.OneWay, null, ItemsSourcePropertyChangedInitializer, null);

        public List<string> ItemsSource
        {
            get { return (List<string>)GetValue(ItemsSourceProperty); }
            set
            {
                // Assigning the same or an equal list returns early, so no rebuild happens.
                if (Equals(ItemsSource, value))
                {
                    return;
                }

                this.SetValue(ItemsSourceProperty, value);
                this.OnPropertyChanged(nameof(ItemsSource));
            }
        }

        /// <summary>
        /// Reads control.ItemsSource instead of newvalue; both hold the new list because the
        /// callback runs after the value is stored.
        /// </summary>
        private static void ItemsSourcePropertyChangedInitializer(BindableObject bindable, object oldvalue, object newvalue)
        {
            if (!(bindable is ImageListDisplay control))
                return;

            // Clearing first stops old images from piling up when a new list arrives; a null list
            // leaves the view empty.
            control.ImageDisplay.Children.Clear();

            if (control.ItemsSource != null)
            {
                foreach (var item in control.ItemsSource)
                {
                    // Each string is converted implicitly to an image source. For example, three
                    // paths give three images in list order.
                    var image = new CachedImage
                    {
                        Source = item
                    };

                    control.ImageDisplay.Children.Add(image);
                }
            }
        }

        public ImageListDisplay()
        {
            InitializeComponent();
        }
    }
}
