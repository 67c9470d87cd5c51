/*
 * Offers the planning screen's extra actions. It reads the configuration rules, lists only the
 * actions those rules allow, shows them in an action sheet and opens the page for the chosen one.
 * The tapped button is matched by its localized label, so the three labels are looked up once in
 * the constructor and kept as public fields. After an extra task or internal task page closes, a
 * PlanningDownload job is sent on the BackgroundSynchronization channel.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Infrastructure.Shared.Extensions;
using StaffApp.Core.Messaging;
using StaffApp.Core.Store;
using StaffApp.Core.ViewModels;
using StaffApp.Core.ViewModels.ExtraTask;
using StaffApp.Core.Views;
using Unity;
using Xamarin.Forms;

namespace StaffApp.Core.Helpers.Managers
{
    public class PlanningActionsOrchestrator
    {
        private const string ExtraTaskKey = "PlanningList_Action_Extra_Task";
        private const string InternalTaskKey = "PlanningList_Action_Internal_Task";
        private const string CommercialQuestionKey = "PlanningList_Action_Commercial_Question";
        public readonly string ExtraTask;
        public readonly string InternalTask;
        public readonly string CommercialQuestion;
        private readonly IStore<ConfigurationRules> _configurationStore;
        private readonly DefaultValueDictionary<string, string> _localizations;
        private readonly Page _parentPage;

        public PlanningActionsOrchestrator(DefaultValueDictionary<string, string> localizations, Page parentPage)
        {
            // The rules come from an item store resolved through the Unity container. ShowModal
            // loads them on every call, so a changed rule applies the next time the sheet opens.
            _configurationStore = UnityConfig.Container.Resolve<IStorageFactory>().GetItemStore<ConfigurationRules>(true);
            ExtraTask = localizations[ExtraTaskKey];
            InternalTask = localizations[InternalTaskKey];
            CommercialQuestion = localizations[CommercialQuestionKey];
            _localizations = localizations;
            _parentPage = parentPage;
        }

        /// <summary>
        /// Each branch compares the button against a localized label, so the cancel label or any
        /// other text matches nothing and the method returns without navigating.
        /// </summary>
        private async Task Navigate(string button)
        {
            if (button == ExtraTask)
            {
                var extra = new ExtraTaskCustomerViewModel(new Store.ExtraTask());
                var extraView = ViewFactory.CreateView<ExtraTask_Start>(extra);
                await _parentPage.Navigation.PushAsync(extraView);
                // Waiting for the pushed page to close means the follow-up message is sent only
                // after the user leaves that page.
                await _parentPage.Navigation.WaitForClose(extraView);
                MessagingCenter.Instance.Send(new JobMessage("PlanningDownload"), "BackgroundSynchronization");
            }

            if (button == InternalTask)
            {
                var internalTask = new InternalTaskViewModel();
                var internalTaskView = ViewFactory.CreateView<Views.InternalTask>(internalTask);
                await _parentPage.Navigation.PushAsync(internalTaskView);
                await _parentPage.Navigation.WaitForClose(internalTaskView);
                MessagingCenter.Instance.Send(new JobMessage("PlanningDownload"), "BackgroundSynchronization");
            }

            if (button == CommercialQuestion)
            {
                var cq = new CommercialQuestionViewModel();
                var cqv = ViewFactory.CreateView<Views.CommercialQuestion>(cq);
                await _parentPage.Navigation.PushAsync(cqv);
                await _parentPage.Navigation.WaitForClose(cqv);
                // The commercial question sends its notification only when the view model reports
                // success, and no planning download follows it.
                if (cq.IsSuccess)
                {
                    MessagingCenter.Instance.Send(new SimpleNotificationMessage("COMMERCIAL_QUESTION_SENT"), "Notifications");
                }
            }
        }

        public async Task ShowModal()
        {
            var rules = await _configurationStore.Load();
            var options = new List<string>();
            if (rules.HasRegisterInternalTasksEnabled)
            {
                options.Add(InternalTask);
            }
            // Extra tasks also need at least one contract mode, creating a new contract or using
            // an existing one, to be enabled.
            if (rules.HasRegisterExtraTasksEnabled && (rules.HasExtraTaskCreateNewContractEnabled || rules.HasExtraTaskUseExistingContractEnabled))
            {
                options.Add(ExtraTask);
            }
            if (rules.HasSendCommercialQuestionsEnabled)
            {
                options.Add(CommercialQuestion);
            }

            // When no action is allowed, a no-permission alert is shown instead of the sheet.
            if (options.Count == 0)
            {
                await _parentPage.DisplayAlert(_localizations["NoPermission_Title"], _localizations["Plus_YouHaveNoPermissions_Text"], default, _localizations["OK_Text"]);
            }
            else
            {
                var button = await _parentPage.DisplayActionSheet(_localizations["PlanningList_Action_Choose_Option"], _localizations["PlanningList_Action_Cancel"], default, options.ToArray());
                await Navigate(button);
            }
        }
    }
}
