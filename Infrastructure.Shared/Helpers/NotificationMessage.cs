/*
 * Holds the content of one notification in settable properties, and each property raises
 * PropertyChanged under its own name through Set, so a bound view updates when any part changes
 * after the message is shown. NoConnection builds a new message each time it is read, so changing
 * one copy leaves the next untouched.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Infrastructure.Shared.Enums;

namespace Infrastructure.Shared.Helpers
{
    /// <summary>
    /// A message for the notification bar; texts are localization keys. Changes after it is shown
    /// are reported, so the bar repaints.
    /// </summary>
    public class NotificationMessage : INotifyPropertyChanged
    {
        /// <summary>
        /// The message shown when the server cannot be reached.
        /// </summary>
        public static NotificationMessage NoConnection => new NotificationMessage
        {
            Message = "NoConnection_Error",
            Severity = NotificationSeverity.Warning,
            AutoHideDelay = TimeSpan.FromSeconds(3)
        };

        private string _message;
        private object[] _messageParameters;
        private string _image;
        private string _actionMessage;
        private object _actionMessageIcon;
        private NotificationSeverity _severity;
        private Action _tappedAction;
        private TimeSpan? _autoHideDelay;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Message { get => _message; set => Set(ref _message, value); }

        /// <summary>
        /// The array is stored by reference, so changing its elements later raises no
        /// PropertyChanged.
        /// </summary>
        public object[] MessageParameters { get => _messageParameters; set => Set(ref _messageParameters, value); }

        public string Image { get => _image; set => Set(ref _image, value); }

        public string ActionMessage { get => _actionMessage; set => Set(ref _actionMessage, value); }

        public object ActionMessageIcon { get => _actionMessageIcon; set => Set(ref _actionMessageIcon, value); }

        public NotificationSeverity Severity { get => _severity; set => Set(ref _severity, value); }

        public Action TappedAction { get => _tappedAction; set => Set(ref _tappedAction, value); }

        /// <summary>
        /// NoConnection sets three seconds here; the property starts out null.
        /// </summary>
        public TimeSpan? AutoHideDelay { get => _autoHideDelay; set => Set(ref _autoHideDelay, value); }

        /// <summary>
        /// Assigns the value and notifies with no equality check, so setting the same value again
        /// still raises the event. CallerMemberName supplies the calling property's name, e.g.
        /// "Severity".
        /// </summary>
        private void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
