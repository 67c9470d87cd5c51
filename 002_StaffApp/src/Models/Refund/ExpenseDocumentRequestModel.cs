/*
 * Carries parameters for requesting an expense document. Type and Session have no JsonProperty,
 * while DocumentNr is bound to documentNr.
 */
using System;
using Newtonsoft.Json;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;

namespace StaffApp.Models.Refund
{
    public class ExpenseDocumentRequestModel : IHttpParameter
    {
        public String Type { get; set; }
        public String Session { get; set; }
        [JsonProperty("documentNr")]
        public Int32 DocumentNr { get; set; }
    }
}
