/*
 * Last page of the extra-task flow: the user enters a description, which is copied into the shared
 * ExtraTask and sent through the online action service. An alert reports the outcome. After
 * success or any exception the page stack returns to root, while a plain false result keeps the
 * user on this page.
 */
using Microsoft.AppCenter.Crashes;
using Serilog;
using StaffApp.Core.Helpers;
using StaffApp.Core.Services;
using StaffApp.Core.Store;
using Infrastructure.Shared.Exceptions.Api;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Unity;
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels.ExtraTask
{
    public class ExtraTaskFinishViewModel : BasicNavigationViewModel
    {
        private readonly IOnlineActionService _onlineActionService;
        private readonly Store.ExtraTask _extraTask;

        public ExtraTaskFinishViewModel(Store.ExtraTask extraTask)
        {
            _onlineActionService = UnityConfig.Container.Resolve<IOnlineActionService>();
            _extraTask = extraTask;
        }

        protected override async Task OnInitializing()
        {
            await base.OnInitializing();
            Page.Title = Localizations["ExtTask_ExtraTask_Title"];
            // The add command is created here rather than in the constructor, so it is null until
            // initialization has run.
            ExtraTaskAddCommand = new Command(ExtraTaskAdd);
        }

        private ICommand _extraTaskAddCommand;

        public ICommand ExtraTaskAddCommand
        {
            get => _extraTaskAddCommand;
            private set
            {
                if (Equals(_extraTaskAddCommand, value)) return;
                _extraTaskAddCommand = value;
                OnPropertyChanged(nameof(ExtraTaskAddCommand));
            }
        }
        private string _description;

        public string Description
        {
            get { return _description; }
            set
            {
                if (string.Equals(_description, value)) return;
                _description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        protected async void ExtraTaskAdd()
        {
            try
            {
                // The description is copied at submit time, so the text present when the command
                // fires is what gets sent.
                _extraTask.Description = Description;
                IsLoading = true;
                bool result = await _onlineActionService.AddExtraTask(_extraTask);
                // IsLoading is cleared on every path before an alert is shown.
                if (result)
                {
                    IsLoading = false;
                    await DisplayAlert(Localizations["ExtTask_Success_Text"],
                        Localizations["ExtTask_TaskAddedOnDate_Text"], Localizations["OK_Text"], " ");
                    await PopToRootAsync();
                }
                else
                {
                    // A false result leaves the page open, so the user can submit again.
                    IsLoading = false;
                    await DisplayAlert(Localizations["Error_Text"], Localizations["ExtTask_CouldNotBeAdded_Text"], Localizations["OK_Text"], " ");
                    
                }
            }
            catch (System.Exception e)
            {
                Log.Error(e, nameof(ExtraTaskAdd));
                // API errors are not sent to crash tracking. Only a 400 response shows the
                // could-not-be-added alert; other status codes show no alert. Any other exception
                // is tracked and shown as a generic error.
                if (e is ApiException apiexception)
                {
                    if (apiexception.StatusCode == System.Net.HttpStatusCode.BadRequest)
                    {
                        await DisplayAlert(Localizations["Error_Text"], Localizations["ExtTask_CouldNotBeAdded_Text"], Localizations["OK_Text"], " ");
                    }
                }
                else
                {
                    Crashes.TrackError(e, new Dictionary<string, string>
                    {
                        {"Type", GetType().FullName}
                    });
                    await DisplayAlert(Localizations["Error_Title"], Localizations["Error_ErrorWhileProcessingYourRequestPleaseTryAgain_Text"], Localizations["OK_Text"]);
                }
                // Every exception path ends by leaving the flow and returning to the root page.
                IsLoading = false;
                await PopToRootAsync();
            }

        }
    }
}
