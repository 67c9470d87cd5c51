/*
 * Collects a customer name and a signature drawing on a page and hands them back through the
 * callback given to the constructor. Saving closes the page first, then sends "drawing;name" when
 * both fields are filled, or null when either is blank. Aborting only closes the page, without
 * calling the callback.
 */
using Serilog;
using StaffApp.Core.Helpers;
using StaffApp.Core.ViewModels.Questions.Helpers;
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels.Questions.Templates
{
    public class SignatureTemplateViewModel : BasicNavigationViewModel
    {
        private readonly Action<string> _setValue;
        private string _CustomerName;
        private string _SignatureDrawing;
        public ICommand SaveSignatureCommand { get; }
        public ICommand AbortSignatureCommand { get; }

        public string CustomerName
        {
            get => _CustomerName;
            set
            {
                if (string.Equals(_CustomerName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _CustomerName = value;
                OnPropertyChanged(nameof(CustomerName));
            }
        }

        public string SignatureDrawing
        {
            get => _SignatureDrawing;
            set
            {
                if (string.Equals(_SignatureDrawing, value, StringComparison.Ordinal))
                    return;

                _SignatureDrawing = value;
                OnPropertyChanged(nameof(SignatureDrawing));
            }
        }

        public SignatureTemplateViewModel(Action<string> setValue)
        {
            if (setValue == null)
            {
                throw new ArgumentNullException(nameof(setValue));
            }

            _setValue = setValue;
            SaveSignatureCommand = new Command(OnSignatureSave);
            AbortSignatureCommand = new Command(OnSignatureAbort);
        }

        private async void OnSignatureAbort()
        {
            await Navigation.PopAsync();
        }

        /// <summary>
        /// The page is popped before the callback runs, so if PopAsync throws, the callback is
        /// skipped and the exception is only logged as a warning.
        /// </summary>
        private async void OnSignatureSave()
        {
            try
            {
                await Navigation.PopAsync();

                if (string.IsNullOrWhiteSpace(CustomerName) || string.IsNullOrWhiteSpace(SignatureDrawing))
                {
                    _setValue.Invoke(null);
                    return;
                }

                // The drawing comes first because the overview keeps the part before the first ';'
                // as the signature image.
                _setValue.Invoke($"{SignatureDrawing};{CustomerName}");
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "Compensation for error with the PopAsync");
            }
        }
    }
}
