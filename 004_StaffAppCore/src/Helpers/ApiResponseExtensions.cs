/*
 * Reads the HTTP Date response header as the server's time in device local time, or null when the
 * header is absent.
 */
using System;
using Refit;

namespace StaffApp.Core.Helpers
{
    public static class ApiResponseExtensions
    {
        public static DateTime? ServerDateTime(this ApiResponse<string> apiResponse)
        {
            var dateTimeOffset = apiResponse.Headers.Date;
            return dateTimeOffset?.LocalDateTime;
        }
    }
}
