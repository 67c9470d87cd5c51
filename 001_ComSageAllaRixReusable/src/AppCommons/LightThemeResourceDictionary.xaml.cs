using Xamarin.Forms;

namespace Com.Sage.AllaRix.Reusable.AppCommons
{
    /// <summary>
    /// Resource dictionary holding the light theme.
    /// </summary>
    public partial class LightThemeResourceDictionary : ResourceDictionary
    {
        /// <summary>
        /// Loads the resources declared in the matching XAML file.
        /// </summary>
        public LightThemeResourceDictionary()
        {
            // This call must stay in the constructor, otherwise the dictionary holds none of its
            // XAML resources.
            InitializeComponent();
        }
    }
}
