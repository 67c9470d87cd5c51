using System.Collections.Generic;
using Com.Sage.AllaRix.Reusable.BusinessObjects;
using Com.Sage.AllaRix.Reusable.Localization;

namespace AllaRix.Reusable.BusinessObjects
{
    internal class ApprovalRequiredHoursItem : ToDoItem
    {
        public override string TypeAsClearName => Language.GetTextById(355, "Genehmigungspflichte Stunden");
        public override string Kind => "Ausreisser";
        public List<AdditonalInfo> TimeBalances;
        public override string SubtitleLineTwo { get; set; }
        public override string InfoToTheRight => null;
        public override string ImageSource => "AppReqHours.png";

        public string DateAsString { get; set; }

        /// <summary>
        /// Returns the TimeBalances field itself, so the base property is null until a caller
        /// assigns that list.
        /// </summary>
        public override List<AdditonalInfo> AdditonalInfos => TimeBalances;
        public override string AmountAsString => DateAsString;
    }
}
