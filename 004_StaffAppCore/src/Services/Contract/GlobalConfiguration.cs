/*
 * One controller-scoped name/value setting, returned in a list by GetGlobalConfiguration.
 */
namespace StaffApp.Core.Services.Contract
{
    public class GlobalConfiguration
    {
        public string Controller { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
    }
}
