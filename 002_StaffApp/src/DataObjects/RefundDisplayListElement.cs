/*
 * Builds one list row from a receipt. The purpose becomes the title and the status becomes the
 * subtitle. The begin date is parsed for sorting, the receipt type picks the icon and refund type,
 * and the payout is shown as currency.
 */
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using StaffApp.Models.Expense;
using System;
using System.Globalization;
using Xamarin.Forms;

namespace StaffApp.DataObjects
{
    public class RefundDisplayListElement : PageListElement
    {
        public string RefundId { get; set; }
        public RefundType RefundType { get; set; } = RefundType.expense;

        public RefundDisplayListElement(ReceiptItemModel receiptItemModel)
        {
            RefundId = receiptItemModel.ReceiptNr;
            // A null or empty purpose falls back to the type description.
            Title = string.IsNullOrEmpty(receiptItemModel.Purpose) ? receiptItemModel.TypeDescription : receiptItemModel.Purpose;
            Subtitle = receiptItemModel.RStatusDescription;

            // SortDate is set only on an exact dd.MM.yyyy match. SubtitleLineTwo still shows the
            // raw text either way.
            if (DateTime.TryParseExact(receiptItemModel.BeginDate, "dd.MM.yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var beginDate))
            {
                SortDate = beginDate;
            }
            SubtitleLineTwo = receiptItemModel.BeginDate;

            switch (receiptItemModel.Type)
            {
                case "Reise":
                    ImageSource = "travel_receipt.png";
                    RefundType = RefundType.travel;
                    break;
                case "Spesen":
                    ImageSource = "expense_receipt.png";
                    RefundType = RefundType.expense;
                    break;
                // Any other type value, null included, is treated as travel.
                default:
                    ImageSource = "travel_receipt.png";
                    RefundType = RefundType.travel;
                    break;
            }

            var payoutAsString = receiptItemModel.Payout;
            // German number rules apply, so "1.234,50" reads as 1234.5. An unparseable payout
            // leaves InfoToTheRight unset.
            if (Double.TryParse(payoutAsString, NumberStyles.Any, CultureInfo.CreateSpecificCulture("de-DE"), out var payout))
            {
                InfoToTheRight = CurrencyValueListElement.FormatAsCurrency(payout);
            }

            LastChanged = receiptItemModel.LastChanged;
        }
    }
}
