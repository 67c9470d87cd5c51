using StaffApp.Core.Helpers;
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels
{
    /// <summary>
    /// Use to set proper ViewModel to view page.
    /// </summary>
    /// <typeparam name="T">View page type</typeparam>
    public class HrMenu<T> : IHrMenu where T : Page, new()
    {
        /// <summary>
        /// Menu entry text.
        /// </summary>
        public string Name { get; set; }
        public object ViewModel { get; set; }

        /// <summary>
        /// Each call creates a new page bound to the stored ViewModel.
        /// </summary>
        public Page GetView()
        {
            return ViewFactory.CreateView<T>(ViewModel);
        }
    }
}
