/*
 * Hosts the documents screen and creates its HR documents view model when the page initializes,
 * not when this object is constructed. The property raises a change notification so bindings
 * receive the new instance.
 */
using StaffApp.Core.Messaging;
using System.Threading.Tasks;
using Unity;
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels
{
   public class MyDocumentsViewModel : BasicViewModel
    {
        public MyDocumentsViewModel()
        {

        }

        protected override Task OnInitializing()
        {
            HrDocuments = new HrDocumentsViewModel();
            return Task.CompletedTask;
        }

        HrDocumentsViewModel hrDocuments;
        public HrDocumentsViewModel HrDocuments
        {
            get => hrDocuments; set
            {
                if (Equals(hrDocuments, value)) return;
                hrDocuments = value;
                OnPropertyChanged();
            }
        }
    }
}
