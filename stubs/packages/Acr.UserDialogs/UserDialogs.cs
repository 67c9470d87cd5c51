// Stand-in for Acr.UserDialogs' UserDialogs (not served by NuGet here). The dialogs go through the
// Xamarin.Forms page dialogs of the main page (DisplayActionSheet, DisplayPromptAsync, DisplayAlert),
// which the platform answers, and the chosen action is run on the main thread.
using System.Linq;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; } = new PageDialogs();

        private class PageDialogs : IUserDialogs
        {
            private static Page Page => Application.Current?.MainPage;

            public void ActionSheet(ActionSheetConfig config)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var chosen = await Page.DisplayActionSheet(config.Title, config.Cancel?.Text, null, config.Options.Select(option => option.Text).ToArray());
                    config.Options.FirstOrDefault(option => option.Text == chosen)?.Action?.Invoke();
                });
            }

            public void Prompt(PromptConfig config)
            {
                Device.BeginInvokeOnMainThread(async () =>
                {
                    var text = await Page.DisplayPromptAsync(null, config.Message, config.OkText ?? "OK", config.IsCancellable ? config.CancelText ?? "Cancel" : null, config.Placeholder);
                    config.OnAction?.Invoke(new PromptResult(text != null, text));
                });
            }

            public void Alert(string message)
            {
                Device.BeginInvokeOnMainThread(async () => await Page.DisplayAlert(null, message, "OK"));
            }
        }
    }
}
