/*
 * Offers a button that, after camera permission is granted, opens a ZXing scanner page limited to
 * QR codes. The scanned text is not stored: the Value setter forwards any non-empty text to
 * OnValueChanged subscribers, and the getter always returns an empty string. A fixed note is added
 * under the button only while the current date is before showUntil.
 */
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using ZXing;
using ZXing.Net.Mobile.Forms;
using ZXing.QrCode.Internal;

namespace StaffApp.UIElements
{
    public class QrCodeInputElement : InputElement
    {
        /// <summary>
        /// The note below the button is added only if the device clock is before this date when the
        /// element is built.
        /// </summary>
        private readonly DateTime showUntil = new DateTime(2021, 12, 31);
        protected string photoStringAfterCompletion = null;

        protected readonly Xamarin.Forms.Button button;
        protected readonly Xamarin.Forms.Label requiredMarker;
        private readonly AutoTranslationLabel note;

        public event Action<string> OnValueChanged;
        /// <summary>
        /// Reading always gives "", and setting null or "" raises nothing, so a null scan result
        /// never reaches subscribers.
        /// </summary>
        public override string Value { get => ""; 
            set {
                if (!String.IsNullOrEmpty(value))
                {
                    OnValueChanged?.Invoke(value);
                }
            }
        }


        /// <summary>
        /// The label is the button's caption, which the constructor sets.
        /// </summary>
        public override string LabelText
        {
            get => button.Text;
            set => button.Text = value;
        }

        public override bool Required
        {
            get => requiredMarker.IsVisible;
            set => requiredMarker.IsVisible = value;
        }


        public QrCodeInputElement()
        {
            button = new Xamarin.Forms.Button()
            {
                WidthRequest = 5000,
                FontSize = Xamarin.Forms.Device.GetNamedSize(NamedSize.Medium, typeof(Xamarin.Forms.Button)),
                HorizontalOptions = Xamarin.Forms.LayoutOptions.Center,
                BackgroundColor = App.Action,
                BorderWidth = 3d,
                TextColor = App.ButtonText,
                Padding = new Thickness(0, 5, 0, 5),
            };

            requiredMarker = new Xamarin.Forms.Label()
            {
                FontSize = Xamarin.Forms.Device.GetNamedSize(NamedSize.Micro, typeof(Xamarin.Forms.Label)),
                Text = Language.GetTextById(011, "Pflichtfeld"),
                TextColor = App.PrimaryText,
                IsVisible = false
            };
            note = new AutoTranslationLabel()
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Margin = new Thickness(5, 0, 0, 0),
                TextColor = App.AccentedText,
                TextId = 366,
                Text = "Die Auswirkung der Senkung des Umsatzsteuersatzes auf 5% bis Ende 2021 auf Registrierkassen ist nicht einheitlich geregelt. Der Scan von QR-Codes funktioniert in dieser Zeit daher unter Umständen nicht wie gewohnt."
            };
            LabelText = Language.GetTextById(155, "QR Code scannen");
            // The expense pages read the name of every element they show (UpdateSum).
            Name = "qrcode";
            button.Clicked += OpenQRScanner;
            elementLayout.Children.Add(button);
            if (DateTime.Now < showUntil)
            {
                elementLayout.Children.Add(note);
            }
            elementLayout.Children.Add(requiredMarker);
            // On Android, a negative top margin pulls the required marker 10 units up toward the
            // button.
            if (Device.RuntimePlatform == Device.Android)
            {
                requiredMarker.Margin = new Thickness(0, -10, 0, 0);
            }

        }

        protected override void UpdateErrorDisplay()
        {
            button.BorderColor = ErrorAfterCheck ? App.Error : App.PictureOk;
        }

        /// <summary>
        /// If the camera permission is neither granted nor given on request, the handler returns
        /// without opening the scanner.
        /// </summary>
        private async void OpenQRScanner(object sender, EventArgs e)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync<CameraPermission>();
            if (status != PermissionStatus.Granted)
            {
                var ret = await CrossPermissions.Current.RequestPermissionAsync<CameraPermission>();
                if (ret != PermissionStatus.Granted)
                {
                    return;
                }
            }
            List<BarcodeFormat> possibleFormats = new List<BarcodeFormat>() { BarcodeFormat.QR_CODE };
            // The scanner accepts only QR codes, uses TryHarder decoding and starts with the torch
            // on.
            ZXingScannerPage page = new ZXingScannerPage(options: new ZXing.Mobile.MobileBarcodeScanningOptions { TryHarder = true, PossibleFormats = possibleFormats }) { HasTorch = true, IsTorchOn = true };
            page.OnScanResult += (result) =>
            {
                // Scanning stops first so the page does not keep scanning while this result is
                // handled.
                page.IsScanning = false;
                Value = result?.Text;

                Device.BeginInvokeOnMainThread(async () =>
                {
                    // Pops only while the current page of the Board's detail NavigationPage is
                    // still the scanner, so no other page is popped if the scanner has already
                    // left.
                    if (Application.Current.MainPage is Board board && board.Detail is NavigationPage navigationPage && navigationPage.CurrentPage is ZXingScannerPage)
                        {
                            await Navigation.PopAsync();
                        }
                    });
            };
            await Navigation.PushAsync(page);
        }
    }
}
