/*
 * Backs a time-registration question whose content is a list of resources assigned to an execution
 * registration, shown as AssignedResourceItem entries. The constructor fills the list from
 * resources already recorded on the registration's StopExecution. If there are none, it builds the
 * list from stored plannings matched to the registration's PlanningGuids. AddResource lets the
 * user pick another resource on a SelectResource page and appends it, with work times copied from
 * the first entry. DeleteResource removes an entry. GetValue throws, so callers must not read this
 * question's answer through it.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Infrastructure.Shared.Extensions;
using Microsoft.AppCenter.Crashes;
using Serilog;
using StaffApp.Core.Helpers;
using StaffApp.Core.Models;
using StaffApp.Core.Store;
using StaffApp.Core.ViewModels.Questions.Helpers;
using StaffApp.Core.Views.AdditionalPlanningInfoModelTemplate;
using Unity;
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels.Questions
{
    public class TimeRegistrationTemplateViewModel : QuestionViewModel
    {
        private ICommand _AddResourceCommand;
        private ICommand _DeleteResourceCommand;
        private ObservableCollection<AssignedResourceItem> _assignedResources;
        /// <summary>
        /// PlanningGuid given to every resource created in AddResource; it is set once in the
        /// constructor.
        /// </summary>
        private readonly string _planningGuid;
        private ExecutionRegistration _registration;

        public ICommand AddResourceCommand
        {
            get => _AddResourceCommand;
            set
            {
                if (Equals(_AddResourceCommand, value))
                {
                    return;
                }
                _AddResourceCommand = value;
                OnPropertyChanged(nameof(AddResourceCommand));
            }
        }

        public ICommand DeleteResourceCommand
        {
            get => _DeleteResourceCommand;
            set
            {
                if (Equals(_DeleteResourceCommand, value))
                {
                    return;
                }
                _DeleteResourceCommand = value;
                OnPropertyChanged(nameof(DeleteResourceCommand));
            }
        }

        public ObservableCollection<AssignedResourceItem> AssignedResources
        {
            get => _assignedResources;
            // Set in the constructor or its Load callback; later additions and removals change
            // this same instance.
            set
            {
                if (Equals(_assignedResources, value))
                {
                    return;
                }
                _assignedResources = value;
                OnPropertyChanged(nameof(AssignedResources));
            }
        }

        public TimeRegistrationTemplateViewModel(FeedbackItem feedbackItem, ExecutionRegistration registration)
                : base(feedbackItem)
        {
            AddResourceCommand = new Command(AddResource);
            DeleteResourceCommand = new Command(DeleteResource);

            _registration = registration;

            // Resources already recorded on the registration take precedence over the planning
            // data.
            if (registration.StopExecution.Resources.Any())
            {
                // FirstOrDefault gives null when the registration has no planning guids.
                _planningGuid = registration.PlanningGuids.FirstOrDefault();
                AssignedResources = registration.StopExecution.Resources.Select(r => new AssignedResourceItem(r, registration)).ToObservableCollection();
            }
            else
            {
                var store = UnityConfig.Container.Resolve<IStorageFactory>().GetListStore<Planning>(false);
                // Members added later get this PlanningGuid. First throws if PlanningGuids is empty.
                _planningGuid = registration.PlanningGuids.First();
                // AssignedResources is only assigned inside this callback.
                store.Load(p =>
                {
                    // Indexes plannings by ReferenceGuid. ToDictionary throws on a duplicate
                    // ReferenceGuid, and dict[pg] throws KeyNotFoundException when a planning guid
                    // has no stored planning. The resulting list follows the order of
                    // PlanningGuids.
                    var dict = p.ToDictionary(x => x.ReferenceGuid, x => x);
                    AssignedResources = registration.PlanningGuids
                                                    .Select(pg => dict[pg])
                                                    .MapToResourceExecutionRegistration()
                                                    .Select(r => new AssignedResourceItem(r, registration))
                                                    .ToObservableCollection();
                });
            }
        }

        public override string GetValue()
        {
            throw new InvalidOperationException("The function GetValue is not valid on the TimeRegistrationTemplateViewModel.");
        }

        protected async void AddResource()
        {
            try
            {
                // The page writes its choice into SelectedResource on this view model, which is
                // read only after the page has closed.
                var selectedResourceVm = new SelectResourceViewModel();
                var selectResourceView = ViewFactory.CreateView<SelectResource>(selectedResourceVm);

                await PushAsync(selectResourceView);
                // Waits until the pushed page is closed before reading the choice.
                await WaitForClose(selectResourceView, 300);

                var selectedResource = selectedResourceVm.SelectedResource;
                // Null means the page was closed without choosing a resource.
                if (selectedResource == null)
                {
                    return;
                }

                // Duplicates are detected by ReferenceGuid; the user is told and nothing is added.
                if (AssignedResources.Select(x => x.ReferenceGuid).ToList().Contains(selectedResource.ReferenceGuid))
                {
                    await DisplayAlert(Localizations["Regist_ResourceExists_Text"], Localizations["Regist_ResourceAlreadyExistsNotBeenAdded_Text"], null, Localizations["OK_Text"]);
                    return;
                }

                // Every resource created here gets IsAdded set to true and the constructor's
                // planning guid.
                var r = new ResourceExecutionRegistration
                {
                    ResourceGuid = selectedResource.ReferenceGuid,
                    PlanningGuid = _planningGuid,
                    Name = selectedResource.Name,
                    Type = selectedResource.Type,
                    IsAdded = true,
                };

                // Copies work times from the first entry. For example, if it starts at 08:00, ends
                // at 16:00 and has 30 minutes of pause, the new resource starts with those same
                // three values. With an empty list, the values stay at their defaults.
                if (AssignedResources.Any())
                {
                    var copyWorkTimeFrom = AssignedResources.First().ResourceRegistration;
                    r.WorkStartTime = copyWorkTimeFrom.WorkStartTime;
                    r.WorkEndTime = copyWorkTimeFrom.WorkEndTime;
                    r.WorkPauseTotalTime = copyWorkTimeFrom.WorkPauseTotalTime;
                }

                // Adding to the existing collection raises a collection-change event for bindings.
                AssignedResources.Add(new AssignedResourceItem(r, _registration));
            }
            catch (Exception e)
            {
                Log.Warning(e, "Error adding resource in " + GetType().FullName);
                Crashes.TrackError(e, new System.Collections.Generic.Dictionary<string, string>
                {
                    { "Type", GetType().FullName }
                });
                await DisplayAlert(Localizations["Error_Title"], Localizations["Error_ErrorWhileProcessingYourRequestPleaseTryAgain_Text"], Localizations["OK_Text"]);
            }
        }

        protected void DeleteResource(object argument)
        {
            // Arguments that are not an AssignedResourceItem are ignored. Remove drops the first
            // item equal to the argument.
            if (argument is AssignedResourceItem item)
            {
                AssignedResources.Remove(item);
            }
        }
    }
}
