using Xamarin.Forms;
using StaffApp.Core.Helpers;

namespace StaffApp.Core.Views
{
	public partial class HrRequestsVacationTablet : ContentPage
	{
		private void InitializeComponent()
		{
			var firstValidationErrorConverter = new FirstValidationErrorConverter();
			var listHeightConverter = new ListHeightConverter();
			var inversionConverter = new InverseBoolConverter();
			var localizationConverter = new ValueLocalizationConverter();
			var colorConverter = new HrApprovedToColorConverter();
			var dateConverter = new HrAbsencePeriodConverter();

			Resources = new ResourceDictionary();
			Resources.Add("firstValidationErrorConverter", firstValidationErrorConverter);
			Resources.Add("listHeightConverter", listHeightConverter);
			Resources.Add("inversionConverter", inversionConverter);
			Resources.Add("localizationConverter", localizationConverter);
			Resources.Add("colorConverter", colorConverter);
			Resources.Add("dateConverter", dateConverter);

			SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

			var captionColor = new Color(0, 0, 0, 0.729411780834198);
			var valueColor = new Color(0, 0, 0, 0.3803921639919281);

			var addVacationRequestItem = new ToolbarItem
			{
				Order = ToolbarItemOrder.Primary,
				IconImageSource = ImageSource.FromFile("Plus.png"),
				Priority = 1
			};
			addVacationRequestItem.SetBinding(MenuItem.CommandProperty, "AddVacationRequestCommand");
			ToolbarItems.Add(addVacationRequestItem);

			var contentView = new ContentView();

			var mainGrid = new Grid
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

			var listStack = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Spacing = 0,
				Margin = new Thickness(0),
				Padding = new Thickness(0)
			};
			Grid.SetColumn(listStack, 0);

			var refreshView = new RefreshView();
			refreshView.SetBinding(RefreshView.IsRefreshingProperty, "IsRefreshing", BindingMode.OneWay);
			refreshView.SetBinding(RefreshView.CommandProperty, "LoadHrRequestsCommand");

			HRMenuView = new CollectionView
			{
				VerticalOptions = LayoutOptions.FillAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				SelectionMode = SelectionMode.Single
			};
			HRMenuView.SetBinding(ItemsView.ItemsSourceProperty, "HrRequests");
			HRMenuView.SetBinding(SelectableItemsView.SelectedItemProperty, "SelectedHRRequest", BindingMode.TwoWay);

			var itemTemplateLoader = new HrRequestItemTemplateLoader();
			var itemTemplate = new DataTemplate(itemTemplateLoader.LoadDataTemplate);
			itemTemplateLoader.parentValues = new object[] { itemTemplate, HRMenuView, refreshView, listStack, mainGrid, contentView, this };
			itemTemplateLoader.root = this;
			HRMenuView.ItemTemplate = itemTemplate;

			refreshView.Content = HRMenuView;
			listStack.Children.Add(refreshView);
			mainGrid.Children.Add(listStack);

			var detailStack = new StackLayout();
			Grid.SetColumn(detailStack, 1);

			NotificationBar = new Custom.NotificationBar();
			NotificationBar.SetBinding(Custom.NotificationBar.MessageProperty, "NotificationMessage");
			NotificationBar.SetBinding(Custom.NotificationBar.LocalizationsProperty, "Localizations");
			detailStack.Children.Add(NotificationBar);

			NoDataPane = new StackLayout
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			NoDataPane.SetBinding(VisualElement.IsVisibleProperty, "HasNoData");
			var noDataLabel = new Label
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalTextAlignment = TextAlignment.Center,
				HorizontalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			noDataLabel.SetBinding(Label.TextProperty, "Localizations[HrRequestVacation_Tablet_NoDataAvailable]");
			NoDataPane.Children.Add(noDataLabel);
			detailStack.Children.Add(NoDataPane);

			absenceGrid = new Grid
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(40, 30, 0, 0),
				RowSpacing = 20,
				ColumnSpacing = 10
			};
			absenceGrid.SetBinding(VisualElement.IsVisibleProperty, "IsShowingDetails");
			absenceGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			absenceGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			absenceGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			absenceGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			absenceGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			absenceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			absenceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

			var selectedPartOfDayList = new Custom.RadioButtonList
			{
				IsEnabled = false,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Fill
			};
			Grid.SetColumnSpan(selectedPartOfDayList, 2);
			selectedPartOfDayList.SetBinding(Custom.RadioButtonList.ItemsSourceProperty, "SelectedModel.PartOfDayList");
			selectedPartOfDayList.SetBinding(Custom.RadioButtonList.SelectedItemProperty, "SelectedModel.PartOfDay");
			selectedPartOfDayList.SetValue(Custom.RadioButtonList.AutoSelectFirstProperty, false);
			selectedPartOfDayList.SetValue(Custom.RadioButtonList.DisplayMemberProperty, "DisplayText");
			absenceGrid.Children.Add(selectedPartOfDayList);

