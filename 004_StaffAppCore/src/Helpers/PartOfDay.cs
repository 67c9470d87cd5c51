
/*
 * Display text paired with a flag that marks a full day.
 */
namespace StaffApp.Core.Helpers
{
	public class PartOfDay
	{
		public string DisplayText { get; set; }
		public bool IsFullDay { get; set; }
	}
}
