/*
 * Downloads a document's file to the user's documents folder and opens it with the platform file
 * handler, reporting the outcome through two virtual hooks for subclasses. Dependencies are
 * resolved from the Unity container at construction, so the container must be set up first. The
 * transfer runs behind a blocking busy popup and sends the stored AppState's authentication token
 * as an x-api-key header.
 */
using Infrastructure.Shared.Helpers;
using Serilog;
using StaffApp.Core.DeviceSpecific;
using StaffApp.Core.Messaging;
using StaffApp.Core.Store;
using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Unity;
using Xamarin.Forms;

namespace StaffApp.Core.Helpers.Managers
{
	public class DownloadManager : IDownloadManager
	{
		private readonly IFileManagement _fileManagement;
		private readonly IStore<AppState> _appStateStore;
		private readonly IPopupBlockUIHandler _popupBlockUiHandler;

		public DownloadManager()
		{
			this._appStateStore = UnityConfig.Container.Resolve<IStorageFactory>().GetItemStore<AppState>(true);
			this._fileManagement = UnityConfig.Container.Resolve<IFileManagement>();
			this._popupBlockUiHandler = UnityConfig.Container.Resolve<IPopupBlockUIHandler>();
		}

		protected virtual Task ReportFail(IDocumentModel model, Exception exception)
		{
			return Task.CompletedTask;
		}

		protected virtual Task ReportSuccess(IDocumentModel attachment)
		{
			return Task.CompletedTask;
		}

		public async Task DownloadAttachment(IDocumentModel document)
		{
			MessagingCenter.Instance.Send(new SimpleNotificationMessage("FILE_DOWNLOADING"), "Notifications");
			using var client = new WebClient();
			try
			{
				var downloadDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
				// GetFileName keeps only the last segment, so "docs/../b.pdf" becomes "b.pdf" and
				// the file goes directly into the documents folder. Empty, "." and ".." are
				// rejected, and the catch reports that as a failure.
				var fileName = Path.GetFileName(document.Filename);
				if (string.IsNullOrEmpty(fileName) || fileName == "." || fileName == "..")
				{
					throw new InvalidOperationException("Invalid attachment file name.");
				}

				var filePath = Path.Combine(downloadDirectory, fileName);

				await this._popupBlockUiHandler.BlockUiWhileExecuting(async () =>
				{
					var appState = await this._appStateStore.Load();
					var authorizationKey = appState.LastKnownLoginState.AuthenticationToken;
					client.Headers.Add("x-api-key", authorizationKey);
					await client.DownloadFileTaskAsync(new Uri(document.Url), filePath);
				});

				if (File.Exists(filePath))
				{
					if (this._fileManagement == null)
					{
						return;
					}

					var fileUri =
						await this._fileManagement
							.OpenFile(filePath, MimeType.GetFromFile(filePath));
					// When OpenFile hands back a location other than filePath, the downloaded copy
					// is deleted.
					if (fileUri != null && fileUri != filePath)
					{
						File.Delete(filePath);
					}

					// Success is reported only when the file exists after the download; a missing
					// file reports neither outcome.
					await this.ReportSuccess(document);
				}
			}
			catch (Exception e)
			{
				Log.Error(e, nameof(this.DownloadAttachment));
				await this.ReportFail(document, e);
			}

			// CLEAR is the subject NotificationMessageFactory maps to a null notification.
			MessagingCenter.Instance.Send(new SimpleNotificationMessage("CLEAR"), "Notifications");
		}
	}
}
