/*
 * Edits a km-book entry and keeps the distance fields in step with the odometer inputs. Init sets
 * up ErrorAction, takes any saved values and their timestamp, and then fetches the field
 * definitions. CreateFields then creates, hooks and fills each element in turn. The hooks
 * recompute driven and paid kilometres whenever an odometer, private or commute field changes.
 * Choosing a numberplate loads that car's last reading into the old-odometer field, and Values
 * returns the saved timestamp along with the field values.
 */
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.Logging;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using StaffApp.Models;
using StaffApp.Models.Travel;
using StaffApp.UIElements;
using StaffApp.Models.KmBook;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Com.Sage.AllaRix.Reusable.Exceptions;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Xamarin.Essentials;

namespace StaffApp
{
	public class KmBookInputPage : InputPage
	{
		private NumericInputElement kmOld;
		private NumericInputElement kmNew;
		private NumericInputElement kmPrivate;
		private NumericInputElement kmToWork;
		private TextDisplayElement kmDriven;
		private TextDisplayElement kmPaid;
		/// <summary>
		/// Holds the timestamp of the first saved value that carries one, and stays null for a new
		/// entry or saved data without a timestamp.
		/// </summary>
		private long? timeStamp = null;

		public Action<Exception> ErrorAction { get; set; }

		public override List<DisplayfieldModel> Values
		{
			get
			{
				var values = base.Values;
				// The timestamp goes back as an extra entry of its own, so it is returned only
				// when the page was opened with saved data that had one.
				if (timeStamp.HasValue)
				{
					values.Add(new DisplayfieldModel() { TimeStamp = timeStamp });
				}
				return values;
			}
			set => base.Values = value;
		}

		public async Task Init(string type = "reise", List<DisplayfieldModel> data = null, Action<Exception> loadingError = null)
		{
			// Shared by Init and the numberplate lookup. The logout callback is attached only for
			// XHR errors whose code differs from the JSON/backend code.
			ErrorAction = (ex) =>
			{
				Logger.Error(ex);

				Action callback = null;
				if (ex is XHRErrorException e)
				{
					if (e.ErrorCode != MiscConstants.xhrErrorJsonOrBackend)
					{
						callback = () => SessionHandling.Instance.LogOutAndReturnToLogin(true);
					}
				}

				Device.BeginInvokeOnMainThread(() => MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, new Message()
				{
					Title = "Verbindungsfehler",
					TitleId = 31,
					Text = ex.Message,
					ConfirmText = "OK",
					ConfirmTextId = 24
				}, callback));

				LoadingWorked = false;
				loadingError?.Invoke(ex);
			};

			DataArray = data;
			if (DataArray != null)
			{
				timeStamp = data.FirstOrDefault(x => x.TimeStamp.HasValue)?.TimeStamp;
			}

			try
			{
				var (responseModel, responseStatus) = await MiddlewareRequest.GetFromMiddleware<FieldsOfKMBookResponseModel>("travel/FieldsOfKMBook", new UriParameter() { Session = SessionHandling.Instance.LoggedOnUser.UserSession, Type = type }, true);

				if (responseStatus == HttpStatusCode.OK)
				{
					CreateFields(responseModel, loadingError);
				}
				else
				{
					throw new Exception($"Failed middleware request {"kmbook/Km"} [{responseStatus}]");
				}
			}
			catch (Exception ex)
			{
				// A non-OK status arrives here as the exception thrown above, so it is handled
				// like any request failure.
				ErrorAction?.Invoke(ex);
			}
		}

