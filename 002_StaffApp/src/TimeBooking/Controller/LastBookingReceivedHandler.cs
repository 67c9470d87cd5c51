/*
 * Declares a callback signature that delivers a single LastBooking model object.
 */
using StaffApp.TimeBooking.Model;

namespace StaffApp.TimeBooking.Controller
{
    public delegate void LastBookingReceivedHandler(LastBooking lastBooking);
}
