/*
 * Turns each element of ItemsSource into a child view built from ItemTemplate and keeps those
 * children in step with the collection when it raises change notifications. Setting ItemsSource
 * moves the change subscription from the old collection to the new one and rebuilds every child.
 * Later Add, Remove, Move, Replace and Reset events patch Children by index, which relies on the
 * child order matching the source order. Tapping a child sets SelectedItem to its binding context
 * and then runs ItemTappedCommand, or raises ItemTapped when no command is set.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using DorvaLix.Core;
using Xamarin.Forms;
using System.Windows.Input;
using System.Linq;
using System.Reflection;

namespace DorvaLix.Xamarin.Forms.UI
{
	public class StackLayoutView : StackLayout
	{
		/// <summary>
		/// Zero or less means no limit; OnMeasure narrows the width constraint only when this value
		/// is positive.
		/// </summary>
		public static readonly BindableProperty MaxWidthProperty = BindableProperty.Create(
			nameof(MaxWidth),
			typeof(double),
			typeof(StackLayoutView),
			defaultValue: (double)0);

		/// <summary>
		/// Changing the template rebuilds every child from the current source.
		/// </summary>
		public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(
			nameof(ItemTemplate),
			typeof(DataTemplate),
			typeof(StackLayoutView), 
			propertyChanged: (bindable, value, newValue) => ((StackLayoutView) bindable).Populate());

		public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(
			nameof(ItemsSource),
			typeof(IEnumerable),
			typeof(StackLayoutView),
			defaultValue: null,
			propertyChanged: (bindable, value, newValue) => ((StackLayoutView)bindable).ItemsSourceChanged(value, newValue));

		public static readonly BindableProperty ItemTappedCommandProperty = BindableProperty.Create(
			nameof(ItemTappedCommand),
			typeof(ICommand),
			typeof(StackLayoutView));

		public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(
			nameof(SelectedItem),
			typeof(object),
			typeof(StackLayoutView),
			defaultValue: null,
			propertyChanged: (bindable, oldValue, newValue) => ((StackLayoutView)bindable).SelectedItemChanged(oldValue, newValue));

		public double MaxWidth
		{
			get { return (double)GetValue (MaxWidthProperty); }
			set { SetValue (MaxWidthProperty, value); }
		}

		public IEnumerable ItemsSource
		{
			get { return (IEnumerable)GetValue (ItemsSourceProperty); }
			set { SetValue (ItemsSourceProperty, value); }
		}

		/// <summary>
		/// Unsubscribing from the old collection before subscribing to the new one stops a replaced
		/// source from still patching these children. Sources that do not implement
		/// INotifyCollectionChanged are shown as they stand when set and change only when Populate
		/// runs again.
		/// </summary>
		protected virtual void ItemsSourceChanged (object oldSource, object newSource)
		{
			var incc = typeof(INotifyCollectionChanged);

			if (oldSource != null)
			{
				var oldInfo = oldSource.GetType().GetTypeInfo();
				if (oldInfo.ImplementedInterfaces.Contains(incc))
				{
					((INotifyCollectionChanged)oldSource).CollectionChanged -= Collection_Changed;
				}
			}

			if (newSource != null)
			{
				var newInfo = newSource.GetType().GetTypeInfo();
				if (newInfo.ImplementedInterfaces.Contains(incc))
				{
					((INotifyCollectionChanged)newSource).CollectionChanged += Collection_Changed;
				}
			}
			Populate();
		}

		public DataTemplate ItemTemplate
		{
			get { return (DataTemplate)GetValue (ItemTemplateProperty); }
			set { SetValue (ItemTemplateProperty, value); }
		}

		public object SelectedItem
		{
			get { return GetValue (SelectedItemProperty); }
			set { SetValue (SelectedItemProperty, value); }
		}

		protected override SizeRequest OnMeasure (double widthConstraint, double heightConstraint)
		{
			if (MaxWidth > 0)
			{
				// Example: MaxWidth 300 with 400 available measures at 300, while with 250
				// available the constraint stays 250.
				widthConstraint = Math.Min (MaxWidth, widthConstraint);
			}
			return base.OnMeasure (widthConstraint, heightConstraint);
		}

		public ICommand ItemTappedCommand
		{
			get { return (ICommand)GetValue (ItemTappedCommandProperty); }
			set { SetValue (ItemTappedCommandProperty, value); }
		}

		public event EventHandler ItemTapped;

		protected virtual void Populate ()
		{
			// Children are cleared before the null checks, so a null source or template leaves the
			// layout empty.
			Children.Clear ();

			if (ItemsSource == null || ItemTemplate == null)
				return;

			foreach (var item in ItemsSource)
			{
				var page = CreateItem(item);
				Children.Add (page);
			}
		}

		/// <summary>
		/// Only views made from the template get the tap recognizer. When the template yields
		/// neither a View nor a ViewCell, the fallback Label shows the item's text and does not
		/// respond to taps. The BindingContext is set last, so bindings in the template resolve
		/// against the item.
		/// </summary>
		protected virtual View CreateItem (object item)
		{
			View view;

			var content = ItemTemplate.CreateContent ();
			// A ViewCell is unwrapped to its View. Outside a list the cell never raises Tapped, so
			// its View gets the same tap gesture as a plain View below.
			if (content is ViewCell viewCell)
				content = viewCell.View;
			if (content is View content2)
			{
				view = content2;
				var tapGestureRecognizer = new TapGestureRecognizer ();
				tapGestureRecognizer.Tapped += Item_Tapped;
				view.GestureRecognizers.Add (tapGestureRecognizer);
			}
			else
			{
				view = new Label ()
				{
					Text = item?.ToString () ?? ""
				};
			}

			view.BindingContext = item;
			return view;
		}

		protected virtual void Item_Tapped (object sender, EventArgs e)
		{
			// The sender is the tapped child, whose BindingContext CreateItem set to the item.
			var item = ((View)sender).BindingContext;
			SelectedItem = item;

			// Once a command is set, ItemTapped is not raised, even when CanExecute returns false.
			if (ItemTappedCommand != null)
			{
				if (!ItemTappedCommand.CanExecute (item))
					return;
				ItemTappedCommand.Execute (item);
				return;
			}
			ItemTapped?.Invoke (sender, e);
		}

		protected virtual void Collection_Changed (object sender, NotifyCollectionChangedEventArgs e)
		{
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Add:
					// An Add without a start index (ObservableCollectionExtended.AddRange raises one
					// whose single new item is the whole sequence) is rebuilt from ItemsSource.
					if (e.NewStartingIndex < 0)
					{
						Populate();
						break;
					}
					// Each new item goes right after the previous one: two items starting at index
					// 3 land at 3 and 4.
					var index = e.NewStartingIndex;
					foreach (var item in e.NewItems)
					{
						Children.Insert(index++, CreateItem(item));
					}
					break;
				case NotifyCollectionChangedAction.Remove:
					// Each removal shifts the next old child down into the same slot, so
					// OldStartingIndex is used every time. Removing two items from index 2 removes
					// child 2 twice.
					for (var i = 0; i < e.OldItems.Count; i++)
					{
						// The selection is cleared when its child is removed, compared by
						// reference.
						if (SelectedItem == Children[e.OldStartingIndex].BindingContext)
						{
							SelectedItem = null;
						}
						Children.RemoveAt(e.OldStartingIndex);
					}
					break;
				case NotifyCollectionChangedAction.Move:
					// A single child moves: it is taken out at the old index and inserted at the
					// new one.
					var moved = Children[e.OldStartingIndex];
					Children.RemoveAt(e.OldStartingIndex);
					Children.Insert(e.NewStartingIndex, moved);
					break;
				case NotifyCollectionChangedAction.Replace:
					for (var i = 0; i < e.NewItems.Count; i++)
					{
						if (SelectedItem == Children[e.NewStartingIndex + i].BindingContext)
						{
							SelectedItem = null;
						}
						// Replacement swaps views in place by index, so the neighbouring children
						// keep their positions.
						Children[e.NewStartingIndex + i] = CreateItem(e.NewItems[i]);
					}
					break;
				case NotifyCollectionChangedAction.Reset:
					// Reset clears the selection and rebuilds the children from ItemsSource as it
					// stands.
					Children.Clear();
					SelectedItem = null;
					foreach (var item in ItemsSource)
					{
						Children.Add(CreateItem(item));
					}
					break;
			}

		}
		private void SelectedItemChanged(object oldValue, object newValue)
		{
			// Only BindableBase items get their IsSelected flag changed; other items become
			// SelectedItem without being marked.
			if (oldValue is BindableBase old)
			{
				old.IsSelected = false;
			}
			if (newValue is BindableBase newbb)
			{
				newbb.IsSelected = true;
			}
		}
	}
}
