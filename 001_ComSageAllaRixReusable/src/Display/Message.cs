/*
 * Alert text holder whose title, body and button text are each looked up by id through
 * Language.GetTextById, with the plain text as fallback. An id of -1, the default, skips the
 * lookup and returns the plain text as it is.
 */
using Com.Sage.AllaRix.Reusable.Localization;

namespace Com.Sage.AllaRix.Reusable.Display
{
    public class Message
    {
        public string Title { get; set; } = "";

        public int TitleId { get; set; } = -1;

        public string Text { get; set; } = "";

        public int TextId { get; set; } = -1;

        public string ConfirmText { get; set; } = "";

        public int ConfirmTextId { get; set; } = -1;

        public string TranslatedTitle
        {
            get
            {
                if (TitleId == -1)
                    return Title;

                // Any id other than -1, zero included, goes through the lookup.
                return Language.GetTextById(TitleId, Title);
            }
        }

        public string TranslatedText
        {
            get
            {
                if (TextId == -1)
                    return Text;

                return Language.GetTextById(TextId, Text);
            }
        }

        public string TranslatedConfirmText
        {
            get
            {
                if (ConfirmTextId == -1)
                    return ConfirmText;

                return Language.GetTextById(ConfirmTextId, ConfirmText);
            }
        }
    }
}
