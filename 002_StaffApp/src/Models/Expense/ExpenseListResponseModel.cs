/*
 * Reply carrying the list of receipts, each a ReceiptItemModel, under the JSON key "Belege".
 */
using System.Collections.Generic;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;

namespace StaffApp.Models.Expense
{
    public class ExpenseListResponseModel : ErrorResponseModel
    {
        [JsonProperty("Belege")]
        public List<ReceiptItemModel> Receipts { get; set; }
    }
}
