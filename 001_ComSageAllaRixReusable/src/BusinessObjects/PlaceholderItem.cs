/*
 * Holds an image name and a text whose getter looks up TextId via Language.GetTextById and passes
 * the stored text alongside; TextId starts at -1.
 */
using Com.Sage.AllaRix.Reusable.Localization;

namespace Com.Sage.AllaRix.Reusable.BusinessObjects
{
    public class PlaceholderItem
    {
        private string text = "";

        public string Image { get; set; }
        public string Text {
            get => Language.GetTextById(TextId, text);
            set => text = value;
        }
        public int TextId { get; set; } = -1;
    }
}
