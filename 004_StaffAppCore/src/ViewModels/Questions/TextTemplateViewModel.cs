/*
 * Backs a free-text question. The view binds Text, and GetValue returns it unchanged as the
 * answer, or null if nothing was typed. The setter uses ordinal string equality to skip redundant
 * change notifications.
 */
using StaffApp.Core.Store;

namespace StaffApp.Core.ViewModels.Questions
{
    public class TextTemplateViewModel : QuestionViewModel
    {
        private string text;

        public TextTemplateViewModel(FeedbackItem feedbackItem)
            : base(feedbackItem)
        {
        }

        public string Text
        {
            get => text;
            set
            {
                if (string.Equals(text, value))
                {
                    return;
                }

                text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        public override string GetValue()
        {
            return Text;
        }
    }
}
