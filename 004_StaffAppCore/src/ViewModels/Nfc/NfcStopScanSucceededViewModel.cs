/*
 * Backs the screen shown after a successful stop scan. Its command completes the shared
 * TaskCompletionSource with null, the same result the start success screen sets. The constructor
 * rejects a null source up front, so the command cannot fail later on a missing source.
 */
using System;
using System.Windows.Input;
using Infrastructure.Shared.Enums;
using StaffApp.Core.Helpers;
using StaffApp.Core.Views.Nfc;
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels.Nfc
{
    public class NfcStopScanSucceededViewModel : BasicViewModel, ICanDefineViewType
  {
    public ICommand BackToPlanningCommand { get; }

    private readonly System.Threading.Tasks.TaskCompletionSource<LocationCheckRegistrationProblem?> _nfcTagScanningTaskCompletionSource;
    public Type ViewType => typeof(NfcStopScanSucceeded);

    public NfcStopScanSucceededViewModel(System.Threading.Tasks.TaskCompletionSource<LocationCheckRegistrationProblem?> nfcTagScanningTaskCompletionSource)
        {
      if (nfcTagScanningTaskCompletionSource == null)
      {
        throw new ArgumentNullException(nameof(nfcTagScanningTaskCompletionSource));
      }

      _nfcTagScanningTaskCompletionSource = nfcTagScanningTaskCompletionSource;
      BackToPlanningCommand = new Command(BackToPlanning);
    }

        private void BackToPlanning()
        {
            // TrySetResult keeps whichever result came first, so repeated taps do not throw.
            _nfcTagScanningTaskCompletionSource.TrySetResult(null);
    }
    }
}
