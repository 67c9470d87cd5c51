// Stand-in for Syncfusion.ListView.XForms.SfListView (not served by NuGet here).
// Shows every item (and, when the data source groups, a header per group) as a row built from the
// templates, one below the other in a scroll view. Tapping a row raises ItemTapped, runs TapCommand and
// selects by SelectionMode; a double tap raises ItemDoubleTapped.
using System.Collections;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Input;
using Syncfusion.DataSource;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public class SfListView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), null, propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SfListView), null, propertyChanged: (b, o, n) => ((SfListView)b).Refresh());

        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfListView), null, BindingMode.TwoWay);

        public static readonly BindableProperty SelectedItemsProperty = BindableProperty.Create(nameof(SelectedItems), typeof(ObservableCollection<object>), typeof(SfListView), null, BindingMode.TwoWay, defaultValueCreator: b => new ObservableCollection<object>());

        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(SfListView), SelectionMode.Single);

        public static readonly BindableProperty TapCommandProperty = BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(SfListView));

        /// <summary>
        /// ItemSize is stored but never read, and AutoFitMode below is ignored as well. Each row
        /// takes whatever height its template gives, unlike the Syncfusion SfListView, which lays
        /// rows out at ItemSize unless AutoFitMode asks it to fit them.
        /// </summary>
        public static readonly BindableProperty ItemSizeProperty = BindableProperty.Create(nameof(ItemSize), typeof(double), typeof(SfListView), 40d);

        private readonly StackLayout _rows = new StackLayout { Spacing = 0 };
        private readonly ScrollView _scrollView;
        private DataSource.DataSource _dataSource = new DataSource.DataSource();
        private DataTemplate _groupHeaderTemplate;
        private LayoutBase _layoutManager;

        public SfListView()
        {
            _scrollView = new ScrollView { Content = _rows };
            Content = _scrollView;
            LayoutManager = new LinearLayout();
        }

        public event System.EventHandler<ItemTappedEventArgs> ItemTapped;

        public event System.EventHandler<ItemDoubleTappedEventArgs> ItemDoubleTapped;

        public event System.EventHandler<ItemSelectionChangedEventArgs> SelectionChanged;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public ObservableCollection<object> SelectedItems
        {
            get => (ObservableCollection<object>)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        public SelectionMode SelectionMode
        {
            get => (SelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        public ICommand TapCommand
        {
            get => (ICommand)GetValue(TapCommandProperty);
            set => SetValue(TapCommandProperty, value);
        }

        public double ItemSize
        {
            get => (double)GetValue(ItemSizeProperty);
            set => SetValue(ItemSizeProperty, value);
        }

        public AutoFitMode AutoFitMode { get; set; }

        public DataTemplate GroupHeaderTemplate
        {
            get => _groupHeaderTemplate;
            set
            {
                _groupHeaderTemplate = value;
                Refresh();
            }
        }

        public DataSource.DataSource DataSource
        {
            get => _dataSource;
            set
            {
                _dataSource = value ?? new DataSource.DataSource();
                if (_dataSource.GroupDescriptors is INotifyCollectionChanged descriptors)
                {
                    descriptors.CollectionChanged += (s, e) => Refresh();
                }
                Refresh();
            }
        }

        public LayoutBase LayoutManager
        {
            get => _layoutManager;
            set
            {
                _layoutManager = value;
                if (value != null)
                {
                    value.ListView = this;
                }
            }
        }

        internal void ScrollToRow(int rowIndex, bool animated)
        {
            if (rowIndex >= 0 && rowIndex < _rows.Children.Count)
            {
                _scrollView.ScrollToAsync(_rows.Children[rowIndex], ScrollToPosition.MakeVisible, animated);
            }
        }

        private static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var listView = (SfListView)bindable;
            if (oldValue is INotifyCollectionChanged oldItems)
            {
                oldItems.CollectionChanged -= listView.OnItemsChanged;
            }
            if (newValue is INotifyCollectionChanged newItems)
            {
                newItems.CollectionChanged += listView.OnItemsChanged;
            }
            listView.Refresh();
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(Refresh);
        }

        /// <summary>
        /// Each refresh throws away every row and builds one view per displayed item inside a plain
        /// StackLayout. This stub therefore creates all rows at once, whereas the Syncfusion
        /// control reuses a small set of row views as they scroll into view.
        /// </summary>
        private void Refresh()
        {
            _rows.Children.Clear();
            _dataSource.Source = ItemsSource;
            foreach (var row in _dataSource.DisplayItems)
            {
                _rows.Children.Add(row is GroupResult group ? CreateRow(GroupHeaderTemplate, group, false) : CreateRow(ItemTemplate, row, true));
            }
        }

        private View CreateRow(DataTemplate template, object item, bool tappable)
        {
            if (template is DataTemplateSelector selector)
            {
                template = selector.SelectTemplate(item, this);
            }
            var content = template?.CreateContent();
            var view = (content as ViewCell)?.View ?? content as View ?? new Label { Text = (item as GroupResult)?.Key?.ToString() ?? item?.ToString() };
            view.BindingContext = item;
            if (tappable)
            {
                view.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => OnItemTapped(item)) });
                view.GestureRecognizers.Add(new TapGestureRecognizer { NumberOfTapsRequired = 2, Command = new Command(() => ItemDoubleTapped?.Invoke(this, new ItemDoubleTappedEventArgs(item))) });
            }
            return view;
        }

        private void OnItemTapped(object item)
        {
            var args = new ItemTappedEventArgs(item);
            ItemTapped?.Invoke(this, args);
            if (TapCommand?.CanExecute(args) == true)
            {
                TapCommand.Execute(args);
            }

            var change = new ItemSelectionChangedEventArgs();
            switch (SelectionMode)
            {
                case SelectionMode.None:
                    return;
                case SelectionMode.Multiple:
                    if (SelectedItems.Remove(item))
                    {
                        change.RemovedItems.Add(item);
                    }
                    else
                    {
                        SelectedItems.Add(item);
                        change.AddedItems.Add(item);
                    }
                    break;
                default:
                    if (Equals(SelectedItem, item))
                    {
                        if (SelectionMode != SelectionMode.SingleDeselect)
                        {
                            return;
                        }
                        change.RemovedItems.Add(item);
                        SelectedItem = null;
                        break;
                    }
                    if (SelectedItem != null)
                    {
                        change.RemovedItems.Add(SelectedItem);
                    }
                    change.AddedItems.Add(item);
                    SelectedItem = item;
                    break;
            }
            SelectionChanged?.Invoke(this, change);
        }
    }
}
