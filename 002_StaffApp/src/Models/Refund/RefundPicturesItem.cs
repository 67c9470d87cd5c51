/*
 * Holds refund images as rows of RefundDisplayFieldModel entries.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace StaffApp.Models.Refund
{
    public class RefundPicturesItem
    {
        [JsonProperty("expensePictures")]
        public List<List<RefundDisplayFieldModel>> ExpenseImages { get; set; }
    }
}
