// Stand-in for Plugin.Fingerprint (not served by NuGet here): the fingerprint or face sensor of a phone.
// This machine has no sensor, so the default answers "not available"; a test or the Host may set another.
using System.Threading;
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        public static IFingerprint Current { get; set; } = new NoSensorFingerprint();

        private class NoSensorFingerprint : IFingerprint
        {
            public Task<bool> IsAvailableAsync(bool allowAlternativeAuthentication = false) => Task.FromResult(false);

            public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig, CancellationToken cancellationToken = default)
                => Task.FromResult(new FingerprintAuthenticationResult { Status = FingerprintAuthenticationResultStatus.NotAvailable });
        }
    }
}
