/*
 * Renders AutoTranslationEntry on Android with an optional icon to the left or right of the text.
 * When a new element is first attached, OnElementChanged reads the element's image name and
 * alignment and calls GetDrawable. GetDrawable looks that name up among the app's drawable
 * resources and rescales the bitmap from the element's width and height.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using AndroidX.Core.Content;
using Android.Views;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using StaffApp.Droid;
[assembly: ExportRenderer(typeof(AutoTranslationEntry), typeof(CustomEntryRenderer))]

namespace StaffApp.Droid
{
    public class CustomEntryRenderer : EntryRenderer
    {
        AutoTranslationEntry element;
        public CustomEntryRenderer(Context context) : base(context)
        {
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            // Only the first attachment of an element configures the icon; replacing an element or
            // detaching it skips the setup.
            if (e.OldElement != null || e.NewElement == null)
                return;

            element = (AutoTranslationEntry)Element;
            var edit = Control as FormsEditText;
            if (!string.IsNullOrEmpty(element.Image))
            {
                // Any alignment other than Left or Right leaves the text without an icon, though
                // the padding below is still applied.
                switch (element.ImageAlignment)
                {
                    case ImageAlignment.Left:
                        edit.SetCompoundDrawablesWithIntrinsicBounds(GetDrawable(element.Image), null, null, null);
                        break;
                    case ImageAlignment.Right:
                        edit.SetCompoundDrawablesWithIntrinsicBounds(null, null, GetDrawable(element.Image), null);
                        break;
                    default:
                        break;
                }
            }
            edit.CompoundDrawablePadding = 25;
        }

        private BitmapDrawable GetDrawable(string imageEntryImage)
        {
            // The image name is resolved against the app's drawable resources, and the result is
            // cast to BitmapDrawable to reach its pixels.
            var resourceID = Resources.GetIdentifier(imageEntryImage, "drawable", this.Context.PackageName);
            var drawable = ContextCompat.GetDrawable(Context, resourceID);
            var bitmap = ((BitmapDrawable)drawable).Bitmap;
            // Each dimension is multiplied by 2.5 and converted to whole pixels: ImageWidth 20 and
            // ImageHeight 16 give a 50 by 40 bitmap, scaled with filtering.
            return new BitmapDrawable(Resources, Bitmap.CreateScaledBitmap(bitmap, System.Convert.ToInt32(element.ImageWidth * 2.5), System.Convert.ToInt32(element.ImageHeight * 2.5), true));
        }
    }
}
