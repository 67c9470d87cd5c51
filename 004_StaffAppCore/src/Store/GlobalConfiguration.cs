/*
 * Holds one named configuration value under a controller name and can read it as a list of enum
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace StaffApp.Core.Store
{
    public class GlobalConfiguration
    {
        public string Controller { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }

        public static IEnumerable<T> getEnums<T>(GlobalConfiguration gc) where T : struct
        {
            // Splits on commas and drops empty entries. An entry that fails to parse yields
            // default(T).
            return gc.Value.Split(new[] { "," }, StringSplitOptions.RemoveEmptyEntries).Select(x => { Enum.TryParse<T>(x, out var y); return y; });
        }
    }
}
