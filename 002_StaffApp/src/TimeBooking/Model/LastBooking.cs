/*
 * Immutable booking state: the server's info text and whether the last booking counts as an
 * arrive.
 */
using Newtonsoft.Json;
using StaffApp.DataObjects;

namespace StaffApp.TimeBooking.Model
{
    public struct LastBooking
    {
        public readonly string infoText;
        public readonly bool arrive;

        public LastBooking(string infoText, bool arrive)
        {
            this.infoText = infoText;
            this.arrive = arrive;
        }
    }
}
