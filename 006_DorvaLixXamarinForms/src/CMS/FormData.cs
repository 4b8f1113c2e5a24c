using DorvaLix.Core.ViewModels;
using System;

namespace DorvaLix.Xamarin.Forms.CMS;

	/// <summary>
	/// Contains the form data for a single form
	/// </summary>
	public class FormData : CollectionViewModel<FormField>
	{
		/// <summary>
		/// The creator is handed unchanged to CollectionViewModel.
		/// </summary>
		public FormData(ICommandCreator creator)
			: base(creator)
		{

		}

		public static FormData Load(Guid formGuid)
        {
			return null;
		}
	}
