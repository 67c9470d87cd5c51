using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Infrastructure.Shared.Enums;

using Syncfusion.ListView.XForms;
using Syncfusion.DataSource;
using StaffApp.Core.Helpers;

namespace StaffApp.Core.Views
{
	public partial class PlanningList : ContentView
	{
		private PlanningList @this;
		private SfListView PlanningListView;
		private StackLayout dayRegistrationBar;

		[System.CodeDom.Compiler.GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private void InitializeComponent()
		{
			var listView = new SfListView();
			var refreshView = new RefreshView();
			var registrationView = new TemplatedView();
			var registrationBar = new StackLayout();
			var mainLayout = new StackLayout();
			var container = new ContentView();

			INameScope nameScope = NameScope.GetNameScope(this) ?? new NameScope();
			NameScope.SetNameScope(this, nameScope);
			nameScope.RegisterName("this", this);
			if (StyleId == null) StyleId = "this";
			nameScope.RegisterName("PlanningListView", listView);
			if (listView.StyleId == null) listView.StyleId = "PlanningListView";
			nameScope.RegisterName("dayRegistrationBar", registrationBar);
			if (registrationBar.StyleId == null) registrationBar.StyleId = "dayRegistrationBar";
			this.@this = this;
			PlanningListView = listView;
			dayRegistrationBar = registrationBar;

			var resources = new ResourceDictionary();
			Resources = resources;

			var timeInfoStyle = new Style(typeof(Label));
			timeInfoStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#E4E3E3") });
			timeInfoStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Start });
			timeInfoStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
			timeInfoStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start });
			timeInfoStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
			timeInfoStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#FF5B5B5B") });
			timeInfoStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 14d });
			timeInfoStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 60d });
			resources.Add("TimeInfoStyle", timeInfoStyle);

			var actionButtonStyle = new Style(typeof(Button));
			actionButtonStyle.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.White });
			actionButtonStyle.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 0 });
			actionButtonStyle.Setters.Add(new Setter { Property = Button.BorderWidthProperty, Value = 0d });
			actionButtonStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0d) });
			actionButtonStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand });
			actionButtonStyle.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = 14d });
			resources.Add("ActionButtonStyle", actionButtonStyle);

			var expandedTemplate = new DataTemplate();
			var expandedLoader = new ExpandedTemplateLoader { parentValues = new object[] { expandedTemplate, resources, this }, root = this };
			((IDataTemplate)expandedTemplate).LoadTemplate = expandedLoader.LoadDataTemplate;
			resources.Add("ExpandedTemplate", expandedTemplate);

			var mediumTemplate = new DataTemplate();
			var mediumLoader = new MediumTemplateLoader { parentValues = new object[] { mediumTemplate, resources, this }, root = this };
			((IDataTemplate)mediumTemplate).LoadTemplate = mediumLoader.LoadDataTemplate;
			resources.Add("MediumTemplate", mediumTemplate);

			var collapsedTemplate = new DataTemplate();
			var collapsedLoader = new CollapsedTemplateLoader { parentValues = new object[] { collapsedTemplate, resources, this }, root = this };
			((IDataTemplate)collapsedTemplate).LoadTemplate = collapsedLoader.LoadDataTemplate;
			resources.Add("CollapsedTemplate", collapsedTemplate);

			var dayNotStartedTemplate = new ControlTemplate();
			var dayNotStartedLoader = new DayNotStartedTemplateLoader { parentValues = new object[] { dayNotStartedTemplate, resources, this }, root = this };
			((IDataTemplate)dayNotStartedTemplate).LoadTemplate = dayNotStartedLoader.LoadDataTemplate;
			resources.Add("DayNotStarted", dayNotStartedTemplate);

			var dayRunningTemplate = new ControlTemplate();
			var dayRunningLoader = new DayRunningTemplateLoader { parentValues = new object[] { dayRunningTemplate, resources, this }, root = this };
			((IDataTemplate)dayRunningTemplate).LoadTemplate = dayRunningLoader.LoadDataTemplate;
			resources.Add("DayRunning", dayRunningTemplate);

			var dayPausedTemplate = new ControlTemplate();
			var dayPausedLoader = new DayPausedTemplateLoader { parentValues = new object[] { dayPausedTemplate, resources, this }, root = this };
			((IDataTemplate)dayPausedTemplate).LoadTemplate = dayPausedLoader.LoadDataTemplate;
			resources.Add("DayPaused", dayPausedTemplate);

			mainLayout.Orientation = StackOrientation.Vertical;
			mainLayout.VerticalOptions = LayoutOptions.FillAndExpand;
			mainLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
			mainLayout.Spacing = 0d;

			refreshView.SetBinding(RefreshView.IsRefreshingProperty, new Binding("IsRefreshing", BindingMode.TwoWay));
			refreshView.SetBinding(RefreshView.CommandProperty, new Binding("RefreshListCommand"));

			listView.SetBinding(SfListView.ItemsSourceProperty, new Binding("PlanningList"));
			listView.ItemTemplate = collapsedTemplate;
			listView.VerticalOptions = LayoutOptions.FillAndExpand;
			listView.HorizontalOptions = LayoutOptions.FillAndExpand;
			listView.SetBinding(SfListView.SelectedItemProperty, new Binding("SelectedModel", BindingMode.TwoWay));
			listView.SelectionMode = Syncfusion.ListView.XForms.SelectionMode.None;
			listView.AutoFitMode = AutoFitMode.DynamicHeight;
			listView.SetBinding(SfListView.TapCommandProperty, new Binding("ListViewItemTappedCommand"));
			listView.LayoutManager = new LinearLayout();
			listView.Behaviors.Add(new ScrollToSelectionBehavior());

			var detailedTrigger = new DataTrigger(typeof(SfListView)) { Binding = new Binding("ListLayout"), Value = "Detailed" };
			detailedTrigger.Setters.Add(new Setter { Property = SfListView.ItemTemplateProperty, Value = expandedTemplate });
			listView.Triggers.Add(detailedTrigger);

			var mediumTrigger = new DataTrigger(typeof(SfListView)) { Binding = new Binding("ListLayout"), Value = "Medium" };
			mediumTrigger.Setters.Add(new Setter { Property = SfListView.ItemTemplateProperty, Value = mediumTemplate });
			listView.Triggers.Add(mediumTrigger);

			var compactTrigger = new DataTrigger(typeof(SfListView)) { Binding = new Binding("ListLayout"), Value = "Compact" };
			compactTrigger.Setters.Add(new Setter { Property = SfListView.ItemTemplateProperty, Value = collapsedTemplate });
			listView.Triggers.Add(compactTrigger);

			var dataSource = new Syncfusion.DataSource.DataSource();
			dataSource.GroupDescriptors.Add(new GroupDescriptor { PropertyName = "DisplayPlannedDate" });
			listView.DataSource = dataSource;

			var groupHeaderTemplate = new DataTemplate();
			var groupHeaderLoader = new GroupHeaderTemplateLoader { parentValues = new object[] { groupHeaderTemplate, listView, refreshView, mainLayout, container, this }, root = this };
			((IDataTemplate)groupHeaderTemplate).LoadTemplate = groupHeaderLoader.LoadDataTemplate;
			listView.GroupHeaderTemplate = groupHeaderTemplate;

			refreshView.Content = listView;
			mainLayout.Children.Add(refreshView);

			registrationBar.Orientation = StackOrientation.Vertical;
			registrationBar.MinimumHeightRequest = 60d;
			registrationBar.VerticalOptions = LayoutOptions.End;
			registrationBar.Padding = new Thickness(0d);
			registrationBar.Spacing = 0d;
			registrationBar.HorizontalOptions = LayoutOptions.FillAndExpand;
			registrationBar.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDayTimeRegistrationEnabled"));

			registrationView.SetBinding(BindableObject.BindingContextProperty, new Binding("DayTimeRegistrationViewModel.TimeManager.RegistrationStatus"));

			var runningTrigger = new DataTrigger(typeof(TemplatedView)) { Binding = new Binding("."), Value = PlanningRegistrationStatus.Running };
			runningTrigger.Setters.Add(new Setter { Property = TemplatedView.ControlTemplateProperty, Value = dayRunningTemplate });
			registrationView.Triggers.Add(runningTrigger);

			var notStartedTrigger = new DataTrigger(typeof(TemplatedView)) { Binding = new Binding("."), Value = PlanningRegistrationStatus.NotStarted };
			notStartedTrigger.Setters.Add(new Setter { Property = TemplatedView.ControlTemplateProperty, Value = dayNotStartedTemplate });
			registrationView.Triggers.Add(notStartedTrigger);

			var pausedTrigger = new DataTrigger(typeof(TemplatedView)) { Binding = new Binding("."), Value = PlanningRegistrationStatus.Paused };
			pausedTrigger.Setters.Add(new Setter { Property = TemplatedView.ControlTemplateProperty, Value = dayPausedTemplate });
			registrationView.Triggers.Add(pausedTrigger);

			registrationBar.Children.Add(registrationView);
			mainLayout.Children.Add(registrationBar);
			container.Content = mainLayout;
			Content = container;
		}
	}
}
