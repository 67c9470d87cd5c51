/*
 * Lists the user's archived A1 certificates from the middleware and opens one when it is tapped.
 * The constructor builds the list view and a provisional CertificateProvider. OnAppearing checks
 * the middleware version, then either loads the list or pops the page, and afterwards replaces the
 * provider with one wired to this page's layout, overlay, parent and error handler. GetData
 * fetches the archive, OnReceivedCertificates maps each item to a Certificate, and
 * ShowCertificates switches between the list and a placeholder. Load and mapping failures go to
 * ErrorAction, which hides the loading indicators and shows a message, adding a logout callback
 * for some XHR errors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using Acr.UserDialogs;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.BusinessObjects;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.Exceptions;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using StaffApp.Certificate;
using StaffApp.DataObjects;
using StaffApp.Models.Travel;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

using CertificateArchiveResponseModel = StaffApp.Models.Travel.CertificateArchiveResponseModel;
using CertificateArchiveItem = StaffApp.Models.Travel.CertificateArchiveItem;

// ReSharper disable once CheckNamespace
namespace StaffApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CertificateArchivePage : RefreshingPage
	{
		/// <summary>
		/// Replaced on every OnAppearing; the constructor's instance has only Url set, so it
		/// handles any selection made before the page first appears.
		/// </summary>
		private CertificateProvider certificateProvider;
		/// <summary>
		/// Set only when the version check fails and the parent is a NavigationPage.
		/// </summary>
		public Xamarin.Forms.NavigationPage NavigationPage;
		public StandardListView StandardListView {get; set;}

		private readonly LoadingOverlay loadingOverlay = new LoadingOverlay("");
		protected string url = "documents/a1Certificate";

		/// <summary>
		/// If the middleware is older than this version, OnAppearing loads nothing and tries to pop
		/// the page.
		/// </summary>
		protected Version neededMiddlewareVersion = new Version(4, 13, 0);

		public CertificateArchivePage ()
		{
			// https://github.com/xamarin/Xamarin.Forms/issues/8242
			// https://forums.xamarin.com/discussion/176508/xf-4-4-0-release-the-modal-page-is-not-fullscreen-under-iphone-10/p1
			On<iOS>().SetUseSafeArea(true);
			InitializeComponent ();
			this.StandardListView = new StandardListView
			{
				HasInfoToTheRightSubtitle = false, HasSubtitle = false, HasSubtitleLineTwo = false
			};

			// Pull-to-refresh calls RefreshListItems with the event's sender and args, which it
			// ignores.
			StandardListView.ItemSelected += OnItemSelected;
			StandardListView.IsPullToRefreshEnabled = true;
			StandardListView.Refreshing += RefreshListItems;
			StandardListView.Margin = new Thickness(0,0,0,0);
			MainLayout.Children.Add(StandardListView);
			certificateProvider = new CertificateProvider{ Url = url };
		}

		/// <summary>
	    /// Is fired when an item is selected
	    /// </summary>
	    private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
            // Anything that is not a Certificate, including null, is ignored.
            var item = e.SelectedItem as DataObjects.Certificate;
			
            if (item != null)
            {
                ((Xamarin.Forms.ListView)sender).SelectedItem = null;
				// only the mandatory parameters need to be set in this dto
	            var certificateParam = new CertificateParameterModel()
	            {
		            Session = SessionHandling.Instance?.LoggedOnUser?.UserSession,
		            DocumentNr = item.DocNr
	            };
	            
	            // The parameter carries only the session and the document number of the tapped
	            // row.
	            certificateProvider.LoadAndShowCertificate(certificateParam);
            }
        }

        protected override void OnAppearing()
        {
            Logger.Debug(".OnAppearing() called");
            var msg = new Message
            {
                Title = null,
                Text = "This functionality needs higher Sage NORTAFEN Middleware Version",
                TextId = 74,
                ConfirmText = "OK",
                ConfirmTextId = 24,
            };
            
            // If the check fails, the list is not loaded and the page removes itself when it sits
            // in a NavigationPage.
            if (MiddlewareRequest.CheckIfMiddlewareVersionIsAtLeast(neededMiddlewareVersion, this, msg))
            {
	            RefreshListItems();
            }
            else
            {
	            var navPage = Parent as Xamarin.Forms.NavigationPage;
	            if (navPage != null)
	            {
		            this.NavigationPage = navPage;
		            navPage.PopAsync();
	            }
            }
            
            // Built after loading starts, on every appearance, so later selections use a provider
            // holding this page's overlay, parent and ErrorAction.
            this.certificateProvider = new CertificateProvider
            {
	            Main = this.Main,
	            ErrorAction = ErrorAction,
	            Overlay = this.loadingOverlay,
	            Parent = this.Parent,
	            DisplayingPage = this,
	            Url = this.url
            };
        }

        public override void RefreshLists()
        {
            // Loads new data before the base refresh runs.
            GetData();
            base.RefreshLists();
        }

	    public void RefreshListItems(object sender = null, EventArgs e = null)
	    {
        	Logger.Debug("Refresh List Items called");
            GetData();
            // GetData is async void and returns at its first await, so both refresh indicators end
            // before the response arrives.
            StandardListView.EndRefresh();
            EmptyView.EndRefresh();
        }
	    
	    
		
        /// <summary>
        /// Async void, so callers cannot await it; all failures are handled in the catch below.
        /// </summary>
        public virtual async void GetData()
		{
			Logger.Debug("Get Data called");
			try
			{
				// Uses a fixed archive path; the url field is only used by the provider to fetch a
				// single certificate.
				var (responseModel, responseStatus) = await MiddlewareRequest.GetFromMiddleware<CertificateArchiveResponseModel>("documents/a1CertificateArchive", new UriParameter
				{
					Session = SessionHandling.Instance.LoggedOnUser.UserSession
				});
				
				if(responseStatus == HttpStatusCode.OK)
				{
					OnReceivedCertificates(responseModel);	
				}
				else
				{
					// Any status other than OK becomes an exception. Its message matches the
					// case-insensitive "Failed Middleware" check, so the generic connection text
					// is shown.
					throw new Exception(string.Format("Failed middleware request {0} [{1}]", "documents/a1CertificateArchive", responseStatus));	
				}
			}
			catch (Exception e)
			{
				Logger.Error(e);
				// Invalid-credential errors get a connection message here instead of going through
				// ErrorAction, so no logout callback is attached.
				if (e is InvalidUserOrPasswordException)
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						// The exception's own text is shown unless it is a failed middleware
						// request or a Flurl HTTP exception; those get the generic text with id
						// 32.
						var msg = !e.Message.StartsWith("Failed Middleware", true, CultureInfo.InvariantCulture) && !(e is Flurl.Http.FlurlHttpException) ?
						          new Message {Title = "Verbindungsfehler", TitleId = 31, Text = e.Message, ConfirmText = "OK", ConfirmTextId = 24} :
						          new Message {Title = "Verbindungsfehler", TitleId = 31, Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen", TextId = 32, ConfirmText = "OK", ConfirmTextId = 24};
						MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, msg);
					});
				}
				else
				{
					ErrorAction(e);
				}
			}
		}

		private void OnReceivedCertificates(CertificateArchiveResponseModel model)
		{
			try
			{
				var certificates = new List<DataObjects.Certificate>();

				// A null list gives an empty result, which ShowCertificates turns into the
				// placeholder.
				if (model.Certificates != null)
				{
					foreach (var certificateItem in model.Certificates)
					{
						var cert = new DataObjects.Certificate
						{
							Date = certificateItem.Date,
							Description = certificateItem.KindDescription,
							DocNr = certificateItem.DocumentNr,
							
						};

						certificates.Add(cert);
					}
				}

				// The list is shown on the main thread because this code may run after an await on
				// another thread.
				Device.BeginInvokeOnMainThread(() => ShowCertificates(certificates));
			}
			catch (Exception e)
			{
				Logger.Error(e);
				ErrorAction(e);
			}
		}



		protected void ShowCertificates(List<DataObjects.Certificate> certificates)
		{
		    // With any items, the list replaces the placeholder and the background is set to
		    // App.Blank.
		    if (certificates.Count > 0)
		    {
		        this.MainLayout.BackgroundColor = App.Blank;
                EmptyView.IsVisible = false;
                StandardListView.IsVisible = true;

                Device.BeginInvokeOnMainThread(() =>
                {
                    // The item template is set up again before the new items are assigned.
                    this.StandardListView.InitItemTemplate();
                    this.StandardListView.ItemsSource = certificates;
                });
            }
            else if (MainLayout.Children.Contains(StandardListView))
		    {
			    MainLayout.BackgroundColor = App.AccentedBackground;
		        PlaceholderItem placeholderItem = new PlaceholderItem
		        {
		            Image = EmptyListPictureProvider.GetPicture(),
		            Text = "Sie haben noch keine A1 Meldungen",
		            TextId = 421
                };
                EmptyView.ItemsSource = new List<PlaceholderItem> { placeholderItem };
                StandardListView.IsVisible = false;
                EmptyView.IsVisible = true;
            }
        }

		/// <summary>
		/// Hides the activity indicator and removes the loading overlay, then shows an error
		/// message. Both steps run on the main thread because callers may be on another thread.
		/// </summary>
		protected void ErrorAction(Exception ex)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				this.ActivityIndicator.IsVisible = false;
				this.ActivityIndicator.IsRunning = false;

				if (this.Main.Children.Contains(this.loadingOverlay))
				{
					this.Main.Children.Remove(this.loadingOverlay);
				}
			});

			Action callback = null;

			// An XHR error with any code except the JSON/backend one gets a callback that logs the
			// user out and returns to login.
			if (ex is XHRErrorException e && e.ErrorCode != MiscConstants.xhrErrorJsonOrBackend)
			{
				callback = () => SessionHandling.Instance.LogOutAndReturnToLogin(true);
			}

			// Messages starting with "Failed Middleware" (case-insensitive) get the generic
			// connection text. Other messages are shown as they are under the title "Fehler".
			var msg = !ex.Message.StartsWith("Failed Middleware", true, CultureInfo.InvariantCulture) ?
					  new Message { Title = "Fehler", TitleId = 25, Text = ex.Message, ConfirmText = "OK", ConfirmTextId = 24 } :
					  new Message {Title = "Verbindungsfehler", TitleId = 31, Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen", TextId = 32, ConfirmText = "OK", ConfirmTextId = 24};
			
			Device.BeginInvokeOnMainThread(() => MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, msg, callback));
		}



	}
}
