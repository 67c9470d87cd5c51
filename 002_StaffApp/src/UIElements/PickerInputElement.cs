/*
 * Presents a pick list in a Picker: the selected entry's Value is the element value and its Label
 * is the DisplayValue. The list is either assigned through PickList or fetched by
 * LoadPickListFromURL, which runs when PickListURL or PickListURLParameters are set. The fetch
 * reads Cache before asking the middleware and caches successful results. A Value set before any
 * list exists is parked in loadingValue, and a load is started whose success callback applies it
 * once PickList is assigned. User selections pass through OnIndexChanged, which updates the stored
 * value, label visibility, validation and OnChangedAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Caching;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Exceptions;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.Logging;
using Xamarin.Forms;

namespace StaffApp.UIElements
{
    public class PickerInputElement : InputFromPicklistElement
    {
        /// <summary>
        /// True while a list is being fetched; SetLoading then replaces the caption with a loading
        /// text.
        /// </summary>
        private bool loading;
        /// <summary>
        /// A Value requested before a list existed; it is applied and cleared once a list is
        /// present.
        /// </summary>
        private string loadingValue;
        /// <summary>
        /// Set when the current list came from Cache; in that case the incoming value wins over
        /// loadingValue when selecting.
        /// </summary>
        private bool isItemSourceFromCache;
        private readonly Picker picker;

        /// <summary>
        /// The label stands above the picker, which lists the pick list entries by their label; the
        /// required marker stands below.
        /// </summary>
        public PickerInputElement()
        {
            // The picker lists each entry's Label, while Value is what the element reports.
            picker = new Picker { ItemDisplayBinding = new Binding(nameof(PickListEntry.Label)) };
            picker.SelectedIndexChanged += OnIndexChanged;
            elementLayout.Children.Add(label);
            elementLayout.Children.Add(picker);
            elementLayout.Children.Add(requiredMarker);
        }

        /// <summary>
        /// Leaving the loading state restores the caption from picker.Title, which LabelText keeps
        /// equal to the label text.
        /// </summary>
        private void SetLoading(bool value)
        {
            loading = value;
            if (loading)
            {
                SetLoadingPlaceholder();
            }
            else
            {
                label.Text = picker.Title;
            }
        }

        public override string LabelText
        {
            get
            {
                return label.Text;
            }
            set
            {
                label.Text = value;
                // The picker title is the caption source for SetLoading and the loading
                // placeholder.
                picker.Title = value;
            }
        }





        /// <summary>
        /// Read by OnIndexChanged: the label shows only when this is set and a value is selected.
        /// </summary>
        public bool IsLabelShownWhenValueIsSet { get; set; }

        public override string Value
        {
            get => valueInternal;
            set
            {
                // Clearing keeps the previous non-empty value in OldValue, deselects on the main
                // thread and empties DisplayValue. OnChangedAction is not raised here.
                if (value == null) //clear given value
                {
                    if (!string.IsNullOrEmpty(valueInternal))
                    {
                        OldValue = valueInternal;
                    }
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        picker.SelectedItem = null;
                        picker.SelectedIndex = -1;
                    });
                    valueInternal = value;
                    DisplayValue = "";
                }
                else if (picker.ItemsSource == null)
                {
                    // Without a list the value cannot be matched yet, so it waits in loadingValue.
                    loadingValue = value;

                    //check if value is a defaultValue or not: 
                    //(if its a defaultValue, no oldValue could have been set, because the Value[Internal] is empty)
                    if (string.IsNullOrEmpty(valueInternal))
                    {
                        valueInternal = value; //set the value for the "visibility" of the label (isLabelShownWhenValueIsSet)
                        // The load runs only when no value was held before. Its success callback
                        // is LoadLoadingValue, which assigns Value again once PickList holds the
                        // list.
                        TaskCallExtensions.ExecuteSync(() => LoadPickListFromURL(() => LoadLoadingValue()).Wait());
                    }

                    // Fires whenever the parked value differs from OldValue, even though nothing
                    // is selected yet.
                    if (OldValue != value)
                    {
                        OnChangedAction?.Invoke();
                    }
                }
                else
                {
                    PickListEntry selectedItem = null;
                    int selectedIndex = -1;
                    string foundValue = value;

                    if (picker.ItemsSource is List<PickListEntry> pickList)
                    {
                        // With a cached list, or with no parked value, the incoming value is
                        // looked up. Otherwise the parked loadingValue takes precedence, which
                        // covers a list fetched from the middleware after Value was set. Either
                        // way the parked value is consumed.
                        if (isItemSourceFromCache || string.IsNullOrEmpty(loadingValue))
                        {
                            selectedItem = pickList.Find(x => x.Value == value);
                            selectedIndex = pickList.FindIndex(x => x.Value == value);
                            loadingValue = "";
                        }
                        else
                        {
                            selectedItem = pickList.Find(x => x.Value == loadingValue);
                            selectedIndex = pickList.FindIndex(x => x.Value == loadingValue);
                            loadingValue = "";
                        }

                        // When no entry matches, the given value is still stored, but DisplayValue
                        // becomes null.
                        if (selectedItem != null)
                        {
                            foundValue = selectedItem.Value;
                        }
                        // An empty previous value is never recorded, so a first assignment keeps
                        // whatever OldValue already held.
                        if (!string.IsNullOrEmpty(valueInternal) && valueInternal != foundValue)
                        {
                            OldValue = valueInternal;
                        }

                        // Selection is applied on the main thread, while valueInternal and
                        // DisplayValue change immediately.
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            picker.SelectedItem = selectedItem;
                            picker.SelectedIndex = selectedIndex;
                        });

                        valueInternal = foundValue;
                        DisplayValue = selectedItem?.Label;
                    }
                    else
                    {
                        // Any ItemsSource that is not a List<PickListEntry> is rejected.
                        throw new NotSupportedException("setting Value is only supportet for lists of PickListEntrys");
                    }
                }
            }
        }

        public override List<PickListEntry> PickList
        {
            // Returns null when the picker's ItemsSource is of another type.
            get => picker.ItemsSource as List<PickListEntry>;
            set
            {
                // The current value is captured before the list is swapped. If the element then
                // reports no value, it is reapplied and matched against the new list through the
                // Value setter.
                var oldValue = Value;
                picker.ItemsSource = value;

                if (string.IsNullOrEmpty(Value)) //if the item wasn't set before
                {
                    Value = oldValue;
                }
            }
        }

        public override string PickListURL
        {
            get => PickListUrlHandler.PickListURL;
            set
            {
                PickListUrlHandler.PickListURL = value;
                // Setting the URL starts a load and waits for it. Nothing is fetched while a list
                // is already present or while parameters are missing.
                TaskCallExtensions.ExecuteSync(() => LoadPickListFromURL().Wait());
            }
        }

        public int SelectedIndex => picker.SelectedIndex;


        public override Dictionary<string, string> PickListURLParameters
        {
            get => PickListUrlHandler.PickListURLParameters;
            set
            {
                PickListUrlHandler.PickListURLParameters = value;
                TaskCallExtensions.ExecuteSync(() => LoadPickListFromURL().Wait());
            }
        }

        private async Task LoadPickListFromURL(Action furtherSuccessAction = null)
        {
            // Loads only into an empty picker and only with a URL and a parameter dictionary.
            // Otherwise the call returns at once and furtherSuccessAction never runs.
            if (picker.ItemsSource == null && !string.IsNullOrEmpty(PickListUrlHandler.PickListURL) && PickListUrlHandler.PickListURLParameters != null)
            {
                PickListUrlHandler.BuildUrlString();
                // The built URL string is the cache key, so the same URL and parameters share one
                // list.
                var foundPickList = Cache.Get(PickListUrlHandler.UrlString);
                if (foundPickList != null)
                {
                    // On a hit, the list is assigned on the main thread and the success callback
                    // runs right after it within the same dispatch.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        SetLoading(true);
                        isItemSourceFromCache = true;
                        PickList = (List<PickListEntry>)foundPickList;
                        SetLoading(false);
                        furtherSuccessAction?.Invoke();
                    });
                }
                else
                {
                    isItemSourceFromCache = false;
                    Logger.Debug("load picklist");
                    SetLoading(true);
                    try
                    {
                        // The session parameter is read by indexer, so a dictionary without it
                        // throws here and ends in the catch below. The other keys are optional and
                        // copied only when non-empty.
                        StringUriParameter uriParams = new StringUriParameter()
                        {
                            Session = PickListUrlHandler.PickListURLParameters["session"],
                        };
                        PickListUrlHandler.PickListURLParameters.TryGetValue("tableDefinition", out var table);
                        if (!table.IsNullOrEmpty())
                        {
                            uriParams.TableDefinition = table;
                        }
                        PickListUrlHandler.PickListURLParameters.TryGetValue("nortafenQueryString", out var query);
                        if (!query.IsNullOrEmpty())
                        {
                            uriParams.NortafenQueryString = query;
                        }
                        PickListUrlHandler.PickListURLParameters.TryGetValue("method", out var method);
                        if (!method.IsNullOrEmpty())
                        {
                            uriParams.Method = method;
                        }
                        PickListUrlHandler.PickListURLParameters.TryGetValue("object", out var objectValue);
                        if (!objectValue.IsNullOrEmpty())
                        {
                            uriParams.Object = objectValue;
                        }
                        PickListUrlHandler.PickListURLParameters.TryGetValue("data", out var data);
                        if (!data.IsNullOrEmpty())
                        {
                            uriParams.Data = data;
                        }

                        List<PickListEntry> newPickList = new List<PickListEntry>();
                        System.Net.HttpStatusCode respStatus;

                        // The response shape is chosen by the first parameter present, in this
                        // order: query string, table definition, method. With none of them, the
                        // list-of-items form is tried.
                        if (!uriParams.NortafenQueryString.IsNullOrEmpty()) //Selection list as slp query
                        {
                            var (responseModel, httpResponseStatus) = await MiddlewareRequest.GetFromMiddleware<Models.SelectListProjectModel>(PickListUrlHandler.PickListURL, uriParams);
                            respStatus = httpResponseStatus;
                            newPickList = PickListUrlHandler.ExtractPicklistElements(responseModel);
                        }
                        else if (!uriParams.TableDefinition.IsNullOrEmpty())
                        {
                            var (responseModel, httpResponseStatus) = await MiddlewareRequest.GetFromMiddleware<List<Models.SelectListItemModel>>(PickListUrlHandler.PickListURL, uriParams);
                            respStatus = httpResponseStatus;
                            newPickList = PickListUrlHandler.ExtractPicklistElements(responseModel, false);
                        }
                        else if (!uriParams.Method.IsNullOrEmpty())
                        {
                            var (responseModel, httpResponseStatus) = await MiddlewareRequest.GetFromMiddleware<Newtonsoft.Json.Linq.JObject>(PickListUrlHandler.PickListURL, uriParams);
                            respStatus = httpResponseStatus;
                            newPickList = PickListUrlHandler.ExtractPicklistElements(responseModel);
                        }
                        else // Try to map on SelectionListItems
                        {
                            var (responseModel, httpResponseStatus) = await MiddlewareRequest.GetFromMiddleware<List<Models.SelectListItemModel>>(PickListUrlHandler.PickListURL, uriParams);
                            respStatus = httpResponseStatus;
                            newPickList = PickListUrlHandler.ExtractPicklistElements(responseModel, false);
                        }

                        // Only an OK status is cached and applied. Any other status becomes an
                        // exception, so it takes the same logging and error-callback path as a
                        // failed request.
                        if (respStatus == System.Net.HttpStatusCode.OK)
                        {
                            Cache.Insert(PickListUrlHandler.UrlString, newPickList);
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                PickList = newPickList;
                                furtherSuccessAction?.Invoke();
                            });
                        }
                        else
                        {
                            throw new Exception($"Failed MiddlewareRequest [{respStatus}/{PickListUrlHandler.PickListURL}]");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures stop here after logging and the handler's callback; the picker
                        // keeps no list and furtherSuccessAction is skipped.
                        Logger.Error(ex);
                        PickListUrlHandler.OnFetchPicklistFromURLError?.Invoke(ex);
                    }
                    finally
                    {
                        // Runs on success and failure alike, restoring the caption.
                        SetLoading(false);
                    }
                }
            }
        }


        /// <summary>
        /// Success callback for loads started from the Value setter. By now PickList is set, so
        /// Value takes the matching branch.
        /// </summary>
        private void LoadLoadingValue()
        {
            if (!string.IsNullOrEmpty(loadingValue))
            {
                Value = loadingValue;
            }
        }

        public void SetFocus()
        {
            picker.Focus();
        }

        public bool IsRequiredShown
        {
            set
            {
                if (value)
                {
                    // Re-adding appends the marker at the end, below the picker as in the
                    // constructor.
                    if (!elementLayout.Children.Contains(requiredMarker))
                    {
                        elementLayout.Children.Add(requiredMarker);
                    }
                }
                else
                {
                    elementLayout.Children.Remove(requiredMarker);
                }
            }
        }

        private void OnIndexChanged(object sender, EventArgs e)
        {
            // The stored value follows the picker directly, bypassing the Value setter and its
            // loadingValue handling.
            valueInternal = ((PickListEntry)picker.SelectedItem)?.Value;
            label.IsVisible = IsLabelShownWhenValueIsSet && !string.IsNullOrEmpty(Value);
            if (ErrorAfterCheck)
            {
                Check();
                UpdateErrorDisplay();
            }

            DisplayValue = ((PickListEntry)picker.SelectedItem)?.Label;

            // OnChangedAction fires only on a real change, and OldValue then advances to the new
            // value.
            if (OldValue != valueInternal)
            {
                OldValue = valueInternal;
                OnChangedAction?.Invoke();
            }
        }

        private void SetLoadingPlaceholder()
        {
            // Puts the picker title into parameter 1 of translation text 207 and shows the result
            // as the label, with the given fallback text.
            Language.UpdateParameterForTranslation(207, 1, picker.Title);
            label.Text = Language.GetTextById(207, "Lade {$1}...");
        }


    }
}
