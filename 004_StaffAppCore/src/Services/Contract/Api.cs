/*
 * Holds the gateway's base API address and its bare host name as static, reassignable strings.
 */
namespace StaffApp.Core.Services.Contract
{
    public static class Api
    {
        public static string Url = "https://mobilegateway.staffapp.example/api/";
        public static string Server = "mobilegateway.staffapp.example";
    }
}
