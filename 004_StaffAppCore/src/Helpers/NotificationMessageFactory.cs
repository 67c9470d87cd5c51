/*
 * Turns a SimpleNotificationMessage into the NotificationMessage to display by matching its
 * Subject, then hands the result, or null to clear, to the setNotification callback. Most cases
 * carry fixed message strings; only PLAIN_INFO_MESSAGE and ACQUIRING_LOCATION pass the incoming
 * text through. Dismissible cases set TappedAction to call setNotification(null), and timed ones
 * set AutoHideDelay. A subject with no matching case makes no call at all.
 */
using Infrastructure.Shared.Enums;
using Infrastructure.Shared.Helpers;
using Serilog;
using StaffApp.Core.Messaging;
using System;

namespace StaffApp.Core.Helpers
{
	public class NotificationMessageFactory : INotificationMessageFactory
	{
		public void CreateNotification(SimpleNotificationMessage msg, Action<NotificationMessage> setNotification)
		{
			switch (msg.Subject)
			{
				case "PLAIN_INFO_MESSAGE":
					// A blank text only logs a warning and makes no setNotification call.
					if (!string.IsNullOrWhiteSpace(msg.Message))
					{
						setNotification(new NotificationMessage
						{
							Message = msg.Message,
							Severity = NotificationSeverity.Info,
							AutoHideDelay = TimeSpan.FromSeconds(3),
							ActionMessage = "Notification_Close",
							TappedAction = () => setNotification(null)
						});
					}
					else
					{
						Log.Warning("NotificationMessageFactory: Plain message without message.");
					}
					break;

				case "COMMERCIAL_QUESTION_SENT":
					setNotification(new NotificationMessage
					{
						Message = "CommercialQuestion_Sent",
						Severity = NotificationSeverity.Info,
						AutoHideDelay = TimeSpan.FromSeconds(3),
						Image = "success.png",
						ActionMessage = "CommercialQuestion_Sent_Close",
						TappedAction = () => { setNotification(null); }
					});
					break;

				// Sets no TappedAction, so the 3-second AutoHideDelay is the only dismissal this
				// factory provides.
				case "PLANNING_SYNCED":
					setNotification(new NotificationMessage
					{
						AutoHideDelay = TimeSpan.FromSeconds(3),
						Image = "success.png",
						Message = "Notification_Planning_Sync_Success",
						Severity = NotificationSeverity.Success
					});
					break;

				// Unlike PLAIN_INFO_MESSAGE, the text is not checked for blanks, and neither a
				// timer nor a tap action is set, so a later subject such as CLEAR is what passes
				// null.
				case "ACQUIRING_LOCATION":
					setNotification(new NotificationMessage
					{
						Message = msg.Message,
						Severity = NotificationSeverity.Info,
					});
					break;

				// The three location cases differ only in message and severity; each needs a tap
				// to dismiss and sets Image to an empty string.
				case "LOCATION_NOT_IN_RANGE":
					setNotification(new NotificationMessage
					{
						ActionMessage = "Notification_Close",
						Image = "",
						Message = "Notification_NotCloseEnough_Start",
						Severity = NotificationSeverity.Info,
						TappedAction = () =>
						{
							setNotification(null);
						}
					});
					break;

				case "LOCATION_COULD_NOT_BE_DETERMINED":
					setNotification(new NotificationMessage
					{
						ActionMessage = "Notification_Close",
						Image = "",
						Message = "Notification_Location_Undefined",
						Severity = NotificationSeverity.Info,
						TappedAction = () =>
						{
							setNotification(null);
						}
					});
					break;

				case "LOCATION_NO_PERMISSION":
					setNotification(new NotificationMessage
					{
						ActionMessage = "Notification_Close",
						Image = "",
						Message = "Notification_Location_No_Permission",
						Severity = NotificationSeverity.Warning,
						TappedAction = () =>
						{
							setNotification(null);
						}
					});
					break;

				// Uses the shared NotificationMessage.NoConnection instance instead of building a
				// new one.
				case "NO_CONNECTION":
					setNotification(NotificationMessage.NoConnection);
					break;

				// CLEAR and SYNC_REGISTRATION_FINISHED both pass null to remove what is shown.
				case "CLEAR":
					setNotification(null);
					break;

				// SMS and HR request confirmations hide after 2 seconds, shorter than the 3 used
				// above.
				case "SMS_SENT_SUCCESSFULLY":
					setNotification(new NotificationMessage
					{
						ActionMessage = "Notification_SMS_Close",
						Image = "SMSSent.png",
						Message = "Notification_SMS_Sent",
						AutoHideDelay = TimeSpan.FromSeconds(2),
						Severity = NotificationSeverity.Success,
						TappedAction = () => { setNotification(null); }
					});
					break;

				// Failure shows an error for 2 seconds and, unlike the success case, offers no
				// close action.
				case "SMS_SENT_FAILED":
					setNotification(new NotificationMessage
					{
						Image = "SMSFailed.png",
						Message = "Notification_Planning_SMS_Failed",
						AutoHideDelay = TimeSpan.FromSeconds(2),
						Severity = NotificationSeverity.Error,
					});
					break;

				// An error with neither timer nor tap action; only a later subject such as CLEAR
				// replaces it with null here.
				case "NOCONCURRENTPLANNING_NOTIFICATION":
					setNotification(new NotificationMessage
					{
						Message = "NoConcurrentPlanning_Notification",
						Severity = NotificationSeverity.Error
					});
					break;


				case "HR_VARIA_REQUEST_SENT":
					setNotification(new NotificationMessage
					{
						ActionMessage = "Notification_HrRequest_Close",
						Image = "SMSSent.png",
						Message = "Notification_HrRequest_Sent",
						AutoHideDelay = TimeSpan.FromSeconds(2),
						Severity = NotificationSeverity.Success,
						TappedAction = () => { setNotification(null); }
					});
					break;

				case "NFC_NOTAVAILABLE":
					setNotification(new NotificationMessage
					{
						ActionMessage = "Notification_Close",
						Image = "",
						Message = "Notification_NfcNotAvailable",
						Severity = NotificationSeverity.Warning,
						TappedAction = () =>
						{
							setNotification(null);
						}
					});
					break;

				// Shown as an error without timer or tap action; SYNC_REGISTRATION_FINISHED is the
				// matching subject that clears it.
				case "SYNC_REGISTRATION":
					setNotification(new NotificationMessage
					{
						Image = "",
						Message = "Notification_SyncRegistration",
						Severity = NotificationSeverity.Error,
					});
					break;

				case "SYNC_REGISTRATION_FINISHED":
					setNotification(null);
					break;
			}
		}
	}
}
