namespace StaffApp.Core.Store
{
    /// <summary>
    /// The kinds of invoice line (InvoiceLine.ProductType): a service from the contract's products, or
    /// a work method.
    /// </summary>
    public static class ProductType
    {
        public const int Service = 0;
        public const int WorkMethod = 1;
    }
}
