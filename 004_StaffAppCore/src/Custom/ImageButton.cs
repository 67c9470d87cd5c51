using Xamarin.Forms;

namespace StaffApp.Core.Custom
{
    /// <summary>
    /// A button showing its Image before its Text.
    /// </summary>
    public class ImageButton : Button
    {
    }
}
