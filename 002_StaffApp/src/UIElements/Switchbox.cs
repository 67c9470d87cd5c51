/*
 * Plain toggle state and caption text, starting unchecked and empty.
 */
namespace StaffApp.UIElements
{
	public class Switchbox
	{
		public virtual bool Toggled { get; set; } = false;
		public string Text { get; set; } = "";
	}
}
