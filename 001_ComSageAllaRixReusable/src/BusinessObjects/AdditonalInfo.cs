/*
 * Plain label, value and optional image source that describe one row of extra detail for a to-do
 * item.
 */
namespace Com.Sage.AllaRix.Reusable.BusinessObjects
{
    public class AdditonalInfo
    {
        #region Public Properties

        public string Label { get; set; }

        public string Value { get; set; }

        public string ImageSource { get; set; }

        #endregion Public Properties
    }
}
