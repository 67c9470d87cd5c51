/*
 * Picks the main page from the view name in AppState.CurrentView, matched against page class names
 * through nameof. Any other value, including null, falls back to a carousel that holds the home
 * view. Choosing the home view also sends an offline synchronization message. When app data has
 * never been pulled, the task also waits for a blocking synchronization before completing.
 */
using System.Threading.Tasks;
using StaffApp.Core.Messaging;
using StaffApp.Core.Pages;
using StaffApp.Core.Services;
using StaffApp.Core.Store;
using Xamarin.Forms;

namespace StaffApp.Core.Helpers
{
    public class ViewOrchestrator
    {
        private readonly Application _application;

        public ViewOrchestrator(Application application)
        {
            _application = application;
        }

        public async Task Next(AppState appState)
        {
            switch (appState.CurrentView)
            {
                case nameof(SettingsView):
                    _application.MainPage = new SettingsView();
                    break;
                case nameof(StatusView):
                    _application.MainPage = new StatusView();
                    break;
                case nameof(LoginView):
                    _application.MainPage = new LoginView();
                    break;
                case nameof(HomeView):
                    _application.MainPage = new HomeView();
                    OfflineSynchronizationMessage.Send();
                    if (appState.HasPulledAppData == false)
                        await BlockingSynchronizationMessage.Send();
                    break;

                default:
#pragma warning disable 0612, 618
                    _application.MainPage = new CarouselPage { Children = { new HomeView() } };
#pragma warning restore 0612, 618
                    break;
            }
        }
    }
}
