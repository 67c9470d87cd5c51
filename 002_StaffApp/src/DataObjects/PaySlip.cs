/*
 * Pay-slip list entry whose title is a localized text built from month and year, unless a custom
 * title has been set.
 */
using Com.Sage.AllaRix.Reusable.Localization;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;

namespace StaffApp.DataObjects
{
	public class PaySlip : StandardListElement
	{
		private string customTitle = null;

		public override string Title { 
			get
			{
				// A null or empty custom title falls back to text 316, with the two-digit month as
				// parameter 1 and the year as parameter 2.
				if (string.IsNullOrEmpty(customTitle))
				{
					Language.UpdateParameterForTranslation(316, 1, MonthString(Month));
					Language.UpdateParameterForTranslation(316, 2, Year);
					return Language.GetTextById(316, "Nettozettel");
				}
				return customTitle;
			}
			set => customTitle = value;
		}
		public override string Subtitle { get; set; } = null;
		public override string ImageSource { get; set; } = "moneybag_colored.png";

		/// <summary>
		/// Pads a single-digit month, e.g. "3" becomes "03"; longer values pass through unchanged.
		/// </summary>
		private string MonthString(string month) => month.Length == 1 ? "0" + month : month;

		public string Month { get; set; }
		public string Year { get; set; }
		public string Pwd { get; set; }
		public int Count { get; set; }
	}
}
