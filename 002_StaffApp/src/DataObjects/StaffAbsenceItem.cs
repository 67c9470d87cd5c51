/*
 * Wraps an absence item for staff display by copying every property with a public setter from the
 * source. It then shows the absence type as the title, a translated approval status as the
 * subtitle and the amount on the right.
 */
using Com.Sage.AllaRix.Reusable.BusinessObjects;
using Com.Sage.AllaRix.Reusable.Localization;

namespace StaffApp.DataObjects
{
    public class StaffAbsenceItem : AbsenceItem
    {
        public override string Title => AbsenceType;
        public override string Subtitle
        {
            get
            {
                // Text 317 needs its first parameter set to the approval state before it is looked
                // up.
                Language.UpdateParameterForTranslation(317, 1, ApprovalState);
                return Language.GetTextById(317, "Status: " + ApprovalState);
            }
        }
        public override string InfoToTheRight => AmountAsString;


        public StaffAbsenceItem(AbsenceItem absenceItem)
        {
            var type = absenceItem.GetType();
            var props = type.GetProperties();

            foreach (var prop in props)
            {
                // Properties without a public setter are skipped.
                var destProperty = prop.GetSetMethod();
                if (destProperty != null)
                {
                    prop.SetValue(this, prop.GetValue(absenceItem));
                }
            }
        }
    }
}
