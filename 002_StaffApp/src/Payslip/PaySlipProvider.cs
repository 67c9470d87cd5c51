/*
 * Fetches a payslip as PDF bytes from the middleware and passes them to the inherited document
 * processing. When a password is given, the encryption provider is first set up from it and the
 * logged-on user's e-mail, and the request then carries the provider's request password in place
 * of the plain one. The overlay is added on the UI thread before the request is sent. Any failure,
 * including a non-OK status, goes to ErrorAction, and StopLoading runs in every case.
 */
using System;
using Com.Sage.AllaRix.Reusable.Communication;
using Com.Sage.AllaRix.Reusable.Enums;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Com.Sage.AllaRix.Reusable.SessionManagement.Models;
using StaffApp.DataObjects;
using StaffApp.Models.PaySlip;
using Xamarin.Forms;

namespace StaffApp.Payslip
{
	/// <inheritdoc/>
	public class PaySlipProvider : DocumentProvider
	{
		/// <inheritdoc/>
		public override string Url { get; set; } = "documents/payslipByMonthAndYear";

		/// <inheritdoc/>
		public override string Title { get; set; } = Language.GetTextById(73, "Nettozettel");

		/// <summary>
		/// Loads the payslip with the given parameters and show the content in an overlay
		/// </summary>
		/// <param name="parameter">The parameters to get the payslip</param>
		/// <param name="pwd">User's password</param>
		public async void LoadAndShowPayslip(PaySlipHistoryParameterModel parameter, string pwd = null)
		{
			try
			{
				if (pwd != null)
				{
					User loggedOnUser = SessionHandling.Instance.LoggedOnUser;
					await SessionHandling.Instance.SetUpEncryptionProviderWithDataFromMiddleware(pwd, loggedOnUser.UserEMail);
					parameter.Password = SessionHandling.Instance.EncryptionProvider.PasswordForRequest;
				}

				if (Main != null)
				{
					Device.BeginInvokeOnMainThread(() => Main.Children.Add(Overlay));
				}

				var (responseModel, responseStatus) =
					await MiddlewareRequest.GetBytesFromMiddleware(Url, parameter);
				// Only an OK status is treated as a document; any other status is turned into an
				// exception so it takes the same ErrorAction path as a network or encryption
				// error.
				if (responseStatus == System.Net.HttpStatusCode.OK)
				{
					ProcessDocumentResponse(responseModel, WebContentType.pdf);
				}
				else
				{
					throw new Exception($"Failed middleware request {Url} [{responseStatus}]");
				}
			}
			catch (Exception e)
			{
				ErrorAction?.Invoke(e);
			}
			finally
			{
				StopLoading();
			}
		}
	}
}
