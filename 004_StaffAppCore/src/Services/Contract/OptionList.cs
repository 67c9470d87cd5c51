/*
 * One GUID and display text pair, as returned in lists by GetList.
 */
using System.Net.NetworkInformation;

namespace StaffApp.Core.Services.Contract
{
    public class OptionList
    {
        public string ReferenceGuid { get; set; }
        public string DisplayText { get; set; }
    }
}
