/*
 * Shows the label of the pick-list entry whose value equals the stored raw value, and falls back
 * to the raw value itself. Assigning PickListURL or PickListURLParameters starts a load. The load
 * builds the handler's URL string, reuses a cached list under that key or else fetches from the
 * middleware with a response type chosen by the mapped URI parameters. It caches the extracted
 * entries only on an OK status. Because the Value setter resolves the label again, the list and
 * the value may arrive in either order.
 */
using System;
using System.Collections.Generic;
using Com.Sage.AllaRix.Reusable.Caching;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Com.Sage.AllaRix.Reusable.Logging;
using System.Linq;
using StaffApp.Models;

namespace StaffApp.UIElements
{
	public class ReferencedTextDisplayElement : TextDisplayElement
	{
		/// <summary>
		/// Stays null until a load succeeds or hits the cache, and until then FindDisplayValue
		/// yields null so the raw value is shown.
		/// </summary>
		public List<PickListEntry> ReferenceElements { get; set; } = null;
		private readonly PickListUrlHandler pickListUrlHandler = new PickListUrlHandler();

		public string PickListURL
		{
			get => pickListUrlHandler.PickListURL;
			set
			{
				pickListUrlHandler.PickListURL = value;
				LoadReferenceListFromURL();
			}
		}

		public Dictionary<string, string> PickListURLParameters
		{
			get => pickListUrlHandler.PickListURLParameters;
			set
			{
				pickListUrlHandler.PickListURLParameters = value;
				LoadReferenceListFromURL();
			}
		}

		private async void LoadReferenceListFromURL()
		{
			// Both URL and parameters must be set, so whichever of the two is assigned second
			// triggers the fetch.
			if (!string.IsNullOrEmpty(pickListUrlHandler.PickListURL) && pickListUrlHandler.PickListURLParameters != null)
			{
				pickListUrlHandler.BuildUrlString();
				// UrlString is the cache key, so elements with the same URL and parameters share
				// one list.
				object foundPickList = Cache.Get(pickListUrlHandler.UrlString);

				if (foundPickList != null)
				{
					ReferenceElements = (List<PickListEntry>)foundPickList;
					DisplayValue = FindDisplayValue(Value);
				}
				else
				{
					try
					{
						var uriParams = new StringUriParameter();
						uriParams.Map(pickListUrlHandler.PickListURLParameters);
						System.Net.HttpStatusCode respStatus;

						// Checked in order: if both NortafenQueryString and Method are set, only
						// the SelectListProjectModel request runs.
						if(! uriParams.NortafenQueryString.IsNullOrEmpty())
						{
							var httpResponse = await MiddlewareRequest.GetFromMiddleware<SelectListProjectModel>(pickListUrlHandler.PickListURL, uriParams);
							var responseModel = httpResponse.Item1;
							var responseStatus = httpResponse.Item2;
							respStatus = responseStatus;

							ReferenceElements = pickListUrlHandler.ExtractPicklistElements(responseModel);
						}
						else if(! uriParams.Method.IsNullOrEmpty())
						{
							var httpResponse = await MiddlewareRequest.GetFromMiddleware<Newtonsoft.Json.Linq.JObject>(pickListUrlHandler.PickListURL, uriParams);
							var responseModel = httpResponse.Item1;
							var httpResponseStatus = httpResponse.Item2;
							respStatus = httpResponseStatus;
							
							ReferenceElements = pickListUrlHandler.ExtractPicklistElements(responseModel, new List<string>{Value});
						}
						else if(! uriParams.TableDefinition.IsNullOrEmpty())
						{
							var httpResponse = await MiddlewareRequest.GetFromMiddleware<List<InputfieldModel>>(pickListUrlHandler.PickListURL, uriParams);
							var responseModel = httpResponse.Item1;
							var responseStatus = httpResponse.Item2;
							respStatus = responseStatus;

							ReferenceElements = pickListUrlHandler.ExtractPicklistElements(responseModel);
						}
						else
						{
							var httpResponse = await MiddlewareRequest.GetFromMiddleware<List<SelectListItemModel>>(pickListUrlHandler.PickListURL, uriParams);
							var responseModel = httpResponse.Item1;
							var httpResponseStatus = httpResponse.Item2;
							respStatus = httpResponseStatus;

							ReferenceElements = pickListUrlHandler.ExtractPicklistElements(responseModel, false);
						}
						
						// ReferenceElements was already replaced above, so a non-OK reply leaves
						// the new list in place but neither caches it nor refreshes DisplayValue.
						if (respStatus == System.Net.HttpStatusCode.OK)
						{
							Cache.Insert(pickListUrlHandler.UrlString, ReferenceElements);
							DisplayValue = FindDisplayValue(Value);
						}
						else
						{
							throw new Exception($"Failed middleware post request {pickListUrlHandler.PickListURLParameters} [{respStatus}]");
						}
					}
					catch (Exception ex)
					{
						Logger.Error(ex);
						pickListUrlHandler.OnFetchPicklistFromURLError?.Invoke(ex);
					}
				}
			}
		}

		public override string Value
		{
			get => internalValue;
			set
			{
				internalValue = value;
				DisplayValue = FindDisplayValue(Value);

				//If there is no referenced entry, write the value.
				if (string.IsNullOrEmpty(DisplayValue))
				{
					// Main-thread writes run in queue order: the DisplayValue setter first queued
					// null, then this queues the raw value, so the field ends up showing the raw
					// value.
					Xamarin.Forms.Device.BeginInvokeOnMainThread(() => fieldValue.Text = internalValue);
				}
			}
		}

		public override string DisplayValue
		{
			get => displayValue;
			set
			{
				displayValue = value;
				Xamarin.Forms.Device.BeginInvokeOnMainThread(() => fieldValue.Text = displayValue);
			}
		}

		private string FindDisplayValue(string value)
		{
			if(ReferenceElements != null && value != null)
			{
				// Exact, case-sensitive match. With duplicate values the first entry wins, and an
				// entry with a null label makes the Value setter show the raw value.
				return ReferenceElements.FirstOrDefault(x => value == x.Value)?.Label;
			}

			return null;
		}
	}
}
