/*
 * Backs the start-scan screen. When the page appears it starts the NFC scanner, forwarding each
 * scanned UUID to INfcTagActions.TagScanned and each scanner error to TagNotWorking, both with the
 * flag true and an empty code. The manual "tag not working" command takes the same error path with
 * a fixed localization key as the title.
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
    public class NfcStartRegistrationViewModel : BasicViewModel, ICanDefineViewType
  {
    private readonly INfcTagActions _nfcTagActions;
    private readonly INfcTagScanner _nfcTagScanner;
    private readonly bool _allowRegisterProblem;
    public ICommand OnTagNotWorkingCommand { get; }

    public bool AllowRegistrationProblems => _allowRegisterProblem;

    public Type ViewType => typeof(NfcStartRegistration);

    public NfcStartRegistrationViewModel(INfcTagActions nfcTagActions, INfcTagScanner nfcTagScanner, bool allowRegisterProblem)
    {
      _nfcTagActions = nfcTagActions;
      _nfcTagScanner = nfcTagScanner;
      OnTagNotWorkingCommand = new Command(OnTagNotWorking);
      _allowRegisterProblem = allowRegisterProblem;
    }

    protected override Task OnAppearing()
    {
      _nfcTagScanner.StartScanning((string uuid) =>
      {
        // The callback returns void, so GetAwaiter().GetResult() blocks until TagScanned finishes
        // and rethrows its exception inside the callback.
        _nfcTagActions.TagScanned(uuid.ToString(), true).GetAwaiter().GetResult();
      }, (string error) =>
      {
        // The scanner's error text is passed as the title; the problem screen shows its
        // translation if one exists, else the text itself.
        _nfcTagActions.TagNotWorking(true, error, "");
      });

      return Task.CompletedTask;
    }

    private void OnTagNotWorking()
    {
      _nfcTagActions.TagNotWorking(true, "ScanNfcTag_RegistrationProblemTitle", "");
    }
  }
}
