/*
 * Represents a to-do item for time records. It shows its period in place of a cost and as the
 * second subtitle, and shows no right-hand info. It reports Kind "ZNGEN" and the time.png icon,
 * and lists only a deadline as additional info.
 */
using System.Collections.Generic;
using Com.Sage.AllaRix.Reusable.Localization;

namespace Com.Sage.AllaRix.Reusable.BusinessObjects
{
	public class TimeItem : ToDoItem
	{
        public override string TypeAsClearName
        {
            get => Language.GetTextById(87, "Zeitnachweis");
        }

        public override string AmountAsString
        {
            // Returns null when PeriodAsArray is null.
            get => PeriodAsString;
        }

        public override string InfoToTheRight
        {
            get => null;
        }

        public override string SubtitleLineTwo
        {
			get => PeriodAsString;
        }

        public override string Kind
        {
            get => "ZNGEN";
        }

		public override string ImageSource
        {
			get => "time.png";
        }

        public override List<AdditonalInfo> AdditonalInfos
        {
            // A new list is built on every read. A deadline at midnight shows only its date, while
            // any other time is appended.
            get { return new List<AdditonalInfo>() { new AdditonalInfo() { Label = Language.GetTextById(88, "Stichtag:"), Value = Com.Sage.AllaRix.Reusable.BusinessObjects.DateFormater.GetSimpleDateWithTimeAddedOnlyWhenNeeded(this.Deadline) } }; }
        }
    }
}
