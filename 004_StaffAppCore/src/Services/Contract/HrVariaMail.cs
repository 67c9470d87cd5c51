/*
 * Subject and message body that SendHrVariaMail posts as JSON.
 */
namespace StaffApp.Core.Services.Contract
{
    public class HrVariaMail
    {
        public string Subject { get; set; }
        public string Message { get; set; }
    }
}
