/*
 * Data records for a configuration that holds a list of integer-keyed string rules.
 */
using System.Collections.Generic;

namespace StaffApp.Core.Services.Contract
{
    public class Configuration
    {
        public int Id { get; set; }
        public virtual string ReferenceGuid { get; set; }
        /// <summary>
        /// A new instance starts with an empty, non-null list rather than null.
        /// </summary>
        public List<ConfigurationRule> ConfigurationRules { get; set; } = new List<ConfigurationRule>();
    }

    public class ConfigurationRule
    {
        public int Key { get; set; }
        public string Value { get; set; }
    }
}
