/*
 * Holds an employee read from JSON keys name, pnr and fnr, and formats it as one display string,
 * which ToString returns.
 */
using Newtonsoft.Json;

namespace StaffApp.DataObjects
{
    public class Employee
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("pnr")]
        public int PersonalNumber { get; set; }

        [JsonProperty("fnr")]
        public int FirmNumber { get; set; }

        public string FullIdentification
        {
            // For Name "A", FirmNumber 3 and PersonalNumber 17 this gives "A / 3 / 17"; a
            // placeholder shows Name only.
            get { return IsPlaceholder ? Name : Name + " / " + FirmNumber.ToString() + " / " + PersonalNumber.ToString(); }
        }

        public override string ToString()
        {
            return FullIdentification;
        }

        /// <summary>
        /// Defaults to false, so the full identification is shown unless this is set.
        /// </summary>
        public bool IsPlaceholder { get; set; } = false;
    }
}
