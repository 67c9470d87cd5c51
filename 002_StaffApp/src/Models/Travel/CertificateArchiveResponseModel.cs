/*
 * Response wrapping the certificate entries found under the JSON key "Meldungen", besides the
 * ErrorResponseModel members.
 */
using System.Collections.Generic;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;

namespace StaffApp.Models.Travel
{
    public class CertificateArchiveResponseModel: ErrorResponseModel
    {
        [JsonProperty("Meldungen")]
        public List<CertificateArchiveItem> Certificates { get; set; }
    }
}
