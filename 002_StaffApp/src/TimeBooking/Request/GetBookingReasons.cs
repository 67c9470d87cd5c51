/*
 * Request class for the reason lists built on GetRequest. The two factories choose the arrive or
 * leave endpoint, and the constructor attaches the current session. ProcessResponseJson then maps
 * each object under "data" to an AbsenceType.
 */
using Com.Sage.AllaRix.Reusable.HttpServiceClient;
using Com.Sage.AllaRix.Reusable.SessionManagement;
using Newtonsoft.Json.Linq;
using StaffApp.DataObjects;
using System;
using System.Collections.Generic;

namespace StaffApp.TimeBooking.Request
{
    internal class GetBookingReasons : GetRequest<List<AbsenceType>>
    {
        public static GetBookingReasons CreateForArrive()
        {
            return new GetBookingReasons("time/reasonsArrive");
        }

        public static GetBookingReasons CreateForLeave()
        {
            return new GetBookingReasons("time/reasonsLeave");
        }

        private GetBookingReasons(String endpoint)
        {
            this.endpoint = endpoint;
            SetParameter<Com.Sage.AllaRix.Reusable.HttpServiceClient.Models.UriParameter>("Session", SessionHandling.Instance?.LoggedOnUser?.UserSession);
        }

        protected override List<AbsenceType> ProcessResponseJson(JObject json)
        {
            List<AbsenceType> list = new List<AbsenceType>();

            foreach (JObject absenceType in json["data"])
            {
                // Only the code and name are copied; HasTime and TimeIsRequired stay null and
                // IsPlaceholder stays false.
                list.Add(new AbsenceType { Code = absenceType.Value<String>("abwcode"), Name = absenceType.Value<String>("besch") });
            }

            return list;
        }
    }
}
