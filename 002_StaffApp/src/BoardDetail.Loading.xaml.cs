/*
 * Loads the board page's data from the middleware and shows it, turning failures into a user
 * message through DefaultExceptionHandler. Expense and travel lists are matched against ids the
 * caller already holds or has locked: duplicates are deleted, and locked ids the server no longer
 * returns are unlocked before an exception is thrown. Refresh adds a loading overlay, starts the
 * payslip, time-attest, balance, booking, to-do and activity loaders at once, awaits them all,
 * then rebuilds the to-do view and removes the overlay on the main thread. OnAppearing creates the
 * payslip and time-attest providers from the user's rights, and Refresh checks for them. UI
 * changes from awaited continuations go through Device.BeginInvokeOnMainThread.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Com.Sage.AllaRix.Reusable.AppCommons;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Display;
using Com.Sage.AllaRix.Reusable.Exceptions;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.Logging;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using static Com.Sage.AllaRix.Reusable.SessionManagement.Models.User;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using Plugin.Media.Abstractions;
using StaffApp.ActivityRecording;
using StaffApp.DataObjects;
using StaffApp.Extensions;
using StaffApp.Models;
using StaffApp.Models.Accounting;
using StaffApp.Models.PaySlip;
using StaffApp.Models.Refund;
using StaffApp.Payslip;
using StaffApp.TimeBooking.Controller;
using StaffApp.TimeBooking.Model;
using StaffApp.UIElements;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using StaffApp.Models.Expense;
using StaffApp.Exceptions;
using System.Collections.Generic;
using ZXing.Net.Mobile.Forms;
using StaffApp.Models.Travel;
using Plugin.Permissions.Abstractions;
using StaffApp.Models.Time;

namespace StaffApp
{
	public partial class BoardDetail : RefreshingPage
	{
		/// <summary>
		/// Returns the server's expenses minus those whose id is in alreadyFoundIds; those are
		/// announced by toast and deleted instead. Example: lockedIds {A,B}, server returns A and
		/// C, alreadyFoundIds {C}: A and C are struck from the copy, C is deleted, B is left, so B
		/// is unlocked and MissingRefundException is thrown and no list is returned.
		/// </summary>
		private async Task<List<StaffApp.DataObjects.Expense>> LoadExpenseItems(List<string> alreadyFoundIds = null,List<string> lockedIds = null)
		{
			// Works on a copy so the Remove calls below never change the caller's lockedIds list.
			List<string> lockedIdsToChange = lockedIds != null ? new List<string>(lockedIds) : new List<string>();

			var  (responseModel, responseStatus) = await MiddlewareRequest.GetFromMiddleware<List<ExpenseItemsResponseModel>>("expense/Expenses", new Models.Expense.ExpenseUriParameterModel
			{
				Session = SessionHandling.Instance.LoggedOnUser.UserSession,
				User = SessionHandling.Instance.LoggedOnUser.UserEMail
			});

			if (responseStatus == System.Net.HttpStatusCode.OK)
			{
				List<StaffApp.DataObjects.Expense> expenses = new List<StaffApp.DataObjects.Expense>();
				expenses.Clear();
				foreach (var listEntry in responseModel)
				{
					// Each returned id is struck, whichever branch it takes; removing an id that
					// is not in the list does nothing.
					lockedIdsToChange.Remove(listEntry.Id);
					if (alreadyFoundIds != null && alreadyFoundIds.Contains(listEntry.Id))
					{
						// The id must be set as parameter 1 of this text before GetTextById builds
						// the toast text.
						Language.UpdateParameterForTranslation(435, 1, listEntry.Id);
						DependencyService.Get<IToast>().ShortAlert(Language.GetTextById(435, $"Der Spesenbeleg {listEntry.Id} wurde in NORTAFEN wieder entsperrt"));
						// The delete post is not awaited, so the loop goes on at once and its
						// result is ignored.
						MiddlewareRequest.PostToMiddleware<IdResponseModel>("expense/DeleteExpense", new IdRequestBody
						{
							Session = SessionHandling.Instance?.LoggedOnUser?.UserSession,
							User = SessionHandling.Instance?.LoggedOnUser?.UserEMail,
							Id = listEntry.Id,
							ReturnAsJson = true
						}, true);
					}
					else
					{
						StaffApp.DataObjects.Expense itemToAdd = new StaffApp.DataObjects.Expense
						{
							RefundId = listEntry.Id,
							LastChanged = listEntry.Item.LastChanged
						};
						// RefundId and LastChanged come from the list entry; FillData copies the
						// rest from the item.
						itemToAdd.FillData(listEntry.Item);
						expenses.Add(itemToAdd);
					}
				}

				// Any id left here was locked by the caller but is missing from the server's
				// answer.
				if (lockedIdsToChange.Count > 0)
				{
					await Unlock(lockedIdsToChange, RefundType.expense);
					throw new MissingRefundException("some expenses were not found at middleware");
				}

				return expenses;
			}

			// A non-OK status is logged and thrown with the endpoint and status code in the
			// message.
			var exMsg = $"Failed MiddelwareRequest {"expense/Expenses"} [{responseStatus}]";
			Logger.Error(exMsg);
			throw new Exception(exMsg);
		}


		/// <summary>
		/// Same reconciliation as LoadExpenseItems, against the travel endpoints and with
		/// travel-type unlocking; a non-OK status is thrown without being logged.
		/// </summary>
		private async Task<List<StaffApp.DataObjects.Travel>> LoadTravelItems(List<string> alreadyFoundIds = null, List<string> lockedIds = null)
		{
			List<string> lockedIdsToChange = lockedIds != null ? new List<string>(lockedIds) : new List<string>();

			var (responseModel, responseStatus) = await MiddlewareRequest.GetFromMiddleware<List<TravelItemsResponseModel>>("travel/Travels", new Models.Expense.ExpenseUriParameterModel
			{
				Session = SessionHandling.Instance.LoggedOnUser.UserSession,
				User = SessionHandling.Instance.LoggedOnUser.UserEMail
			});

			if (responseStatus == System.Net.HttpStatusCode.OK)
			{
				List<StaffApp.DataObjects.Travel> travels = new List<StaffApp.DataObjects.Travel>();
				travels.Clear();
				foreach (var responseItem in responseModel)
				{
					lockedIdsToChange.Remove(responseItem.Id);
					if (alreadyFoundIds != null && alreadyFoundIds.Contains(responseItem.Id))
					{
						Language.UpdateParameterForTranslation(434, 1, responseItem.Id);
						DependencyService.Get<IToast>().ShortAlert(Language.GetTextById(434, $"Die Reise {responseItem.Id } wurde in NORTAFEN wieder entsperrt"));
						MiddlewareRequest.PostToMiddleware<IdResponseModel>("travel/DeleteTravel", new IdRequestBody
						{
							Session = SessionHandling.Instance?.LoggedOnUser?.UserSession,
							User = SessionHandling.Instance?.LoggedOnUser?.UserEMail,
							Id = responseItem.Id,
							ReturnAsJson = true
						}, true);
					}
					else
					{
						StaffApp.DataObjects.Travel itemToAdd = new StaffApp.DataObjects.Travel
						{
							RefundId = responseItem.Id,
							LastChanged = responseItem.Item.LastChanged
						};
						itemToAdd.FillData(responseItem.Item);
						travels.Add(itemToAdd);
					}
				}

				if (lockedIdsToChange.Count > 0)
				{
					await Unlock(lockedIdsToChange, RefundType.travel);
					throw new MissingRefundException("some expenses were not found at middleware");
				}

				return travels;
			}
			// The message starts with "Failed Middleware", which makes DefaultExceptionHandler
			// show the connection-error message.
			throw new Exception($"Failed MiddlewareRequest {"travel/Travels"} [{responseStatus}]");
		}

		/// <summary>
		/// Posts one unlock per id, in order, and awaits each. The first non-OK status throws, so
		/// the ids after it are not unlocked. Any type other than travel uses the expense path.
		/// </summary>
		private async Task Unlock(List<string> refundIds, RefundType type)
		{
			string middlewarePath = type == RefundType.travel ? "travel/unlock" : "expense/unlock";
			foreach (var refundId in refundIds)
			{
				var (_, responseStatus) = await MiddlewareRequest.PostToMiddleware<StatusResponse>(middlewarePath, new RefundUriParameterModel
				{
					Session = SessionHandling.Instance.LoggedOnUser.UserSession,
					BillNumber = refundId
				},true);

				// This message also starts with "failed middleware", which the handler matches
				// without regard to case.
				if (responseStatus != System.Net.HttpStatusCode.OK)
				{
					throw new Exception($"Failed middleware post request {middlewarePath} [{responseStatus}]");
				}
			}
		}
		/// <summary>
		/// Shows a message for any loading failure and removes mainOverlay. An XHRErrorException
		/// whose code differs from MiscConstants.xhrErrorJsonOrBackend gets a logout callback.
		/// Messages starting with "Failed Middleware" (ignoring case), and any FlurlHttpException,
		/// give the fixed connection-error text; all others show the exception's own message.
		/// </summary>
		private void DefaultExceptionHandler(Exception e)
		{
			System.Action callback = null;
			if (e is XHRErrorException xe && xe.ErrorCode != MiscConstants.xhrErrorJsonOrBackend)
			{
				callback = () => SessionHandling.Instance.LogOutAndReturnToLogin();
			}
			// Queued before the message post, so the overlay is gone before the message appears.
			Device.BeginInvokeOnMainThread(() => absoluteLayout.Children.Remove(mainOverlay));
			Device.BeginInvokeOnMainThread(() =>
			{

				// Each text is paired with a text id, and the literal is the fallback, the same
				// pattern Language.GetTextById uses elsewhere in this file.
				MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, e.Message.StartsWith("Failed Middleware", true, CultureInfo.InvariantCulture) || e is Flurl.Http.FlurlHttpException ? new Message
				{
					Title = "Verbindungsfehler",
					TitleId = 31,
					Text = "Im Moment besteht keine Verbindung zu unserem Server. Bitte versuchen Sie die Aktion etwas später noch einmal durchzuführen",
					TextId = 32,
					ConfirmText = "OK",
					ConfirmTextId = 24
				} : new Message
				{
					Title = "Fehler",
					TitleId = 25,
					Text = e.Message,
					ConfirmText = "OK",
					ConfirmTextId = 24

				}, callback);
			});
		}
		/// <summary>
		/// Adds an entry to actionSheetConfig and returns what Add returns. Only Android passes the
		/// icon; iOS and every other platform get the entry without it.
		/// </summary>
		private ActionSheetConfig AddToInternalActionSheetConfig(string text, System.Action action, string icon)
		{
			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
					return actionSheetConfig.Add(text, action);
				case Device.Android:
					return actionSheetConfig.Add(text, action, icon);
			}
			return actionSheetConfig.Add(text, action);
		}

		/// <summary>
		/// Handlers are attached before the three requests so that results raised during them are
		/// received. The method is async void, so callers neither wait for it nor see its
		/// exceptions. Calling it again would attach each handler a second time, and each event
		/// would then run twice.
		/// </summary>
		private async void InitializeTimeOverlays()
		{
			TimeBookingController.OnException += DefaultExceptionHandler;
			TimeBookingController.OnLastBookingReceived += OnLastBookingReceived;
			TimeBookingController.OnLeaveBookingReceived += OnLeaveBookingReceived;
			await TimeBookingController.GetLastBooking();
			await TimeBookingController.GetAbsenceTypesForArrive();
			await TimeBookingController.GetAbsenceTypesForLeave();
		}

		/// <summary>
		/// Event data may arrive off the UI thread, so the action swap and info text are posted to
		/// the main thread.
		/// </summary>
		private void OnLastBookingReceived(LastBooking b)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				SwapPrimaryTimeBookingAction(b.arrive);
				timeInfo.Text = b.infoText;
			});
		}
		/// <summary>
		/// Stops activity recording only when the user has the activity_recording right and
		/// recording is currently in the started state; a notice is shown first.
		/// </summary>
		private void OnLeaveBookingReceived()
		{
			if (SessionHandling.Instance?.LoggedOnUser != null && SessionHandling.Instance.LoggedOnUser.ModuleRights.Contains(Rights.activity_recording) && activityRecording.State is ActivityRecordingStarted)
			{
				MessageDisplay.DisplayMessageIfNoOtherMessageIsShowing(this, new Message() { Text = "Ihre Leistungserfassung wird beendet.", TextId = 350, Title = "Hinweis", TitleId = 349, ConfirmText = "OK", ConfirmTextId = 24 }, () => { });
				activityRecording.SendStop(null);
			}
		}

		/// <summary>
		/// Fills the plain balance grids from additionalInfo and hides the icon grids. Both labels
		/// empty gives the default texts. A non-OK status or any exception goes to
		/// LoadBalancesFallBack, which is async void, so this task and Refresh do not wait for it.
		/// </summary>
		private async Task LoadBalances()
		{

			try
			{
				var (responseModel, responseStatus) = await MiddlewareRequest.GetFromMiddleware<HeaderFieldsModel>("data/additionalInfo", new UriParameter
				{
					Session = SessionHandling.Instance.LoggedOnUser.UserSession
				});

				if (responseStatus == System.Net.HttpStatusCode.OK)
				{
					Device.BeginInvokeOnMainThread(() =>
					{
						FirstBalanceGridWithIcon.IsVisible = false;
						SecondBalanceGridWithIcon.IsVisible = false;

						// A grid is shown only when its label is non-empty, but its texts are set
						// either way.
						FirstBalanceGrid.IsVisible = !string.IsNullOrEmpty(responseModel.FirstLineLabel);
						FirstLabel.Text = responseModel.FirstLineLabel + " :";
						FirstText.Text = responseModel.FirstLineValue;
						SecondBalanceGrid.IsVisible = !string.IsNullOrEmpty(responseModel.SecondLineLabel);
						SecondLabel.Text = responseModel.SecondLineLabel + " :";
						SecondText.Text = responseModel.SecondLineValue;

					});
					// Checked right after the UI post is queued; SetNoBalanceDefaultTexts posts
					// later and so overrides those grids.
					if (string.IsNullOrEmpty(responseModel.FirstLineLabel) && string.IsNullOrEmpty(responseModel.SecondLineLabel))
					{
						SetNoBalanceDefaultTexts();
					}
				}
				else
				{
					LoadBalancesFallBack();
				}
			}
			catch
			{
				LoadBalancesFallBack();
			}
		}

		/// <summary>
		/// Tries the balances endpoint, but only if the user shows a time or an absence balance;
		/// otherwise it sets the default texts. Items are mapped into the icon grids, errors are
		/// logged and passed to DefaultExceptionHandler, and a null Balances array leaves only the
		/// icon grids hidden.
		/// </summary>
		private async void LoadBalancesFallBack()
		{

			if (SessionHandling.Instance?.LoggedOnUser != null && (SessionHandling.Instance.LoggedOnUser.ShowBalanceTime || SessionHandling.Instance.LoggedOnUser.ShowBalanceAbsence))
			{
				try
				{
					var (responseModel, responseStatus) = await MiddlewareRequest.GetFromMiddleware<BalancesResponseModel>("data/balances", new UriParameter
					{
						Session = SessionHandling.Instance.LoggedOnUser.UserSession
					});

					if (responseStatus == System.Net.HttpStatusCode.OK)
					{
						Device.BeginInvokeOnMainThread(() =>
						{
							FirstBalanceGridWithIcon.IsVisible = false;
							SecondBalanceGridWithIcon.IsVisible = false;
						});

						if (responseModel.Balances != null)
						{
							// An empty balance list falls back to the job description and join
							// date texts.
							if (responseModel.Balances.Length == 0)
							{
								SetNoBalanceDefaultTexts();
							}
							else
							{
								foreach (Balance balanceItem in responseModel.Balances)
								{
									if (balanceItem.Id != null)
									{
										// With both flags, "zeitsaldo1" fills the first icon grid
										// and "abwsaldo1" the second. With only one flag, its
										// single matching item goes to the first grid. For
										// example, absence-only with "abwsaldo1" shows it in the
										// first grid.
										if (SessionHandling.Instance.LoggedOnUser.ShowBalanceTime && SessionHandling.Instance.LoggedOnUser.ShowBalanceAbsence)
										{
											if (balanceItem.Id == "zeitsaldo1")
											{
												Device.BeginInvokeOnMainThread(() =>
												{
													FirstBalanceGridWithIcon.IsVisible = true;
													FirstLabelWithIcon.Text = balanceItem.Text + " :";
													FirstTextWithIcon.Text = balanceItem.Value;
												});
											}
											else if (balanceItem.Id == "abwsaldo1")
											{
												Device.BeginInvokeOnMainThread(() =>
												{
													SecondBalanceGridWithIcon.IsVisible = true;
													SecondLabelWithIcon.Text = balanceItem.Text + " :";
													SecondTextWithIcon.Text = balanceItem.Value;
												});
											}
										}
										else if (SessionHandling.Instance.LoggedOnUser.ShowBalanceTime && balanceItem.Id == "zeitsaldo1")
										{
											Device.BeginInvokeOnMainThread(() =>
											{
												FirstBalanceGridWithIcon.IsVisible = true;
												FirstLabelWithIcon.Text = balanceItem.Text + " :";
												FirstTextWithIcon.Text = balanceItem.Value;
											});
										}
										else if (SessionHandling.Instance.LoggedOnUser.ShowBalanceAbsence && balanceItem.Id == "abwsaldo1")
										{
											Device.BeginInvokeOnMainThread(() =>
											{
												FirstBalanceGridWithIcon.IsVisible = true;
												FirstLabelWithIcon.Text = balanceItem.Text + " :";
												FirstTextWithIcon.Text = balanceItem.Value;
											});
										}
									}
									else if (balanceItem.Text != null && SessionHandling.Instance.LoggedOnUser.ShowBalanceTime)
									{
										Device.BeginInvokeOnMainThread(() =>
										{
											FirstBalanceGridWithIcon.IsVisible = true;
											FirstLabelWithIcon.Text = balanceItem.Text + " :";
											FirstTextWithIcon.Text = balanceItem.Value;
										});
									}
									else if (balanceItem.Text3 != null && SessionHandling.Instance.LoggedOnUser.ShowBalanceAbsence)
									{
										Device.BeginInvokeOnMainThread(() =>
										{
											SecondBalanceGridWithIcon.IsVisible = true;
											SecondLabelWithIcon.Text = balanceItem.Text3 + " :";
											SecondTextWithIcon.Text = balanceItem.Value;
										});
									}
								}
							}
						}
					}
					else
					{
						// Thrown into the catch below, which logs it and shows the message.
						throw new Exception($"Failed MiddlewareRequest {"data/balances"} [{responseStatus}]");
					}
				}
				catch (Exception excp)
				{
					Logger.Error("Error retrieving balances: " + excp.Message);
					DefaultExceptionHandler(excp);
				}
			}
			else
			{
				SetNoBalanceDefaultTexts();
			}
		}

		/// <summary>
		/// Replaces the balances with the job description and join date in the plain grids,
		/// right-aligned, 300 wide and truncated at the tail. Either value may be null when no user
		/// is logged on.
		/// </summary>
		private void SetNoBalanceDefaultTexts()
		{
			Device.BeginInvokeOnMainThread(() =>
			{

				FirstBalanceGridWithIcon.IsVisible = false;
				SecondBalanceGridWithIcon.IsVisible = false;

				FirstText.WidthRequest = 300;
				FirstText.HorizontalTextAlignment = TextAlignment.End;
				FirstBalanceGrid.IsVisible = true;
				FirstLabel.Text = Language.GetTextById(333, "Beruf") + " :";
				FirstText.Text = SessionHandling.Instance?.LoggedOnUser?.JobDescription;
				FirstText.LineBreakMode = LineBreakMode.TailTruncation;


				SecondText.WidthRequest = 300;
				SecondText.HorizontalTextAlignment = TextAlignment.End;
				SecondBalanceGrid.IsVisible = true;
				SecondLabel.Text = Language.GetTextById(334, "Eintrittsdatum") + " :";
				SecondText.Text = SessionHandling.Instance?.LoggedOnUser?.JoinDate;
				SecondText.LineBreakMode = LineBreakMode.TailTruncation;
			});
		}

		/// <summary>
		/// Pushes the page only when this page's Parent is a NavigationPage; otherwise nothing
		/// happens and successAction is not run. successAction runs after the push completes.
		/// </summary>
		private void ChangeToPage(Page page, System.Action successAction = null)
		{
			Device.BeginInvokeOnMainThread(async () =>
			{
				if (Parent is NavigationPage navigationPage)
				{
					await navigationPage.PushAsync(page);
					successAction?.Invoke();
				}
			});
		}
		/// <summary>
		/// Shows the action sheet built from actionSheetConfig through
		/// AddToInternalActionSheetConfig.
		/// </summary>
		public void OnCreateClicked(object sender, System.EventArgs args) => UserDialogs.Instance.ActionSheet(actionSheetConfig);

		/// <summary>
		/// The payslip provider gets its own overlay, while the time-attest provider shares
		/// mainOverlay, which DefaultExceptionHandler removes. If the user lacks a right, the
		/// matching field is left as it was.
		/// </summary>
		protected override void OnAppearing()
		{
			Logger.Info("OnAppearing");
			if (SessionHandling.Instance?.LoggedOnUser != null && SessionHandling.Instance.LoggedOnUser.ModuleRights.Contains(Rights.pay))
			{
				paySlipProvider = new PaySlipProvider
				{
					Main = absoluteLayout,
					ErrorAction = DefaultExceptionHandler,
					Overlay = new Com.Sage.AllaRix.Reusable.XamarinExtentions.LoadingOverlay(""),
					Parent = this.Parent,
					DisplayingPage = this
				};
			}

			if (SessionHandling.Instance?.LoggedOnUser != null && SessionHandling.Instance.LoggedOnUser.ForwardTimeAttest)
			{
				timeAttestRequestProvider = new DocumentProvider
				{
					Url = "documents/TimeAttestRequestFile",
					Title = Language.GetTextById(388, "Zeitnachweis"),
					Main = absoluteLayout,
					ErrorAction = DefaultExceptionHandler,
					Overlay = mainOverlay,
					Parent = this.Parent,
					DisplayingPage = this,
					AdditionalAction = ConfirmForwardingOfTimeAttestForMonth,
					AdditionalActionText = "Forward",
					AdditionalActionImage = "send_white.png"
				};
			}

			base.OnAppearing();
		}

		/// <summary>
		/// Refresh is async void, so base.RefreshLists runs before the loaders finish.
		/// </summary>
		public override void RefreshLists()
		{
			Refresh();
			base.RefreshLists();
		}

		public async void Refresh()
		{
			// A fresh overlay for each call, so overlapping refreshes each remove only their own.
			LoadingOverlay loadingOverlay = new LoadingOverlay("");
			Device.BeginInvokeOnMainThread(() => absoluteLayout.Children.Add(loadingOverlay));

			// Each task starts running when its method is called, so all loaders run at once, and
			// WhenAll only waits for them.
			List<Task> loadingFuncs = new List<Task>();
			if (paySlipProvider != null)
				loadingFuncs.Add(LoadLastPaySlip());

			if (SessionHandling.Instance?.LoggedOnUser != null && SessionHandling.Instance.LoggedOnUser.ForwardTimeAttest)
				loadingFuncs.Add(CheckTimeAttestRequest());

			loadingFuncs.Add(LoadBalances());
			loadingFuncs.Add(LoadLastTimeBooking());
			loadingFuncs.Add(RefreshToDos());
			loadingFuncs.Add(activityRecording.FetchLastBooking());

			// The payslip, time-attest and balance loaders catch their own errors, so a failure in
			// them does not stop the steps below.
			await Task.WhenAll(loadingFuncs);

			// When neither the create button nor the time stack is visible, a no-function entry is
			// added before the to-do view is rebuilt.
			if (!CreateButton.IsVisible && !TimeStack.IsVisible)
			{
				ToDoManager.AddNoFunctionEntry();
			}

			Device.BeginInvokeOnMainThread(() =>
			{
				RecreateToDoView();
				absoluteLayout.Children.Remove(loadingOverlay);
			});
		}

		/// <summary>
		/// Hands the last payslip's month and year to OnReceivedPayslip. A non-OK status becomes an
		/// exception whose "Failed MiddlewareRequest" message gets the connection-error text.
		/// </summary>
		private async Task LoadLastPaySlip()
		{
			try
			{
				var (responseModel, responseStatus) = await MiddlewareRequest.GetFromMiddleware<LastPaySlipInfoResponseModel>("documents/lastPayslipMonthAndYear", new UriParameter
				{
					Session = SessionHandling.Instance.LoggedOnUser.UserSession
				});

				if (responseStatus == System.Net.HttpStatusCode.OK)
				{
					OnReceivedPayslip(responseModel);
				}
				else
				{
					throw new Exception($"Failed MiddlewareRequest {"documents/lastPayslipMonthAndYear"} [{responseStatus}]");
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
				DefaultExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Passes the time-attest period information to OnTimeAttestInformationReceived. A non-OK
		/// status is thrown, then caught, logged and shown as a connection error, because its
		/// message starts with "Failed middleware".
		/// </summary>
		private async Task CheckTimeAttestRequest()
		{
			try
			{
				var (responseModel, responseStatus) = await MiddlewareRequest.GetFromMiddleware<TimeAttestPeriodInformationResponseModel>("time/TimeAttestPeriodInformation", new UriParameter
				{
					Session = SessionHandling.Instance.LoggedOnUser.UserSession
				});

				if (responseStatus == System.Net.HttpStatusCode.OK)
				{
					OnTimeAttestInformationReceived(responseModel);
				}
				else
				{
					throw new Exception($"Failed middleware post request {"time/TimeAttestPeriodInformation"} [{responseStatus}]");
				}
			}
			catch (Exception ex)
			{
				Logger.Error(ex);
				DefaultExceptionHandler(ex);
			}
		}
	}
}
