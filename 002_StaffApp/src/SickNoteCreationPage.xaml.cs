/*
 * Lets a logged-on user file a sick note. The constructor builds two date pickers and a picture
 * input in code and filters the free-text entry. The forward button checks the dates, posts a
 * request to the middleware's createSickNote endpoint and shows the result. The start picker's
 * DateSelected event keeps the end picker's minimum at the chosen start date. On success a message
 * lists the recipients the server returns, or asks the user to inform a supervisor, and the page
 * is popped; on failure a server error is shown instead.
 */
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Converter;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using StaffApp.Models.SickNote;
using StaffApp.UIElements;
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace StaffApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SickNoteCreationPage : ContentPage
    {
        /// <summary>
        /// Built in code, not in XAML, and added to FromDateContainer by SetUpDatePicker.
        /// </summary>
        private readonly MDDatePicker fromDatePicker = new MDDatePicker
        {
            HorizontalOptions = LayoutOptions.StartAndExpand,
            WidthRequest = 400
        };

        private readonly MDDatePicker toDatePicker = new MDDatePicker
        {
            HorizontalOptions = LayoutOptions.StartAndExpand,
            WidthRequest = 400
        };

        private readonly PictureInputElement pictureInput = new PictureInputElement();

        public SickNoteCreationPage()
        {
            // Keeps the page content inside the iOS safe area.
            On<iOS>().SetUseSafeArea(true);
            InitializeComponent();
            Title = Language.GetTextById(52, "Krankbuchung");
            SetUpDatePicker();
            PictureInputContainer.Children.Add(pictureInput);
            InformationEntry.TextChanged += (sender, args) =>
            {
                if (args?.NewTextValue is string input)
                {
                    // Removes every run of characters outside the allowed set: word characters,
                    // German umlauts, the listed symbols and whitespace. Writing the cleaned text
                    // back raises TextChanged again, but that second pass has nothing left to
                    // strip, so the handler settles after one more call.
                    InformationEntry.Text = Regex.Replace(input, @"[^\wÄÖÜäöü€@!\""€§$%&/()=?^{\[\]}\\\n*+~'#;:_,.\-\s×÷]+", "");
                }
            };
        }

        /// <summary>
        /// The start date may be yesterday, today or tomorrow and defaults to today. The end date
        /// defaults to today, with today as its minimum. Only the start field shows its
        /// mandatory-field helper text.
        /// </summary>
        private void SetUpDatePicker()
        {
            //FromDate DatePicker Setup
            fromDatePicker.MinDate = DateTime.Today.AddDays(-1);
            fromDatePicker.Date = DateTime.Today;
            fromDatePicker.MaxDate = DateTime.Today.AddDays(+1);
            fromDatePicker.Label.Text = "Beginn";
            fromDatePicker.Label.TextId = 77;
            fromDatePicker.HelperText.Text = "Pflichtfeld";
            fromDatePicker.HelperText.TextId = 11;
            fromDatePicker.HelperText.IsVisible = true;
            FromDateContainer.Children.Add(fromDatePicker);
            // Only the start picker is wired. Picking tomorrow, for example, raises
            // toDatePicker.MinDate to tomorrow, while the forward handler still checks the date
            // order itself.
            fromDatePicker.InternalDatePicker.DateSelected += OnFromDateChangedSetToMinDate;

            //ToDate DatePicker Setup
            toDatePicker.MinDate = DateTime.Today;
            toDatePicker.Date = DateTime.Today;
            toDatePicker.Label.Text = "Voraussichtlich bis";
            toDatePicker.Label.TextId = 94;
            toDatePicker.HelperText.IsVisible = false;

            ToDateContainer.Children.Add(toDatePicker);
        }

        private void OnFromDateChangedSetToMinDate(object sender, DateChangedEventArgs e)
        {
            toDatePicker.MinDate = fromDatePicker.Date;
        }

        /// <summary>
        /// This is async void because it is an event handler, so failures from the request are
        /// handled by the catch block below rather than returned to a caller.
        /// </summary>
        private async void OnForwardButtonClicked(object sender, EventArgs args)
        {

            SetActivityIndicatorRunning(true);
            // A request is sent only when a start date is set and the start is not after the end.
            // Equal dates, meaning a single sick day, pass this check.
            if ((fromDatePicker.InternalDatePicker.NullableDate != null) &&
                (fromDatePicker.Date <= toDatePicker.Date))
            {
                try
                {
                    // Both dates go through DateTimeConverter. Info falls back to an empty string
                    // when the entry was never filled. Image joins a fixed path prefix to the
                    // picture's file name, and FileData carries the picture input's Value.
                    var requestData = new SickNoteRequestBody()
                    {
                        Data = new SickNoteRequestBody.SickNoteData
                        {
                            FromDate = DateTimeConverter.ConvertDateToProgressDateString(fromDatePicker.Date),
                            ToDate = DateTimeConverter.ConvertDateToProgressDateString(toDatePicker.Date),
                            Info = InformationEntry.Text ?? "",
                            Image = "C:\\fakepath\\" + pictureInput.FileName,
                            FileName = pictureInput.FileName,
                            FileData = pictureInput.Value,
                            Email = "no"
                        },
                        Session = SessionHandling.Instance.LoggedOnUser.UserSession
                    };

                    (SickNoteResponseModel response, _) = await MiddlewareRequest.PostToMiddleware<SickNoteResponseModel>("data/createSickNote", requestData);
                    
                    Message responseMessage = new Message
                    {
                        Title = "Krankbuchung wurde erfolgreich gespeichert!",
                        TitleId = 98,
                        ConfirmText = "OK",
                        ConfirmTextId = 24
                    };

                    // Recipients with empty names are skipped, so a list with only unnamed
                    // recipients leaves just the heading line in the message.
                    if(response.Recipients.Length > 0)
                    {
                        responseMessage.Text = Language.GetTextById(173, "Folgende Personen wurden informiert:");
                        foreach(SickNoteResponseModel.Recipient recipient in response.Recipients)
                        {
                            if (string.IsNullOrEmpty(recipient.Name))
                                continue;
                            responseMessage.Text += "\n   • " + recipient.Name;
                        }
                    }
                    else
                    {
                        responseMessage.Text = Language.GetTextById(179, "Bitte informieren Sie Ihren Vorgesetzten!");
                    }

                    // The message and the pop are queued to the main thread because the code after
                    // the await may run on another thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, responseMessage);
                        PopPage();
                    });
                }
                catch (Exception e)
                {
                    var errorMessage = new Message
                    {
                        Title = "Fehler",
                        TitleId = 25,
                        Text = "Serverproblem",
                        TextId = 33,
                        ConfirmText = "OK",
                        ConfirmTextId = 24
                    };

                    MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, errorMessage);
                    SetActivityIndicatorRunning(false);
                }
                finally
                {
                    // This runs after both success and failure, so the activity indicator is
                    // cleared on either path.
                    SetActivityIndicatorRunning(false);
                }
            }
            else
            {
                var message = new Message();
                // The date order is tested first. If the order is wrong and the start is also
                // unset, the order error is shown and both pickers turn red.
                if (fromDatePicker.Date > toDatePicker.Date)
                {
                    message = new Message
                    {
                        Title = "Fehler",
                        TitleId = 25,
                        Text = "Ungültiges Enddatum. Enddatum ist vor dem Anfangsdatum.",
                        TextId = 95,
                        ConfirmText = "OK",
                        ConfirmTextId = 24
                    };

                    fromDatePicker.InternalDatePicker.TextColor = App.Error;
                    toDatePicker.InternalDatePicker.TextColor = App.Error;
                }
                else if (fromDatePicker.InternalDatePicker.NullableDate == null)
                {
                    message = new Message
                    {
                        Title = "Fehler",
                        TitleId = 25,
                        Text = "Anfangsdatum nicht gesetzt!",
                        TextId = 93,
                        ConfirmText = "OK",
                        ConfirmTextId = 24
                    };

                    fromDatePicker.InternalDatePicker.TextColor = App.Error;

                }

                SetActivityIndicatorRunning(false);
                Device.BeginInvokeOnMainThread(() => MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, message));
            }

        }

        /// <summary>
        /// The update is queued to the main thread so this can be called from any thread. true
        /// starts and shows the indicator; false stops and hides it.
        /// </summary>
        private void SetActivityIndicatorRunning(bool flag)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                ActivityIndicator.IsRunning = flag;
                ActivityIndicator.IsVisible = flag;
            });
        }

        private void PopPage()
        {
            // The pop happens only when the page sits directly inside a NavigationPage; otherwise
            // nothing happens. PopAsync is started without being awaited.
            if (Parent is Xamarin.Forms.NavigationPage navigationPage)
            {
                navigationPage.PopAsync();
            }
        }
    }
}
