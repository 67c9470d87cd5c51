/*
 * Holds the display values of one travel section choice; every value, including date and time, is
 * a string.
 */
namespace StaffApp.DataObjects
{
    public class TravelSectionPickerElement
    {
        public string Title { get; set; }
        public string Date { get; set; }
        public string TimeFrom { get; set; }
        public string Country { get; set; }
        public string CountryDisplay { get; set; }
    }
}
