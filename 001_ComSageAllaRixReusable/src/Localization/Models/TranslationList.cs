/*
 * Label response body; a missing labels array leaves Translations null, which the loader treats as
 * empty.
 */
using System.Collections.Generic;
using Com.Sage.AllaRix.Reusable.HttpServiceClient.Models;
using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.Localization.Models
{
    public class TranslationList : ErrorResponseModel
    {
        [JsonProperty("labels")]
        public List<Translation> Translations { get; set; }

    }
}
