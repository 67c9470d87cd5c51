/*
 * Shows the details of one absence, with the page as its own binding context. The constructor
 * copies the item's type, amount, submit date and image into plain properties before
 * InitializeComponent, so the bindings read them on first load; they raise no change notification,
 * so later assignments would not reach the view. After the layout loads, the constructor adds the
 * item's additional infos and detail elements.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Com.Sage.AllaRix.Reusable;
using Com.Sage.AllaRix.Reusable.BusinessObjects;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using AppCommons = Com.Sage.AllaRix.Reusable.AppCommons;

namespace StaffApp
{
	public partial class AbsenceDetailPage : ContentPage, INotifyPropertyChanged
	{
		public AbsenceItem Item { get; set; }

		public AbsenceDetailPage(AbsenceItem item)
		{
			Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);
			BindingContext = this;
			Title = item.TypeAsClearName;

			Typ = item.AbsenceType;
			Amount = item.AmountAsString;
			Submitted = item.SubmitDate;
			ImageSource = item.ImageSource;

			InitializeComponent();

			// A type of 20 or more characters gets a type label two points smaller than its XAML
			// size.
			if (Typ.Length >= 20)
			{
				typLabel.FontSize -= 2;
			}

			AddAdditionalInfo(InfoLayout, item.AdditonalInfos);

			// If there are no detail elements, the list keeps whatever source it already has.
			if (item.DetailElements != null)
			{
				ElementsView.ItemsSource = item.DetailElements;
			}
		}

		public string Typ { get; set; }
		public string Amount { get; set; }
		public string ImageSource { get; set; }
		public string Submitted { get; set; }

		/// <summary>
		/// A null list adds nothing, but an empty list still adds the empty container. Labels go in
		/// one horizontal row and values in a second row beneath it, so each value sits under its
		/// label only as far as their widths match.
		/// </summary>
		private void AddAdditionalInfo(StackLayout infoLayout, List<AdditonalInfo> additionalInfos)
        {
			if (additionalInfos != null)
            {
				StackLayout additionalInfoLayout = new StackLayout()
				{
					BackgroundColor = AppCommons.App.HeaderBackground,
					HorizontalOptions = LayoutOptions.FillAndExpand,
					Orientation = StackOrientation.Vertical
				};
				StackLayout labelRow = new StackLayout()
				{
					BackgroundColor = AppCommons.App.HeaderBackground,
					VerticalOptions = LayoutOptions.FillAndExpand,
					Orientation = StackOrientation.Horizontal,
					Margin = new Thickness(0,0,9,0)
				};
				StackLayout valueRow = new StackLayout()
				{
					BackgroundColor = AppCommons.App.HeaderBackground,
					Orientation = StackOrientation.Horizontal
				};
				additionalInfoLayout.Children.Add(labelRow);
				additionalInfoLayout.Children.Add(valueRow);
				infoLayout.Children.Add(additionalInfoLayout);
				// Each entry adds one label to each row, so both rows always have the same count.
				foreach (AdditonalInfo o in additionalInfos)
				{
					labelRow.Children.Add(new Label()
					{
						Text = o.Label,
						TextColor = AppCommons.App.PrimaryText,
						FontSize = 14,
						Margin = new Thickness(0,0,20,0)
                    });
					valueRow.Children.Add(new Label()
					{
						Text = o.Value,
						TextColor = AppCommons.App.SecondaryText,
						FontSize = 14
                    });
				}
			}
        }
	}
}
