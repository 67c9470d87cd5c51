/*
 * Data records for a message string plus a nested object holding two version strings.
 */
namespace StaffApp.Core.Services.Contract
{
    public class ErrorMessage
    {
        public string Message { get; set; }
        public VersionErrorInfo VersionErrorInfo { get; set; }
    }

    public class VersionErrorInfo
    {
        public string StaffAppVersion { get; set; }
        public string MinimalVersion { get; set; }
    }
}
