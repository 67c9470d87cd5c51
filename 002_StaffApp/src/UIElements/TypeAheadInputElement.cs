/*
 * An input box that suggests entries from a pick list loaded from the middleware. The pick list is
 * fetched through PickListUrlHandler and cached under the built URL string, so elements with the
 * same URL and parameters share one list. While the user types, suggestions are narrowed by
 * case-insensitive substring search. Dependent elements search only filteredList, which is the
 * part of the list that matches the filter set through FilterValues. The Value setter turns either
 * an entry value or an entry label into the stored value and shows the entry label in the box.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Com.Sage.AllaRix.Reusable.Caching;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.Logging;
using dotMorten.Xamarin.Forms;
using StaffApp.Models;
using Xamarin.Forms;

namespace StaffApp.UIElements
{
	/// <summary>
	/// Type Ahead Input Element with suggestions from pick list
	/// </summary>
	public class TypeAheadInputElement : InputFromPicklistElement
	{
		/// <summary>
		/// Gets whether the element is loading or not
		/// </summary>
		public bool IsLoading { get; private set; }
		/// <summary>
		/// Gets or sets whether Custom Values are allowed or not
		/// </summary>
		public bool CustomValuesAllowed { get; set; }
		/// <summary>
		/// Gets or sets a custom placeholder text for the input field
		/// </summary>
		public string PlaceholderText { get; set; }
		/// <summary>
		/// Action that will be called when the element is chosen.
		/// </summary>
		public Action<PickListEntry> SuggestionChosenListener;

		/// <inheritdoc/>
		public override String DisplayValue => box.Text;
		/// <inheritdoc/>
		public override String LabelText
		{
			get { return label.Text; }
			// While the list is loading, the placeholder shows the loading text built from this
			// label; otherwise a custom PlaceholderText takes precedence over the label.
			set
			{
				label.Text = value;
				if (IsLoading)
				{
					SetLoadingPlaceholder();
				}
				else
				{
					box.PlaceholderText = PlaceholderText ?? value;
				}
			}
		}
		/// <summary>
		/// Gets or sets the action that will be called, when an element in the picklist will be called
		/// </summary>
		public Action OnElementChosen { get; set; }
		/// <summary>
		/// Gets or sets the list of filter names
		/// </summary>
		public List<String> FilterNames { get; set; }

		/// <inheritdoc/>
		public override String Value
		{
			// If no value has been resolved yet, whatever the user typed counts as the value.
			get { return String.IsNullOrEmpty(valueInternal) ? box.Text : valueInternal; }
			set
			{
				// Keeps the previous non-null value so the change check further down can tell
				// whether the value really changed.
				if (valueInternal != null && valueInternal != OldValue)
				{
					OldValue = valueInternal;
				}
				valueInternal = value;

				// With no list loaded yet, a load is started. A non-empty value is assigned again
				// once loading succeeds, so it can then be resolved against the loaded entries.
				if (PickList == null)
				{
					if (String.IsNullOrEmpty(value))
					{
						RefreshPickListFromURL();
					}
					else
					{
						RefreshPickListFromURL(furtherSuccessAction: () => Value = value);
					}
				}
				else
				{
					if (value == null)
					{
						box.Text = "";
					}
					else
					{
						PickListEntry entry = null;
						if (PickList.Count > 0)
						{
							// A dependent element first looks for a matching value and then for a
							// matching label, and accepts only entries that match the current
							// filter.
							if (IsDependentElement && filter != null)
							{
								entry = PickList.Find(
									pickListEntry => pickListEntry.Value == value
									                 && pickListEntry.IsMatching(filter));
								if (entry == null)
								{
									entry = PickList.Find(
										pickListEntry => pickListEntry.Label == value
										                 && pickListEntry.IsMatching(filter)
										                 && !String.IsNullOrEmpty(value));
								}
								if (entry != null)
								{
									valueInternal = entry.Value;
								}
							}
							else
							{
								// The value is matched first; if that fails, the label is matched.
								// For an entry with Value "A1" and Label "First", setting "First"
								// stores "A1".
								entry = PickList.Find(x => value == x.Value);
								if (entry == null && !String.IsNullOrEmpty(value))
								{
									entry = PickList.Find(x => value == x.Label);
									if (entry != null)
									{
										valueInternal = entry.Value;
									}
								}
							}
						}

						if (entry != null && IsDependentElement && filter != null && !entry.IsMatching(filter))
						{
							filteredValue = entry.Value;
							entry = null;
						}

						// Without custom values, input that matches no entry is cleared.
						if (!CustomValuesAllowed) { if (entry == null) { valueInternal = ""; box.Text = "";}}

						// The box shows the entry label, or the raw value when there is no label.
						Device.BeginInvokeOnMainThread(() =>
						{
							box.Text = String.IsNullOrEmpty(entry?.Label) ? valueInternal : entry.Label;
							label.IsVisible = !String.IsNullOrEmpty(box.Text);
						});
					}
					// Validation and OnChangedAction run only when the resolved value differs from
					// OldValue, including the first change from null.
					if (OldValue == null && valueInternal != null || OldValue != null && OldValue != valueInternal)
					{
						if (ErrorAfterCheck)
						{
							Check();
							UpdateErrorDisplay();
						}
						OnChangedAction?.Invoke();
					}

					Device.BeginInvokeOnMainThread(() => label.IsVisible = !String.IsNullOrEmpty(box.Text));
				}
			}
		}
		/// <inheritdoc/>
		public override string PickListURL
		{
			get
			{
				return PickListUrlHandler.PickListURL;
			}
			// Changing the URL or its parameters reloads the list at once.
			set
			{
				PickListUrlHandler.PickListURL = value;
				RefreshPickListFromURL();
			}
		}
		/// <inheritdoc />
		public override Dictionary<string, string> PickListURLParameters
		{
			get
			{
				return PickListUrlHandler.PickListURLParameters;
			}
			set
			{
				PickListUrlHandler.PickListURLParameters = value;
				RefreshPickListFromURL();
			}
		}

		private void SetLoadingPlaceholder()
		{
			// The label is set as parameter 1 of text 207 before that text is read, so the
			// placeholder names the list being loaded.
			Language.UpdateParameterForTranslation(207, 1, LabelText);
			box.PlaceholderText = Language.GetTextById(207, "Lade {$1}...");
		}

		private void PickListStartLoading()
		{
			// The box is disabled while the list is loading.
			IsLoading = true;
			box.IsEnabled = false;
			SetLoadingPlaceholder();
		}

		private void PickListFinishLoading()
		{
			IsLoading = false;
			box.IsEnabled = true;
			box.PlaceholderText = PlaceholderText ?? LabelText;
		}

		private void RefreshPickListFromURL(Action furtherSuccessAction = null)
		{
			PickListStartLoading();
			LoadPickListFromURL(furtherSuccessAction);
		}



		private async void LoadPickListFromURL(Action furtherSuccessAction = null)
		{
			// Without both a URL and parameters, nothing is requested.
			if (!String.IsNullOrEmpty(PickListUrlHandler.PickListURL) && PickListUrlHandler.PickListURLParameters != null)
			{
				PickListUrlHandler.BuildUrlString();
				// The cache key is the full URL string built from the URL and its parameters.
				var foundPickList = Cache.Get(PickListUrlHandler.UrlString);
				// Pick List was found in cache.
				if (foundPickList != null)
				{
					// A cached list is applied on the UI thread, and furtherSuccessAction runs
					// there after loading is marked as finished.
					Device.BeginInvokeOnMainThread(() =>
					{
						PickList = (List<PickListEntry>)foundPickList;
						if (IsDependentElement)
						{
							filteredList = PickList.FindAll(element => element.IsMatching(filter));
						}
						PickListFinishLoading();
						furtherSuccessAction?.Invoke();
					});
				}
				else
				{
					Logger.Debug("load picklist");
					try
					{
						StringUriParameter uriParams = new StringUriParameter();
						uriParams.Map(PickListUrlHandler.PickListURLParameters);

						var newPickList = new List<PickListEntry>();
						var respStatus = System.Net.HttpStatusCode.InternalServerError;

						// The response model depends on the parameters, checked in this order:
						// query string, table definition, method, and otherwise the number-plates
						// model. The first non-empty one decides.
						if (uriParams.NortafenQueryString.IsNullOrEmpty() == false)
						{
							var (responseModel, httpResponseStatus) = await MiddlewareRequest.GetFromMiddleware<SelectListProjectModel>(PickListUrlHandler.PickListURL, uriParams);
							respStatus = httpResponseStatus;
							newPickList = PickListUrlHandler.ExtractPicklistElements(responseModel);
						}
						else if (uriParams.TableDefinition.IsNullOrEmpty() == false)
						{
							var (responseModel, httpResponseStatus) = await MiddlewareRequest.GetFromMiddleware<List<SelectListItemModel>>(PickListUrlHandler.PickListURL, uriParams);
							respStatus = httpResponseStatus;
							newPickList = PickListUrlHandler.ExtractPicklistElements(responseModel, Name == "ort");
						}
						else if (uriParams.Method.IsNullOrEmpty() == false)
						{
							var (responseModel, httpResponseStatus) = await MiddlewareRequest.GetFromMiddleware<Newtonsoft.Json.Linq.JObject>(PickListUrlHandler.PickListURL, uriParams);
							respStatus = httpResponseStatus;
							// Dependent elements pass FilterNames when the entries are extracted.
							newPickList = IsDependentElement ? PickListUrlHandler.ExtractPicklistElements(responseModel, FilterNames) : PickListUrlHandler.ExtractPicklistElements(responseModel);
						}
						else
						{
							var (responseModel, httpResponseStatus) = await MiddlewareRequest.GetFromMiddleware<SelectListNumberPlatesModel>(PickListUrlHandler.PickListURL, uriParams);
							respStatus = httpResponseStatus;
							newPickList = PickListUrlHandler.ExtractPicklistElements(responseModel);
						}

						// Only an OK response is cached and applied. Any other status throws into
						// the outer catch.
						if (respStatus == System.Net.HttpStatusCode.OK)
						{
							try
							{
								Cache.Insert(PickListUrlHandler.UrlString, newPickList);
								Device.BeginInvokeOnMainThread(() =>
								{
									PickList = newPickList;
									if (IsDependentElement)
									{
										filteredList = PickList.FindAll(element => element.IsMatching(filter));
									}
									PickListFinishLoading();
								});
								furtherSuccessAction?.Invoke();
							}
							catch (Exception ex)
							{
								PickListUrlHandler.OnFetchPicklistFromURLError?.Invoke(ex);
							}
						}
						else
						{
							throw new Exception($"Failed MiddlewareRequest [{respStatus}]");
						}
					}
					catch (Exception e)
					{
						// On failure the box is enabled again and the error is reported through
						// OnFetchPicklistFromURLError.
						Device.BeginInvokeOnMainThread(PickListFinishLoading);
						PickListUrlHandler.OnFetchPicklistFromURLError?.Invoke(e);
					}
				}
			}
		}
		/// <inheritdoc/>
		public bool IsDependentElement { get; set; }

		private string filteredValue;
		/// <summary>
		/// The entries of PickList that match filter; dependent elements use this list instead of
		/// PickList as their suggestion source.
		/// </summary>
		private List<PickListEntry> filteredList;

		private Dictionary<String, String> filter;
		/// <inheritdoc/>
		public Dictionary<String, String> FilterValues
		{
			set
			{
				// filteredList is computed against the incoming filter before it is stored. A
				// value that was set aside in filteredValue is assigned again on the UI thread
				// under the new filter.
				filteredList = PickList?.FindAll(element => element.IsMatching(value));
				filter = value;
				if (!IsLoading)
				{
					box.PlaceholderText = PlaceholderText ?? LabelText;
				}

				if (filteredValue != null)
				{
					var valueToApply = filteredValue;
					Device.BeginInvokeOnMainThread(() => Value = valueToApply);
					filteredValue = null;
				}
			}
		}

		private readonly AutoSuggestBox box;

		/// <summary>
		/// The label, the suggest box and the required marker stand one below the other; the box
		/// reports typing, choosing, submitting and focus to this element.
		/// </summary>
		public TypeAheadInputElement()
		{
			box = new AutoSuggestBox();
			box.TextChanged += OnTextChanged;
			box.SuggestionChosen += OnSuggestionChosen;
			box.QuerySubmitted += OnQuerySubmitted;
			// Suggestions are given to the box only when it gains focus.
			box.Focused += SetItemSource;
			box.Unfocused += OnUnfocus;
			elementLayout.Children.Add(label);
			elementLayout.Children.Add(box);
			elementLayout.Children.Add(requiredMarker);
		}

		private void OnUnfocus(object sender, FocusEventArgs args)
		{
			// Leaving the box commits the typed text through Value, which resolves it against the
			// list. OnChangedAction then runs again even if nothing changed.
			Value = box.Text;
			OnChangedAction?.Invoke();
		}

		private void SetItemSource(object sender, FocusEventArgs e)
		{
			// Suggestions are set only when a non-empty list is loaded and no load is running.
			if (!IsLoading && PickList != null && PickList.Count >= 1)
			{
				box.ItemsSource = IsDependentElement ? filteredList : PickList;
			}
		}

		private void OnTextChanged(object sender, AutoSuggestBoxTextChangedEventArgs args)
		{
			var suggestBox = sender as AutoSuggestBox;
			if (suggestBox == null)
			{
				return;
			}
			// Only user typing with a loaded list opens suggestions; programmatic text changes
			// clear and close the list.
			if (args.Reason == AutoSuggestionBoxTextChangeReason.UserInput && PickList?.Count > 0)
			{
				if (String.IsNullOrEmpty(suggestBox.Text))
				{
					suggestBox.ItemsSource = IsDependentElement ? filteredList : PickList;
					// On empty input the full list is shown again. The box is unfocused and
					// refocused with the unfocus handler detached, so the empty text is not
					// committed as Value.
					suggestBox.Unfocused -= OnUnfocus;
					suggestBox.Unfocus();
					suggestBox.Unfocused += OnUnfocus;
					suggestBox.Focus();
				}
				else
				{
					suggestBox.ItemsSource = IsDependentElement ? 
						filteredList.FindAll(entry => IsFound(entry, suggestBox.Text)) : 
						PickList.FindAll(entry => IsFound(entry, suggestBox.Text));
				}
			}
			else
			{
				suggestBox.ItemsSource = null;
				suggestBox.IsSuggestionListOpen = false;
			}
		}

		private bool IsFound(PickListEntry entry, string searchText)
		{
			// The label is searched, or the value when there is no label; a label "Main Street"
			// matches the search "street".
			string text = String.IsNullOrEmpty(entry.Label)? entry.Value.ToLower() : entry.Label.ToLower();
			return text.Contains(searchText.ToLower());
		}

		private void OnSuggestionChosen(object sender, AutoSuggestBoxSuggestionChosenEventArgs args)
		{
			// The chosen entry's Value goes through the setter, which then shows its label.
			Value = ((PickListEntry) args.SelectedItem).Value;
			SuggestionChosenListener?.Invoke((PickListEntry) args.SelectedItem);
		}

		private void OnQuerySubmitted(object sender, AutoSuggestBoxQuerySubmittedEventArgs args)
		{
			// Pressing submit on a chosen suggestion only raises OnElementChosen. Typed text that
			// matches exactly one entry fills the box with that entry's string form.
			if (args.ChosenSuggestion != null)
			{
				OnElementChosen?.Invoke();
			}
			else if (!String.IsNullOrEmpty(args.QueryText) && sender is AutoSuggestBox suggestBox && PickList?.Count > 0)
			{
				var filteredByInput = IsDependentElement ? 
					filteredList.FindAll(entry => IsFound(entry, args.QueryText)) : 
					PickList.FindAll(entry => IsFound(entry, args.QueryText));
				// Only do this if only one element remains, because this is an acceptable result
				if(filteredByInput.Count == 1)
				{
					suggestBox.TextMemberPath = filteredByInput[0].ToString();
					suggestBox.Text = filteredByInput[0].ToString();
				}
			}
		}
	}
}
