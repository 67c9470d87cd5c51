/*
 * Builds an expense entry form whose pages are selected through a shared category picker and
 * filled from middleware responses. Each expense category gets its own page, and each expense type
 * gets its own subfield list. Init fetches the categories and FillCategories creates each
 * category's fields. Picking an expense type fetches its subfields, which AddSubfields adds, and
 * ChangeToList then hides the shown lists and inflates the chosen one. When saved data is passed
 * in, SetCategoryAndFillData and AfterSubFieldsAdded copy it back into matching elements, and
 * dataIsEmpty tells later steps that such data exists. Change handlers keep the total, the
 * exchange rate and the km book up to date, and failures in asynchronous handlers are routed
 * through ErrorAction.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.Exceptions;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using StaffApp.DataObjects;
using StaffApp.Exceptions;
using StaffApp.Models;
using StaffApp.Models.Expense;
using StaffApp.Models.KmBook;
using StaffApp.Models.Travel;
using StaffApp.Receipt;
using StaffApp.UIElements;
using Xamarin.Forms;

namespace StaffApp
{
    public class ExpenseBillInputPage : InputPage
    {
        /// <summary>
        /// Date sent with every exchange-rate request; Init sets it to the literal "today".
        /// </summary>
        protected string date;
        /// <summary>
        /// Shared picker added first to every category list and every expense type list, so it
        /// stays visible whichever list is inflated; its change handler switches to the picked
        /// category's list.
        /// </summary>
        protected PickerInputElement categoryPicker;
        /// <summary>
        /// Single QR element whose scanned text goes to ParseQRCode; AddSubfields adds it to each
        /// expense type list, and ChangeToList adds it to other lists except "spesen" and "kmbuch".
        /// </summary>
        protected QrCodeInputElement qrCodeButton;
        /// <summary>
        /// Query values for the subfield request: Init creates it with "session" and "country", the
        /// Country setter updates "country" once it exists, and the spesa handler adds or replaces
        /// "expenseType".
        /// </summary>
        protected Dictionary<string, string> subFieldsDictionary;
        /// <summary>
        /// Element named "waehrung", captured by the inflate hook in Init; UpdateExchangeRate reads
        /// its value and does nothing while it is null or empty.
        /// </summary>
        protected InputElement currencyField;

        /// <summary>
        /// Last value picked in a spesa picker; while it is set, ChangeToList("spesen") shows this
        /// expense type's list instead of the "spesen" list.
        /// </summary>
        protected string expenseType = null;
        /// <summary>
        /// Stays true for a new entry. SetCategoryAndFillData clears it when saved data carries a
        /// category, which stops FillCategories from preselecting the first category and makes
        /// AddSubfields refill new subfields from DataArray.
        /// </summary>
        protected bool dataIsEmpty = true;

        /// <summary>
        /// Images passed to Init with saved data; Refresh reapplies them and resets ImageData to
        /// them.
        /// </summary>
        public List<ExpensePictureItemEntryModel> OldImages { get; set; } = null;

        /// <summary>
        /// Images that AfterSubFieldsAdded applies to picture elements after it has refilled the
        /// field values.
        /// </summary>
        public List<ExpensePictureItemEntryModel> ImageData { get; set; } = null;

        /// <summary>
        /// Total shown on the page, added under the empty list identifier in Init; UpdateSum writes
        /// the same text here and into every other "gesamt" text display.
        /// </summary>
        private readonly TextDisplayElement sumDisplay = new TextDisplayElement
        {
            Name = "gesamt",
            LabelText = Language.GetTextById(161, "Gesamtbetrag"),
            Value = "0,00"
        };

        /// <summary>
        /// Provides a action that is executed after the loading for a list is complete.
        /// </summary>
        protected Action loadingSuccess = null;

        /// <summary>
        /// Action that should be executed when an exception ocurred within the page
        /// </summary>
        public Action<Exception> ErrorAction { get; set; }

        /// <summary>
        /// Representation of the km elements
        /// </summary>
        protected readonly KmBook kmBook = new KmBook();

        /// <summary>
        /// Element named "kursumr", captured when inflated; while it is set, ConversionRate reads
        /// from it instead of from the conversionRate field.
        /// </summary>
        protected DisplayElement conversionRateField = null;

        /// <summary>
        /// Fallback rate used while no "kursumr" element was captured; it starts at 1, is taken
        /// from saved data in Init and is replaced by the middleware rate in UpdateExchangeRate.
        /// </summary>
        protected double conversionRate = 1d;

        public ExpenseBillInputPage()
        {
        }

        protected string country = null;

        /// <summary>
        /// Country to be used for expense field requests and others
        /// </summary>
        public string Country
        {
            // An explicitly set country wins; otherwise the logged-on user's trip country is used,
            // or null if there is no session or user.
            get => country ?? SessionHandling.Instance?.LoggedOnUser?.TripCountry;

            set
            {
                country = value;
                // Only an existing entry is updated, so setting Country before Init leaves no
                // trace here; Init then copies the value in through the getter.
                if (subFieldsDictionary != null && subFieldsDictionary.ContainsKey("country"))
                {
                    subFieldsDictionary["country"] = value;
                }
            }
        }

        /// <summary>
        ///  Categories that should not appear in the fetched expenses list
        /// </summary>
        protected readonly List<string> excludeCategories = new List<string>();

        /// <summary>
        /// Dummy so double's that are received as xml from the middleware (e.g. conversionrate) are parse-able in a correct, non-culture specific way
        /// </summary>
        protected readonly System.Globalization.CultureInfo deCulture = CultureInfo.CreateSpecificCulture("de-DE");

        /// <summary>
        /// Extends the base values with the conversion rate and, when allowed, the saved document
        /// number, so the stored list carries both.
        /// </summary>
        public override List<DisplayfieldModel> Values
        {
            get
            {
                // sadly some parts of the expense storage code still work with a list-oriented approach.
                var values = base.Values;
                // Written in en-US form, e.g. 1.25 becomes "1.25", which is the form Init parses
                // back from saved data.
                values.Add(
                    new DisplayfieldModel
                    {
                        Value = ConversionRate.ToString(CultureInfo.CreateSpecificCulture("en-US")),
                        Name = "conversionRate"
                    });

                // the server isn't so smart this time (ironic) to be able to cope with a number that is being used even if it doesn't exist.
                // ==> so the doknr will only be sent if the images haven't changed.
                if (!HaveImagesChanged && DataArray != null)
                {
                    // Taken from the data passed to Init, not from any element on the page.
                    var docNrModel = DataArray.FirstOrDefault(x => "doknr" == x.Name);
                    if (docNrModel != null)
                    {
                        values.Add(
                            new DisplayfieldModel
                            {
                                Value = docNrModel.Value,
                                Name = docNrModel.Name
                            });
                    }
                }

                return values;
            }

            set => base.Values = value;
        }

        /// <summary>
        /// Value of the conversion rate (as double)
        /// </summary>
        public double ConversionRate => conversionRateField == null
                                            ? conversionRate
                                            : conversionRateField.GetType() == typeof(NumericInputElement)
                                                ? (conversionRateField as NumericInputElement).NumericValue
                                                : double.Parse(conversionRateField.Value, NumberStyles.Number, deCulture);

        /// <summary>
        /// Builds all category dependent data, sets category according to the data received from datalog
        /// if no category is given, or depedent on location...
        /// </summary>
        public void Refresh()
        {
            // Replays the loading steps for saved data in order: category and fields, then
            // subfield values, then the old images, and finally makes those images the current
            // ImageData.
            SetCategoryAndFillData();
            AfterSubFieldsAdded();
            SetImageIfAvailable(OldImages);
            ImageData = OldImages;
        }

        /// <summary>
        /// Exclude a category during the fill step. Useful if not all categories should be shown.
        /// Call before calling init
        /// </summary>
        /// <param name="category">Category.</param>
        protected void ExcludeCategoryDuringFillStep(string category)
        {
            // Only affects categories filled after the call, because FillCategories checks this
            // list while it creates the pages.
            excludeCategories.Add(category);
        }

        /// <summary>
        /// Sets up hooks, handlers and the shared picker, then requests the categories for Country
        /// and builds their pages; for saved data it also restores the category and values. All
        /// failures end in one dialog plus the caller's error action.
        /// </summary>
        public virtual async Task Init(List<DisplayfieldModel> data = null, List<ExpensePictureItemEntryModel> images = null, Action<Exception> error = null)
        {
            // Called for each element as it is inflated; it captures the elements named "kursumr"
            // and "waehrung", so ConversionRate and UpdateExchangeRate use whichever of them was
            // inflated last.
            OnInflateElement = (DisplayElement element) =>
            {
                if (element.Name == "kursumr" && element is NumericInputElement conversionElement)
                {
                    conversionRateField = conversionElement;
                }
                else if (element.Name == "kursumr" && element is TextDisplayElement conversionDisplayElement)
                {
                    conversionRateField = conversionDisplayElement;
                }
                else if (element.Name == "waehrung" && element is InputElement element1)
                {
                    currencyField = element1;
                }
            };

            date = "today";

            // Captures Country at this point; later changes reach the "country" entry through the
            // Country setter.
            subFieldsDictionary = new Dictionary<string, string>
            {
                { "session", SessionHandling.Instance?.LoggedOnUser?.UserSession },
                { "country", Country }
            };

            // The delete button is shown only for an existing entry (Index other than -1) and only
            // when one was supplied.
            if (Index != -1 && DeleteItem != null)
            {
                ToolbarItems.Add(DeleteItem);
            }

            if (data != null)
            {
                // Parsed with en-US to match how Values writes the rate; a missing or unparsable
                // value keeps the rate at 1.
                string conversionString = Refund.GetValue(data, "conversionRate");
                if (conversionString != null && double.TryParse(conversionString, NumberStyles.Any, CultureInfo.CreateSpecificCulture("en-US"), out double rate))
                {
                    conversionRate = rate;
                }
            }

            // One-shot completion: it applies the images given to Init, marks loading as done and
            // then clears itself, so later ?.Invoke calls through this field do nothing.
            loadingSuccess = () =>
            {
                SetImageIfAvailable(images);
                LoadingWorked = true;
                loadingSuccess = null;
            };

            // Shared handler for failures in the request handlers set up below. It logs, shows one
            // dialog on the main thread and forwards the exception to the caller's error action.
            // An XHRErrorException whose code is not xhrErrorJsonOrBackend also makes confirming
            // the dialog log out and return to login.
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
                // A missing category gets the error title instead of the connection title, while
                // the text stays the exception message.
                if (ex is NoCategoryException)
                {
                    message.Title = "Fehler";
                    message.TitleId = 25;
                }

                Device.BeginInvokeOnMainThread(() => MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, message, callback));
                error?.Invoke(ex);
            };

            categoryPicker = new PickerInputElement
            {
                LabelText = Language.GetTextById(117, "Category"),
                Name = "kategorie"
            };

            // A null value leaves the current list shown.
            categoryPicker.OnChangedAction = () =>
            {
                if (categoryPicker.Value != null)
                {
                    ChangeToList(categoryPicker.Value, loadingSuccess);
                }
            };

            qrCodeButton = new QrCodeInputElement();
            qrCodeButton.OnValueChanged += ParseQRCode;

            // The total display is added before any category, under the empty list identifier
            // rather than a category name.
            Add(sumDisplay, "");
            try
            {
                // Requests all categories and their input fields for the current country; a non-OK
                // status is turned into an exception so the catch below shows it.
                var (responseModel, responseStatus) = await MiddlewareRequest.GetFromMiddleware<ExpenseFieldCategoryResponseModel>(
                    "expense/FieldsOfCategory",
                    new ExpenseFieldsOfCategoryUriParameterModel
                    {
                        Session = SessionHandling.Instance.LoggedOnUser.UserSession,
                        Country = this.Country
                    },
                    true);

                if (responseStatus == HttpStatusCode.OK)
                {
                    // With saved data, the document number, data and images are stored before
                    // FillCategories runs, because SetCategoryAndFillData runs at its end and
                    // reads DataArray.
                    if (data != null)
                    {
                        DocNr = Refund.GetValue(data, "doknr");
                        DataArray = data;

                        Images = images;
                        OldImages = images;
                        ImageData = images;

                        FillCategories(responseModel, () => SetCategoryAndFillData());
                    }
                    else
                    {
                        // For a new entry, completion only runs loadingSuccess, and its image step
                        // does nothing when images is null.
                        FillCategories(responseModel, () => loadingSuccess?.Invoke());
                    }
                }
                else
                {
                    throw new Exception($"Failed Middleware request {"expense/FieldsOfCategory"} [{responseStatus}]");
                }
            }
            catch (Exception ex)
            {
                // Also catches the NoCategoryException from FillCategories, since that call runs
                // inside this try. Unlike ErrorAction, it replaces the text with a generic
                // connection message for the non-OK status exception above, matched by its "Failed
                // Middleware" prefix ignoring case, and for FlurlHttpException.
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
                else if (ex.Message.StartsWith("Failed Middleware", true, CultureInfo.InvariantCulture) || ex is Flurl.Http.FlurlHttpException)
                {
                    message.Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen";
                    message.TextId = 32;
                }

                Device.BeginInvokeOnMainThread(() => MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, message, callback));
                error?.Invoke(ex);
            }
        }

        public ToolbarItem DeleteItem { get; set; }

        /// <summary>
        /// Fills all selectable expense items
        /// </summary>
        /// <param name="model">The data of the middleware request.</param>
        /// <param name="nextAction">Any action that should be executed in the end of the step</param>
        protected virtual void FillCategories(ExpenseFieldCategoryResponseModel model, Action nextAction)
        {
            // Collects one pick list entry per category that is not excluded; each category name
            // is also the list identifier that its fields are added under.
            var values = new List<PickListEntry>();

            try
            {
                foreach (ExpenseFieldCategoryModel categoryModel in model.Categories)
                {
                    if (excludeCategories.Contains(categoryModel.CategoryName))
                    {
                        continue;
                    }

                    string categoryDisplayName = categoryModel.Label;

                    // The shared picker goes into each category's list before that category's
                    // fields.
                    Add(categoryPicker, categoryModel.CategoryName);
                    values.Add(new PickListEntry { Value = categoryModel.CategoryName, Label = categoryModel.Label });

                    foreach (InputfieldModel field in categoryModel.Inputfields)
                    {
                        DisplayElement createdElement;
                        // Fields of "kmbuch" get no per-type change handlers; they are wired into
                        // kmBook instead, and its "kennz" field takes the numberplate element from
                        // the factory.
                        if ("kmbuch" == categoryModel.CategoryName)
                        {
                            createdElement = "kennz" == field.Name ? DisplayElementFactory.CreateNumberplateElement(field) : CreateDisplayForField(field);
                            AddFieldToKmBook(createdElement);
                        }
                        else
                        {
                            createdElement = CreateDisplayForField(field);
                            if (createdElement != null)
                            {
                                AddOnchangeActionPerType(createdElement);
                            }
                        }

                        Add(createdElement, categoryModel.CategoryName);
                    }
                }
            }
            catch (Exception exception)
            {
                // A failure partway keeps the categories collected so far, and the pick list below
                // is still set from them.
                Logger.Error(exception);
                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, defaultErrorMessage);
            }

            categoryPicker.PickList = values;

            // No usable category at all is thrown to the caller; for Init that is its catch, which
            // titles the dialog as an error.
            if (values.Count < 1)
            {
                throw new NoCategoryException(Language.GetTextById(238, "Es sind für dieses Land keine Spesenkategorien in NORTAFEN freigeschaltet!"));
            }
            else
            {
                categoryPicker.DefaultValue = values[0].Value;

                // Only a new entry preselects the first category; saved data sets its own category
                // in SetCategoryAndFillData.
                if (dataIsEmpty)
                {
                    categoryPicker.Value = values[0].Value;
                }
            }

            // Runs only when at least one category exists, because the throw above skips it.
            nextAction?.Invoke();
        }

        /// <summary>
        /// Get the display for a inputfield
        /// </summary>
        /// <returns>The correct displayElement. Null if for this field no element should be shown.</returns>
        /// <param name="field">The name of the element.</param>
        protected virtual DisplayElement CreateDisplayForField(InputfieldModel field)
            => DisplayElementFactory.GetDisplayElement(field, DataArray == null, false);

        /// <summary>
        /// Restores a saved entry from DataArray, which must already be set, as Init does before
        /// FillCategories calls this.
        /// </summary>
        protected void SetCategoryAndFillData()
        {
            // when data is not null, the call was inserted from datalog
            // therefore set the category and the other correct values
            string logCategory = DataArray.FirstOrDefault(x => "kategorie" == x.Name)?.Value;
            // Without a saved category nothing is restored, and only the km book is recomputed.
            if (!string.IsNullOrEmpty(logCategory))
            {
                // fill all left fields once
                dataIsEmpty = false;
                // Cleared before the picker is set, so that AddSubfields, when it runs for the
                // saved expense type, refills the new fields from DataArray.
                categoryPicker.Value = logCategory;

                var specification = DataArray.FirstOrDefault(x => "spesa" == x.Name)?.Value;

                // fill all remaining elements
                var elementDisplays = new List<IList<DisplayElement>>();
                // Snapshot of the lists taken before any value is set, so the loops below work on
                // a fixed set of lists.
                foreach (var elements in this.displayElementLists.Values)
                {
                    elementDisplays.Add(elements);
                }

                // With a saved expense type only the spesa elements are set here, and
                // AfterSubFieldsAdded writes the remaining values when AddSubfields creates that
                // type's subfields. Without one, every saved value is copied now and loading is
                // finished.
                if (!string.IsNullOrEmpty(specification))
                {
                    foreach (var list in elementDisplays)
                    {
                        var elem = list.FirstOrDefault(x => "spesa" == x.Name);
                        if (elem != null)
                        {
                            elem.Value = specification;
                        }
                    }
                }
                else
                {
                    foreach (var list in elementDisplays)
                    {
                        foreach (var element in DataArray)
                        {
                            var displayElement = list.FirstOrDefault(x => x.Matches(element));
                            if (displayElement != null)
                            {
                                var value = element.Value;
                                if (displayElement is InputElement presentWorkaround && presentWorkaround.Name == "waehrung")
                                {
                                    // OldValue gets the saved value too, before Value, so the
                                    // currency element starts with matching old and current
                                    // values.
                                    presentWorkaround.OldValue = value;
                                }

                                displayElement.Value = value;
                            }
                        }
                    }

                    // Completion is signalled only on this branch; with a saved expense type it
                    // comes from the ChangeToList call in the spesa handler.
                    loadingSuccess?.Invoke();
                }

                // Shows the saved category's list without a completion action.
                ChangeToList(logCategory);
            }

            // Runs on every call, so the km book totals reflect whatever values were restored.
            kmBook.ComputeValues();
        }

        /// <summary>
        /// Copies every saved value into the matching elements of every list, including subfield
        /// lists added since the first fill, then reapplies ImageData.
        /// </summary>
        protected void AfterSubFieldsAdded()
        {
            foreach (var pair in displayElementLists)
            {
                foreach (var element in DataArray)
                {
                    DisplayElement arrayElement = pair.Value.FirstOrDefault(x => x.Matches(element));
                    // The category and expense type selectors are skipped, so refilling the
                    // subfields leaves them as they are; a subfield list's read-only expense type
                    // takes its saved value.
                    if (arrayElement != null && "spesen" != arrayElement.Name && !("spesa" == arrayElement.Name && arrayElement is InputElement) && "kategorie" != arrayElement.Name)
                    {
                        string value = element.Value;
                        if (arrayElement is InputElement presentWorkaround && presentWorkaround.Name == "waehrung")
                        {
                            presentWorkaround.OldValue = value;
                        }

                        arrayElement.Value = value;
                    }
                }
            }

            SetImageIfAvailable(ImageData);
        }

        /// <summary>
        /// Does nothing for null. Otherwise each picture element in any list that matches a picture
        /// takes its value and label, so a picture matching elements in several lists sets all of
        /// them.
        /// </summary>
        protected void SetImageIfAvailable(List<ExpensePictureItemEntryModel> images)
        {
            if (images != null)
            {
                foreach (var onDisplayLists in displayElementLists)
                {
                    foreach (var picture in images)
                    {
                        foreach (var element in onDisplayLists.Value)
                        {
                            if (element is PictureInputElement presentPictureElement && presentPictureElement.Matches(picture))
                            {
                                presentPictureElement.Value = picture.Value;
                                presentPictureElement.LabelText = picture.LabelText;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wires a kmbuch field into kmBook by its name cut at the first digit, e.g. "kmneu2"
        /// counts as "kmneu". Input fields are the numberplate or numeric parts whose changes
        /// recompute the book; other elements are only registered as km displays.
        /// </summary>
        protected void AddFieldToKmBook(DisplayElement fieldElement)
        {
            if (fieldElement is InputElement inputField)
            {
                switch (ExtractRelevantNamePart(fieldElement))
                {
                    case "kennz":
                        if (fieldElement is TypeAheadInputElement typeAhead)
                        {
                            kmBook.Numberplate = typeAhead;
                            // When a plate is chosen, the km reading for that plate is fetched,
                            // dated by the "abfahrtd" element of a shown list when it has a value.
                            typeAhead.OnElementChosen = async () =>
                            {
                                Dictionary<string, string> parameter = new Dictionary<string, string>
                                {
                                   { "session", SessionHandling.Instance?.LoggedOnUser?.UserSession },
                                   { "licenceplate", typeAhead.Value }
                                };

                                string dateString = null;
                                DisplayElement dateElement = GetElementByName("abfahrtd");
                                if (dateElement is DateInputElement dateInput && !string.IsNullOrEmpty(dateInput.Value))
                                {
                                    // The date is sent as day, month and year separated by dashes;
                                    // no date is sent when the element is missing or empty.
                                    dateString = dateInput.Date.ToString("dd-MM-yyyy");
                                    parameter.Add("date", dateString);
                                }

                                try
                                {
                                    var (responseModel, responseStatus) = await MiddlewareRequest.GetFromMiddleware<KmResponseModel>(
                                        "kmbook/Km",
                                        new KmUriParameterModel
                                        {
                                            Session = SessionHandling.Instance.LoggedOnUser.UserSession,
                                            LicensePlate = typeAhead.Value,
                                            Date = dateString
                                        },
                                        false);

                                    if (responseStatus == HttpStatusCode.OK)
                                    {
                                        // The result is written on the main thread, and its dots
                                        // are removed, e.g. "12.345" becomes "12345", before the
                                        // book recomputes.
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            kmBook.KmOld.Value = responseModel.DrivenKilimeters.Replace(".", "");
                                            kmBook.ComputeValues();
                                        });
                                    }
                                    else
                                    {
                                        throw new Exception($"Failed middleware request {"kmbook/Km"} [{responseStatus}]");
                                    }
                                }
                                catch (Exception exception)
                                {
                                    Logger.Error(exception);
                                    ErrorAction?.Invoke(exception);
                                }
                            };
                        }

                        break;
                    case "kmneu":
                        kmBook.KmNew = inputField as NumericInputElement;
                        // Each numeric part recomputes the book on every change.
                        inputField.OnChangedAction = () => kmBook.ComputeValues();
                        break;
                    case "kmalt":
                        kmBook.KmOld = inputField as NumericInputElement;
                        inputField.OnChangedAction = () => kmBook.ComputeValues();
                        break;
                    case "kmprivat":
                        kmBook.PrivatePart = inputField as NumericInputElement;
                        inputField.OnChangedAction = () => kmBook.ComputeValues();
                        break;
                    case "kmdort":
                        kmBook.JoblocationPart = inputField as NumericInputElement;
                        inputField.OnChangedAction = () => kmBook.ComputeValues();
                        break;
                }
            }
            else if (fieldElement != null)
            {
                switch (ExtractRelevantNamePart(fieldElement))
                {
                    case "km":
                        // Non-input elements are only registered as the driven and paid km
                        // displays.
                        kmBook.DrivenKm = fieldElement;
                        break;
                    case "kmbez":
                        kmBook.PayedKm = fieldElement;
                        break;
                }
            }
        }

        /// <summary>
        /// Adds the onchange action of a display element depending on the type
        /// </summary>
        /// <param name="fieldElement">The display element.</param>
        protected virtual void AddOnchangeActionPerType(DisplayElement fieldElement)
        {
            // Names are matched without their digits, so "wert1" and "wert2" both take the "wert"
            // handler.
            switch (ExtractRelevantNamePart(fieldElement))
            {
                case "spesa":
                    if (fieldElement is PickerInputElement expenseTypePicker)
                    {
                        // Fetches the subfields of a newly picked expense type only once. When the
                        // value is empty or its list already exists, the page falls back to the
                        // first category's list; if that category is "spesen", ChangeToList
                        // redirects to the stored expense type's list.
                        expenseTypePicker.OnChangedAction = async () =>
                        {
                            this.expenseType = expenseTypePicker.Value;

                            if (!string.IsNullOrEmpty(expenseTypePicker.Value) && !IsListExisting(expenseTypePicker.Value))
                            {
                                if (!subFieldsDictionary.ContainsKey("expenseType"))
                                {
                                    subFieldsDictionary.Add("expenseType", expenseTypePicker.Value);
                                }
                                else
                                {
                                    subFieldsDictionary["expenseType"] = expenseTypePicker.Value;
                                }

                                try
                                {
                                    // Date and type are sent only when those keys have been added
                                    // to the dictionary; country follows the Country setter.
                                    var parameter = new ExpenseSubFieldsUriParameterModel
                                    {
                                        Session = SessionHandling.Instance.LoggedOnUser.UserSession,
                                        ExpenseType = expenseTypePicker.Value,
                                        Country = subFieldsDictionary.ContainsKey("country") ? subFieldsDictionary["country"] : null,
                                        Date = subFieldsDictionary.ContainsKey("date") ? subFieldsDictionary["date"] : null,
                                        Type = subFieldsDictionary.ContainsKey("type") ? subFieldsDictionary["type"] : null
                                    };

                                    var (responseModel, responseStatus) = await MiddlewareRequest.GetFromMiddleware<ExpenseSubFieldsResponseModel>("expense/SubFields", parameter, true);
                                    if (responseStatus == HttpStatusCode.OK)
                                    {
                                        // The new list is keyed by the expense type value, which
                                        // is what IsListExisting is checked with the next time.
                                        AddSubfields(expenseTypePicker.Value, responseModel);
                                        ChangeToList(expenseTypePicker.Value, loadingSuccess);
                                    }
                                    else
                                    {
                                        throw new Exception($"Failed Middleware Request {"expense/SubFields"} [{responseStatus}]");
                                    }
                                }
                                catch (Exception exception)
                                {
                                    Logger.Error(exception);
                                    ErrorAction?.Invoke(exception);
                                }
                            }
                            else
                            {
                                // Behaviour change: if previously spesen (which where the default) where set in the expense list, and the werte were changed - sum didnt update, as there were no subfields created (as spesen are no subfields). This is more the fix to earlier behaviour.
                                if (categoryPicker.PickList != null && categoryPicker.PickList.Count > 0)
                                {
                                    ChangeToList(categoryPicker.PickList[0].Value, loadingSuccess);
                                }
                            }
                        };
                    }

                    break;
                case "wert":
                    if (fieldElement is InputElement sumPart)
                    {
                        // Every "wert" input updates the total when it changes.
                        sumPart.OnChangedAction = UpdateSum;
                    }

                    break;

                case "waehrung":
                    if (fieldElement is InputElement currencyChangeField)
                    {
                        // Each currency change triggers a fresh rate request.
                        currencyChangeField.OnChangedAction = UpdateExchangeRate;
                    }

                    break;
            }
        }

        /// <summary>
        /// Remove the numeric value of a name
        /// </summary>
        /// <param name="fieldElement">The display.</param>
        protected static string ExtractRelevantNamePart(DisplayElement fieldElement)
        {
            // Cuts the name at its first digit, so "wert12" gives "wert". A name that starts with
            // a digit or has none is returned unchanged, because only an index above 0 cuts.
            string name = fieldElement.Name;
            int indexOfNumeric = name.IndexOfAny("0123456789".ToCharArray());
            if (indexOfNumeric > 0)
            {
                name = name.Remove(fieldElement.Name.IndexOfAny("0123456789".ToCharArray()));
            }

            return name;
        }

        /// <summary>
        /// Updates the sum field
        /// </summary>
        protected void UpdateSum()
        {
            // calculate value
            double value = 0d;
            // Stays false when no shown list holds a numeric "wert" element; the total then shows
            // an empty string instead of 0,00.
            bool correct = false;

            // Only shown lists count, so values on hidden pages are left out of the total.
            foreach (string showing in ShownLists)
            {
                if (showing != null)
                {
                    foreach (DisplayElement element in this.displayElementLists[showing])
                    {
                        // StartsWith includes numbered fields such as "wert2".
                        if (element.Name.StartsWith("wert") && element is NumericInputElement numElement)
                        {
                            correct = true;
                            value += numElement.NumericValue;
                        }
                    }
                }
            }

            // German format with two decimals and no grouping, e.g. 12.5 plus 3 gives "15,50".
            string stringvalue = value.ToString("###########0.00", this.deCulture);

            foreach (DisplayElement element in this.displayElements.Values)
            {
                if ("gesamt" == element.Name && element is TextDisplayElement textDisplayElement)
                {
                    textDisplayElement.Value = correct ? stringvalue : "";
                }
            }

            sumDisplay.Value = correct ? stringvalue : "";
        }

        /// <summary>
        /// Builds the list for one expense type: the shared picker first, then each non-null field
        /// with its change handler, then the QR button last. When dataIsEmpty is false, saved
        /// values are copied in between, so they land after the fields exist.
        /// </summary>
        protected void AddSubfields(string listIdentfier, ExpenseSubFieldsResponseModel model)
        {
            try
            {
                Add(categoryPicker, listIdentfier);
                foreach (var field in model.Fields)
                {
                    var element = CreateDisplayForField(field);
                    if (element != null)
                    {
                        AddOnchangeActionPerType(element);
                        Add(element, listIdentfier);
                    }
                }

                if (!dataIsEmpty)
                {
                    AfterSubFieldsAdded();
                }

                Add(qrCodeButton, listIdentfier);
            }
            catch (Exception exception)
            {
                // ErrorAction logs the failure and shows it.
                ErrorAction?.Invoke(exception);
            }
        }

        /// <summary>
        /// Hides every shown list, then inflates one; "spesen" is redirected to the picked expense
        /// type's list when one exists.
        /// </summary>
        protected virtual void ChangeToList(string listIdentifier, Action success = null)
        {
            foreach (string identifier in ShownLists)
            {
                DeflateElements(identifier);
            }

            if ("spesen" == listIdentifier && !string.IsNullOrEmpty(expenseType))
            {
                InflateElements(expenseType);
            }
            else
            {
                // Adds the QR button to a list that lacks it, except for "spesen" and "kmbuch".
                if (!ContainsElement(qrCodeButton, listIdentifier) && "spesen" != listIdentifier)
                {
                    if ("kmbuch" != listIdentifier)
                    {
                        Add(qrCodeButton, listIdentifier);
                    }
                }

                InflateElements(listIdentifier);
            }

            // Completion runs synchronously, before the main-thread work queued below.
            success?.Invoke();

            // weird multipage behaviour - with XF 2.6.1, overlapping elements are staying in focus - therefore really manually unfocus everything that may be focused.
            Device.BeginInvokeOnMainThread(() =>
            {
                // The total is recomputed for the newly shown list.
                UpdateSum();
                foreach (DisplayElement element in displayElements.Values)
                {
                    element.Unfocus();
                }

                categoryPicker.Focus();
            });
        }

        /// <summary>
        /// Parse a qr code from the display element into the values of the numeric inputs
        /// </summary>
        /// <param name="text">The qr code text.</param>
        protected void ParseQRCode(string text)
        {
            // Text that does not parse as a receipt is ignored; otherwise every tax-bearing
            // numeric field of the shown lists is overwritten.
            if (RKVReceipt.TryParse(text, out RKVReceipt receipt))
            {
                foreach (string identifier in ShownLists)
                {
                    if (identifier != null)
                    {
                        foreach (DisplayElement element in this.displayElementLists[identifier])
                        {
                            if (element is NumericInputElement numericInput && numericInput.HasTax)
                            {
                                double taxValue = 0;
                                // Each tax rate maps to one value from the receipt: 20 to value1,
                                // 10 to value2, 13 to value3 and 19 to value5 (value4 is the 0 % amount).
                                // Any other rate sets the field to 0.
                                if (numericInput.Tax == 20)
                                {
                                    taxValue = receipt.ReceiptValues.value1;
                                }
                                else if (numericInput.Tax == 10)
                                {
                                    taxValue = receipt.ReceiptValues.value2;
                                }
                                else if (numericInput.Tax == 13)
                                {
                                    taxValue = receipt.ReceiptValues.value3;
                                }
                                else if (numericInput.Tax == 19)
                                {
                                    taxValue = receipt.ReceiptValues.value5;
                                }

                                numericInput.NumericValue = taxValue;
                            }
                        }

                        // The total is recomputed after each shown list is processed.
                        UpdateSum();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first element with exactly this name across the shown lists, in ShownLists
        /// order; it returns null for an empty name or no match.
        /// </summary>
        private DisplayElement GetElementByName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }

            foreach (string showing in ShownLists)
            {
                if (showing != null)
                {
                    DisplayElement element = this.displayElementLists[showing].FirstOrDefault(x => name == x.Name);
                    if (element != null)
                    {
                        return element;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Handles all failures inside: request errors go to ErrorAction, and a rate string that
        /// fails de-DE parsing is only logged at debug level, leaving the rate unchanged.
        /// </summary>
        private async void UpdateExchangeRate()
        {
            if (!string.IsNullOrEmpty(currencyField?.Value))
            {
                try
                {
                    var (responseModel, responseStatus) = await MiddlewareRequest.GetFromMiddleware<TravelCurrencyConversionReponseModel>(
                        "travel/CurrencyConversionRate",
                        new TravelCurrencyConvertionUriParameterModel
                        {
                            Session = SessionHandling.Instance.LoggedOnUser.UserSession,
                            Date = date,
                            Currency = currencyField.Value
                        },
                        true);

                    if (responseStatus == HttpStatusCode.OK)
                    {
                        if (responseModel.ConversionRate != null)
                        {
                            try
                            {
                                // Parsed with de-DE, so "1,0825" yields 1.0825; the stored rate
                                // changes only after a successful parse.
                                double convRate = double.Parse(responseModel.ConversionRate, NumberStyles.Number, deCulture);
                                conversionRate = convRate;

                                if (conversionRateField != null)
                                {
                                    // Written back in German form without trailing zeros, e.g.
                                    // 1.08 gives "1,08" and 2 gives "2".
                                    conversionRateField.Value = convRate.ToString("###########0.################", deCulture);
                                }
                            }
                            catch
                            {
                                Logger.Debug("didnt return a double as rate");
                            }
                        }
                    }
                    else
                    {
                        throw new Exception($"Failed middleware request {"travel/CurrencyConversionRate"}[{responseStatus}]");
                    }
                }
                catch (Exception exception)
                {
                    Logger.Error(exception);
                    ErrorAction?.Invoke(exception);
                }
            }
        }
    }
}
