using DorvaLix.Core.ViewModels;
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DorvaLix.Xamarin.Forms.Model;
	/// <summary>
	/// A class to activate ViewModels based on a property change
	///
	/// An intended use would be to use the SelectedItem in a TabbedPage and tell the SelectedItem to activate
	///  various view models
	/// </summary>
	public class ViewModelActivator
	{
		/// <summary>
		/// Subscribes at construction. Only changes to PropertyName trigger activation.
		/// </summary>
		public ViewModelActivator(INotifyPropertyChanged source, string propertyName)
		{
			EvaluateProperty = false;

			Source = source;
			PropertyName = propertyName;

			Source.PropertyChanged += Source_PropertyChanged;
		}

		public INotifyPropertyChanged Source { get; }
		public string PropertyName { get; }

		/// <summary>
		/// If true this signifies that we need to look for a property of the same name
		///  and read it to get the BindableObject
		///
		/// If false the Source object must be a BindableObject
		/// </summary>
		public bool EvaluateProperty { get; set; }

		protected virtual async void Source_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!string.Equals(e.PropertyName, PropertyName)) return;

			BindableObject bo = null;

			// Setup the BindableObject
			if (!EvaluateProperty)
			{
				bo = sender as BindableObject;
			}
			else
			{
				var method = sender.GetType().GetRuntimeProperty(PropertyName);

				if (method != null)
				{
					bo = method.GetValue(sender) as BindableObject;
				}
			}

			// A NavigationItem binding context takes precedence over a ViewModelBase one. Any
			// other context, or a missing object, is ignored.
			if (bo != null)
			{
				var item = bo.BindingContext as NavigationItem;

				if (item != null)
				{
					await HandleActivation(item);
				}
				else if (bo.BindingContext is ViewModelBase vm)
				{
					await vm.Activated();
				}
			}
		}

		/// <summary>
		/// Overridable to provide additional activation behavior
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		protected virtual async Task HandleActivation(NavigationItem item)
		{
			await Consts.EmptyTask;
		}
	}
