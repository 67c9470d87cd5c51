// Stand-in for ZXing.Net.Mobile's MobileBarcodeScanningOptions (not served by NuGet here): how hard to look, and for which formats.
using System.Collections.Generic;
using ZXing;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool? TryHarder { get; set; }

        public List<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();
    }
}
