/*
 * Hosts the HR requests screen. It creates its HrRequestsViewModel during page initialization
 * rather than in the constructor, and the property notifies bindings when that instance is
 * assigned.
 */
using StaffApp.Core.Messaging;
using System.Threading.Tasks;
using Unity;
using Xamarin.Forms;

namespace StaffApp.Core.ViewModels
{
   public class MyHrRequestViewModel : BasicViewModel
    {
        public MyHrRequestViewModel()
        {

        }

        protected override Task OnInitializing()
        {
            // Every initialization replaces the nested view model with a new instance.
            HrRequests = new HrRequestsViewModel();
            return Task.CompletedTask;
        }
        HrRequestsViewModel hrRequests;
        public HrRequestsViewModel HrRequests
        {
            get => hrRequests; set
            {
                if (Equals(hrRequests, value)) return;
                hrRequests = value;
                OnPropertyChanged();
            }
        }
    }
}
