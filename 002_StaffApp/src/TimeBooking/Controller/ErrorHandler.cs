/*
 * Declares a callback signature that receives an error as a plain message string.
 */
namespace StaffApp.TimeBooking.Controller
{
    public delegate void ErrorHandler(string errorMessage);
}
