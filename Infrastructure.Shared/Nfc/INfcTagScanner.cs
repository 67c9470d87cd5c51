using System;

namespace Infrastructure.Shared.Nfc
{
    /// <summary>
    /// The device's NFC reader (implemented by each platform).
    /// </summary>
    public interface INfcTagScanner
    {
        bool IsNfcAvailable();

        /// <summary>
        /// Waits for a tag: onTagScanned gets its UUID, onError a localization key of the failure.
        /// </summary>
        void StartScanning(Action<string> onTagScanned, Action<string> onError);
    }
}
