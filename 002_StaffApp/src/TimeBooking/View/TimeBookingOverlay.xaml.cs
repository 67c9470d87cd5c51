/*
 * Shows a confirmation overlay for arrive or leave time bookings that talks to a
 * TimeBookingController. The host calls Set first, which stores the controller, fills the labels
 * and subscribes to the controller's absence-type and last-booking events. After that, Open is
 * called each time the overlay should appear. When the controller requires GPS, Open keeps
 * approval disabled until a location permission check and a location fix succeed. Approving turns
 * the time captured at Open and the chosen reason into a TimeBookingResult, hides the overlay and
 * passes the result to the controller's arrive or leave booking.
 */
using Acr.UserDialogs;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.Localization;
using StaffApp.TimeBooking.Controller;
using StaffApp.DataObjects;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using StaffApp.TimeBooking.Model;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;

namespace StaffApp.TimeBooking.View
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeBookingOverlay : ContentView
    {
        /// <summary>
        /// The list is cleared and rebuilt on the main thread whenever absence types for the
        /// current mode arrive. After each rebuild it ends with one placeholder entry.
        /// </summary>
        public ObservableCollection<AbsenceType> Reasons { get; } = new ObservableCollection<AbsenceType>();

        public TimeBookingOverlay()
        {
            InitializeComponent();

            // Binds the XAML to this view itself, so bindings such as the reason list resolve
            // against its own properties.
            BindingContext = this;
        }

        /// <summary>
        /// Captured in Open, not in ApproveButtonClicked. If the overlay opens at 08:00:10 and is
        /// approved at 08:02, the booking records 08:00:10.
        /// </summary>
        private DateTime bookingTime;
        TimeBookingController controller;
        public TimeBookingResult Result { get; private set; }
        /// <summary>
        /// Chooses which absence-type lists are accepted and whether approval calls ArriveBooking
        /// or LeaveBooking.
        /// </summary>
        public bool IsArrive { get; set; }

        /// <summary>
        /// Must run before Open, which reads the controller. A null title, cancel text or picker
        /// title falls back to a localized default; prompt, subtitle and approve text are used as
        /// given.
        /// </summary>
        public void Set(TimeBookingController controller, string prompt, string title, string subTitle, string buttonApproveText, string buttonCancelText, string reasonPickerText = null)
        {
            this.controller = controller;

            LabelPrompt.Text = prompt;
            LabelSubTitle.Text = subTitle;
            LabelTitle.Text = title ?? Language.GetTextById(114, "Buchung bestätigen");
            ButtonApprove.Text = buttonApproveText;
            ButtonCancel.Text = buttonCancelText ?? Language.GetTextById(48, "Abbrechen"); 
            TimeReasonPicker.Title = reasonPickerText ?? Language.GetTextById(115, "Grund auswählen"); 

            // These handlers stay attached to the controller, so later lists and last-booking info
            // keep updating this overlay.
            controller.OnAbsenceTypesReceived += OnAbsenceTypesReceived;
            controller.OnLastBookingReceived += OnLastBookingReceived;
        }

        private void OnLastBookingReceived(LastBooking b)
        {
            // Marshals to the UI thread because the event may be raised elsewhere. The
            // controller's info text replaces the subtitle set in Set.
            Device.BeginInvokeOnMainThread(() => LabelSubTitle.Text = b.infoText);
        }

        private void OnAbsenceTypesReceived(List<AbsenceType> list, bool isArrive)
        {
            // The controller reports lists for both arrive and leave; a list for the other mode is
            // ignored.
            if (isArrive == IsArrive)
            {
                Device.BeginInvokeOnMainThread(() => {
                    Reasons.Clear();

                    foreach (AbsenceType type in list)
                    {
                        Reasons.Add(type);
                    }

                    // Always appended after the received types, so three received types give four
                    // entries. Picking it books with a reason marked IsPlaceholder and Code "_".
                    Reasons.Add(new AbsenceType() { Code = "_", Name = Language.GetTextById(118, "Buchung ohne Grund"), IsPlaceholder = true });
                });
            }
        }

        public void Open(Page page)
        {
            // Each Open resets the time, clears the reason and shows the overlay.
            bookingTime = DateTime.Now;
            TimePicker.Text = bookingTime.ToShortTimeString();
            TimeReasonPicker.SelectedItem = null;
            IsVisible = true;

            // The map button is hidden unless GPS is required; without GPS, approval is not
            // disabled here.
            ButtonShowOnMap.IsVisible = false;

            if (controller.RequiresGPS)
            {
                // Approval stays disabled until LoadGPSAsync stores a location.
                ButtonApprove.IsEnabled = false;
                ButtonShowOnMap.IsVisible = true;
                ButtonShowOnMap.Text = Language.GetTextById(307, "Loading GPS...");

                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {

                    // Clears the previous fix so an old position is not carried into this booking.
                    controller.GPSLocation = null;

                    ButtonApprove.IsEnabled = false;
                    ButtonShowOnMap.IsEnabled = false;
                    ButtonShowOnMap.Text = Language.GetTextById(307, "Loading GPS...");

                   Xamarin.Forms.Device.BeginInvokeOnMainThread(async () =>
                    {
                        // With permission already granted, the fix is requested right away.
                        var permission = await CrossPermissions.Current.CheckPermissionStatusAsync<LocationWhenInUsePermission>();
                        if (permission == PermissionStatus.Granted)
                        {
                            LoadGPSAsync(page);
                        }
                        else
                        {
                            // When the status is Unknown or the platform says a rationale should
                            // be shown, an explanation alert comes before the request; otherwise
                            // the request is made directly.
                            var shouldRequest = permission == PermissionStatus.Unknown || await CrossPermissions.Current.ShouldShowRequestPermissionRationaleAsync(Permission.LocationWhenInUse);

                            if (shouldRequest)
                            {
                                await page.DisplayAlert(Language.GetTextById(226, "Benötige Berechtigung"),
                                    Language.GetTextById(329, "Um Kommen/Gehen Buchungen durchzuführen, benötigt die Applikation Zugriff auf den Standort und der Standort muss aktiviert sein."),
                                    Language.GetTextById(24, "OK"));
                                // dann weiter (wie bei keine Berechtigung)

                                var result = await CrossPermissions.Current.RequestPermissionAsync<LocationWhenInUsePermission>();

                                // A request that is not granted leads to the dialog offering app
                                // settings.
                                if (result == PermissionStatus.Granted)
                                {
                                    LoadGPSAsync(page);
                                  }
                                else
                                {
                                    // erneut abgelehnt
                                    ShowInfoLocationServicesDenied();
                                }
                            }
                            else
                            {
                                // Benutzer abgelehnt oder auf Nicht mehr fragen
                                var result = await CrossPermissions.Current.RequestPermissionAsync<LocationWhenInUsePermission>();

                                // erneut generelle Berechtigung erfragt

                                if (result == PermissionStatus.Granted)
                                {
                                    LoadGPSAsync(page);
                                }
                                else if (result == PermissionStatus.Disabled) // Standort Service ausgeschaltet
                                {
                                    // Disabled means the device's location service is off, not
                                    // that permission was refused.
                                    ShowInfoLocationServicesDisabled(page);
                                }
                                else
                                {
                                    // erneut abgelehnt
                                    ShowInfoLocationServicesDenied();
                                }


                            }
                        }
                    });
                });
            }
        }

        private async void ShowInfoLocationServicesDenied()
        {
            string title = Language.GetTextById(226, "Benötige Berechtigung.");
            string question = Language.GetTextById(329, "Um Kommen/Gehen Buchungen durchzuführen, benötigt die Applikation Zugriff auf den Standort und der Standort muss aktiviert sein.");
            string positive = Language.GetTextById(228, "Einstellungen");
            string negative = Language.GetTextById(48, "Abbrechen");
            // DisplayAlert returns true when the settings button is chosen.
            var task = await Application.Current?.MainPage?.DisplayAlert(title, question, positive, negative);

            if (task)
            {
                CrossPermissions.Current.OpenAppSettings();
                // The overlay is hidden in both branches, so the user has to open it again to
                // book.
                IsVisible = false; // ggf ist der User vom Dialog weiter auf die Einstellungsseite gelang. Beim Openen nicht öffnen, da der User erneut klicken muss.
            }
            else
            {
                IsVisible = false;
            }
        }
        private void ShowInfoLocationServicesDisabled(Page page)
        {
            // Text and title carry localization ids, and the confirm callback hides the overlay.
            MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(page,
                new Message()
                {
                    Text = "Bitte aktivieren Sie den Standort Dienst auf Ihrem Gerät, um Kommen/Gehen Buchungen durchzuführen.",
                    TextId = 331,
                    Title = "Fehler",
                    TitleId = 25,
                    ConfirmText = "OK",
                    ConfirmTextId = 24,
                }, () =>
                {
                    IsVisible = false;
                });
         }

        private void ShowInfoLocationServicesUnsupportedFeature(Page page)
        {
            MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(page, new Message()
            {
                Text = "Ihr Gerät unterstützt keine Standort Dienste. Standort Dienste werden benötigt, um Kommen/Gehen Buchungen durchzuführen.",
                TextId = 330,
                Title = "Fehler",
                TitleId = 25,
                ConfirmText = "OK",
                ConfirmTextId = 24,
            }, () =>
            {
                IsVisible = false;
            });
        }

        /// <summary>
        /// Every failure path leaves both buttons disabled and shows a message, so no booking can
        /// be approved without a stored location.
        /// </summary>
        private async void LoadGPSAsync(Page page)
        {
            try
            {
                // Best accuracy with a 5-second timeout; when it runs out or no fix is found the
                // result is null and the buttons stay disabled.
                Location loc = await Geolocation.GetLocationAsync(new GeolocationRequest()
                {
                    DesiredAccuracy = GeolocationAccuracy.Best,
                    Timeout = TimeSpan.FromSeconds(5)
                });

                // A missing fix is handled like a switched-off location service.
                if (loc == null)
                {
                    ButtonApprove.IsEnabled = false;
                    ButtonShowOnMap.IsEnabled = false;
                    ShowInfoLocationServicesDisabled(page);
                    return;
                }

                // Stored on the controller, where ButtonShowOnMapClicked reads it.
                controller.GPSLocation = loc;
                ButtonShowOnMap.Text = Language.GetTextById(308, "Karte anzeigen");
                ButtonApprove.IsEnabled = true;
                ButtonShowOnMap.IsEnabled = true;
            }
            catch (FeatureNotSupportedException)
            {
                // Handle not supported on device exception
                ButtonApprove.IsEnabled = false;
                ButtonShowOnMap.IsEnabled = false;
                ShowInfoLocationServicesUnsupportedFeature(page);
            }
            catch (FeatureNotEnabledException)
            {
                // Handle not enabled on device exception
                ButtonApprove.IsEnabled = false;
                ButtonShowOnMap.IsEnabled = false;
                ShowInfoLocationServicesDisabled(page);
            }
            catch (PermissionException)
            {
                // Handle permission exception
                ButtonApprove.IsEnabled = false;
                ButtonShowOnMap.IsEnabled = false;
                ShowInfoLocationServicesDenied();
            }
            catch (Exception ex)
            {
                ButtonApprove.IsEnabled = false;
                ButtonShowOnMap.IsEnabled = false;
                
                // Any other error shows its raw message, and the overlay stays open with approval
                // disabled.
                UserDialogs.Instance.Alert(ex.Message);
            }
        }

        void TimeCancelClicked(object sender, EventArgs e)
        {
            // Cancelling leaves Result unchanged and calls no booking.
            IsVisible = false;
        }

        void ApproveButtonClicked(object sender, EventArgs e)
        {
            // The reason is null when nothing is selected, and the placeholder entry is passed
            // like any other AbsenceType.
            Result = new TimeBookingResult(bookingTime.TimeOfDay, TimeReasonPicker?.SelectedItem as AbsenceType);
            // The overlay is hidden before the controller is called, so the booking runs after it
            // closes.
            IsVisible = false;

            if (IsArrive)
            {
                controller.ArriveBooking(Result);
            }
            else
            {
                controller.LeaveBooking(Result);
            }
        }

        private void ButtonShowOnMapClicked(object sender, EventArgs e)
        {
            try
            {
                // The map button is enabled only after LoadGPSAsync has stored a location.
                controller.GPSLocation.OpenMapsAsync();
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.Alert(ex.Message);
            }
        }
    }
}
