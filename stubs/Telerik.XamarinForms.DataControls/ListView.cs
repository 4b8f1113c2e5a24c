// Stand-in for Telerik UI for Xamarin's list view parts (Telerik.XamarinForms.DataControls.ListView):
// the template cell, the linear layout settings, group descriptors and group headers, and the
// selection and load-on-demand settings.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Telerik.XamarinForms.DataControls.ListView
{
	public enum SelectionMode { None, Single }

	public enum SelectionGesture { Tap }

	public enum LoadOnDemandMode { Automatic }

	public class ListViewTemplateCell : ViewCell
	{
	}

	public class ListViewLinearLayout : BindableObject
	{
		public double VerticalItemSpacing { get; set; }

		public double HorizontalItemSpacing { get; set; }

		public StackOrientation Orientation { get; set; }
	}

	public class DelegateGroupDescriptor
	{
		public Func<object, object> KeyExtractor { get; set; }
	}

	/// <summary>A group of items with one key; a group header's binding context.</summary>
	public class GroupHeaderContext : List<object>
	{
		public GroupHeaderContext(object key) => Key = key;

		public object Key { get; }
	}
}
