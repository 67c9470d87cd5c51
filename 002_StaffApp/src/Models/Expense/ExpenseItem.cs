/*
 * An expense as the app keeps and sends it: local flags, a change time, bills as rows of display
 * fields and a list of accounting fields. HasDataChanged compares two items through the
 * MatchesBiggestSubSet extension, first the accounting list and then the bills.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using StaffApp.Extensions;

namespace StaffApp.Models.Expense
{
    public class ExpenseItem
    {
        [JsonProperty("isCheckedOut")]
        public bool IsCheckedOut { get; set; } = false;

        [JsonProperty("hasChangedFromNORTAFEN")]
        public bool HasChangedFromNORTAFEN { get; set; } = false;

        /// <summary>
        /// DateTime.MinValue marks an item with no recorded change time.
        /// </summary>
        [JsonProperty("lastChanged")]
        public DateTime LastChanged { get; set; } = DateTime.MinValue;

        [JsonProperty("expenseBills")]
        public List<List<DisplayfieldModel>> ExpenseBills { get; set; }

        [JsonProperty("accounting")]
        public List<DisplayfieldModel> Accounting { get; set; }

        /// <summary>
        /// A public field, not a property; Newtonsoft still reads and writes it under
        /// "rstatus_besch", and it stays null until set.
        /// </summary>
        [JsonProperty("rstatus_besch")]
        public string StatusDescription = null;

        /// <summary>
        /// Compares the fields of this <see cref="ExpenseItem"/> with the fields of another <see cref="ExpenseItem"/>.
        /// </summary>
        /// <returns>True if a difference was found and False otherwise.</returns>
        public bool HasDataChanged(ExpenseItem toCompare)
        {
            // Accounting is compared only when both sides have it; if either is null, the
            // accounting part counts as unchanged and the bills decide the result.
            if ((Accounting != null && toCompare.Accounting != null) && !Accounting?.MatchesBiggestSubSet(toCompare.Accounting) == true)
            {
                return true;
            }

            // Reached when the accounting matched or was skipped, so the result is the negated
            // bill comparison.
            return !ExpenseBills.MatchesBiggestSubSet(toCompare.ExpenseBills);
        }
    }
}
