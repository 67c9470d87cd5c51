using System.Collections.Generic;

namespace StaffApp.Core.Store
{
    /// <summary>
    /// Product that can be booked on a planning, with price and VAT data.
    /// </summary>
    public class Product
    {
        public int Id { get; set; }
        public string ReferenceGuid { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public string Unit { get; set; }
        public string ImageUrl { get; set; }
        /// <summary>
        /// UnitPrice and VATPercentage are decimals, so amounts keep exact decimal values.
        /// </summary>
        public decimal UnitPrice { get; set; }
        public string VATPercentageDescription { get; set; }
        public decimal VATPercentage { get; set; }
        public string VATPercentageGuid { get; set; }

        /// <summary>
        /// Marks the product as available for the resource app.
        /// </summary>
        public bool AvailableForResourceApp { get; set; }

        /// <summary>
        /// Translations of the product to different languages.
        /// </summary>
        public List<ProductTranslation> Translations { get; set; }

        /// <summary>
        /// The GUID of the contract to which this product belongs. 
        /// </summary>
        public string ContractGuid { get; set; }

		/// <summary>
        /// Whether to filter the selection of a product on the contract on which it was specified.
        /// </summary>
        public bool UseContractFiltering { get; set; }

		/// <summary>
        /// The id's of the product labels to which this product belongs. 
        /// </summary>
        public List<int> ProductLabelIds { get; set; }

        /// <summary>
        /// This name is also carried on Planning.
        /// </summary>
        public string Accountancyname { get; set; }
    }

    /// <summary>
    /// Per-language name and unit for a product, tied to it by ProductId.
    /// </summary>
    public class ProductTranslation
    {
        public int ProductId { get; set; }
        /// <summary>
        /// The language is a string key here, while Localization uses an int.
        /// </summary>
        public string LanguageKey { get; set; }
        public string TranslationText { get; set; }
        public string TranslationUnit { get; set; }
    }
}
