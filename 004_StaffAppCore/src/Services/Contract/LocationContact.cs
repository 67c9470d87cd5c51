/*
 * Name, job title, phone numbers and email of one contact person; Planning holds a list of these.
 */
namespace StaffApp.Core.Services.Contract
{
    public class LocationContact
    {
        public string Name { get; set; }
        public string JobTitle { get; set; }
        public string Phone { get; set; }
        public string MobilePhone { get; set; }
        public string Email { get; set; }
    }
}
