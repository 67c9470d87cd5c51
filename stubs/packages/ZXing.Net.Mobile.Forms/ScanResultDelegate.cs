// Stand-in for ZXing.Net.Mobile.Forms' ScanResultDelegate (not served by NuGet here): the handler of a scanned code.
namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);
}
