using Com.Sage.AllaRix.Reusable.AppCommons;
using Newtonsoft.Json;

namespace Com.Sage.AllaRix.Reusable.HttpServiceClient
{
    /// <summary>
    /// An interface for http request parameters including the basic three
    /// "user" is implemented to be mandatory on instantiation.
    /// "type" is an habit from inherited Intra+Arge. Due to the need of casting and semantical reution
    /// of the "type" parameter. It is replaced by the Uri. An implementation of IHttpParameter can include a "Type"   or custom-defined Parameter Name as propertyproperty.
    /// "session" must be set with the method SetSession()
    /// It is mostly only used in ManApp
    /// </summary>
    public interface IHttpParameter
    {
        /// <summary>
        /// Serialised as "type" through JsonConstants.type.
        /// </summary>
        [JsonProperty(JsonConstants.type)]
        string Type { get; }
        /// <summary>
        /// Serialised as "session" through JsonConstants.session.
        /// </summary>
        [JsonProperty(JsonConstants.session)]
        string Session { get; }
    }
}
