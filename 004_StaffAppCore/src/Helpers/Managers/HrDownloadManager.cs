/*
 * Tells the user about a failed HR document download with a localized alert on the owning view
 * model's page.
 */
using System;
using System.Threading.Tasks;
using Infrastructure.Shared.Helpers;
using StaffApp.Core.ViewModels;

namespace StaffApp.Core.Helpers.Managers
{
    public class HrDownloadManager : DownloadManager
    {
        private readonly BasicViewModel _view;

        public HrDownloadManager(BasicViewModel view)
        {
            _view = view;
        }

        protected override async Task ReportFail(IDocumentModel model, Exception exception)
        {
            // Placeholder 0 gets the filename, or the URL when there is no filename; placeholder 1
            // gets the exception message.
            var message = string.Format(_view.Localizations["HrRequest_Download_Failed_Message"], model?.Filename ?? model?.Url, exception?.Message);
            await _view.Page.DisplayAlert(
                _view.Localizations["HrRequest_Download_Failed_Title"],
                message,
                _view.Localizations["HrRequest_Download_Failed_Close"]);
        }
    }
}