		public void CreateFields(FieldsOfKMBookResponseModel model, Action<Exception> errorAction = null)
		{
			try
			{
				foreach (var field in model.Fields)
				{
					var element = CreateFieldElement(field);

					// Hooks are installed before the value is filled in, so each kilometre field
					// is already tracked when it gets its saved value.
					InstallHooks(element);
					UpdateValue(element);

					Add(element, "section");
				}

				InflateElements("section");
				// The first full recalculation runs only once all elements exist, because UpdateKm
				// does nothing until the driven, new and old fields are all found.
				UpdateKm();

				LoadingWorked = true;
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
				LoadingWorked = false;

				// Unlike Init's failures, this error shows the default message directly instead of
				// going through ErrorAction.
				MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, defaultErrorMessage, null);
				errorAction?.Invoke(ex);
			}
		}

		private DisplayElement CreateFieldElement(InputfieldModel field)
		{
			switch (field.Name)
			{
				case "kennz":
					return DisplayElementFactory.CreateNumberplateElement(field);
				default:
					return DisplayElementFactory.GetDisplayElement(field, true, false);
			}
		}

		private void InstallHooks(DisplayElement element)
		{
			switch (element.Name)
			{
				case "kennz":
					if (element is TypeAheadInputElement typeAhead)
					{
						typeAhead.OnElementChosen = async () =>
						{
							try
							{
								// The chosen type-ahead value is sent as the license plate, and a
								// non-OK status is turned into an exception that goes to
								// ErrorAction.
								var (responseModel, responseStatus) = await MiddlewareRequest.GetFromMiddleware<KmResponseModel>("kmbook/Km", new KmUriParameterModel() { Session = SessionHandling.Instance.LoggedOnUser.UserSession, LicensePlate = typeAhead.Value, Type = "reise" }, false);

								if (responseStatus == HttpStatusCode.OK)
								{
									// Dots are removed from the returned reading, so "12.345"
									// becomes "12345". The value is set on the main thread because
									// this callback runs after an await.
									Device.BeginInvokeOnMainThread(() => kmOld.Value = responseModel.DrivenKilimeters.Replace(".", ""));
								}
								else
								{
									throw new Exception($"Failed middleware request {"kmbook/Km"} [{responseStatus}]");
								}
							}
							catch (Exception ex)
							{
								Logger.Error(ex);
								ErrorAction?.Invoke(ex);
							}
						};
					}
					break;
				case "kmalt":
					kmOld = element as NumericInputElement;
					kmOld.OnChangedAction += UpdateKm;
					break;
				case "kmneu":
					kmNew = element as NumericInputElement;
					if (kmNew != null)
					{
						kmNew.OnChangedAction += UpdateKm;
					}
					break;
				case "kmprivat":
					kmPrivate = element as NumericInputElement;
					if (kmPrivate != null)
					{
						kmPrivate.OnChangedAction += UpdateKm;
					}
					break;
				case "kmdort":
					kmToWork = element as NumericInputElement;
					if (kmToWork != null)
					{
						kmToWork.OnChangedAction += UpdateKm;
					}
					break;
				case "km":
					kmDriven = element as TextDisplayElement;
					break;
				case "kmbez":
					kmPaid = element as TextDisplayElement;
					break;
			}
		}

		private void UpdateKm()
		{
			if (kmDriven != null && kmNew != null && kmOld != null)
			{
				var travelled = GetTravelledKm();
				kmDriven.Value = travelled.ToString();

				if (kmPaid != null)
				{
					// Private and commute kilometres count only when positive, and paid km never
					// drops below zero. For example, old 1000 and new 1250 give 250 driven; with
					// private 30 and commute 20, paid is 250 - 50 = 200.
					var privateAndWork = 0.0;
					if (kmPrivate != null && kmPrivate.NumericValue > 0)
					{
						privateAndWork += kmPrivate.NumericValue;
					}
					if (kmToWork != null && kmToWork.NumericValue > 0)
					{
						privateAndWork += kmToWork.NumericValue;
					}

					var paid = Math.Max(0.0, travelled - privateAndWork);
					kmPaid.Value = paid.ToString();
				}
			}
		}

		private void UpdateValue(DisplayElement element)
		{
			// Saved values are matched per element, and a saved DisplayValue replaces the
			// element's own only when it is not empty.
			if (DataArray != null && DataArray.Count > 0)
			{
				var data = DataArray.FirstOrDefault(x => element.Matches(x));
				if (data != null)
				{
					var displayValue = data.DisplayValue;
					if (!string.IsNullOrEmpty(displayValue))
					{
						element.DisplayValue = displayValue;
					}

					element.Value = data.Value;
				}
			}
			else
			{
				// Without saved data, the "art" picker gets the first entry of its pick list, if
				// it has one, and "zeitvon" gets the current time as HH:mm.
				switch (element)
				{
					case PickerInputElement picker when picker.Name == "art":
						if (picker.PickList != null && picker.PickList.Count > 0)
						{
							picker.Value = picker.PickList[0].Value;
						}
						break;
					case TimeInputElement timeInputElement when timeInputElement.Name == "zeitvon":
						timeInputElement.Value = DateTime.Now.ToString("HH:mm");
						break;
				}
			}
		}

		public void Refresh()
		{
			// Re-applies the saved values to all displayed elements. Any element with no matching
			// entry is set to null.
			if (DataArray != null && DataArray.Count > 0)
			{
				foreach (var element in displayElements.Values)
				{
					var data = DataArray.FirstOrDefault(x => element.Matches(x));
					element.Value = data?.Value;
				}
			}
		}

		/// <summary>
		/// A reading that went backwards gives 0, so new 900 after old 1000 counts as 0 km, and the
		/// cast to int drops any fraction.
		/// </summary>
		private int GetTravelledKm() => (int)Math.Max(0.0, kmNew.NumericValue - kmOld.NumericValue);
	}
}
