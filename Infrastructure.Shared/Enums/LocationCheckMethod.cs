/*
 * Ways a location check can be required, including NFC with GPS when NFC is unavailable.
 */
namespace Infrastructure.Shared.Enums
{
    public enum LocationCheckMethod
    {
        None,
        NfcCheckRequired,
        GpsCheckRequired,
        NfcCheckRequiredThenGpsCheckRequiredIfNoNfcAvailable
    }
}
