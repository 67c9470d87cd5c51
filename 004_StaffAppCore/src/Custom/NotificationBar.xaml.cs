/*
 * Shows a bound NotificationMessage as a bar with an icon, translated text, an optional action
 * text or action icon, and a background color chosen by severity. Setting Message unsubscribes
 * from the old message, subscribes to the new one's PropertyChanged and fades the bar in with
 * fresh values, while a null message fades it out and hides it. Later changes on the current
 * message refresh only the part named by the property, or everything when the name is blank. A
 * one-shot timer, re-armed from AutoHideDelay, hides the bar when it fires, and taps on the action
 * are forwarded to the message.
 */
using Infrastructure.Shared.Enums;
using Infrastructure.Shared.Extensions;
using Infrastructure.Shared.Helpers;
using System;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Custom
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotificationBar : StackLayout
    {
        private const int Speed = 600;

        /// <summary>
        /// Xamarin.Forms calls Message_Changed only when the stored value actually changes, passing
        /// the previous and new values.
        /// </summary>
        public static readonly BindableProperty MessageProperty = BindableProperty.Create("Message", typeof(NotificationMessage), typeof(NotificationBar), default(NotificationMessage), BindingMode.OneWay, null, Message_Changed);
        public static readonly BindableProperty LocalizationsProperty = BindableProperty.Create("Localizations", typeof(DefaultValueDictionary<string, string>), typeof(NotificationBar), null, BindingMode.OneWay, null);
        /// <summary>
        /// Timer callbacks run on a thread-pool thread, which is why CloseMessage marshals its work
        /// to the main thread.
        /// </summary>
        private readonly Timer timer;
        /// <summary>
        /// Holds the last image assigned by a full update so the icon source is not reassigned for
        /// the same image.
        /// </summary>
        private string previousImage;
        /// <summary>
        /// One color per NotificationSeverity; the success color also serves as the fallback for
        /// severities not matched below.
        /// </summary>
        private readonly Color successColor = Color.FromHex("#FF009E88");
        private readonly Color infoColor = Color.FromHex("#FF4F647D");
        private readonly Color warningColor = Color.FromHex("#FFFF9D00");
        private readonly Color errorColor = Color.FromHex("#FF5B5B");

        public NotificationBar()
        {
            InitializeComponent();

            // Infinite due time and period create the timer disarmed; it fires only after
            // UpdateValues calls Change with a delay.
            timer = new Timer(CloseMessage, null, Timeout.Infinite, Timeout.Infinite);
        }

        public NotificationMessage Message
        {
            get
            {
                return (NotificationMessage)GetValue(MessageProperty);
            }

            set
            {
                // Skips SetValue for an equal message; PropertyChanged is then raised explicitly
                // after the store.
                if (Equals(Message, value))
                {
                    return;
                }

                SetValue(MessageProperty, value);
                OnPropertyChanged("Message");
            }
        }

        public DefaultValueDictionary<string, string> Localizations
        {
            get
            {
                return (DefaultValueDictionary<string, string>)GetValue(LocalizationsProperty);
            }

            set
            {
                if (Equals(Localizations, value))
                {
                    return;
                }

                SetValue(LocalizationsProperty, value);
                OnPropertyChanged("Localizations");
            }
        }

        private static void Message_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            var bar = bindable as NotificationBar;
            if (bar == null)
            {
                return;
            }

            // Detaching from the old message stops its later changes from redrawing the bar after
            // it has been replaced.
            if (oldValue is NotificationMessage oldMessage)
            {
                oldMessage.PropertyChanged -= bar.Message_PropertyChanged;
            }

            if (newValue is NotificationMessage newMessage)
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Neither FadeTo is awaited, so when replacing a message the fade-out and
                    // fade-in start back to back rather than in sequence.
                    if (oldValue != null)
                    {
                        bar.FadeTo(0, 250);
                    }

                    bar.UpdateValues(newMessage);
                    bar.IsVisible = true;
                    bar.FadeTo(1, 250);
                });

                // The subscription happens immediately, while the values are filled in only when
                // the queued main-thread work runs.
                newMessage.PropertyChanged += bar.Message_PropertyChanged;
            }
            else
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    bar.FadeTo(0, 250);
                    bar.IsVisible = false;
                });
            }
        }

        private void Message_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // PropertyChanged may be raised on any thread, so the update is queued on the main
            // thread; a sender of another type becomes null and is ignored.
            Device.BeginInvokeOnMainThread(() => UpdateValues(sender as NotificationMessage, e.PropertyName));
        }

        private string Translate(string input)
        {
            // A blank key yields an empty string instead of a dictionary lookup.
            if (string.IsNullOrWhiteSpace(input))
            {
                return string.Empty;
            }

            // Without localizations the key itself is shown as the text.
            return Localizations != null
                ? Localizations[input]
                : input;
        }

        private string Translate(string input, object[] parameters)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return string.Empty;
            }

            var inputTranslation = Translate(input);
            // With a translation "{0} items" and parameters [3], the result is "3 items"; null
            // parameters skip formatting entirely.
            return parameters == null
                ? inputTranslation
                : string.Format(inputTranslation, parameters);
        }

        private void UpdateValues(NotificationMessage message)
        {
            if (message == null)
            {
                return;
            }

            // The view updates are queued on the main thread, so the fade and timer changes below
            // run on the calling thread before them.
            Device.BeginInvokeOnMainThread(() =>
            {
                if (!string.Equals(message.Image, previousImage, StringComparison.OrdinalIgnoreCase))
                {
                    previousImage = message.Image;
                    MessageIcon.Source = message.Image;
                }

                var messageText = Translate(message.Message, message.MessageParameters);
                if (!string.Equals(MessageText.Text, messageText, StringComparison.OrdinalIgnoreCase))
                {
                    MessageText.Text = messageText;
                }

                // The action icon is shown only when there is no action text and an icon is set;
                // otherwise the text label is used and hidden when blank.
                if (string.IsNullOrWhiteSpace(message.ActionMessage) && message.ActionMessageIcon != null)
                {
                    ActionMessage.IsVisible = false;
                    ActionMessageIcon.Text = message.ActionMessageIcon.ToString();
                    ActionMessageIcon.IsVisible = true;
                }
                else
                {
                    ActionMessageIcon.IsVisible = false;

                    var actionMessage = Translate(message.ActionMessage);
                    if (!string.Equals(ActionMessage.Text, actionMessage, StringComparison.OrdinalIgnoreCase))
                    {
                        ActionMessage.Text = actionMessage;
                    }

                    var isVisible = !string.IsNullOrWhiteSpace(message.ActionMessage);
                    if (ActionMessage.IsVisible != isVisible)
                    {
                        ActionMessage.IsVisible = isVisible;
                    }
                }

                // Severities not listed in the switch keep the success color.
                var backgroundColor = this.successColor;
                switch (message.Severity)
                {
                    case NotificationSeverity.Info:
                        backgroundColor = this.infoColor;
                        break;
                    case NotificationSeverity.Warning:
                        backgroundColor = this.warningColor;
                        break;
                    case NotificationSeverity.Success:
                        backgroundColor = this.successColor;
                        break;
                    case NotificationSeverity.Error:
                        backgroundColor = this.errorColor;
                        break;
                }

                if (BackgroundColor != backgroundColor)
                {
                    BackgroundColor = backgroundColor;
                }
            });

            // Restores full opacity when the bar is visible but was left partly faded.
            if (IsVisible && Opacity < 1)
            {
                this.FadeTo(1, 250);
            }

            if (message.AutoHideDelay.HasValue)
            {
                // A 5-second delay arms the timer for 5000 ms with no repeat; each update restarts
                // the countdown, and fractional milliseconds are truncated by the int cast.
                timer.Change((int)message.AutoHideDelay.Value.TotalMilliseconds, Timeout.Infinite);
            }
            else
            {
                // Without a delay any pending auto-hide is cancelled and the bar stays until the
                // message changes.
                timer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        private void UpdateValues(NotificationMessage message, string property)
        {
            if (message == null)
            {
                return;
            }

            // A blank property name means all properties may have changed, so everything is
            // refreshed.
            if (string.IsNullOrWhiteSpace(property))
            {
                UpdateValues(message);
                return;
            }

            // Property names not listed here are ignored.
            switch (property)
            {
                case "Image":
                    MessageIcon.Source = message.Image;
                    break;
                case "Message":
                case "MessageParameters":
                    MessageText.Text = Translate(message.Message, message.MessageParameters);
                    break;
                case "ActionMessage":
                    ActionMessage.Text = Translate(message.ActionMessage);
                    ActionMessage.IsVisible = !string.IsNullOrWhiteSpace(message.ActionMessage);
                    break;
                case "Severity":
                    switch (message.Severity)
                    {
                        case NotificationSeverity.Info:
                            BackgroundColor = this.infoColor;
                            break;
                        case NotificationSeverity.Warning:
                            BackgroundColor = this.warningColor;
                            break;
                        case NotificationSeverity.Success:
                            BackgroundColor = this.successColor;
                            break;
                        case NotificationSeverity.Error:
                            BackgroundColor = this.errorColor;
                            break;
                        default:
                            BackgroundColor = this.successColor;
                            break;
                    }

                    break;
                // Restarts or cancels the countdown in the same way as a full update.
                case "AutoHideDelay":
                    if (message.AutoHideDelay.HasValue)
                    {
                        timer.Change((int)message.AutoHideDelay.Value.TotalMilliseconds, Timeout.Infinite);
                    }
                    else
                    {
                        timer.Change(Timeout.Infinite, Timeout.Infinite);
                    }

                    break;
            }
        }

        /// <summary>
        /// Only hides the bar; Message stays bound, so a later change of Message shows it again.
        /// </summary>
        private void CloseMessage(object state)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                this.FadeTo(0, 250);
                IsVisible = false;
            });
        }

        public void ActionTapped(object sender, EventArgs eventArgs)
        {
            // Does nothing when no message is bound.
            Message?.TappedAction();
        }
    }
}
