/*
 * Callbacks for NFC tag handling at start or stop: a scanned tag, a tag that fails with an error
 * and an optional code, registering a problem, and retrying a scan.
 */
using Infrastructure.Shared.Enums;
using System.Threading.Tasks;

namespace StaffApp.Core.ViewModels
{
    public interface INfcTagActions
    {
        Task TagScanned(string scanned, bool start);
        void TagNotWorking(bool start, string error, string code = "");
        Task RegisterProblem(LocationCheckRegistrationProblem problemCode);
        void RetryScan(bool start);
    }
}
