/*
 * Declares a contract for showing a text message as a toast, with a long and a short variant.
 */
namespace StaffApp.UIElements
{
	public interface IToast
	{
		void LongAlert(string message);
		void ShortAlert (string message);
	}
}
