using System;

namespace StaffApp.Core.Services.Contract
{
    /// <summary>
    /// Represents a resource (medewerker) with its contract information.
    /// </summary>
    public class Resource
    {
        /// <summary>
        /// Worker or other resource returned by GetResources, shown by name, image or initials.
        /// </summary>
        public virtual int Id { get; set; }

        public virtual string ReferenceGuid { get; set; }

        public Infrastructure.Shared.Enums.ResourceTypeEnum Type { get; set; }

        public string Name { get; set; }

        public string ImageUrl { get; set; }

        public string Initials { get; set; }
    }
}
