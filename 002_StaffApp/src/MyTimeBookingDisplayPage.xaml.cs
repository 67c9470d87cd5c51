/*
 * Shows one time booking, identified by a row ID, as a read-only form. Init stores the row ID and
 * awaits the booking request. On success, OnTimeBookingPairReceived sets the page title from the
 * booking date, keeps the booking's properties, and starts the field-definition request.
 * FillCategories then builds one display element per field and fills it with the booking value of
 * the same name. Both requests log failures and show a connection-error message on the main
 * thread.
 */
using Com.Sage.AllaRix.Reusable;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.Exceptions;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Flurl.Http;
using StaffApp.Models;
using StaffApp.Models.Time;
using StaffApp.UIElements;

namespace StaffApp
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MyTimeBookingDisplayPage : ContentPage
	{
		/// <summary>
		/// Top-level properties of the received booking, looked up by field name in FillCategories;
		/// null until a booking has arrived.
		/// </summary>
		IEnumerable<JProperty> props;
		/// <summary>
		/// Row ID of the booking, sent with the booking request; set by Init.
		/// </summary>
		string RowID = null;
		public MyTimeBookingDisplayPage ()
		{
			InitializeComponent ();
		}

		/// <summary>
		/// Completes when the booking request finishes; the field request it triggers is not
		/// awaited.
		/// </summary>
		public async Task Init(string rowId)
		{
			RowID = rowId;
			await GetTimeBookingPair();
		}

		/// <summary>
		/// Because this is async void, callers cannot await it or observe its exceptions, so every
		/// failure is handled in its own catch.
		/// </summary>
		private async void GetMyTimeFields()
		{
			try
			{
				var getToMiddlewareTask = MiddlewareRequest.GetFromMiddleware<TimeFieldsResponseModel>("time/MyTimeFields", new Com.Sage.AllaRix.Reusable.HttpServiceClient.Models.UriParameter { Session = SessionHandling.Instance.LoggedOnUser.UserSession }, false);
				(TimeFieldsResponseModel responseModel, System.Net.HttpStatusCode responseStatus) = await getToMiddlewareTask;

				if (responseStatus == System.Net.HttpStatusCode.OK)
				{
					FillCategories(responseModel);
				}
				else
				{
					// Any non-OK status is turned into an exception so the catch below reports it;
					// its "Failed middleware" text selects the generic connection message.
					throw new Exception($"Failed middleware request {"time/MyTimeFields"} [{responseStatus}]");
				}
			}
			catch (Exception e)
			{
				Logger.Error(e);

				Action callback = null;
				// Logout after the message only for XHRErrorException codes other than
				// PasswortExpired; any other failure leaves the session open.
				if (e is XHRErrorException ex && ex.ErrorCode != (int)XHRErrorException.ErrorCodes.PasswortExpired)
					callback = () => SessionHandling.Instance.LogOutAndReturnToLogin(true);

				// Matches case-insensitively, so "Failed middleware request time/MyTimeFields
				// [NotFound]" gets the fixed server-unreachable text; Flurl HTTP errors do too,
				// and anything else shows its own message.
				Device.BeginInvokeOnMainThread(() =>
				MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, e.Message.StartsWith("Failed Middleware", true, CultureInfo.InvariantCulture) || e is FlurlHttpException

				? new Message
				{
					Title = Language.p21_51_Verbindungsfehler,
					TitleId = (int)Language.CodeID.p21_51_Verbindungsfehler,
					Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen",
					TextId = (int)Language.CodeID.p21_d07_ServerkannminMinutenerreichba,
					ConfirmText = Language.p21_24_OK,
					ConfirmTextId = (int)Language.CodeID.p21_24_OK
				}
				: new Message
				{
					Title = Language.p21_51_Verbindungsfehler,
					TitleId = (int)Language.CodeID.p21_51_Verbindungsfehler,
					Text = e.Message,
					ConfirmText = Language.p21_24_OK,
					ConfirmTextId = (int)Language.CodeID.p21_24_OK
				}, callback));
			}
		}

		void FillCategories(TimeFieldsResponseModel model)
		{
			foreach (var categoryModel in model.Fields)
			{
				DisplayElement categoryElement = DisplayElementFactory.GetDisplayElement(categoryModel, true, true);
				// Prefills by exact name match with a booking property; a missing, null or empty
				// value keeps the element's default.
				string savedValue = props.FirstOrDefault(x => x.Name == categoryElement.Name)?.Value?.ToString();
				if (!string.IsNullOrEmpty(savedValue))
				{					
					categoryElement.DisplayValue = savedValue;
				}
				// Elements marked Hidden "yes" are still built and prefilled but never added to
				// the panel.
				if (categoryModel.Hidden != "yes")
				{
					// Children are added on the UI thread because this runs after an awaited
					// request.
					Device.BeginInvokeOnMainThread(() => DisplayPanel.Children.Add(categoryElement));
				}
			}
		}

		async Task GetTimeBookingPair()
		{
			try
			{
				var getToMiddlewareTask = MiddlewareRequest.GetFromMiddleware<TimeBookingPairResponseModel>("time/TimeBookingPair", new TimeBookingPairUriParameterModel { Session = SessionHandling.Instance.LoggedOnUser.UserSession, RowID = RowID }, false);
				(TimeBookingPairResponseModel responseModel, System.Net.HttpStatusCode responseStatus) = await getToMiddlewareTask;

				if (responseStatus == System.Net.HttpStatusCode.OK)
				{
					OnTimeBookingPairReceived(responseModel);
				}
				else
				{
					// Same status check as the field request; the catch below differs only in not
					// treating Flurl exceptions as connection errors.
					throw new Exception($"Failed middleware request {"time/TimeBookingPair"} [{responseStatus}]");
				}
			}
			catch (Exception e)
			{
				Logger.Error(e);

				Action callback = null;
				if (e is XHRErrorException ex && ex.ErrorCode != (int)XHRErrorException.ErrorCodes.PasswortExpired)
					callback = () => SessionHandling.Instance.LogOutAndReturnToLogin(true);

				// The "Failed middleware" prefix again picks the generic server-unreachable text
				// over e.Message.
				Device.BeginInvokeOnMainThread(() =>
				MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, e.Message.StartsWith("Failed Middleware", true, CultureInfo.InvariantCulture)

				? new Message
				{
					Title = Language.p21_51_Verbindungsfehler,
					TitleId = (int)Language.CodeID.p21_51_Verbindungsfehler,
					Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen",
					TextId = (int)Language.CodeID.p21_d07_ServerkannminMinutenerreichba,
					ConfirmText = Language.p21_24_OK,
					ConfirmTextId = (int)Language.CodeID.p21_24_OK
				}
				: new Message
				{
					Title = Language.p21_51_Verbindungsfehler,
					TitleId = (int)Language.CodeID.p21_51_Verbindungsfehler,
					Text = e.Message,
					ConfirmText = Language.p21_24_OK,
					ConfirmTextId = (int)Language.CodeID.p21_24_OK
				}, callback));
			}
		}

		void OnTimeBookingPairReceived(TimeBookingPairResponseModel model)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				// Supplies the booking date as the translation parameter; the fallback text is
				// used if no translation is found.
				Language.UpdateParameterForTranslation((int)Language.CodeID.p6_d06_ZeitbuchungvomX, (int)Language.CodeID.p6_d06_ZeitbuchungvomX_Parameter_Datum, model.Date);
				Title = Language.GetTextById((int)Language.CodeID.p6_d06_ZeitbuchungvomX, "Zeitbuchung vom " + model.Date);
			});
			// props must be set before GetMyTimeFields runs, because FillCategories reads it to
			// prefill values.
			props = JObject.FromObject(model).Properties();
			GetMyTimeFields();
		}
	}
}
