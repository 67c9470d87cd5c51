/*
 * Backs a single-choice question. The view binds SelectedItem, and GetValue returns it as the
 * answer, which stays null until something is selected. Setting the same string again raises no
 * notification.
 */
using StaffApp.Core.Store;

namespace StaffApp.Core.ViewModels.Questions
{
    public class RadioTemplateViewModel : QuestionViewModel
    {
        private string selectedItem;

        public RadioTemplateViewModel(FeedbackItem additionalPlanningInfoModel)
            : base(additionalPlanningInfoModel)
        {
        }

        public string SelectedItem
        {
            get => selectedItem;
            set
            {
                if (string.Equals(selectedItem, value))
                {
                    return;
                }

                selectedItem = value;
                OnPropertyChanged(nameof(SelectedItem));
            }
        }

        public override string GetValue()
        {
            return SelectedItem;
        }
    }
}
