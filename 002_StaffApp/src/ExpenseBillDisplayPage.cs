/*
 * Shows a saved expense read-only. Init asks the middleware for the field layout matching the
 * expense's country, type and date, and downloads the attached document when a number is given. It
 * then builds display elements for the category equal to the expense's category and copies the
 * expense's JSON properties into them. When the expense has a Type, FillSubFields fetches that
 * type's extra fields without being awaited, adds and fills them, and switches to their list.
 * Data, the downloaded document and the chosen category name are shared between these steps, so
 * the layout is built before any values are inserted.
 */
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using StaffApp.Models.Expense;
using StaffApp.Models.Refund;
using StaffApp.UIElements;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace StaffApp
{
	public class ExpenseBillDisplayPage : StaffApp.UIElements.InputPage
	{
        /// <summary>
        /// Type passed to Init, kept so that FillSubFields sends the same value.
        /// </summary>
        private string type;
        /// <summary>
        /// Set by Init and read by every filling step, so the other methods depend on Init having
        /// run first.
        /// </summary>
        public ExpenseModel Data { get; set; } = null;

        /// <summary>
        /// Receives failures from FillSubFields, which runs on after Init has returned and so
        /// cannot report through Init's error parameter.
        /// </summary>
        public Action<Exception> ErrorAction { get; set; }
        protected Action loadingSuccess = null;
        /// <summary>
        /// Set by CreateFields only when a category matches; otherwise it stays null and
        /// FillCategory passes that null identifier to ChangeToList.
        /// </summary>
        private string categoryName = null;
        /// <summary>
        /// Null when Init got document number 0; InsertValue hands this array to picture elements.
        /// </summary>
        public byte[] document = null;

        public ExpenseBillDisplayPage()
        {
            // we do not allow to continue in expense or aux page
            ContinueIsVisible = false;
            Aux1IsVisible = false;
        }

        /// <summary>
        /// Once the returned task completes, LoadingWorked tells whether the layout loaded. Any
        /// failure, including a non-OK status or a failed document download, ends in the catch
        /// below.
        /// </summary>
        public async Task Init(ExpenseModel data, int documentNumber, Action<Exception> error = null, string type = "spesen")
        {
            Title = data.Category == "kmbuch" ? Language.GetTextById(49, "Kilometerbuch") : data.Description;
            Data = data;
            this.type = type;
            var uriParameter = new ExpenseFieldsOfCategoryUriParameterModel
            {
                Session = SessionHandling.Instance.LoggedOnUser.UserSession,
                Country = Data.Country,
                Type= type,
                Date = Data.Date
            };

            try
            {
                (ExpenseFieldCategoryResponseModel responseModel, HttpStatusCode responseStatus) = await MiddlewareRequest.GetFromMiddleware<ExpenseFieldCategoryResponseModel>("expense/FieldsOfCategory", uriParameter, true);

                // Any status other than OK becomes an exception, so it takes the same error path
                // as a request that threw.
                if (responseStatus == HttpStatusCode.OK)
                {
                    // Downloaded before the fields are created and filled, because InsertValue
                    // copies this array into picture elements as it fills them.
                    document = await LoadDocumentIfAvailable(documentNumber);     
                    CreateFields(responseModel);
                    FillCategory();
                    if (!string.IsNullOrEmpty(Data.Type))
                    {
                        FillSubFields();
                    }
                    // Set once the category is filled, even though the sub fields started above
                    // may still be loading.
                    LoadingWorked = true;
                    loadingSuccess = null;
                }
                else
                {
                    throw new Exception("Failed Middleware Request " + "expense/FieldsOfCategory" + " [" + responseStatus + "]");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);

                // Used as the message callback, so that confirming the dialog logs the user out
                // and returns to login.
                void restart() { SessionHandling.Instance.LogOutAndReturnToLogin(true); };

                Action callback = null;

                // Only XHR errors whose code differs from the JSON-or-backend code get the logout
                // callback; for every other failure, confirming the message does nothing further.
                if (ex is Com.Sage.AllaRix.Reusable.Exceptions.XHRErrorException e && e.ErrorCode != MiscConstants.xhrErrorJsonOrBackend)
                {
                    callback = restart;
                }

                // The message is only queued for the main thread; LoadingWorked and error are set
                // and called straight after queuing, without waiting for the user.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Status failures (prefix matched case-insensitively) and Flurl errors get the
                    // fixed connection text; any other exception shows its own message under the
                    // same title.
                    if (ex.Message.StartsWith("Failed Middleware", true, System.Globalization.CultureInfo.InvariantCulture) || ex is Flurl.Http.FlurlHttpException)
                    {
                        MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(
                           this,
                            new Message
                            {
                                Title = "Verbindungsfehler",
                                TitleId = 31,
                                Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen",
                                TextId = 32,
                                ConfirmText = "OK",
                                ConfirmTextId = 24
                            },
                            callback);
                    }
                    else
                    {
                        MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(
                           this,
                            new Message
                            {
                                Title = "Verbindungsfehler",
                                TitleId = 31,
                                Text = ex.Message,
                                ConfirmText = "OK",
                                ConfirmTextId = 24
                            },
                            callback);
                    }
                });
                LoadingWorked = false;
                error?.Invoke(ex);
            }
        }

        /// <summary>
        /// Adds one display element per input field of the category named like Data.Category,
        /// listed under that name. Nothing is added when Categories is null or no name matches.
        /// </summary>
        void CreateFields(ExpenseFieldCategoryResponseModel model)
        {
            try
            {
                // determine category
                ExpenseFieldCategoryModel selectedCategory = null;

                if (model.Categories != null)
                {
                    // The loop does not stop at a match, so with duplicate category names the last
                    // one wins.
                    foreach (ExpenseFieldCategoryModel category in model.Categories)
                    {
                        if (category.CategoryName == Data.Category)
                        {
                            selectedCategory = category;
                        }
                    }
                }

                // add fields to pages
                if (selectedCategory != null)
                {
                    categoryName = selectedCategory.CategoryName;

                    foreach (var inputField in selectedCategory.Inputfields)
                    {
                        DisplayElement element = DisplayElementFactory.GetDisplayElement(inputField, false, true);
                       
                        Add(element, selectedCategory.CategoryName);   
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // Build errors are logged and shown with the page's default message here, so they
                // never reach Init's catch.
                MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, defaultErrorMessage);
            }
        }
        
        void FillCategory()
        {
            // Inflates the category list, but then fills the elements of every list the page
            // holds.
            ChangeToList(listIdentifier:this.categoryName);
            foreach(var list in displayElementLists.Values)
            {
                foreach(var element in list)
                {
                    InsertValue(element);
                }
            }
        }

        /// <summary>
        /// Strings pass through unchanged, booleans become the localized texts 407/408, and other
        /// values use ToString. Any exception, such as a missing property, is logged and leaves the
        /// element unfilled.
        /// </summary>
        void InsertValue(DisplayElement element)
        {
            try
            {
                string propertyName = element.Name;

                // Picture elements take the downloaded document instead of a property value and
                // get no description.
                if(element is PictureDisplayElement photo)
                {
                    photo.PictureData = document;
                    return;
                }
                var value = Data.GetJsonProperty(propertyName);
                element.Value = value is string text ? text : value is bool boolean ? boolean ? Language.GetTextById(407, "Ja") : Language.GetTextById(408, "Nein") : value.ToString();

                // Get Description
                try
                {
                    // For "country_code" the last underscore is at index 7, so the description is
                    // read from "country". For "amount" the index is -1, so "amount_besch" is
                    // read. A name whose only underscore is at index 0 also takes the "_besch"
                    // form.
                    int index = element.Name.LastIndexOf("_");
                    element.DisplayValue = (index > 0 ? (string)Data.GetJsonProperty(propertyName.Remove(index)) : (string)Data.GetJsonProperty(propertyName + "_besch")) ?? element.Value;
                }
                catch
                {
                    // A description that is not a string, or any other failure here, falls back to
                    // the raw value.
                    element.DisplayValue = element.Value;

                    Logger.Info("Description for Property not found");

                }
            }
            catch
            {
                Logger.Info("Property not found");
            }
        }

        /// <summary>
        /// Deflates every currently shown list before inflating the requested one, so afterwards
        /// only listIdentifier is inflated; success runs last.
        /// </summary>
        void ChangeToList(string listIdentifier, Action success = null)
        {
            foreach (string iden in this.ShownLists)
            {
                DeflateElements(iden);
            }

            InflateElements(listIdentifier);

            success?.Invoke();
        }

        /// <summary>
        /// Number 0 means no attachment, and null is returned without a request. A non-OK status
        /// throws, and Init handles that because it awaits this call inside its try.
        /// </summary>
        async Task<byte[]> LoadDocumentIfAvailable(int documentId)
        {
            if(documentId != 0)
            {
                (byte[] responseModel, HttpStatusCode responseStatus) = await MiddlewareRequest.GetBytesFromMiddleware("documents/expenseFile", new ExpenseDocumentRequestModel()
                {
                    Session = SessionHandling.Instance.LoggedOnUser.UserSession,
                    DocumentNr = documentId,
                });

                if (responseStatus != HttpStatusCode.OK)
                    throw new Exception("Failed Middleware Request " + "documents/expenseFile" + " [" + responseStatus + "]");

                return responseModel;
            }

            return null;

        }

        /// <summary>
        /// Started from Init without being awaited, so its exceptions cannot reach Init's catch.
        /// They are logged and passed to ErrorAction, which may be null.
        /// </summary>
        async void FillSubFields()
        {
            try
            {
                var parameter = new ExpenseSubFieldsUriParameterModel
                {
                    Session = SessionHandling.Instance.LoggedOnUser.UserSession,
                    ExpenseType = Data.Type,
                    Country = Data.Country,
                    Date = Data.Date,
                    Type = type
                };

                (ExpenseSubFieldsResponseModel responseModel, HttpStatusCode responseStatus) = await MiddlewareRequest.GetFromMiddleware<ExpenseSubFieldsResponseModel>("expense/SubFields", parameter, true);

                if (responseStatus == HttpStatusCode.OK)
                {
                    // Each sub field is added under the type's list and filled at once, because
                    // FillCategory ran before these elements existed.
                    foreach (var field in responseModel.Fields)
                    {
                        var fieldElement = DisplayElementFactory.GetDisplayElement(field, false, true);
                        Add(fieldElement, this.Data.Type);
                        InsertValue(fieldElement);
                    }
                    // Switching last deflates the category list and leaves only the type's list
                    // inflated.
                    ChangeToList(listIdentifier: Data.Type);
                }
                else
                {
                    throw new Exception("Failed Middleware Request " + "expense/SubFields" + " [" + responseStatus + "]");
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                this.ErrorAction?.Invoke(ex);
            }
        }
    }
}
