/*
 * Builds one row of the planning list in code instead of XAML: a three-column, three-row grid with
 * a coloured status strip on the left, a header row with location name and distance, a body with
 * time, address and remarks, a right-hand icon strip, and a one-unit separator at the bottom.
 * Every value shown comes from a binding by property name, so nothing appears until the container
 * gives the cell a BindingContext that exposes those names. CreateIcon supplies the image inside
 * each icon holder.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Infrastructure.Shared.Enums;
using StaffApp.Core.Custom;
using StaffApp.Core.Helpers;
using StaffApp.Core.Services;
using StaffApp.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace StaffApp.Core.Views;

public partial class PlanningList : ContentView
{
	/// <summary>
	/// Each call returns a new, independent view tree, so one factory can produce as many rows as
	/// the list needs.
	/// </summary>
	private static View CreatePlanningGridCell()
	{
		// Columns: a fixed 6-unit status strip, a star column that takes the remaining width for
		// text, and an auto column sized by the distance label and icons. Rows: auto header, star
		// body, auto separator.
		var planningGridCell = new Grid
		{
			StyleId = "PlanningGridCell",
			Margin = new Thickness(0, 0, 0, 0),
			ColumnSpacing = 0,
			Padding = new Thickness(0),
			ColumnDefinitions =
			{
				new ColumnDefinition { Width = new GridLength(6) },
				new ColumnDefinition { Width = GridLength.Star },
				new ColumnDefinition { Width = GridLength.Auto }
			},
			RowDefinitions =
			{
				new RowDefinition { Height = GridLength.Auto },
				new RowDefinition { Height = GridLength.Star },
				new RowDefinition { Height = GridLength.Auto }
			}
		};

		// Each cell gets its own name scope, so registering the same name in every row never
		// clashes inside a shared scope.
		var nameScope = new NameScope();
		NameScope.SetNameScope(planningGridCell, nameScope);
		((INameScope)nameScope).RegisterName("PlanningGridCell", planningGridCell);

		var statusBar = new BoxView();
		Grid.SetColumn(statusBar, 0);
		Grid.SetRow(statusBar, 0);
		// Spanning all three rows makes the strip run the full height of the cell, past the
		// separator row.
		Grid.SetRowSpan(statusBar, 3);
		statusBar.SetBinding(VisualElement.BackgroundColorProperty, "FinishedStatusColor", BindingMode.OneWay);
		planningGridCell.Children.Add(statusBar);

		var locationNameLabel = new Label
		{
			FontSize = 16,
			FontAttributes = FontAttributes.Bold,
			TextColor = Color.FromHex("#DE000000"),
			Margin = new Thickness(10, 10, 0, 0)
		};
		Grid.SetColumn(locationNameLabel, 1);
		Grid.SetRow(locationNameLabel, 0);
		locationNameLabel.SetBinding(Label.TextProperty, "LocationName");
		planningGridCell.Children.Add(locationNameLabel);

		var distanceLabel = new Label
		{
			FontSize = 16,
			FontAttributes = FontAttributes.Bold,
			TextColor = Color.FromHex("#DE000000"),
			HorizontalOptions = LayoutOptions.End,
			Margin = new Thickness(0, 10, 16, 0)
		};
		Grid.SetColumn(distanceLabel, 2);
		Grid.SetRow(distanceLabel, 0);
		distanceLabel.SetBinding(Label.TextProperty, "DistanceString");
		// Distance is shown only for normal tasks; when it is hidden, the auto column is sized by
		// the icons alone.
		distanceLabel.SetBinding(VisualElement.IsVisibleProperty, "IsNormalTask");
		planningGridCell.Children.Add(distanceLabel);

		var detailsLayout = new StackLayout
		{
			Orientation = StackOrientation.Vertical,
			Margin = new Thickness(10, 7, 0, 0)
		};
		Grid.SetColumn(detailsLayout, 1);
		Grid.SetRow(detailsLayout, 1);

		var planningTimeLabel = new Label
		{
			FontSize = 14,
			TextColor = Color.FromHex("#63000000")
		};
		planningTimeLabel.SetBinding(Label.TextProperty, "PlanningTime");
		detailsLayout.Children.Add(planningTimeLabel);

		var addressLabel = new Label
		{
			Margin = new Thickness(0, 5, 0, 0),
			FontSize = 14,
			TextColor = Color.FromHex("#63000000")
		};
		addressLabel.SetBinding(Label.TextProperty, "LocationStreetAndCity");
		// The address follows the same IsNormalTask rule as the distance label.
		addressLabel.SetBinding(VisualElement.IsVisibleProperty, "IsNormalTask");
		detailsLayout.Children.Add(addressLabel);

		var remarksLabel = new Label
		{
			Margin = new Thickness(0, 5, 0, 0),
			FontSize = 14,
			TextColor = Color.FromHex("#63000000")
		};
		remarksLabel.SetBinding(Label.TextProperty, "Remarks");
		detailsLayout.Children.Add(remarksLabel);

		planningGridCell.Children.Add(detailsLayout);

		var iconsLayout = new StackLayout
		{
			VerticalOptions = LayoutOptions.FillAndExpand,
			HorizontalOptions = LayoutOptions.End,
			Margin = new Thickness(0, 7, 16, 0),
			Orientation = StackOrientation.Horizontal
		};
		// The icons sit in the body row of the right column, directly under the distance label.
		Grid.SetColumn(iconsLayout, 2);
		Grid.SetRow(iconsLayout, 1);

		var inProgressIcon = new ContentView
		{
			VerticalOptions = LayoutOptions.FillAndExpand,
			Margin = new Thickness(0, 0, 12, 0),
			Content = CreateIcon("timer_blue.png", 12)
		};
		inProgressIcon.SetBinding(VisualElement.IsVisibleProperty, "IsInProgress");
		iconsLayout.Children.Add(inProgressIcon);

		var notSyncedIcon = new ContentView
		{
			VerticalOptions = LayoutOptions.FillAndExpand,
			Margin = new Thickness(0, 0, 12, 0),
			Content = CreateIcon("SyncProblem2.png", 12)
		};
		notSyncedIcon.SetBinding(VisualElement.IsVisibleProperty, "IsNotSynced");
		iconsLayout.Children.Add(notSyncedIcon);

		// The arrow has no visibility binding and no right margin, so it is always shown as the
		// last icon.
		var arrowIcon = new ContentView
		{
			VerticalOptions = LayoutOptions.FillAndExpand,
			Content = CreateIcon("ArrowLeft.png", 10)
		};
		iconsLayout.Children.Add(arrowIcon);

		planningGridCell.Children.Add(iconsLayout);

		var separator = new BoxView
		{
			HeightRequest = 1,
			BackgroundColor = Color.FromHex("#F7F7F7"),
			HorizontalOptions = LayoutOptions.FillAndExpand,
			Margin = new Thickness(0)
		};
		Grid.SetColumn(separator, 0);
		// Spanning all three columns makes the separator run the full width of the cell.
		Grid.SetColumnSpan(separator, 3);
		Grid.SetRow(separator, 2);
		planningGridCell.Children.Add(separator);

		return planningGridCell;
	}

	/// <summary>
	/// Only the width is requested; the image is centred in its holder on both axes.
	/// </summary>
	private static Image CreateIcon(string source, double width)
	{
		return new Image
		{
			Source = source,
			VerticalOptions = LayoutOptions.Center,
			HorizontalOptions = LayoutOptions.Center,
			IsOpaque = true,
			WidthRequest = width
		};
	}
}
