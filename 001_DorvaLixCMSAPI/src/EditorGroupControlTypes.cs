/*
 * Editor control types for user-defined fields. The enum is stored as a byte, and most members are
 * the character code of a letter or symbol, so a stored value can be read as a single character.
 * New members need a character that no other member uses.
 */
using System;
using System.ComponentModel;

using DorvaLix.Core;

namespace DorvaLix.CMS.API
{
	/// <summary>
	/// Every member fits in a byte, and each character appears only once. For example, TextBox is
	/// 'T', which is 84.
	/// </summary>
	public enum EditorGroupControlTypes : byte
	{
		/// <summary>
		/// NotSet uses 42, a value that no other member uses.
		/// </summary>
		[UserSelectable, Description("(select)")]
		NotSet = 42,

		[UserSelectable, Description("Single-line text")]
		TextBox = (byte)'T',

		[UserSelectable, Description("Multi-line text")]
		TextBoxMultiLine = (byte)'X',

		[UserSelectable, Description("HTML Editor")]
		HtmlEditor = (byte)'H',

		[UserSelectable, Description("Drop-down list")]
		DropDownList = (byte)'L',

		[UserSelectable, Description("Email address")]
		Email = (byte)'E',

		[UserSelectable, Description("Phone number")]
		PhoneNumber = (byte)'F',

		[UserSelectable, Description("Multi-Choice List")]
		CheckBoxList = (byte)'B',

		[UserSelectable, Description("Single-Choice List")]
		RadioButtonList = (byte)'R',

		[UserSelectable, Description("File upload")]
		File = (byte)'U',

		/// <summary>
		/// Members without UserSelectable are Permissions, Grid, Password, AutoComplete, TimeZone,
		/// Languages, Sites, Image and CheckBoxListDropDown.
		/// </summary>
		[Description("Permissions List")]
		Permissions = (byte)'P',

		[UserSelectable, Description("Date / time entry")]
		DateTime = (byte)'D',

		[UserSelectable, Description("Date entry")]
		Date = (byte)'Y',

		[Description("Grid of values")]
		Grid = (byte)'G',

		[UserSelectable, Description("Whole Number")]
		Integer = (byte)'I',

		[UserSelectable, Description("Money")]
		Money = (byte)'M',

		[UserSelectable, Description("Number")]
		Numeric = (byte)'N',

		[UserSelectable, Description("Yes / No")]
		CheckBox = (byte)'C',

		[Description("Password")]
		Password = (byte)'A',

		[Description("Auto-Complete")]
		AutoComplete = (byte)'O',

		[Description("Time Zone List")]
		TimeZone = (byte)'Z',

		/// <summary>
		/// Languages and Sites have no Description and carry CodeValue(false) instead.
		/// </summary>
		[CodeValue(false)]
		Languages = (byte)'-',

		[CodeValue(false)]
		Sites = (byte)'S',

		[Description("Image-Specific Upload")]
		Image = (byte)'J',

		[UserSelectable, Description("Read-only text")]
		Static = (byte)'!',

		[Description("Drop-Down with check boxes")]
		CheckBoxListDropDown = (byte)'W',

		[UserSelectable, Description("Group Heading")]
		GroupHeading = (byte)'^'
	}
}
