/*
 * Holds expense pictures as a list of rows, each row a list of entry models.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace StaffApp.Models.Expense
{
    public class ExpensePictureItemModel
    {
        [JsonProperty("expensePictures")]
        public List<List<ExpensePictureItemEntryModel>> ExpensePictures { get; set; }
    }
}
