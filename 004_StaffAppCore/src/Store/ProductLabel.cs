/*
 * Names a product label by the integer Id that Product.ProductLabelIds refers to.
 */
namespace StaffApp.Core.Store
{
	public class ProductLabel
	{
		public int Id { get; set; }
		public string Name { get; set; }
	}
}