			var dateCaptionLabel = new Label { TextColor = captionColor, FontSize = 16 };
			Grid.SetRow(dateCaptionLabel, 1);
			Grid.SetColumn(dateCaptionLabel, 0);
			dateCaptionLabel.SetBinding(Label.TextProperty, "Localizations[HrRequest_Date]");
			absenceGrid.Children.Add(dateCaptionLabel);

			var typeCaptionLabel = new Label { TextColor = captionColor, FontSize = 16 };
			Grid.SetRow(typeCaptionLabel, 2);
			Grid.SetColumn(typeCaptionLabel, 0);
			typeCaptionLabel.SetBinding(Label.TextProperty, "Localizations[HrRequest_Type]");
			absenceGrid.Children.Add(typeCaptionLabel);

			var statusCaptionLabel = new Label { TextColor = captionColor, FontSize = 16 };
			Grid.SetRow(statusCaptionLabel, 3);
			Grid.SetColumn(statusCaptionLabel, 0);
			statusCaptionLabel.SetBinding(Label.TextProperty, "Localizations[HrRequest_Status]");
			absenceGrid.Children.Add(statusCaptionLabel);

			var remarksCaptionLabel = new Label { TextColor = captionColor, FontSize = 16 };
			Grid.SetRow(remarksCaptionLabel, 4);
			Grid.SetColumn(remarksCaptionLabel, 0);
			remarksCaptionLabel.SetBinding(Label.TextProperty, "Localizations[HrRequest_Remarks]");
			remarksCaptionLabel.SetBinding(VisualElement.IsVisibleProperty, "SelectedModel.HasRemarks");
			absenceGrid.Children.Add(remarksCaptionLabel);

			var periodStack = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			Grid.SetRow(periodStack, 1);
			Grid.SetColumn(periodStack, 1);

			var startDateLabel = new Label { TextColor = valueColor, FontSize = 14, VerticalTextAlignment = TextAlignment.Center };
			startDateLabel.SetBinding(Label.TextProperty, new Binding("SelectedModel.StartDate", stringFormat: "{0:dd/MM/yyyy HH:mm}"));
			periodStack.Children.Add(startDateLabel);

			var endDateLabel = new Label { TextColor = valueColor, FontSize = 14, VerticalTextAlignment = TextAlignment.Center };
			endDateLabel.SetBinding(Label.TextProperty, new Binding("SelectedModel.EndDate", stringFormat: "{0:dd/MM/yyyy HH:mm}"));
			periodStack.Children.Add(endDateLabel);
			absenceGrid.Children.Add(periodStack);

