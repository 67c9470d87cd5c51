/*
 * Read-only view of an expense refund. FillData stores a RefundModel's accounting and expense
 * data, then builds the heading texts, additional infos, bill list entries and total that feed a
 * lazily created RefundDisplayPage. Selecting a bill creates and initializes an
 * ExpenseBillDisplayPage on demand, kept in a slot list parallel to ExpenseData and
 * documentNumbers. The toolbar button opens a cached accounting page, and its continue action
 * rebuilds the headings and infos. Each refresh method also pushes its result into the display
 * page once that page exists.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Acr.UserDialogs;
using Com.Sage.AllaRix.Reusable.BusinessObjects;
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using Flurl.Http;
using Newtonsoft.Json;
using StaffApp.Models;
using StaffApp.Models.Refund;
using Telerik.XamarinForms.Input;
using Xamarin.Forms;
using static Com.Sage.AllaRix.Reusable.ExtensionMethods.Extensions;

namespace StaffApp.DataObjects
{
    public class ReadOnlyRefund : PageListElement
    {
        private AccountingDisplayPage accountingDisplayPage;

        public AccountingModel AccountingData { get; set; }
        public List<ExpenseModel> ExpenseData { get; set; } = new List<ExpenseModel>();

        /// <summary>
        /// Document numbers are appended per expense in the same order as ExpenseData, and
        /// OpenExpenseBill reads them by list index.
        /// </summary>
        public readonly List<int> documentNumbers = new List<int>();
        /// <summary>
        /// Holds one slot per expense; FillData fills them with null, and a slot gets its page on
        /// first open.
        /// </summary>
        protected readonly List<ExpenseBillDisplayPage> expenseBills = new List<ExpenseBillDisplayPage>();

        private double expenseSum = 0.0;

        protected DetailPage displayPage = null;
        private List<StandardListElement> billsAsListElements = null;

        protected readonly List<string> headingTexts = new List<string>();
        private List<Tuple<string, string>> redValueTexts = null;

        private List<AdditonalInfo> additonalInfos = null;

        public ReadOnlyRefund() : base() { }

        public virtual DetailPage DisplayPage
        {
            get
            {
                // The page is built once, on first access. Anything not yet computed is built
                // first, and later refreshes update this same page instead of creating a new one.
                if (displayPage == null)
                {
                    var storeButton = new ToolbarItem { IconImageSource = "edit_white.png" };
                    storeButton.Clicked += (o, s) => ShowAccountingInformation();

                    if (billsAsListElements == null || redValueTexts == null)
                        RefreshDisplayListElements();
                    if (headingTexts == null || additonalInfos == null)
                        RefreshAccounting();

                    displayPage = new RefundDisplayPage()
                    {
                        Title = Language.GetTextById(50, "Spesenbeleg"),
                        ImageSource = "expense_receipt.png",
                        ImageHeight = 64,
                        AccountingItem = storeButton,
                        HeadingTexts = headingTexts,
                        RedValueTexts = redValueTexts,
                        AdditionalInfos = additonalInfos,
                        SeperatorLineVisible = true,
                        ListItems = billsAsListElements,
                        ListItemSelected = e => OpenExpenseBill(e, "spesen")
                    };
                }

                return displayPage;
            }
        }

        protected AccountingDisplayPage AccountingDisplayPage
        {
            get
            {
                if (accountingDisplayPage != null)
                {
                    return accountingDisplayPage;
                }
                else
                {
                    accountingDisplayPage = new AccountingDisplayPage()
                    {
                        Title = Language.GetTextById(123, "Kontierung")
                    };

                    // On continue, the page is handed the current AccountingData, and the headings
                    // and infos are rebuilt from it.
                    accountingDisplayPage.ActionToContinue = (StaffApp.UIElements.SimpleInputPage page) =>
                    {
                        accountingDisplayPage.Data = AccountingData;
                        // Maybe there are changed Titles
                        RefreshAccounting();
                    };

                    return accountingDisplayPage;
                }
            }
        }

        protected async void ShowAccountingInformation(Action callback = null)
		{
			// Does nothing when accounting is hidden in the travel settings or the navigation is
			// not a MasterDetailPage with a NavigationPage detail. Init is called again on each
			// open until a load has worked, and a load error pops the page.
			if (SessionHandling.Instance.TravelSettings.AccountingStatus != "hidden" &&
			    Application.Current.MainPage is MasterDetailPage mdp1 &&
			    mdp1.Detail is NavigationPage np1)
			{
				if (!AccountingDisplayPage.LoadingWorked)
				{
					await accountingDisplayPage.Init(AccountingType, AccountingData,
						HandlePageLoadingError);
 				}

				Device.BeginInvokeOnMainThread(async () => await np1.PushAsync(accountingDisplayPage));

				// The callback runs as soon as the push is queued, not after the page is shown.
				callback?.Invoke();
			}
		}

		protected async void OpenExpenseBill(int index, string type = "spesen")
		{
			// Switch to Sublevel
			if (Application.Current.MainPage is MasterDetailPage mdp && mdp.Detail is NavigationPage np)
			{
				// An existing page is reused and only re-initialized if its last load failed. An
				// empty slot gets a new page, initialized with that expense, its document number
				// and the type.
				if (expenseBills[index] != null)
				{
					if (!expenseBills[index].LoadingWorked)
						await expenseBills[index].Init(ExpenseData[index], documentNumbers[index], HandlePageLoadingError, type);

					Device.BeginInvokeOnMainThread(async () => await np.PushAsync(expenseBills[index]));
				}
				else
				{
					expenseBills[index] = new ExpenseBillDisplayPage();

					await expenseBills[index].Init(ExpenseData[index], documentNumbers[index], HandlePageLoadingError, type);
					Device.BeginInvokeOnMainThread(async () => await np.PushAsync(expenseBills[index]));
				}
			}
		}

		private void RefreshDisplayListElements()
		{
            billsAsListElements = new List<StandardListElement>();
			expenseSum = 0.0;

			if (ExpenseData != null)
			{
				foreach (var expense in ExpenseData)
				{
					// ConversionRate is turned into a rate that amounts are divided by to get
					// euros.
					double ratioToEuro = Refund.ExtractRate(expense.ConversionRate);
					string type = string.IsNullOrEmpty(expense.Type) ? expense.Category : expense.Type;

					var listElement = new StandardListElement() { ImageSource = "expense_receipt.png" };

					/** Kilometerbuch hat in der Datenstruktur andere Felder **/
					if (string.Equals(type, "kmbuch"))
					{
						// Mileage entries show the odometer difference in km and add nothing to
						// the total.
						int km = expense.KmNew - expense.KmOld;

                        listElement.Title = Language.GetTextById(49, "Kilometerbuch");
                        listElement.InfoToTheRight = $"{km} km";
                        listElement.Subtitle = expense.Text;
					}
					else
					{
						// The title uses the type description first, then the category
						// description, then the plain description.
						string title = string.IsNullOrEmpty(expense.TypeDescription) ?
							string.IsNullOrEmpty(expense.CategoryDescription) ? expense.Description :
								expense.CategoryDescription : expense.TypeDescription;

						// Values are parsed with German formatting, e.g. "12,50" at rate 1.25
						// gives 10 euros. Without a positive amount, count times rate is used,
						// e.g. 3 × "0,30" at rate 1 gives 0.90. An entry with neither shows no
						// value and adds nothing.
						if (Double.TryParse(expense.Amount, NumberStyles.Any, CultureInfo.CreateSpecificCulture("de-DE"), out var number) && number > 0.0)
						{
							// Divide by Conversion rate to get Euros
							number /= ratioToEuro;

							listElement.InfoToTheRight = FormatAsCurrency(number);
                            expenseSum += number;
						}
						else if (Double.TryParse(expense.Count, NumberStyles.Any, CultureInfo.CreateSpecificCulture("de-DE"), out var number1) && 
						         Double.TryParse(expense.Rate, NumberStyles.Any, CultureInfo.CreateSpecificCulture("de-DE"), out var number2) && 
						         number1 > 0.0 && number2 > 0.0)
						{
							number = (number1 * number2 / ratioToEuro);

							listElement.InfoToTheRight = FormatAsCurrency(number);
                            expenseSum += number;
						}

                        listElement.Title = title;
                        // When the title fell back to the description, the note is shown instead
                        // so the same text is not repeated.
                        listElement.Subtitle = listElement.Title == expense.Description ? expense.Note : expense.Description;
					}

					documentNumbers.Add(expense.DocumentNr);
                    billsAsListElements.Add(listElement);
				}
			}

			// The euro total becomes this element's right-hand text and the single red total row.
			InfoToTheRight = FormatAsCurrency(expenseSum);
			redValueTexts = new List<Tuple<string, string>>()
			{
				Tuple.Create($"{Language.GetTextById(161, "Gesamtbetrag")}:", InfoToTheRight)
			};

			if (displayPage != null)
				DisplayPage.RedValueTexts = redValueTexts;
		}

		/// <summary>
		/// The default title is text 50 with no subtitle. A non-empty purpose replaces the title
		/// and is listed first. The receipt date becomes the subtitle and a heading entry whenever
		/// AccountingData exists.
		/// </summary>
		protected virtual void RefreshHeadingTexts()
		{
			Title = Language.GetTextById(50, "Spesenbeleg");
			Subtitle = null;
			headingTexts.Clear();

			if (AccountingData != null)
			{
				string purpose = AccountingData.Purpose;
				if (!string.IsNullOrEmpty(purpose))
				{
					Title = purpose;
					// headingTexts is cleared first, so each refresh rebuilds the entries.
					headingTexts.Add(Title);
				}

				string date = AccountingData.ReceiptDate;
				Subtitle = date;
				headingTexts.Add(date);
			}

            if(displayPage != null)
                DisplayPage.HeadingTexts = headingTexts;
		}

		/// <summary>
		/// Cost center, cost bearer and project each add a labelled row only when their code is
		/// non-empty, and the row shows the description rather than the code.
		/// </summary>
		protected virtual void RefreshAdditonalInfos()
		{
			additonalInfos = new List<AdditonalInfo>();

			if (!string.IsNullOrEmpty(AccountingData?.CostCenter))
			{
				additonalInfos.Add(new AdditonalInfo{
					Label = Language.GetTextById(399, "Kostenstelle"),
					Value = AccountingData.CostCenterDescription
				});
			}

			if (!string.IsNullOrEmpty(AccountingData?.CostBearer))
			{
				additonalInfos.Add(new AdditonalInfo{
					Label = Language.GetTextById(400, "Kostenträger"),
					Value = AccountingData.CostBearerDescription
				});
			}

			if (!string.IsNullOrEmpty(AccountingData?.Project))
			{
				additonalInfos.Add(new AdditonalInfo{
					Label = Language.GetTextById(398, "Projekt"),
					Value = AccountingData.ProjectDescription
				});
			}

			if (displayPage != null)
				DisplayPage.AdditionalInfos = additonalInfos;
		}

		/// <summary>
		/// Type key passed to the accounting page; subclasses can override it.
		/// </summary>
		protected virtual string AccountingType => "spesen";

		/// <summary>
		/// Accounting is refreshed before the expenses are assigned. One null bill slot is added
		/// per expense, none when Expenses is null, and then the bill list and total are built.
		/// </summary>
		public virtual void FillData(RefundModel item)
		{
			ImageSource = "expense_receipt.png";

			AccountingData = item.Accounting;
			RefreshAccounting();

			ExpenseData = item.Expenses;

			for (int i = 0; i < (item.Expenses?.Count ?? 0); ++i)
				expenseBills.Add(null);

			RefreshDisplayListElements();
		}

		/// <summary>
		/// Headings are rebuilt before the additional infos, and each pushes into the display page
		/// if it exists.
		/// </summary>
		protected void RefreshAccounting()
		{
			RefreshHeadingTexts();
			RefreshAdditonalInfos();
		}
    }
}
