/*
 * List entry for a certificate document whose default title is rebuilt on each read from localized
 * text 424, with the entry's date filled in.
 */
using Com.Sage.AllaRix.Reusable.ExtensionMethods;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;

namespace StaffApp.DataObjects
{
    public class Certificate : StandardListElement
    {
        public string Description { get; set; }
        public string Date { get; set; }
        public int DocNr { get; set; }
        override public string ImageSource { get; set; } = "certificatea1.png";
        private string customTitle = null;
        override public string Title
        {
            get
            {
                // Only a non-empty custom title set through the setter replaces the generated one.
                if (customTitle.IsNullOrEmpty())
                {
                    string date = Date.JsonDateToDisplayDate();
                    // Registers the display date as parameter 1 of text 424 before the text is
                    // looked up.
                    Language.UpdateParameterForTranslation(424, 1, date);
                    return Language.GetTextById(424, "A1 Meldung - " + date);
                }
                else return customTitle;
            }
            set => customTitle = value;
        }
        override public string Subtitle { get; set; }
    }
}
