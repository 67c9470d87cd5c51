/*
 * GetRequest for time/lastBooking that turns the reply into a LastBooking; the constructor
 * attaches the current session.
 */
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Newtonsoft.Json.Linq;
using StaffApp.TimeBooking.Model;
using System;

namespace StaffApp.TimeBooking.Request
{
    class GetLastBooking: GetRequest<LastBooking>
    {
        public GetLastBooking()
        {
            endpoint = "time/lastBooking";
            SetParameter<Com.Sage.AllaRix.Reusable.HttpServiceClient.Models.UriParameter>("Session", SessionHandling.Instance?.LoggedOnUser?.UserSession);
        }

        protected override LastBooking ProcessResponseJson(JObject json)
        {
            String text = json.Value<String>("Text");
            String from = json.Value<String>("Von");
            String until = json.Value<String>("Bis");

            // Arrive is true when "Von" has a value and "Bis" is null or empty, the same rule
            // TimeBookingController applies to From and Until.
            return new LastBooking(text, String.IsNullOrEmpty(until) && !String.IsNullOrEmpty(from));
        }
    }
}
