/*
 * Download manager whose failure hook shows an alert with three localized texts on the given view
 * model's page; success keeps the base no-op.
 */
using Infrastructure.Shared.Helpers;
using StaffApp.Core.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace StaffApp.Core.Helpers.Managers
{
	public class AttachmentsDownloadManager : DownloadManager
	{
		private readonly BasicViewModel _view;

		public AttachmentsDownloadManager(BasicViewModel view)
		{
			this._view = view;
		}

		protected override Task ReportFail(IDocumentModel model, Exception exception)
		{
			// Without a page or localizations no alert can be built, so the failure is only logged
			// by the caller.
			if (this._view?.Page == null)
			{
				return Task.CompletedTask;
			}

			if (this._view?.Localizations == null)
			{
				return Task.CompletedTask;
			}

			// Queued on the UI thread and not awaited, so ReportFail returns before the alert is
			// closed.
			Device.BeginInvokeOnMainThread(async () =>
			{
				await this._view.Page.DisplayAlert
					(this._view.Localizations["Planning_Download_Failed_Title"],
					this._view.Localizations["Planning_Download_Failed_Message"],
					this._view.Localizations["Planning_Download_Failed_Close"]);
			});
			return Task.CompletedTask;
		}
	}
}
