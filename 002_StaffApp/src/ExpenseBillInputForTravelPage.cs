/*
 * Travel variant of the expense bill input form: the expense's date, start time and country come
 * from a chosen travel section rather than from form fields. Init wires the callbacks and then
 * takes one of two paths. If SectionData is present, it adds a section picker and loads categories
 * only after a section is picked. Otherwise it fetches categories from the middleware
 * "expense/FieldsOfCategory" endpoint straight away. Picking a section writes the shared date,
 * country and FromTime state and subFieldsDictionary, then refetches categories. FillCategories
 * builds the category picker and field groups, and the one-shot loadingSuccess then attaches the
 * section header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Globalization;
using System.Net;

using StaffApp.Models;
using StaffApp.Models.Expense;
using StaffApp.UIElements;
using StaffApp.Exceptions;

using Com.Sage.AllaRix.Reusable;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.Exceptions;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement;

using Flurl;
using StaffApp.DataObjects;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using static Com.Sage.AllaRix.Reusable.AppCommons.App;

namespace StaffApp
{
	/// <summary>
	/// Form fields for country, date and start time ("land", "datum", "zeitvon") are never shown;
	/// their values are carried in the internal fields added by Values.
	/// </summary>
	public class ExpenseBillInputForTravelPage : ExpenseBillInputPage
    {
        private PickerInputElement travelSectionPicker;
        private Label countryAndDateLabel;
        private Label timeLabel;

        #region overwritten values
        /// <summary>
        /// FromDate wraps the inherited date field, so writes from SetSectionInfo and the section
        /// picker are visible here.
        /// </summary>
        public string FromDate { get { return date; } set { date = value; } }
        public string FromTime { get; set; } = null;
        /// <summary>
        /// Falls back to the logged-on user's TripCountryDescription until a section or loaded data
        /// sets countryDisplay.
        /// </summary>
        public string CountryDisplay { get { return countryDisplay ?? SessionHandling.Instance?.LoggedOnUser?.TripCountryDescription; } }
        /// <summary>
        /// Set by AddSectionPicker when more than one section exists, so OnAppearing moves focus to
        /// the section picker.
        /// </summary>
        private bool callSetFocus = false;
        private string countryDisplay = null;
        /// <summary>
        /// Guards InitTravelSectionInfo so the header is built only once; the labels stay null
        /// until then, which is why the picker only refreshes them when this is true.
        /// </summary>
        private bool headerIsVisible = false;
        private long? timeStamp = null;
        /// <summary>
        /// Drives ContinueIsVisible in OnAppearing; true when editing an existing entry or after a
        /// section was picked.
        /// </summary>
        private bool sectionChosen = false;
        public void SetTimeStamp(long timeStamp) => this.timeStamp = timeStamp;

        /// <summary>
        /// Appends country, date and start time under internal names to the base values;
        /// SetSectionInfo and RefreshTravelSectionInfo look them up again by these exact names.
        /// </summary>
        public override List<DisplayfieldModel> Values { get
            {
                var value = base.Values;
                value.Add(new DisplayfieldModel { Value = Country, DisplayValue = CountryDisplay, Name = "countryCodeInternalField" });
                value.Add(new DisplayfieldModel { Value = FromDate, Name = "fromDateInternalField" });
                value.Add(new DisplayfieldModel { Value = FromTime, Name = "fromTimeInternalField" });
                if (timeStamp != null)
                {
                    // An entry carrying only the timestamp; Init restores it by taking the first
                    // model whose TimeStamp is not null.
                    value.Add(new DisplayfieldModel { TimeStamp = timeStamp });
                }
                return value;
            }
            set => base.Values = value;
        }

        public override async Task Init(List<DisplayfieldModel> data = null, List<ExpensePictureItemEntryModel> images = null, Action<Exception> error = null)
        {
            // Categories in the exclude list are skipped by FillCategories, so "kmbuch" never
            // appears in the picker.
            ExcludeCategoryDuringFillStep("kmbuch");
            // Captures the conversion rate and currency elements as they are inflated; "kursumr"
            // may arrive either as an editable numeric input or as a read-only text display.
            OnInflateElement = (element) =>
            {
                if (element.Name == "kursumr" && element is NumericInputElement conversionElement)
                {
                    conversionRateField = conversionElement;
                }
                else if (element.Name == "kursumr" && element is TextDisplayElement conversionTextElement)
                {
                    conversionRateField = conversionTextElement;
                }
                else if (element.Name == "waehrung" && element is InputElement currentCurrency)
                {
                    currencyField = currentCurrency;
                }
            };

            // Request parameters for the category lookup; the "country" key is added later by
            // SetSectionInfo or by the section picker.
            subFieldsDictionary = new Dictionary<string, string>()
            {
                    { "session", SessionHandling.Instance?.LoggedOnUser?.UserSession },
                    { "type", "reise" },
                    { "date", date }
            };

            // Index other than -1 means an existing entry is being edited: it gets a delete
            // button, counts as having a section, and its section values are restored from data.
            if(Index != -1)
            {
                if (DeleteItem != null)
                {
                    ToolbarItems.Add(DeleteItem);
                }

                sectionChosen = true;

                SetSectionInfo(data);
            }

            // Runs once: it clears itself after the first run, so later category reloads from
            // another section pick skip the image and header setup.
            loadingSuccess = () =>
            {
                SetImageIfAvailable(images);
                InitTravelSectionInfo();
                LoadingWorked = true;
                loadingSuccess = null;
            };

            // An XHRErrorException whose code is not the JSON/backend error logs the user out when
            // the message is confirmed. NoCategoryException only changes the title. The message is
            // shown on the main thread, then the caller's error callback runs.
            ErrorAction = (ex) =>
            {
                Logger.Error(ex);
                Action callback = null;
                if (ex is XHRErrorException e && e.ErrorCode != MiscConstants.xhrErrorJsonOrBackend)
                {
                    callback = () => SessionHandling.Instance.LogOutAndReturnToLogin(true);
                }

                var message = new Message
                {
                    Title = "Verbindungsfehler",
                    TitleId = 31,
                    Text = ex.Message,
                    ConfirmText = "OK",
                    ConfirmTextId = 24
                };

                if (ex is NoCategoryException)
                {
                    message.Title = "Fehler";
                    message.TitleId = 25;
                }

                Device.BeginInvokeOnMainThread(() => MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, message, callback));

                error?.Invoke(ex);
            };

            if (data != null)
            {
                dataIsEmpty = false;
                DataArray = data;
                DocNr = Refund.GetValue(data, "doknr");
                Images = images;
                OldImages = images;
                ImageData = images;

                timeStamp = data.FirstOrDefault(x => x.TimeStamp != null)?.TimeStamp;

                var conversionString = Refund.GetValue(data, "conversionRate");
                // Parsed with en-US culture so "1.25" means 1.25 whatever the device locale; if
                // parsing fails, conversionRate keeps its previous value.
                if (conversionString != null && double.TryParse(conversionString, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.CreateSpecificCulture("en-US"), out var rate))
                {
                    conversionRate = rate;
                }
            }

            travelSectionPicker = new PickerInputElement
            {
                LabelText = Language.GetTextById(181, "Reiseabschnitt"),
                Name = "abschnitt"
            };

            // SelectedIndex indexes SectionData directly; this works because AddSectionPicker
            // builds the pick list in the same order as SectionData.
            travelSectionPicker.OnChangedAction = async () =>
            {
                if (travelSectionPicker.SelectedIndex < 0 || travelSectionPicker.SelectedIndex >= SectionData.Count)
                {
                    return;
                }

                // update variables
                date = SectionData[travelSectionPicker.SelectedIndex].Date;
                FromTime = SectionData[travelSectionPicker.SelectedIndex].TimeFrom;

                countryDisplay = SectionData[travelSectionPicker.SelectedIndex].CountryDisplay;
                country = SectionData[travelSectionPicker.SelectedIndex].Country;
                subFieldsDictionary["date"] = date;
                subFieldsDictionary["country"] = SectionData[travelSectionPicker.SelectedIndex].Country;
                sectionChosen = true;
                ContinueIsVisible = true;
                // Before the header exists, the values set above are picked up when
                // InitTravelSectionInfo builds it.
                if (headerIsVisible)
                {
                    RefreshTravelSectionInfo();
                }

                try
                {
                    // Categories depend on the section's date and country, so each pick reloads
                    // them.
                    var (responseModel, responseStatus) = await MiddlewareRequest.GetFromMiddleware<ExpenseFieldCategoryResponseModel>("expense/FieldsOfCategory", new ExpenseFieldsOfCategoryUriParameterModel
                    {
                        Session = SessionHandling.Instance.LoggedOnUser.UserSession,
                        Date = date,
                        Country = SectionData[travelSectionPicker.SelectedIndex].Country,
                        Type = subFieldsDictionary["type"]
                    }, true);

                    if (responseStatus == HttpStatusCode.OK)
                    {
                        // loadingSuccess is already null after the first successful load, so the
                        // ?. makes later calls do nothing.
                        FillCategories(responseModel, () => loadingSuccess?.Invoke());
                    }
                    else
                    {
                        throw new Exception($"Failed middleware request expense/FieldsOfCategory [{responseStatus}]");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    ErrorAction?.Invoke(ex);
                }
            };

            categoryPicker = new PickerInputElement
            {
                LabelText = Language.GetTextById(117, "Category"),
                Name = "kategorie"
            };

            // Switching category shows that category's group of field elements, which
            // FillCategories registered under the category name.
            categoryPicker.OnChangedAction = () =>
            {
                if (categoryPicker.Value != null)
                {
                    ChangeToList(categoryPicker.Value, loadingSuccess);
                }
            };

            qrCodeButton = new QrCodeInputElement();
            qrCodeButton.OnValueChanged += ParseQRCode;

            // With sections supplied, no categories are loaded here: they arrive on the first
            // section pick, which happens automatically when only one section exists.
            if (SectionData != null)
            {
                AddSectionPicker(error);
            }
            else
            {
                try
                {
                    var (responseModel, responseStatus) = await MiddlewareRequest.GetFromMiddleware<ExpenseFieldCategoryResponseModel>("expense/FieldsOfCategory", new ExpenseFieldsOfCategoryUriParameterModel
                    {
                        Session = subFieldsDictionary["session"],
                        Type = subFieldsDictionary["type"],
                        Date = subFieldsDictionary["date"],
                        Country = subFieldsDictionary["country"]
                    }, true);

                    if (responseStatus == HttpStatusCode.OK)
                    {
                        if (data != null)
                        {
                            DataArray = data;
                            Images = images;
                            OldImages = images;
                            ImageData = images;
                            // For stored data, SetCategoryAndFillData runs after the categories
                            // are built, so the saved category can be selected and its fields
                            // filled.
                            FillCategories(responseModel, () => SetCategoryAndFillData());
                        }
                        else
                        {
                            FillCategories(responseModel, () => loadingSuccess?.Invoke());
                        }
                    }
                    else
                    {
                        throw new Exception($"Failed middleware request expense/FieldsOfCategory [{responseStatus}]");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                    ErrorAction?.Invoke(ex);
                }
            }
        }
        #endregion

        #region overrideable methods
        /// <summary>
        /// Each non-excluded category becomes a picker entry and a field group named after it. A
        /// failure while building is logged and shown, but the entries collected so far are still
        /// assigned. An empty list throws NoCategoryException to the caller; in the section picker
        /// that reaches ErrorAction with the "Fehler" title.
        /// </summary>
        protected override void FillCategories(ExpenseFieldCategoryResponseModel response, Action nextAction)
        {
            var entries = new List<PickListEntry>();

            try
            {
                foreach (var cat in response.Categories)
                {
                    if (excludeCategories.Contains(cat.CategoryName))
                    {
                        continue;
                    }

                    Add(categoryPicker, cat.CategoryName);
                    entries.Add(new PickListEntry
                    {
                        Value = cat.CategoryName,
                        Label = cat.Label
                    });

                    foreach (var field in cat.Inputfields)
                    {
                        // These three values are taken from the travel section, so no input
                        // element is made for them.
                        if ("land" == field.Name || "datum" == field.Name || "zeitvon" == field.Name)
                        {
                            //country and date will be filled from outer values
                            continue;
                        }

                        var element = CreateDisplayForField(field);
                        // The change handler is only attached to real elements; the factory may
                        // return null.
                        if (element != null)
                        {
                            AddOnchangeActionPerType(element);
                        }

                        Add(element, cat.CategoryName);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, defaultErrorMessage);
            }

            categoryPicker.PickList = entries;
            if (entries.Count < 1)
            {
                throw new NoCategoryException(Language.GetTextById(238, "Es sind für dieses Land keine Spesenkategorien in NORTAFEN freigeschaltet!"));
            }
            // The first category is the default; it is preselected only for new entries, so loaded
            // data keeps its own category.
            categoryPicker.DefaultValue = entries[0].Value;
            if (dataIsEmpty)
            {
                categoryPicker.Value = entries[0].Value;
            }

            nextAction?.Invoke();
        }

        /// <summary>
        /// Inflates the given inputfield with a DisplayInputElement for its type
        ///</summary>
        /// <param name="field">The given inputfield to inflate</param>
        protected override DisplayElement CreateDisplayForField(InputfieldModel field)
        {
            switch(field.Name)
            { 
                case "land": return null;
                case "zeitvon": return null;
                case "datum": return null;
                // The second argument is true when there is no DataArray, that is, for a new
                // entry.
                default: return DisplayElementFactory.GetDisplayElement(field, DataArray == null);
            }
        }

        /// <summary>
        /// Builds the header once: an icon, a bold label with country and date, and a smaller label
        /// with the start time.
        /// </summary>
        private void InitTravelSectionInfo()
        {
            if(!headerIsVisible)
            {
                headerIsVisible = true;

                countryAndDateLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    FontAttributes = FontAttributes.Bold,
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = PrimaryText,
                    Margin = new Thickness(0, 0, -10, 0)
                };


                timeLabel = new Label
                {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.StartAndExpand,
                    VerticalTextAlignment = TextAlignment.Center,
                    TextColor = PrimaryText

                                    };

                RefreshTravelSectionInfo();

                var header = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Margin = new Thickness(0, 0 , 0, 0),
                    Padding = new Thickness(20, 20 , 0, 0),
                    Children =
                    {
                        new Image { Source = "abschnitt_large.png" , Margin = new Thickness(0, 0, 10, 0) , HeightRequest = 36},
                        countryAndDateLabel,
                        timeLabel
                    }
                };

                AddToHeader(header);

            }
        }

        public void RefreshTravelSectionInfo()
		{
			// Each value prefers page state and otherwise reads the internal field from DataArray.
			// The country rarely falls back, because CountryDisplay already falls back to the
			// user's trip country.
			var country = CountryDisplay ?? DataArray.FirstOrDefault(x => "countryCodeInternalField" == x.Name)?.DisplayValue;
			var date = FromDate ?? DataArray.FirstOrDefault(x => "fromDateInternalField" == x.Name)?.DisplayValue;
			var time = FromTime ?? DataArray.FirstOrDefault(x => "fromTimeInternalField" == x.Name)?.DisplayValue;

            // The labels are UI objects, so the update runs on the main thread; it can be called
            // from the async picker handler.
            Device.BeginInvokeOnMainThread(() =>
            {
                countryAndDateLabel.Text = $"{country} {date}";
                // The time goes into parameter 1 of text 325. With time "08:00", the untranslated
                // fallback reads "(08:00 Uhr)".
                Language.UpdateParameterForTranslation(325, 1, time);
                timeLabel.Text = Language.GetTextById(325, $"({time} Uhr)"); ;
            });
        }
        #endregion

        #region lifecycle events
		/// <summary>
		/// Resets the continue button on every appearance, because the page may return from another
		/// page with it hidden or disabled.
		/// </summary>
		protected override void OnAppearing()
		{
			ShouldRefresh = true;

			ContinueIsVisible = sectionChosen;
			ContinueIsEnabled = true;
			InputPanelIsEnabled = true;
			SetContinueButtonText("Speichern", 237);

			if (callSetFocus)
			{
				travelSectionPicker.SetFocus();
			}

			FocusFailElement();
		}
		#endregion

		#region Travel section

		private void SetSectionInfo(List<DisplayfieldModel> data)
		{
            // Prefers the internal fields written by Values and falls back to the form field names
            // when the data was saved without them.
            var dateElement = Refund.FindModel(data, "fromDateInternalField") ?? Refund.FindModel(data, "datum");
			date = dateElement?.Value;
            subFieldsDictionary["date"] = date;

            var countryCodeElement = Refund.FindModel(data, "countryCodeInternalField") ?? Refund.FindModel(data, "land");
            // The country code comes from Value, while countryDisplay below takes the readable
            // DisplayValue of the same model.
            subFieldsDictionary["country"] = countryCodeElement?.Value;

            var timeElement = Refund.FindModel(data, "fromTimeInternalField") ?? Refund.FindModel(data, "zeitvon");
            FromTime = timeElement?.Value;
			countryDisplay = countryCodeElement?.DisplayValue;
            country = subFieldsDictionary["country"];
        }

        /// <summary>
        /// Set by the caller before Init; whether it is null decides between the section-picker
        /// path and the immediate category fetch.
        /// </summary>
        public List<TravelSectionPickerElement> SectionData { get; set; } = null;

        /// <summary>
        /// Section titles serve as both value and label. The picker gets its own group
        /// "sectionpicker", inflated straight away so it shows before any category exists.
        /// </summary>
        private void AddSectionPicker(Action<Exception> errorAction = null, Action success = null)
		{
			try
			{
				var sectionPickList = new List<PickListEntry>();
				foreach (var section in SectionData)
				{
					sectionPickList.Add(new PickListEntry
					{
						Value = section.Title,
                        Label = section.Title
					});
				}

				Add(travelSectionPicker, "sectionpicker");
				travelSectionPicker.PickList = sectionPickList;
				InflateElements("sectionpicker");

				if (sectionPickList.Count == 1)
				{
                    // With a single section, its title is set as the picker value, so the user
                    // does not have to choose.
                    success += () => travelSectionPicker.Value = sectionPickList.FirstOrDefault().Value;
                }
				else
				{
					callSetFocus = true;
				}

				success?.Invoke();
            }
			catch (Exception ex)
			{
				// Marks loading as failed, shows the default error and forwards the exception to
				// the caller's error callback.
				Logger.Error(ex);
				LoadingWorked = false;
				MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, defaultErrorMessage);
				errorAction?.Invoke(ex);
			}
		}
		#endregion
	}
}
