/*
 * An Entry whose placeholder is replaced with translated text when a positive TranslationId is
 * set. A change to TranslationId or Placeholder calls UpdatePlaceholder, which looks up the id
 * with the last placeholder as the fallback. The bindable image settings (name, side, width and
 * height, each 22 by default) are only stored by this class.
 */
using Com.Sage.AllaRix.Reusable.Localization;
using Xamarin.Forms;

namespace Com.Sage.AllaRix.Reusable.XamarinExtentions
{
    public class AutoTranslationEntry : Entry
    {
        private string defaultPlaceHolder;
        /// <summary>
        /// The default of -1 disables translation, because only ids above zero are looked up.
        /// </summary>
        public static readonly BindableProperty TranslationIdProperty = BindableProperty.Create(nameof(TranslationId), typeof(int), typeof(int),  -1, BindingMode.TwoWay, null, null, null, null, null);
        public static readonly BindableProperty ImageProperty = BindableProperty.Create(nameof(Image), typeof(string), typeof(string), string.Empty, BindingMode.TwoWay, null, null, null, null, null);
        public static readonly BindableProperty ImageAlignmentProperty = BindableProperty.Create(nameof(ImageAlignment), typeof(ImageAlignment), typeof(ImageAlignment), ImageAlignment.Left, BindingMode.TwoWay, null, null, null, null, null);
        public static readonly BindableProperty ImageWidthProperty = BindableProperty.Create(nameof(ImageWidth), typeof(int), typeof(int), 22, BindingMode.TwoWay, null, null, null, null, null);
        public static readonly BindableProperty ImageHeightProperty = BindableProperty.Create(nameof(ImageHeight), typeof(int), typeof(int), 22, BindingMode.TwoWay, null, null, null, null, null);

        public string Image
        {
            get { return (string)base.GetValue(ImageProperty); }
            set { base.SetValue(ImageProperty, value); }
        }
        public ImageAlignment ImageAlignment
        {
            get { return (ImageAlignment)base.GetValue(ImageAlignmentProperty); }
            set { base.SetValue(ImageAlignmentProperty, value); }
        }

        public int TranslationId
        {
            get { return (int)base.GetValue(TranslationIdProperty); }
            set { base.SetValue(TranslationIdProperty, value); }
        }

        public int ImageWidth
        {
            get { return (int)base.GetValue(ImageWidthProperty); }
            set { base.SetValue(ImageWidthProperty, value); }
        }

        public int ImageHeight
        {
            get { return (int)base.GetValue(ImageHeightProperty); }
            set { base.SetValue(ImageHeightProperty, value); }
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                case nameof(TranslationId):
                    UpdatePlaceholder();
                    break;
               case nameof(Placeholder):
                    // Every Placeholder change overwrites the stored default, including the
                    // translated text that UpdatePlaceholder writes back. The latest result
                    // therefore becomes the fallback for the next lookup.
                    defaultPlaceHolder = base.Placeholder;
                    UpdatePlaceholder();
                    break;
            }
        }

        private void UpdatePlaceholder()
        {
            // For ids of zero or below, the placeholder stays as set.
            if (TranslationId > 0)
            {
                base.Placeholder = Language.GetTextById(TranslationId, defaultPlaceHolder);
            }
        }
    }
    /// <summary>
    /// Selects which side of the entry the image belongs on.
    /// </summary>
    public enum ImageAlignment
    {
        Left = 0,
        Right = 1
    }
}
