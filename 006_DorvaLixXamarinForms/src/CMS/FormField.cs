using DorvaLix.Core;

namespace DorvaLix.Xamarin.Forms.CMS;

	/// <summary>
	/// Contains common form data for all fields
	/// </summary>
	public class FormField : BindableBase
	{
	}
