/*
 * Shows a saved km-book entry as read-only fields. Init asks the middleware for the field
 * definitions of the given type, and CreateFields builds one display element per field, filling
 * each from the expense data held in Data. Failures are logged and shown once on the main thread.
 * They are also reported through loadingError, and LoadingWorked records whether the page loaded.
 */
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.Logging;
using StaffApp.Models.Refund;
using StaffApp.Models.Travel;
using StaffApp.UIElements;
using System;
using System.Globalization;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace StaffApp
{
	public class KmBookDisplayPage : ExpenseBillDisplayPage
	{
		public KmBookDisplayPage ()
		{
			ContinueIsEnabled = false;
			ContinueIsVisible = false; 
		}

		public async Task Init (ExpenseModel data, string type = "reise", Action<Exception> loadingError = null)
		{
			// CreateFields reads Data, so it must be set before the request completes.
			Data = data;

			try
			{
				var (responseModel, responseStatus) = await MiddlewareRequest.GetFromMiddleware<FieldsOfKMBookResponseModel>("travel/FieldsOfKMBook", new UriParameter() { Session = Com.Sage.AllaRix.Reusable.SessionManagement.SessionHandling.Instance.LoggedOnUser.UserSession, Type = type }, true);

				if (responseStatus == HttpStatusCode.OK)
				{
					CreateFields(responseModel);
				}
				else
				{
					throw new Exception($"Failed middleware request {"kmbook/Km"} [{responseStatus}]");
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex);

				Action callback = null;
				// Only an XHR error whose code differs from the JSON/backend code attaches a
				// logout callback; any other exception leaves callback null, so closing the
				// message does nothing further.
				if (ex is Com.Sage.AllaRix.Reusable.Exceptions.XHRErrorException e)
				{
					if (e.ErrorCode != MiscConstants.xhrErrorJsonOrBackend)
					{
						callback = () => Com.Sage.AllaRix.Reusable.SessionManagement.SessionHandling.Instance.LogOutAndReturnToLogin(true);
					}
				}

				Device.BeginInvokeOnMainThread(() =>
				{
					// The case-insensitive prefix check matches the "Failed middleware request"
					// exception thrown above for a non-OK status, so that exception and Flurl HTTP
					// errors show the fixed text with TextId 32, while every other exception shows
					// its own message.
					if (!ex.Message.StartsWith("Failed Middleware", true, CultureInfo.InvariantCulture) && !(ex is Flurl.Http.FlurlHttpException))
					{
						MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, new Message()
						{
							Title = "Verbindungsfehler",
							TitleId = 31,
							Text = ex.Message,
							ConfirmText = "OK",
							ConfirmTextId = 24
						}, callback);
					}
					else
					{
						MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, new Message()
						{
							Title = "Verbindungsfehler",
							TitleId = 31,
							Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen",
							TextId = 32,
							ConfirmText = "OK",
							ConfirmTextId = 24
						}, callback);
					}
				});

				LoadingWorked = false;
				loadingError?.Invoke(ex);
			}
		}

		public void CreateFields(FieldsOfKMBookResponseModel model)
		{
			foreach (var field in model.Fields)
			{
				var element = DisplayElementFactory.GetDisplayElement(field, false, true);

				var propertyName = element.Name;
				// A boolean property becomes the localized yes/no text, any other value uses its
				// string form, and a missing property leaves Value null, which skips the
				// description lookup below.
				element.Value = Data.GetJsonProperty(propertyName) is bool value ?
					(value ? Language.GetTextById(407, "Ja") : Language.GetTextById(408, "Nein")) :
					Data.GetJsonProperty(propertyName)?.ToString();

				if (!string.IsNullOrEmpty(element.Value))
				{
					try
					{
						// The description is read from the property named without its last "_"
						// suffix, so "art_id" reads "art"; a name with no "_", or one only at
						// index 0, reads name + "_besch" instead. A null result falls back to
						// Value, and a non-string value fails the cast and is handled by the
						// catch.
						int lastIndex = element.Name.LastIndexOf("_");
						element.DisplayValue = (lastIndex > 0 ? (string)Data.GetJsonProperty(propertyName.Remove(lastIndex)) : (string)Data.GetJsonProperty(propertyName + "_besch")) ?? element.Value;
					}
					catch
					{
						element.DisplayValue = element.Value;
						Logger.Info("Description for Property not found");
					}
				}

				Add(element, "section");
			}

			// The elements are inflated only after the loop has added every one to the section.
			InflateElements("section");
			LoadingWorked = true;
		}
	}
}
