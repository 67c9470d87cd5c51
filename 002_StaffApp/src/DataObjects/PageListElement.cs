/*
 * Base list element for entries that open a detail page. It adds change and sort timestamps, both
 * defaulting to DateTime.MinValue.
 */
using System;
using Com.Sage.AllaRix.Reusable.XamarinExtentions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace StaffApp.DataObjects
{
    public class PageListElement : CurrencyValueListElement
	{
		public PageListElement() : base() { }

		public DateTime LastChanged { get; set; } = DateTime.MinValue;

		public DateTime SortDate { get; set; } = DateTime.MinValue;

		/// <summary>
		/// Passed as the load-error callback. On the main thread it pops the current page, but only
		/// when the main page is a MasterDetailPage whose detail is a NavigationPage.
		/// </summary>
		protected void HandlePageLoadingError(Exception ex)
		{
			Device.BeginInvokeOnMainThread(() =>
			{
				if (Application.Current.MainPage is MasterDetailPage mdp)
					if (mdp.Detail is NavigationPage np)
						np.PopAsync();
			});
		}
	}
}
