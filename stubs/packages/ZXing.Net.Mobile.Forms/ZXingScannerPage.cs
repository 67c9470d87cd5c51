// Stand-in for ZXing.Net.Mobile.Forms' ZXingScannerPage (not served by NuGet here). This machine has no
// camera: when the page appears (or "Scan" is tapped) the user is asked for the scanned text, or for the
// path of a PNG image of the code, which the served ZXing.Net decodes. A code found raises OnScanResult.
using System.IO;
using BigGustave;
using Xamarin.Forms;
using ZXing.Mobile;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingScannerPage : ContentPage
    {
        private readonly MobileBarcodeScanningOptions options;

        public ZXingScannerPage(MobileBarcodeScanningOptions options = null)
        {
            this.options = options ?? new MobileBarcodeScanningOptions();
            var scan = new Button { Text = "Scan" };
            scan.Clicked += (sender, args) => Scan();
            Content = new StackLayout { Children = { scan } };
        }

        public event ScanResultDelegate OnScanResult;

        public bool HasTorch { get; set; }

        public bool IsTorchOn { get; set; }

        public bool IsScanning { get; set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
            Scan();
        }

        private async void Scan()
        {
            var answer = await DisplayPromptAsync("Scan", "The scanned text, or the path of a PNG image of the code");
            if (answer == null || !IsScanning)
            {
                return;
            }
            var result = File.Exists(answer) ? Decode(answer) : new Result(answer, null, null, BarcodeFormat.QR_CODE);
            if (result == null)
            {
                await DisplayAlert("Scan", "No code found in " + answer, "OK");
                return;
            }
            OnScanResult?.Invoke(result);
        }

        private Result Decode(string path)
        {
            Png png;
            using (var stream = File.OpenRead(path))
            {
                png = Png.Open(stream);
            }
            var rgb = new byte[png.Width * png.Height * 3];
            for (var y = 0; y < png.Height; y++)
            {
                for (var x = 0; x < png.Width; x++)
                {
                    var pixel = png.GetPixel(x, y);
                    var at = (y * png.Width + x) * 3;
                    rgb[at] = pixel.R;
                    rgb[at + 1] = pixel.G;
                    rgb[at + 2] = pixel.B;
                }
            }
            var reader = new BarcodeReaderGeneric();
            reader.Options.TryHarder = options.TryHarder ?? false;
            reader.Options.PossibleFormats = options.PossibleFormats;
            return reader.Decode(new RGBLuminanceSource(rgb, png.Width, png.Height, RGBLuminanceSource.BitmapFormat.RGB24));
        }
    }
}
