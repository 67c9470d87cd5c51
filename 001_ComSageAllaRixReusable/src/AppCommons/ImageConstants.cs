/*
 * Holds image file names as compile-time constants so code can refer to each asset by a field
 * instead of repeating the string. Because they are const, their values are copied into each
 * referencing assembly at compile time, so changing a name here takes effect only after the
 * assemblies that use it are rebuilt.
 */
namespace Com.Sage.AllaRix.Reusable.AppCommons
{
	public class ImageConstants
	{
		public const string absence = "absence.png";
		public const string approvalRequiredHours = "AppReqHours.png";
		public const string timeCorrection = "TimeCorrections.png";
		public const string deletion = "time_deleted.png";
		public const string timeItem = "time.png";
		public const string travelReceipt = "travel_receipt.png";
		public const string expenseReceipt = "expense_receipt.png";
		public const string noAttachment = "Anhangnichtvorhanden.png";
		public const string attachment = "AnhangVorhanden.png";
		public const string comment = "Bemerkung.png";
		public const string replacement = "Vertretung.png";
		public const string accept = "Genehmigung.png";
		public const string pdf = "PDF.png";
		public const string timeCorrectionGrey = "TimeCorrections_grey.png";
		public const string travelProposal = "Reiseantrag.png";
		public const string unsatisfied = "pw_criteria_not_satisfied.png";
		public const string satisfied = "pw_criteria_satisfied.png";
		public const string ignored = "pw_criteria_ignored.png";
		public const string burger = "burger_white.png";
	}
}
