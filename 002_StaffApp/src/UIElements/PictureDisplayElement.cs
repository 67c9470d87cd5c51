/*
 * Shows a picture without letting the user change it, decoding it from a data-URI string set
 * through Value or taking it as raw bytes through PictureData. Image updates are posted to the
 * main thread, and the image keeps a height of 0 while nothing is shown. PictureModel copies the
 * element's state into an expense picture model.
 */
using System;
using System.IO;
using Xamarin.Forms;

namespace StaffApp.UIElements
{
    class PictureDisplayElement : DisplayElement
    {
        public string FileName { get; private set; }
        private string valueString;

        public override string Value
        {
            get => valueString;
            set
            {
                valueString = value;

                // A null or empty value clears the picture and collapses the image back to zero
                // height.
                if (string.IsNullOrEmpty(value))
                {
                    FileName = "";
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        image.HeightRequest = 0;
                        image.Source = null;
                    });
                }
                else
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        image.HeightRequest = 200;
                        // DeleteImageInfo strips the fixed "data:image/jpg;base64," prefix that
                        // PictureInputElement writes, so the value must begin with exactly that
                        // text.
                        image.Source = ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(DeleteImageInfo(value))));
                    });
                }
            }
        }

        /// <summary>
        /// Write-only and independent of Value: the bytes are shown, but neither Value nor FileName
        /// changes, so PictureModel does not carry them.
        /// </summary>
        public byte[] PictureData
        {
            set
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    image.HeightRequest = 200;
                    image.Source = ImageSource.FromStream(() => new MemoryStream(value));
                });
            }
        }

        protected readonly Xamarin.Forms.Image image;

        /// <summary>
        /// The image shows the picture; it takes no room until one is set.
        /// </summary>
        public PictureDisplayElement()
        {
            image = new Xamarin.Forms.Image { HeightRequest = 0 };
            elementLayout.Children.Add(image);
        }

        public override string LabelText {
            get;
            set;
        }

        private string DeleteImageInfo(string image)
        {
            return image.Substring("data:image/jpg;base64,".Length);
        }

        /// <summary>
        /// A new model is built on every read from the current property values.
        /// </summary>
        public Models.Expense.ExpensePictureItemEntryModel PictureModel => new Models.Expense.ExpensePictureItemEntryModel()
        {
            Type = GetType().ToString(),
            Name = Name,
            DefaultValue = DefaultValue,
            Value = Value,
            LabelText = LabelText,
        };
    }
}
