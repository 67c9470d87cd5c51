/*
 * Shows a read-only summary of one day's meal deductions (breakfast, lunch, dinner, each with a
 * country) from a RetrenchmentModel passed to Init. Init first fills the date, then awaits a
 * middleware call for the field configuration. If that call succeeds, RenderFields relabels the
 * rows and shows or hides them to match. Init then copies the model's flags and country
 * descriptions into the labels and images. Any visibility or label change made while handling the
 * response is posted to the main thread through Device.BeginInvokeOnMainThread.
 */
using System;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Communication;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using StaffApp.UIElements;
using Com.Sage.AllaRix.Reusable.Localization;
using StaffApp.Models.Refund;
using StaffApp.Models.Travel;
using System.Net;
using Newtonsoft.Json;
using Com.Sage.AllaRix.Reusable.Exceptions;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using ZXing.Common;

namespace StaffApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RetrenchmentDisplayPage : UIElements.SimpleInputPage
    {
        /// <summary>
        /// Holds the default breakfast text and the two image names; Init reads its Text and
        /// ImageSource into the page's own labels and image.
        /// </summary>
        protected readonly Checkbox breakfastCheckbox = new Checkbox
        {
            Text = "Breakfast",
            Toggled = false,
            UncheckedImageSource = "uncheckedShortening2px.png",
            CheckedImageSource = "CheckedShortening.png"
        };

        /// <summary>
        /// Same role as breakfastCheckbox, for the lunch row.
        /// </summary>
        protected readonly Checkbox lunchCheckbox = new Checkbox
        {
            Text = "Lunch",
            Toggled = false,
            UncheckedImageSource = "uncheckedShortening2px.png",
            CheckedImageSource = "CheckedShortening.png"
        };

        /// <summary>
        /// Same role as breakfastCheckbox, for the dinner row.
        /// </summary>
        protected readonly Checkbox dinnerCheckbox = new Checkbox
        {
            Text = "Dinner",
            Toggled = false,
            UncheckedImageSource = "uncheckedShortening2px.png",
            CheckedImageSource = "CheckedShortening.png"
        };

        public RetrenchmentDisplayPage()
        {
            InitializeComponent();
            // Ids 84 and 208 are passed to Language.GetTextById together with a default text for
            // each.
            date.LabelText = Language.GetTextById(84, "Datum:");
            Title = Language.GetTextById(208, "Kürzungen");
        }

        /// <summary>
        /// Call this after construction and await it; all values shown on the page come from this
        /// model or from the configuration loaded here.
        /// </summary>
        public async Task Init(RetrenchmentModel data)
        {
            date.Value = data.Date;
            // A null result means loading failed and an error message has already been queued, so
            // the default texts from the checkboxes are kept.
            var model = await LoadNORTAFENSettings();
            if (model != null)
                RenderFields(model);
            
            breakfastTitle.Text = breakfastCheckbox.Text;
            breakfastLabel.Text = breakfastCheckbox.Text;
            // Toggled is assigned before ImageSource is read on the line below.
            breakfastCheckbox.Toggled = data.Breakfast;
            breakfastCountry.Text = data.BreakfastCountryDescription;
            breakfastImage.Source = breakfastCheckbox.ImageSource;

            lunchTitle.Text = lunchCheckbox.Text;
            lunchLabel.Text = lunchCheckbox.Text;
            lunchCheckbox.Toggled = data.Lunch;
            lunchCountry.Text = data.LunchCountryDescription;
            lunchImage.Source = lunchCheckbox.ImageSource;

            dinnerTitle.Text = dinnerCheckbox.Text;
            dinnerLabel.Text = dinnerCheckbox.Text;
            dinnerCheckbox.Toggled = data.Dinner;
            dinnerImage.Source = dinnerCheckbox.ImageSource;
            dinnerCountry.Text = data.DinnerCountryDescription;
        }

        private async Task<FieldsOfRetrenchmentResponseModel> LoadNORTAFENSettings()
        {
            try
            {
                // The final true argument and the empty Type are passed to the middleware
                // unchanged.
                var result = await MiddlewareRequest.GetFromMiddleware<FieldsOfRetrenchmentResponseModel>(
                    "travel/FieldsOfRetrenchment",
                    new UriParameter
                    {
                        Session = SessionHandling.Instance.LoggedOnUser.UserSession,
                        Type = ""
                    }, true);

                FieldsOfRetrenchmentResponseModel responseModel = result.Item1;
                HttpStatusCode responseStatus = result.Item2;
                
                // A non-OK status becomes an exception, so it goes through the same catch as
                // network errors. For example, a 404 throws "Failed middleware request
                // travel/FieldsOfRetrenchment [NotFound]".
                if (responseStatus != HttpStatusCode.OK)
                    throw new Exception(
                        $"Failed middleware request {"travel/FieldsOfRetrenchment"} [{responseStatus}]");

                return responseModel;
            }
            catch (Exception e)
            {
                // The logout callback is attached only for an XHRErrorException whose code differs
                // from MiscConstants.xhrErrorJsonOrBackend. Every other exception shows its
                // message with no callback.
                Action callback = null;
                if (e is XHRErrorException xhrError && xhrError.ErrorCode != MiscConstants.xhrErrorJsonOrBackend)
                {
                    callback = () =>
                        SessionHandling.Instance.LogOutAndReturnToLogin(true);
                }

                // After the await this catch may not be on the UI thread, so the message is posted
                // to the main thread.
                Device.BeginInvokeOnMainThread(() =>
                {
                    // The match ignores case, so the page's own "Failed middleware ..." message
                    // from a non-OK status gets the fixed connection text with id 32. Flurl HTTP
                    // exceptions get the same text, and any other exception shows its raw message.
                    if (e.Message.StartsWith("Failed Middleware", true, System.Globalization.CultureInfo.InvariantCulture) || (e is Flurl.Http.FlurlHttpException))
                    {
                        MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, new Message
                        {
                            Title = "Verbindungsfehler",
                            TitleId = 31,
                            Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen",
                            TextId = 32,
                            ConfirmText = "OK",
                            ConfirmTextId = 24
                        }, callback);
                    }
                    else
                    {
                        MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, new Message
                        {
                            Title = "Verbindungsfehler",
                            TitleId = 31,
                            Text = e.Message,
                            ConfirmText = "OK",
                            ConfirmTextId = 24
                        }, callback);
                    }
                });
            }

            // Reached only from the catch, because the try either returns or throws.
            return null;
        }

        /// <summary>
        /// The layouts are only ever set visible here, never hidden. Unknown field names are
        /// skipped, and if a name appears twice, the later entry's label wins.
        /// </summary>
        private void RenderFields(FieldsOfRetrenchmentResponseModel model)
        {
            bool isCountryVisible = false;

            // Each foreach iteration gets a fresh field variable, so every posted lambda reads its
            // own field even though it runs later.
            foreach (var field in model.EntryFields)
                switch (field.Name)
                {
                    case "kuerzfs":
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            breakfastLabel.Text = field.Label;
                            breakfastTitle.Text = field.Label;
                        });

                        // A meal row stays hidden if Hidden or Readonly is "yes"; any other value,
                        // including null, shows it.
                        if (field.Hidden != "yes" &&
                            field.Readonly != "yes")
                            Device.BeginInvokeOnMainThread(() => breakfastLayout.IsVisible = true);
                        break;
                    case "kuerzmi":
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            lunchLabel.Text = field.Label;
                            lunchTitle.Text = field.Label;
                        });

                        if (field.Hidden != "yes" &&
                            field.Readonly != "yes")
                            Device.BeginInvokeOnMainThread(() => lunchLayout.IsVisible = true);
                        break;
                    case "kuerzab":
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            dinnerLabel.Text = field.Label;
                            dinnerTitle.Text = field.Label;
                        });

                        if (field.Hidden != "yes" &&
                            field.Readonly != "yes")
                            Device.BeginInvokeOnMainThread(() => dinnerLayout.IsVisible = true);
                        break;
                    case "landfs":
                        // Country fields are stricter than meal fields: both flags must be exactly
                        // "no". A null or "yes" value leaves the country part hidden.
                        if ("no" == field.Hidden &&
                            "no" == field.Readonly)
                        {
                            isCountryVisible = true;
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                breakfastCountryLabel.Text = field.Label;
                                breakfastTitle.IsVisible = true;
                                breakfastCountry.IsVisible = true;
                                breakfastSubLayout.IsVisible = true;
                                // With a country shown, the title and sub layout take over from
                                // the single meal label.
                                breakfastLabel.IsVisible = false;

                                // Every visible country field sets the same margin, so setting it
                                // more than once changes nothing.
                                dateLayout.Margin = new Thickness(10,0,0,50);
                            });
                        }
                        break;
                    case "landmi":
                        if ("no" == field.Hidden &&
                            "no" == field.Readonly)
                        {
                            isCountryVisible = true;
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                lunchCountryLabel.Text = field.Label;
                                lunchTitle.IsVisible = true;
                                lunchCountry.IsVisible = true;
                                lunchSubLayout.IsVisible = true;
                                lunchLabel.IsVisible = false;

                                dateLayout.Margin = new Thickness(10, 0, 0, 50);
                            });
                        }
                        break;
                    case "landab":
                        if ("no" == field.Hidden &&
                            "no" == field.Readonly)
                        {
                            isCountryVisible = true;
                            Device.BeginInvokeOnMainThread(() =>
                            {
                                dinnerCountryLabel.Text = field.Label;
                                dinnerTitle.IsVisible = true;
                                dinnerCountry.IsVisible = true;
                                dinnerSubLayout.IsVisible = true;
                                dinnerLabel.IsVisible = false;

                                dateLayout.Margin = new Thickness(10, 0, 0, 50);
                            });
                        }
                        break;
                }

            // When no country field is shown, the three image rows get a fixed height of 60
            // instead.
            if (!isCountryVisible)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    breakfastLayoutForImage.HeightRequest = 60;
                    lunchLayoutForImage.HeightRequest = 60;
                    dinnerLayoutForImage.HeightRequest = 60;

                });
            }
        }
    }
}
