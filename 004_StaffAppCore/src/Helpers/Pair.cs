/*
 * Mutable string key and value, both set by the constructor.
 */
namespace StaffApp.Core.Helpers
{
    public class Pair
    {
        public Pair(string key, string value) {
            Key = key;
            Value = value;
        }
        public string Key { get; set; }
        public string Value { get; set; }
    }
}
