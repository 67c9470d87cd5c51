/*
 * Backs the screen shown when a stop scan fails. It matches the start problem screen, except that
 * retry passes false and picking a problem can be guarded by a code. When a non-empty code was
 * supplied, the user must type it into a prompt first, and only an exact match lets the problem be
 * registered and the shared TaskCompletionSource completed with it.
 */
using Infrastructure.Shared.Enums;
using StaffApp.Core.Helpers;
using StaffApp.Core.Views.Nfc;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels.Nfc
{
    public class NfcStopRegistrationProblemViewModel : BasicNavigationViewModel, ICanDefineViewType
  {
    public ICommand RegistrationProblemCommand { get; }

    public ICommand RegistrationRetryCommand { get; }

    public Type ViewType => typeof(NfcStopRegistrationProblem);

    public string RegistrationProblemTitle { get; }

    private readonly INfcTagActions _nfcTagActions;
    private readonly TaskCompletionSource<LocationCheckRegistrationProblem?> _nfcTagScanningTaskCompletionSource;
    /// <summary>
    /// Expected entry for the prompt; null or empty disables the prompt.
    /// </summary>
    private string _code;

    public NfcStopRegistrationProblemViewModel(INfcTagActions nfcTagActions, TaskCompletionSource<LocationCheckRegistrationProblem?> nfcTagScanningTaskCompletionSource, string errorTitle, string code)
    {
            if (nfcTagScanningTaskCompletionSource == null)
            {
                throw new ArgumentNullException(nameof(nfcTagScanningTaskCompletionSource));
            }

      _nfcTagActions = nfcTagActions;
      _nfcTagScanningTaskCompletionSource = nfcTagScanningTaskCompletionSource;
      RegistrationProblemCommand = new Command(async (problemCode) => await RegistrationProblemChosen(problemCode));
      RegistrationRetryCommand = new Command((problemCode) => RegistrationRetry());
      RegistrationProblemTitle = Localizations.TryGetValue(errorTitle, out string title) ? title : errorTitle;
      _code = code;
    }

    private void RegistrationRetry()
    {
      _nfcTagActions.RetryScan(false);
    }

    private async Task RegistrationProblemChosen(object problemCode)
    {
      if (!string.IsNullOrEmpty(_code))
      {
        string code = await DisplayPromptAsync(Localizations["ContactBackOffice"], Localizations["StopCode"]);
        // Ordinal, case-sensitive check. A cancelled prompt or a wrong entry just returns, leaving
        // the screen open and the task pending; for example, _code "1234" with input "1234 "
        // fails.
        if (_code != code)
        {
          return;
        }
      }

      // Convert.ToInt32 accepts, for example, both the string "3" and the int 3 as the command
      // parameter before the cast to the enum.
      LocationCheckRegistrationProblem problem = (LocationCheckRegistrationProblem)Convert.ToInt32(problemCode);
      // Registration finishes before the task is completed; if it throws, the source stays
      // uncompleted.
      await _nfcTagActions.RegisterProblem(problem);
      // An already completed flow keeps its first result.
      _nfcTagScanningTaskCompletionSource.TrySetResult(problem);
    }
  }
}
