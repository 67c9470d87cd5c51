/*
 * Cache key names; their capitalised values differ from the same-named keys in StaffJsonConstants.
 */
namespace StaffApp.Constants
{
    public class StaffCacheConstants
    {
        #region Authentication

        public const string absenceTypesIdentifier = "AbsenceTypes";
        public const string substitutionsIdentifier = "Substitutions";

        #endregion
    }
}
