/*
 * One expense category as the server sends it: a category name, a label, an array name and the
 * input fields of that category, each mapped from its attributed JSON key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace StaffApp.Models.Expense
{
    public class ExpenseFieldCategoryModel
    {
        [JsonProperty("kategorie")]
        public string CategoryName { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("arrayname")]
        public string Arrayname { get; set; }

        [JsonProperty("eingabefelder")]
        public List<InputfieldModel> Inputfields { get; set; }
    }
}
