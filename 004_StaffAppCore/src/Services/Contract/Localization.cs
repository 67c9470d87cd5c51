/*
 * One localized text for a key and numeric language code, fetched by GetLocalizations without an
 * Authorization header.
 */
namespace StaffApp.Core.Services.Contract
{
    public class Localization
    {
        public int Id { get; set; }
        public string Key { get; set; }
        public int Language { get; set; }
        public string LocalizedText { get; set; }
    }
}
