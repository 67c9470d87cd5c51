/*
 * PostRequest that turns a booking reply into a LastBooking and accepts only
 * TimeBookingUriParameter parameters before posting.
 */
using Com.Sage.AllaRix.Reusable.Exceptions;
using Com.Sage.AllaRix.Reusable.ExtensionMethods;
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Newtonsoft.Json.Linq;
using StaffApp.Models.TimeBooking;
using StaffApp.TimeBooking.Model;
using System;

namespace StaffApp.TimeBooking.Request
{
    class PostTimeBooking : PostRequest<LastBooking>
    {
        protected override LastBooking ProcessResponseJson(JObject json)
        {
            String text = json.Value<String>("Text");
            String until = json.Value<String>("Bis");

            // Here arrive means "Bis" is null or empty, and "Von" is not read. For example, a
            // missing or empty "Bis" gives true, and any text gives false.
            return new LastBooking(text, !(until?.Length > 0));
        }

        protected override void ExecuteImpl(string endpoint, IHttpParameter parameters, Action<JObject> onResponse, Action<Exception> handleException)
        {
            TimeBookingUriParameter parameter = parameters as TimeBookingUriParameter;

            if (parameter != null)
            {
                // A null or empty Absence is set to an empty string before the base post runs.
                if (parameter.Absence.IsNullOrEmpty())
                {
                    parameter.Absence = "";
                }

                base.ExecuteImpl(endpoint, parameters, onResponse, handleException);
            }
            else
            {
                // Parameters of any other type, or null, throw here before anything is sent.
                throw new InvalidOperationException("No aktion set. Use SetAktionKommen/SetAktionGehen before executing this request!");
            }
        }
    }
}
