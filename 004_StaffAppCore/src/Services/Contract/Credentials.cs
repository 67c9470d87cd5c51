/*
 * Username, password and host name that IBackendService.Authenticate posts as JSON.
 */
namespace StaffApp.Core.Services.Contract
{
    public class Credentials
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string Hostname { get; set; }
    }
}
