/*
 * Backs the screen shown after a successful start scan. Its one command completes the shared
 * TaskCompletionSource with a null result, while the problem screens complete it with the chosen
 * problem.
 */
using System;
using System.Windows.Input;
using Infrastructure.Shared.Enums;
using StaffApp.Core.Helpers;
using StaffApp.Core.Views.Nfc;
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels.Nfc
{
    public class NfcScanSucceededViewModel : BasicViewModel, ICanDefineViewType
  {
    public ICommand BackToPlanningCommand { get; }

    private readonly System.Threading.Tasks.TaskCompletionSource<LocationCheckRegistrationProblem?> _nfcTagScanningTaskCompletionSource;
    public Type ViewType => typeof(NfcScanSucceeded);

    public NfcScanSucceededViewModel(System.Threading.Tasks.TaskCompletionSource<LocationCheckRegistrationProblem?> nfcTagScanningTaskCompletionSource)
        {
      _nfcTagScanningTaskCompletionSource = nfcTagScanningTaskCompletionSource;
      BackToPlanningCommand = new Command(BackToPlanning);
    }

        private void BackToPlanning()
        {
            // TrySetResult does not throw if the source is already completed, so a second tap or
            // an earlier result leaves the first outcome in place.
            _nfcTagScanningTaskCompletionSource.TrySetResult(null);
    }
    }
}
