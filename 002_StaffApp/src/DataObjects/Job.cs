/*
 * List entry for a job offer. The description serves as the title, a localized creation-date line
 * as the subtitle, and the right side shows either the bonus amount or a localized no-bonus text.
 */
using Com.Sage.AllaRix.Reusable.BusinessObjects;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using static Com.Sage.AllaRix.Reusable.ExtensionMethods.Extensions;

namespace StaffApp.DataObjects
{
	public class Job : StandardListElement
    {
		public override string InfoToTheRight
        {
            get
            {
                // When HasAmount is false, text 430 is shown whatever Amount holds. Otherwise
                // Amount gets a euro sign, e.g. "50" shows as "50€". The setter writes the value
                // straight into Amount.
                if (HasAmount == false)
                    return Language.GetTextById(430, "Keine Prämie");
                else
                    return $"{Amount}€";
            } 
            set => Amount = value;
        }

        public override string Title { get => Description; set => Description = value; }
        public override string Subtitle
        {
            get
            {
                string dateString = DateCreated.JsonDateToDisplayDate();
                // The date is registered as parameter 1 of text 431 before the text is fetched, so
                // the translated string can contain it.
                Language.UpdateParameterForTranslation(431, 1, dateString);
                return Language.GetTextById(431, $"Erstellt am {dateString}");
            }
        }
        public override string ImageSource { get; set; } = "employee_recruit.png";

        public string Description { get; set; }
        public string DateCreated { get; set; }
        public string Amount { get; set; }
        public bool HasAmount { get; set; }
        public string Link { get; set; }
    }
}
