/*
 * Backs the screen shown when a start scan fails. The user either retries, which hands control
 * back to INfcTagActions with the flag true, or picks a problem code. A chosen code is first
 * registered through INfcTagActions and then used to complete the shared TaskCompletionSource, so
 * the awaiting code receives that problem instead of null. AllowRegistrationProblems exposes the
 * constructor flag to the view.
 */
using System;
using System.Windows.Input;
using Infrastructure.Shared.Enums;
using StaffApp.Core.Helpers;
using StaffApp.Core.Views.Nfc;
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels.Nfc
{
    public class NfcStartRegistrationProblemViewModel : BasicViewModel, ICanDefineViewType
  {
    public ICommand RegistrationProblemCommand { get; }

    public ICommand RegistrationRetryCommand { get; }

    public Type ViewType => typeof(NfcRegistrationProblem);

    public bool AllowRegistrationProblems => _allowRegisterProblem;

    public string RegistrationProblemTitle { get; }

    private readonly INfcTagActions _nfcTagActions;
    private readonly bool _allowRegisterProblem;
    private readonly System.Threading.Tasks.TaskCompletionSource<LocationCheckRegistrationProblem?> _nfcTagScanningTaskCompletionSource;

    public NfcStartRegistrationProblemViewModel(INfcTagActions nfcTagActions, System.Threading.Tasks.TaskCompletionSource<LocationCheckRegistrationProblem?> nfcTagScanningTaskCompletionSource, string errorTitle, bool allowRegisterProblem)
    {
            // The source is needed later to report the chosen problem, so a missing one fails here
            // rather than on the first tap.
            if (nfcTagScanningTaskCompletionSource == null)
            {
                throw new ArgumentNullException(nameof(nfcTagScanningTaskCompletionSource));
            }

      _nfcTagActions = nfcTagActions;
      _nfcTagScanningTaskCompletionSource = nfcTagScanningTaskCompletionSource;
      RegistrationProblemCommand = new Command(async (problemCode) => await RegistrationProblemChosen(problemCode));
      RegistrationRetryCommand = new Command((problemCode) => RegistrationRetry());
      // Falls back to the raw key when no translation exists, so an unknown key "X" is shown as
      // "X".
      RegistrationProblemTitle = Localizations.TryGetValue(errorTitle, out string title) ? title : errorTitle;
      _allowRegisterProblem = allowRegisterProblem;
    }

    private void RegistrationRetry()
    {
      _nfcTagActions.RetryScan(true);
    }

    private async System.Threading.Tasks.Task RegistrationProblemChosen(object problemCode)
    {
      // The command parameter arrives as an object; Convert.ToInt32 accepts, for example, both the
      // string "2" and the int 2 before the cast to the enum.
      LocationCheckRegistrationProblem problem = (LocationCheckRegistrationProblem)Convert.ToInt32(problemCode);
      // Awaited first, so the task is completed only after RegisterProblem returns; if it throws,
      // the source stays uncompleted.
      await _nfcTagActions.RegisterProblem(problem);
      // An already completed flow keeps its first result.
      _nfcTagScanningTaskCompletionSource.TrySetResult(problem);
    }
  }
}
