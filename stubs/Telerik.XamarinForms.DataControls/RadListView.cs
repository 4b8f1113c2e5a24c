// Stand-in for Telerik UI for Xamarin's RadListView (Telerik.XamarinForms.DataControls, a paid
// product not served here), built on Xamarin.Forms' ListView: item and group-header templates
// (views or cells), grouping by delegate descriptors, single selection by tap with
// SelectionChanged, and load on demand running the LoadOnDemand user command when an item within
// the buffer count of the end appears.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using Telerik.XamarinForms.DataControls.ListView;
using Telerik.XamarinForms.DataControls.ListView.Commands;
using Xamarin.Forms;
using SelectionMode = Telerik.XamarinForms.DataControls.ListView.SelectionMode;

namespace Telerik.XamarinForms.DataControls
{
	public class RadListView : ContentView
	{
		public static readonly BindableProperty ItemsSourceProperty =
			BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(RadListView), null, propertyChanged: (b, o, n) => ((RadListView)b).OnItemsSourceChanged(o as IEnumerable, n as IEnumerable));
		public static readonly BindableProperty ItemTemplateProperty =
			BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(RadListView), null, propertyChanged: (b, o, n) => ((RadListView)b)._list.ItemTemplate = AsCellTemplate((DataTemplate)n));
		public static readonly BindableProperty GroupHeaderTemplateProperty =
			BindableProperty.Create(nameof(GroupHeaderTemplate), typeof(DataTemplate), typeof(RadListView), null, propertyChanged: (b, o, n) => ((RadListView)b)._list.GroupHeaderTemplate = AsCellTemplate((DataTemplate)n));
		public static readonly BindableProperty SelectedItemProperty =
			BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(RadListView), null, BindingMode.TwoWay);
		public static readonly BindableProperty SelectionModeProperty =
			BindableProperty.Create(nameof(SelectionMode), typeof(SelectionMode), typeof(RadListView), SelectionMode.Single);
		public static readonly BindableProperty SelectionGestureProperty =
			BindableProperty.Create(nameof(SelectionGesture), typeof(SelectionGesture), typeof(RadListView), SelectionGesture.Tap);
		public static readonly BindableProperty IsLoadOnDemandEnabledProperty =
			BindableProperty.Create(nameof(IsLoadOnDemandEnabled), typeof(bool), typeof(RadListView), false);
		public static readonly BindableProperty IsLoadOnDemandActiveProperty =
			BindableProperty.Create(nameof(IsLoadOnDemandActive), typeof(bool), typeof(RadListView), false, BindingMode.TwoWay);
		public static readonly BindableProperty LoadOnDemandModeProperty =
			BindableProperty.Create(nameof(LoadOnDemandMode), typeof(LoadOnDemandMode), typeof(RadListView), LoadOnDemandMode.Automatic);
		public static readonly BindableProperty LoadOnDemandBufferItemsCountProperty =
			BindableProperty.Create(nameof(LoadOnDemandBufferItemsCount), typeof(int), typeof(RadListView), 10);
		/// <summary>
		/// Stored but never read, so items cannot be swiped in this stub, unlike Telerik's
		/// RadListView, where setting this true lets an item be swiped aside to show swipe content.
		/// </summary>
		public static readonly BindableProperty IsItemSwipeEnabledProperty =
			BindableProperty.Create(nameof(IsItemSwipeEnabled), typeof(bool), typeof(RadListView), false);
		/// <summary>
		/// Stored but never read, so group headers scroll away with their items in this stub,
		/// unlike Telerik's list, which keeps the current group's header pinned at the top when
		/// this is true.
		/// </summary>
		public static readonly BindableProperty IsGroupHeaderStickyProperty =
			BindableProperty.Create(nameof(IsGroupHeaderSticky), typeof(bool), typeof(RadListView), false);
		/// <summary>
		/// Never passed to the inner Xamarin.Forms ListView, so item spacing and orientation keep
		/// that list's defaults in this stub, unlike Telerik's list, which lays items out by this
		/// definition.
		/// </summary>
		public static readonly BindableProperty LayoutDefinitionProperty =
			BindableProperty.Create(nameof(LayoutDefinition), typeof(ListViewLinearLayout), typeof(RadListView), null);

		readonly Xamarin.Forms.ListView _list = new Xamarin.Forms.ListView(ListViewCachingStrategy.RetainElement) { HasUnevenRows = true };

		public RadListView()
		{
			_list.ItemTapped += OnItemTapped;
			_list.ItemAppearing += OnItemAppearing;
			GroupDescriptors.CollectionChanged += (s, e) => Regroup();
			Content = _list;
		}

		public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
		public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
		public DataTemplate GroupHeaderTemplate { get => (DataTemplate)GetValue(GroupHeaderTemplateProperty); set => SetValue(GroupHeaderTemplateProperty, value); }
		public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
		public SelectionMode SelectionMode { get => (SelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
		public SelectionGesture SelectionGesture { get => (SelectionGesture)GetValue(SelectionGestureProperty); set => SetValue(SelectionGestureProperty, value); }
		public bool IsLoadOnDemandEnabled { get => (bool)GetValue(IsLoadOnDemandEnabledProperty); set => SetValue(IsLoadOnDemandEnabledProperty, value); }
		public bool IsLoadOnDemandActive { get => (bool)GetValue(IsLoadOnDemandActiveProperty); set => SetValue(IsLoadOnDemandActiveProperty, value); }
		public LoadOnDemandMode LoadOnDemandMode { get => (LoadOnDemandMode)GetValue(LoadOnDemandModeProperty); set => SetValue(LoadOnDemandModeProperty, value); }
		public int LoadOnDemandBufferItemsCount { get => (int)GetValue(LoadOnDemandBufferItemsCountProperty); set => SetValue(LoadOnDemandBufferItemsCountProperty, value); }
		public bool IsItemSwipeEnabled { get => (bool)GetValue(IsItemSwipeEnabledProperty); set => SetValue(IsItemSwipeEnabledProperty, value); }
		public bool IsGroupHeaderSticky { get => (bool)GetValue(IsGroupHeaderStickyProperty); set => SetValue(IsGroupHeaderStickyProperty, value); }
		public ListViewLinearLayout LayoutDefinition { get => (ListViewLinearLayout)GetValue(LayoutDefinitionProperty); set => SetValue(LayoutDefinitionProperty, value); }

		public ObservableCollection<DelegateGroupDescriptor> GroupDescriptors { get; } = new ObservableCollection<DelegateGroupDescriptor>();

		public IList<ListViewUserCommand> Commands { get; } = new List<ListViewUserCommand>();

		public event EventHandler<NotifyCollectionChangedEventArgs> SelectionChanged;

		/// <summary>Templates may give a view or a cell; the list shows cells.</summary>
		static DataTemplate AsCellTemplate(DataTemplate template) =>
			template == null ? null : new DataTemplate(() =>
			{
				var content = template.CreateContent();
				return content as Cell ?? new ViewCell { View = (Xamarin.Forms.View)content };
			});

		void OnItemsSourceChanged(IEnumerable oldItems, IEnumerable newItems)
		{
			if (oldItems is INotifyCollectionChanged oldNotify)
				oldNotify.CollectionChanged -= OnItemsChanged;
			if (newItems is INotifyCollectionChanged newNotify)
				newNotify.CollectionChanged += OnItemsChanged;
			Regroup();
		}

		void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			if (GroupDescriptors.Count > 0)
				Regroup();
		}

		void Regroup()
		{
			var descriptor = GroupDescriptors.FirstOrDefault();
			_list.IsGroupingEnabled = descriptor != null;
			if (descriptor == null || ItemsSource == null)
			{
				_list.ItemsSource = ItemsSource;
				return;
			}
			var groups = new List<GroupHeaderContext>();
			foreach (var item in ItemsSource)
			{
				var key = descriptor.KeyExtractor(item);
				var group = groups.FirstOrDefault(g => Equals(g.Key, key));
				if (group == null)
					groups.Add(group = new GroupHeaderContext(key));
				group.Add(item);
			}
			_list.ItemsSource = groups;
		}

		void OnItemTapped(object sender, ItemTappedEventArgs e)
		{
			if (SelectionMode == SelectionMode.None)
				return;
			var old = SelectedItem;
			SelectedItem = e.Item;
			SelectionChanged?.Invoke(this, old == null
				? new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, new[] { e.Item })
				: new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, new[] { e.Item }, new[] { old }));
		}

		void OnItemAppearing(object sender, ItemVisibilityEventArgs e)
		{
			if (!IsLoadOnDemandEnabled || IsLoadOnDemandActive || LoadOnDemandMode != LoadOnDemandMode.Automatic)
				return;
			var count = ItemsSource?.Cast<object>().Count() ?? 0;
			if (e.ItemIndex < count - LoadOnDemandBufferItemsCount)
				return;
			foreach (var command in Commands.Where(c => c.Id == CommandId.LoadOnDemand))
			{
				if (command.Command?.CanExecute(null) ?? false)
					command.Command.Execute(null);
			}
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
			foreach (var command in Commands)
				SetInheritedBindingContext(command, BindingContext);
		}
	}
}