			var reasonValueLabel = new Label
			{
				TextColor = valueColor,
				FontSize = 14,
				VerticalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetRow(reasonValueLabel, 2);
			Grid.SetColumn(reasonValueLabel, 1);
			reasonValueLabel.SetBinding(Label.TextProperty, "SelectedModel.Model.UnavailableReasonDescription");
			absenceGrid.Children.Add(reasonValueLabel);

			var statusValueLabel = new Label
			{
				FontSize = 14,
				VerticalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetRow(statusValueLabel, 3);
			Grid.SetColumn(statusValueLabel, 1);
			statusValueLabel.SetBinding(Label.TextProperty, new Binding(
				"SelectedModel.Model.ApprovalState",
				converter: localizationConverter,
				converterParameter: new Binding(Binding.SelfPath, source: absenceGrid)));
			statusValueLabel.SetBinding(Label.TextColorProperty, new Binding(
				"SelectedModel.Model.ApprovalState",
				BindingMode.OneWay,
				colorConverter));
			absenceGrid.Children.Add(statusValueLabel);

			var remarksValueLabel = new Label
			{
				TextColor = valueColor,
				FontSize = 14,
				VerticalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetRow(remarksValueLabel, 4);
			Grid.SetColumn(remarksValueLabel, 1);
			remarksValueLabel.SetBinding(Label.TextProperty, "SelectedModel.Model.Remarks");
			remarksValueLabel.SetBinding(VisualElement.IsVisibleProperty, "SelectedModel.HasRemarks");
			absenceGrid.Children.Add(remarksValueLabel);

			detailStack.Children.Add(absenceGrid);

			var newAbsenceStack = new StackLayout
			{
				Spacing = 0,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.FillAndExpand
			};
			newAbsenceStack.SetBinding(VisualElement.IsVisibleProperty, "IsAddingNew");

			newAbsenceGrid = new Grid
			{
				VerticalOptions = LayoutOptions.StartAndExpand,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				Margin = new Thickness(40, 30, 10, 0),
				RowSpacing = 20,
				ColumnSpacing = 10
			};
			newAbsenceGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			newAbsenceGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			newAbsenceGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			newAbsenceGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			newAbsenceGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			newAbsenceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			newAbsenceGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

			var newPartOfDayList = new Custom.RadioButtonList
			{
				HorizontalOptions = LayoutOptions.FillAndExpand,
				VerticalOptions = LayoutOptions.Fill
			};
			Grid.SetColumnSpan(newPartOfDayList, 2);
			newPartOfDayList.SetBinding(Custom.RadioButtonList.ItemsSourceProperty, "NewModel.PartOfDayList");
			newPartOfDayList.SetBinding(Custom.RadioButtonList.SelectedItemProperty, "NewModel.PartOfDay");
			newPartOfDayList.SetValue(Custom.RadioButtonList.DisplayMemberProperty, "DisplayText");
			newPartOfDayList.SetValue(Custom.RadioButtonList.FontSizeProperty, 16d);
			newAbsenceGrid.Children.Add(newPartOfDayList);

			var fromCaptionLabel = new Label
			{
				TextColor = captionColor,
				FontSize = 16,
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(0, 0, 0, 22)
			};
			Grid.SetRow(fromCaptionLabel, 1);
			Grid.SetColumn(fromCaptionLabel, 0);
			fromCaptionLabel.SetBinding(Label.TextProperty, "Localizations[HrRequest_From]");
			newAbsenceGrid.Children.Add(fromCaptionLabel);

			var tillCaptionLabel = new Label
			{
				TextColor = captionColor,
				FontSize = 16,
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(0, 0, 0, 22)
			};
			Grid.SetRow(tillCaptionLabel, 2);
			Grid.SetColumn(tillCaptionLabel, 0);
			tillCaptionLabel.SetBinding(Label.TextProperty, "Localizations[HrRequest_Till]");
			newAbsenceGrid.Children.Add(tillCaptionLabel);

			var newTypeCaptionLabel = new Label
			{
				TextColor = captionColor,
				FontSize = 16,
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(0, 0, 0, 22)
			};
			Grid.SetRow(newTypeCaptionLabel, 3);
			Grid.SetColumn(newTypeCaptionLabel, 0);
			newTypeCaptionLabel.SetBinding(Label.TextProperty, "Localizations[HrRequest_Type]");
			newAbsenceGrid.Children.Add(newTypeCaptionLabel);

			var validationErrorLabelStyle = (Style)Application.Current.Resources["ValidationErrorLabelStyle"];

			var startStack = new StackLayout { Orientation = StackOrientation.Vertical };
			Grid.SetRow(startStack, 1);
			Grid.SetColumn(startStack, 1);
			var startPickerStack = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.Center
			};
			var startDatePicker = new DatePicker
			{
				Format = "dd/MM/yyyy",
				TextColor = valueColor,
				VerticalOptions = LayoutOptions.Center
			};
			startDatePicker.SetBinding(DatePicker.DateProperty, "NewModel.StartDate");
			startPickerStack.Children.Add(startDatePicker);
			var startTimePicker = new TimePicker
			{
				Format = "HH:mm",
				TextColor = valueColor,
				VerticalOptions = LayoutOptions.Center
			};
			startTimePicker.SetBinding(TimePicker.TimeProperty, "NewModel.StartTime");
			startTimePicker.SetBinding(VisualElement.IsVisibleProperty, "NewModel.UseTimePart");
			startPickerStack.Children.Add(startTimePicker);
			startStack.Children.Add(startPickerStack);
			var startDateErrorLabel = new Label
			{
				Style = validationErrorLabelStyle,
				Margin = new Thickness(3, 0, 3, 0)
			};
			startDateErrorLabel.SetBinding(Label.TextProperty, new Binding("NewModel.StartDateErrors", converter: firstValidationErrorConverter));
			startStack.Children.Add(startDateErrorLabel);
			newAbsenceGrid.Children.Add(startStack);

			var endStack = new StackLayout { Orientation = StackOrientation.Vertical };
			Grid.SetRow(endStack, 2);
			Grid.SetColumn(endStack, 1);
			var endPickerStack = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				VerticalOptions = LayoutOptions.Center
			};
			var endDatePicker = new DatePicker
			{
				Format = "dd/MM/yyyy",
				TextColor = valueColor,
				VerticalOptions = LayoutOptions.Center
			};
			endDatePicker.SetBinding(DatePicker.DateProperty, "NewModel.EndDate");
			endPickerStack.Children.Add(endDatePicker);
			var endTimePicker = new TimePicker
			{
				Format = "HH:mm",
				TextColor = valueColor,
				VerticalOptions = LayoutOptions.Center
			};
			endTimePicker.SetBinding(TimePicker.TimeProperty, "NewModel.EndTime");
			endTimePicker.SetBinding(VisualElement.IsVisibleProperty, "NewModel.UseTimePart");
			endPickerStack.Children.Add(endTimePicker);
			endStack.Children.Add(endPickerStack);
			var endDateErrorLabel = new Label
			{
				Style = validationErrorLabelStyle,
				Margin = new Thickness(3, 0, 3, 0)
			};
			endDateErrorLabel.SetBinding(Label.TextProperty, new Binding("NewModel.EndDateErrors", converter: firstValidationErrorConverter));
			endStack.Children.Add(endDateErrorLabel);
			newAbsenceGrid.Children.Add(endStack);

			var reasonStack = new StackLayout { Orientation = StackOrientation.Vertical };
			Grid.SetRow(reasonStack, 3);
			Grid.SetColumn(reasonStack, 1);
			var reasonPicker = new Picker
			{
				ItemDisplayBinding = new Binding("DisplayText"),
				TextColor = valueColor,
				VerticalOptions = LayoutOptions.Center
			};
			reasonPicker.SetBinding(Picker.SelectedItemProperty, "NewModel.SelectedUnavailableReason");
			reasonPicker.SetBinding(Picker.ItemsSourceProperty, "NewModel.UnavailableReasons");
			reasonPicker.SetBinding(Picker.TitleProperty, "Localizations[HrRequest_Select_Unavailability]");
			reasonStack.Children.Add(reasonPicker);
			var reasonErrorLabel = new Label
			{
				Style = validationErrorLabelStyle,
				Margin = new Thickness(3, 0, 3, 0),
				MinimumHeightRequest = 28
			};
			reasonErrorLabel.SetBinding(Label.TextProperty, new Binding("NewModel.SelectedUnavailableReasonErrors", converter: firstValidationErrorConverter));
			reasonStack.Children.Add(reasonErrorLabel);
			newAbsenceGrid.Children.Add(reasonStack);

			var remarkStack = new StackLayout { Orientation = StackOrientation.Vertical };
			Grid.SetRow(remarkStack, 4);
			Grid.SetColumn(remarkStack, 0);
			Grid.SetColumnSpan(remarkStack, 2);
			remarkStack.SetBinding(VisualElement.IsVisibleProperty, "NewModel.CanAddRemarks");
			var remarkEntry = new Entry
			{
				MinimumHeightRequest = 40,
				TextColor = valueColor,
				FontSize = 16,
				VerticalOptions = LayoutOptions.Center,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			remarkEntry.SetBinding(Entry.TextProperty, "NewModel.Remark");
			remarkEntry.SetBinding(Entry.PlaceholderProperty, "Localizations[HrRequest_Entry_Remarks]");
			remarkStack.Children.Add(remarkEntry);
			newAbsenceGrid.Children.Add(remarkStack);

			newAbsenceStack.Children.Add(newAbsenceGrid);

			var confirmButton = new Custom.ImageButton
			{
				VerticalOptions = LayoutOptions.End,
				HorizontalOptions = LayoutOptions.FillAndExpand,
				HeightRequest = 60,
				BackgroundColor = new Color(0, 0.6274510025978088, 0.8627451062202454, 1)
			};
			confirmButton.SetBinding(Custom.ImageButton.TextProperty, "Localizations[HrRequest_Absence_New_Confirm]");
			confirmButton.SetValue(Custom.ImageButton.TextColorProperty, Color.White);
			confirmButton.SetBinding(Custom.ImageButton.CommandProperty, "NewModel.ConfirmCommand");
			newAbsenceStack.Children.Add(confirmButton);

			detailStack.Children.Add(newAbsenceStack);
			mainGrid.Children.Add(detailStack);

			contentView.Content = mainGrid;
			Content = contentView;

			// The names the item template looks up (FindByName), as XAML registers its x:Name elements.
			Xamarin.Forms.Internals.INameScope nameScope = new Xamarin.Forms.Internals.NameScope();
			Xamarin.Forms.Internals.NameScope.SetNameScope(this, nameScope);
			nameScope.RegisterName("HRMenuView", HRMenuView);
			nameScope.RegisterName("NotificationBar", NotificationBar);
			nameScope.RegisterName("NoDataPane", NoDataPane);
			nameScope.RegisterName("absenceGrid", absenceGrid);
			nameScope.RegisterName("newAbsenceGrid", newAbsenceGrid);
		}
	}
}
