/*
 * Id and name of one product label, listed by GetProductLabels.
 */
namespace StaffApp.Core.Services.Contract
{
    public class ProductLabel
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
