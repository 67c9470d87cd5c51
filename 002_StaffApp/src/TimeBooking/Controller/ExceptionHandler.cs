/*
 * Declares a callback signature that receives an Exception object rather than a message string.
 */
using System;

namespace StaffApp.TimeBooking.Controller
{
    public delegate void ExceptionHandler(Exception exception);
}
