/*
 * Backs the stop-scan screen. On appearing it starts the NFC scanner, sending scanned UUIDs to
 * TagScanned and errors to TagNotWorking with the flag false. Unlike the start screen, it passes
 * the code it was built with on both error paths.
 */
using Infrastructure.Shared.Nfc;
using StaffApp.Core.Helpers;
using StaffApp.Core.Views.Nfc;
using Xamarin.Forms;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace StaffApp.Core.ViewModels.Nfc
{
    public class NfcStopRegistrationViewModel : BasicViewModel, ICanDefineViewType
  {
    private readonly INfcTagScanner _nfcTagScanner;
    private readonly INfcTagActions _nfcTagActions;
    private readonly bool _allowRegisterProblem;
    private readonly string _code;
    public ICommand OnTagNotWorkingCommand { get; }

    public bool AllowRegistrationProblems => _allowRegisterProblem;

    public Type ViewType => typeof(NfcStopRegistration);

    public NfcStopRegistrationViewModel(INfcTagActions nfcTagActions, INfcTagScanner nfcTagScanner, bool allowRegisterProblem, string code)
    {
      _nfcTagActions = nfcTagActions;
      _nfcTagScanner = nfcTagScanner;
      OnTagNotWorkingCommand = new Command(OnTagNotWorking);
      _allowRegisterProblem = allowRegisterProblem;
      _code = code;
    }

    protected override Task OnAppearing()
    {
      _nfcTagScanner.StartScanning((string uuid) =>
      {
        // Blocks until TagScanned completes because the callback returns void; the flag is false
        // here and true in the start screen.
        _nfcTagActions.TagScanned(uuid.ToString(), false).GetAwaiter().GetResult();
      }, (string error) =>
      {
        _nfcTagActions.TagNotWorking(false, error, _code);
      });

      return Task.CompletedTask;
    }

    private void OnTagNotWorking()
    {
      // Uses the same fixed title key as the start screen but carries _code along.
      _nfcTagActions.TagNotWorking(false, "ScanNfcTag_RegistrationProblemTitle", _code);
    }
  }
}
