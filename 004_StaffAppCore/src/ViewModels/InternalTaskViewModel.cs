/*
 * Lets staff start an internal task by choosing a task type and adding an optional remark. On
 * initialization it sets the page title, grays out the button, wires the start command, and then
 * loads the task types from the online action service. Selecting a type, including the automatic
 * selection of the first loaded type, switches the button to its active color. The start command
 * sends the chosen type's reference GUID and the remark to the service. On success it shows a
 * confirmation and returns to the root page; otherwise it shows an error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using StaffApp.Core.Services;
using StaffApp.Core.Store;
using Microsoft.AppCenter.Crashes;
using Serilog;
using Unity;
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels
{
    public class InternalTaskViewModel : BasicNavigationViewModel
    {
        /// <summary>
        /// Resolved from the Unity container in the constructor and used both to load task types
        /// and to submit the new task.
        /// </summary>
        private readonly IOnlineActionService _onlineActionService;
        /// <summary>
        /// Backing field for StartInternalTask; it stays null until OnInitializing assigns the
        /// command.
        /// </summary>
        ICommand startInternalTask;
        public InternalTaskViewModel()
        {
            _onlineActionService = UnityConfig.Container.Resolve<IOnlineActionService>();
        }
        protected override async Task OnInitializing()
        {
            await base.OnInitializing();

            // The button color is set before the types load, so it keeps this inactive color if no
            // type ever gets selected.
            Page.Title = Localizations["IntTask_InternalTask_Title"];
            ButtonBackgroundColor = Color.FromHex("#AAAAAA");
            StartInternalTask = new Command(StartInternalTaskImplementation);

            // Loading types comes last because it selects a type, and that selection overwrites
            // the inactive button color set above.
            await FindInternalTaskTypes();
        }

        public async Task FindInternalTaskTypes()
        {
            // Asks the service for the "InternalTaskType" list with an empty second argument; the
            // result's elements become the picker's options.
            var taskTypes = await _onlineActionService.GetList("InternalTaskType", "");

            if (taskTypes.Any())
            {
                // With at least one type, the first one is preselected, which also triggers
                // OnSelectedTaskTypeChanged and activates the button.
                InternalTaskTypeList = taskTypes;
                SelectedTaskType = InternalTaskTypeList.FirstOrDefault();
            }
            else
            {
                // With no types the list is replaced by an empty one and SelectedTaskType stays
                // null.
                InternalTaskTypeList = new List<OptionList>();
            }
        }
        public ICommand StartInternalTask
        {
            get => startInternalTask;
            set
            {
                if (Equals(startInternalTask, value)) return;
                startInternalTask = value;
                OnPropertyChanged();
            }

        }

        List<OptionList> internalTaskTypeList;
        public List<OptionList> InternalTaskTypeList
        {
            get => internalTaskTypeList; set
            {
                if (Equals(internalTaskTypeList, value)) return;
                internalTaskTypeList = value;
                OnPropertyChanged();
            }
        }

        string internalTaskRemark;
        public string InternalTaskRemark
        {
            get => internalTaskRemark; set
            {
                // The comparison ignores case, so changing only the casing (for example "fix door"
                // to "Fix Door") keeps the old text and raises no notification.
                if (string.Equals(internalTaskRemark, value, StringComparison.OrdinalIgnoreCase)) return;
                internalTaskRemark = value;
                OnPropertyChanged();
            }
        }

        OptionList selectedTaskType;
        public OptionList SelectedTaskType
        {
            get => selectedTaskType; set
            {
                if (Equals(selectedTaskType, value)) return;
                selectedTaskType = value;
                // Runs the color update before the property notification. Setting null leaves the
                // current color unchanged.
                OnSelectedTaskTypeChanged();
                OnPropertyChanged();
            }
        }
        Color buttonBackgroundColor;
        public Color ButtonBackgroundColor
        {
            get => buttonBackgroundColor; set
            {
                if (buttonBackgroundColor == value) return;
                buttonBackgroundColor = value;
                OnPropertyChanged();
            }
        }
        protected void OnSelectedTaskTypeChanged()
        {
            if (SelectedTaskType != null)
            {
                ButtonBackgroundColor = Color.FromHex("#2196F3");
            }
        }

        /// <summary>
        /// Async void because it is the target of a Command, so any exception must be handled in
        /// this method. Each failure path reaches the catch block below.
        /// </summary>
        public async void StartInternalTaskImplementation()
        {
            try
            {
                IsLoading = true;

                // A type without a reference GUID sends nothing and shows the error message. A null
                // SelectedTaskType throws here and lands in the catch block.
                if (!string.IsNullOrEmpty(SelectedTaskType.ReferenceGuid))
                {
                    var result = await _onlineActionService.AddInternalTask(new InternalTask()
                    {
                        TaskTypeGuid = SelectedTaskType.ReferenceGuid,
                        Remark = InternalTaskRemark
                    });

                    // A false result shows the error message and leaves the user on the page.
                    if (result)
                    {
                        await DisplayAlert(Localizations["IntTask_Success_Text"],
                            Localizations["IntTask_TaskAdded_Text"], Localizations["OK_Text"], " ");

                        // IsLoading is not reset on this path because the page is left right away.
                        await Navigation.PopToRootAsync();
                        return;
                    }
                }

                IsLoading = false;
                await DisplayAlert(Localizations["Error_Title"], Localizations["Error_ErrorWhileProcessingYourRequestPleaseTryAgain_Text"], Localizations["OK_Text"]);
            }
            catch (Exception e)
            {
                IsLoading = false;
                Log.Error(e, "StartInternalTaskImplementation");
                Crashes.TrackError(e, new Dictionary<string, string> { { "Type", GetType().FullName } });
                await DisplayAlert(Localizations["Error_Title"], Localizations["Error_ErrorWhileProcessingYourRequestPleaseTryAgain_Text"], Localizations["OK_Text"]);
                // Unlike a false service result, an exception also sends the user back to the root
                // page after logging it and reporting it with the view model's type name.
                await Navigation.PopToRootAsync();
            }
        }
    }
}
