/*
 * Represents a to-do item for a time correction. It fixes the item's localized type name, kind
 * code and image. It reports DateAsString as the amount text and the TimeBalances list as the
 * additional infos. It also carries settable Action and BookingType strings.
 */
using System.Collections.Generic;
using Com.Sage.AllaRix.Reusable.BusinessObjects;
using Com.Sage.AllaRix.Reusable.Localization;

namespace AllaRix.Reusable.BusinessObjects
{
    internal class TimeCorrectionItem : ToDoItem
    {
        public override string TypeAsClearName => Language.GetTextById(354, "Zeitkorrektur");
        public override string Kind => "ZKA1";
        public List<AdditonalInfo> TimeBalances;
        public override string SubtitleLineTwo { get; set; }
        public override string InfoToTheRight => null;
        public override string ImageSource => "TimeCorrections.png";
        public string Action { get; set; }
        public string BookingType { get; set; }

        public string DateAsString { get; set; }

        public override string AmountAsString => DateAsString;
        /// <summary>
        /// Returns the TimeBalances field itself, so it is null until a caller assigns the list.
        /// </summary>
        public override List<AdditonalInfo> AdditonalInfos => TimeBalances;
    }
}
