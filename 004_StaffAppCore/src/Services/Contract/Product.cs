/*
 * A catalog product fetched by GetProducts, with a unit price, VAT data, per-language
 * translations, integer label ids, a contract GUID and an accountancy name.
 */
using System.Collections.Generic;

namespace StaffApp.Core.Services.Contract
{
    public class Product
    {
        /// <summary>
        /// Translations starts as an empty list, so callers can add to it without a null check;
        /// ProductLabelIds gets no initializer and stays null until set.
        /// </summary>
        public Product() { Translations = new List<ProductTranslation>(); }

        public virtual int Id { get; set; }
        public virtual string ReferenceGuid { get; set; }
        public string Name { get; set; }
        public string Category { get; set; }
        public string Unit { get; set; }
        public string ImageUrl { get; set; }
        public decimal UnitPrice { get; set; }
        public string VATPercentageDescription { get; set; }
        public double VATPercentage { get; set; }
        public string VATPercentageGuid { get; set; }
        public bool AvailableForResourceApp { get; set; }
        public List<ProductTranslation> Translations { get; set; }
        public string ContractGuid { get; set; }
        public bool UseContractFiltering { get; set; }
        public List<int> ProductLabelIds { get; set; }
        public string Accountancyname { get; set; }
    }
}   
