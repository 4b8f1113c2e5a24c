using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace DorvaLix.Core
{
	/// <summary>
	/// Represents extension methods that operate upon Enum objects.
	/// </summary>
	public static class EnumHelper
	{
		#region Custom Attribute Helpers
		/// <summary>
		/// Gets the custom attribute of the value in the Enum as the specified Type.
		/// </summary>
		/// <remarks>This method does not work with custom attributes that are set to AllowMultiple = true.</remarks>
		/// <typeparam name="T"></typeparam>
		/// <param name="e"></param>
		/// <returns></returns>
		public static T GetCustomAttribute<T>(this Enum e)
		{
			if (e != null)
			{
				// The field is found by the ToString name. Combined flags ("A, B") or undefined
				// values (a number) match no field, so default(T) is returned.
				var fieldInfo = e.GetType().GetTypeInfo().GetDeclaredField(e.ToString());
				if (fieldInfo != null)
				{
					T[] attribs = fieldInfo.GetCustomAttributes(typeof(T), false) as T[];
					if ((attribs != null) &&
						(attribs.Length > 0))
					{
						// Only the first matching attribute is returned.
						return attribs[0];
					}
				}
			}
			return default(T);
		}
		/// <summary>
		/// Gets all custom attributes of the specified type from the Enum value.
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="e"></param>
		/// <returns></returns>
		public static T[] GetCustomAttributes<T>(this Enum e)
		{
			if (e != null)
			{
				var fieldInfo = e.GetType().GetTypeInfo().GetDeclaredField(e.ToString());
				if (fieldInfo != null)
				{
					// Returns null when no field matches, so callers must check for null as well
					// as for an empty array.
					return fieldInfo.GetCustomAttributes(typeof(T), false) as T[];
				}
			}
			return null;
		}
		#endregion

		/// <summary>
		/// Gets the description, or ToString() value, of an Enum.
		/// </summary>
		/// <param name="e"></param>
		/// <param name="languageCode"></param>
		/// <returns></returns>
		public static string GetDescription(this Enum e, string languageCode = null)
		{
			string result = null;

			// If the specified enum is has a FlagsAttribute on it, start using
			// Or-ing rules to build the description from each enum value it represents...
			var typeInfo = e.GetType().GetTypeInfo();
			// For Flags enums the text is built from every defined member whose bits are all set,
			// joined with ", ".
			if (typeInfo.IsDefined(typeof(FlagsAttribute)))
			{
				Type enumType = e.GetType();

				StringBuilder sb = new StringBuilder();

				foreach (Enum val in Enum.GetValues(enumType))
				{
					result = null;

					// HasFlag is true for a zero member and for composite members whose bits are
					// all set. Composites such as A|B therefore add their own text next to A and
					// B.
					if (e.HasFlag(val))
					{
						// Ignore zeros...
						int intValue = (int) Convert.ChangeType(val, typeof (int));
						if (intValue == 0)
							continue;

						// Get the description for the current value...
						if (!string.IsNullOrWhiteSpace(languageCode))
						{
							var attribs = val.GetCustomAttributes<LocalizedDescriptionAttribute>();
							if ((attribs != null) && (attribs.Length > 0))
							{
								foreach (var attr in attribs)
								{
									// The language code match is exact and case-sensitive.
									if (attr.LanguageCode.Equals(languageCode))
									{
										result = attr.Description;
										break;
									}
								}
							}
						}

						// If we have not succeeded, use the standard description attribute...
						if (string.IsNullOrWhiteSpace(result))
						{
							var attr = val.GetCustomAttribute<DescriptionAttribute>();
							if (attr != null)
							{
								result = attr.Description;
							}
						}

						// Add the value to the decription...
						sb.AppendToken(result ?? val.ToString(), ", ");
					}
				}

				// If only the zero member matches, the result is an empty string, not the zero
				// member's name.
				return sb.ToString();
			}

			// If we get here, the enum's value is not "Or-able"...

			// If a language code was specified, attempt to find a
			// matching description...
			if (!string.IsNullOrWhiteSpace(languageCode))
			{
				var attribs = e.GetCustomAttributes<LocalizedDescriptionAttribute>();
				if ((attribs != null) && (attribs.Length > 0))
				{
					foreach (var attrib in attribs)
					{
						if (attrib.LanguageCode.Equals(languageCode))
						{
							result = attrib.Description;
							break;
						}
					}
				}
			}

			// If we have not succeeded, use the standard description attribute...
			if (string.IsNullOrWhiteSpace(result))
			{
				var attr = e.GetCustomAttribute<DescriptionAttribute>();
				if (attr != null)
				{
					result = attr.Description;
				}
			}

			// Return whatever description we found, or the default...
			return result ?? e.ToString();
		}

		/// <summary>
		/// Gets the number value of the Enum as a comma-delimited string containing all set values.
		/// </summary>
		/// <param name="e"></param>
		/// <param name="delimiter"></param>
		/// <returns></returns>
		public static string GetValuesAsString(this Enum e, char delimiter = ',')
		{
			StringBuilder sb = new StringBuilder();

			// For flags, ToString gives "A, B", which becomes "A" and "B" here. Undefined bits
			// appear as digits, match no name and are dropped.
			string[] types = e.ToString().Replace(" ", "").Split(',');

			Type enumType = e.GetType();
			var enumUnderlyingType = Enum.GetUnderlyingType(enumType);

			string[] names = Enum.GetNames(enumType);
			var values = Enum.GetValues(enumType);
			// GetNames and GetValues share one ordering, so index i pairs a name with its value.
			// Output follows that ordering, not the order in ToString.
			for (int i = 0; i < names.Length; i++)
			{
				foreach (string type in types)
				{
					if (type.Equals(names[i]))
					{
						// Writes the underlying number. For example, with A = 1 and C = 4 set, the
						// result is "1,4".
						sb.AppendToken(Convert.ChangeType(values.GetValue(i), enumUnderlyingType).ToString(), delimiter);
						break;
					}
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// If the Enum is tagged with the Flags attribute, then this method will sum an array of comma-delimited strings together that 
		/// represent the Enum's values.
		/// </summary>
		/// <example>If 3 represents the flags A+B, 2 represents the flags B, and 1 represents the flags A, then this method would return 3.</example>
		/// <example>If the flags were defined as following, then the value returned would be 6: None = 0, A = 1, B = 2, C = 4, D = 8, E = 16.</example>
		/// <param name="enumType"></param>
		/// <param name="values"></param>
		/// <param name="delimiter"></param>
		/// <returns>Returns 0 if the value(s) can not be parsed.</returns>
		public static int GetEnumValueFromValueString(Type enumType, string values, char delimiter = ',')
		{
			// Make sure value is valid...
			if (string.IsNullOrWhiteSpace(values))
				return 0;

			// Make sure we have been given the right kind of enum type...			
			var underlyingType = Enum.GetUnderlyingType(enumType);
			if (underlyingType != typeof(int))
			{
				throw new NotSupportedException("Only Enums of type int are supported.");
			}

			int sum = 0;

			string[] parts = values.Split(delimiter);
			foreach (string value in parts)
			{
				// Non-numeric or empty parts throw FormatException. Parts are summed, not OR-ed:
				// "1,2,4" gives 7, and "1,1" gives 2.
				var intValue = Convert.ToInt32(value);

				// Add the value to the sum...
				sum += intValue;
			}

			return sum;
		}

		/// <summary>
        /// Gets an Array of the type from the enum (excluding the NotSet value, if specified to do so).
        /// This is useful for populating lists and drop down controls.
        /// </summary>
        /// <param name="enumType"></param>
        /// <param name="includeNotSetItem"></param>
        /// <returns></returns>
        public static List<object> ToArray(Type enumType, bool includeNotSetItem = true)
        {
            var typeInfo = enumType.GetTypeInfo();
            
            if (!typeInfo.IsEnum)
                throw new ArgumentException("ToArray may only be called on enum types.");

            var names = Enum.GetNames(enumType);
            List<object> values = new List<object>(names.Length);
            foreach (var name in names)
            {
                // The "NotSet" match here is case-sensitive, unlike ToItems, which ignores case.
                if (!name.Equals("NotSet") || includeNotSetItem)
                    values.Add(Enum.Parse(enumType, name));
            }

            return values;
        }

		/// <summary>
		/// Converts the Enum type to a list of EnumItem.
		/// </summary>
		/// <param name="enumType"></param>
		/// <param name="notSetText"></param>
		/// <param name="includeNotSet"></param>
		/// <param name="attrToFilterBy"></param>
		/// <param name="languageCode"></param>
		/// <returns></returns>
		public static IEnumItemList ToItemsNonGeneric(Type enumType, string notSetText = null, bool includeNotSet = true, Type attrToFilterBy = null, string languageCode = null)
		{
			// Lookup by name requires exactly one public method called ToItems. enumType must be
			// an enum, or MakeGenericMethod throws.
			var genMethod = typeof(EnumHelper).GetMethod("ToItems");
			var method = genMethod.MakeGenericMethod(enumType);
			// Arguments must stay in the same order as the ToItems parameters. Exceptions from
			// ToItems arrive wrapped in TargetInvocationException.
			return (IEnumItemList)method.Invoke(null, new object[] { notSetText, includeNotSet, attrToFilterBy, languageCode });
		}
		
		/// <summary>
        /// Converts the Enum type to a list of EnumItem.
        /// </summary>
		/// <typeparam name="T"></typeparam>
        /// <param name="notSetText"></param>
        /// <param name="includeNotSet"></param>
        /// <param name="languageCode"></param>
		/// <param name="attrToFilterBy"></param>
        /// <returns></returns>
        public static EnumItemList<T> ToItems<T>(string notSetText = null, bool includeNotSet = true, Type attrToFilterBy = null, string languageCode = null)
			where T : Enum
		{
			Type enumType = typeof(T);

			// Verify that the Type is indeed an Enum...
			if (!enumType.IsEnum)
			{
				throw new ArgumentException("EnumType must represent an Enum");
			}

			// Create the resultant list...
			var result = new EnumItemList<T>();

			var underlyingType = Enum.GetUnderlyingType(enumType);
			// For byte enums, Value becomes the character with that code rather than the number.
			// For example, 65 becomes "A".
			if (underlyingType == typeof (byte))
				underlyingType = typeof (char);

			// Get the names of each item in the list...
			foreach (var field in enumType.GetFields())
			{
				// GetFields also returns the instance field value__, which holds the underlying
				// value and is not a member.
				if (!field.Name.Equals("value__"))
				{
					// If the attrToFilterBy is not null, then check to see if each item
					// has the specified attribute.  If it does not, skip it...
					if ((attrToFilterBy != null) && (field.GetCustomAttribute(attrToFilterBy) == null))
					{
						continue;
					}

					// Get the original value for this item...
					T ov = (T)Enum.Parse(enumType, field.Name);

					// Get the Value...
					string value = Convert.ChangeType(ov, underlyingType).ToString();

					// Get the Text attribute, substituting it with the
					// "Not Set" alternative if it is "NotSet"...
					string text = field.Name;
					// noCopy stays true only when the text came from a description attribute, and
					// that text is used verbatim. A field name or notSetText gets '_' replaced by
					// ' '.
					bool noCopy = true;
					// The "NotSet" match here ignores case.
					if (text.Equals("NotSet", StringComparison.OrdinalIgnoreCase))
					{
						if (!includeNotSet)
							continue;

						if (notSetText != null)
						{
							text = notSetText;
							noCopy = false;
						}
					}

					// Try looking for an attribute on the enumerator that has the
					// desired text...
					if (noCopy)
					{
                        // A matching localized attribute suppresses the DescriptionAttribute
                        // fallback, even when its text is empty.
                        bool useStandardDescription = true;

						// If a language code was specified, attempt to find a
						// matching description...
						if (!string.IsNullOrWhiteSpace(languageCode))
						{
							IEnumerable<LocalizedDescriptionAttribute> attribs = field.GetCustomAttributes<LocalizedDescriptionAttribute>();
							foreach (LocalizedDescriptionAttribute attrib in attribs)
							{
								if (languageCode.Equals(attrib.LanguageCode))
								{
                                    useStandardDescription = false;
									text = attrib.Description;
									break;
								}
							}
						}

                        // If we have not succeeded, use the standard description attribute...
                        if (useStandardDescription)
                        {
                            DescriptionAttribute attr = field.GetCustomAttribute<DescriptionAttribute>();
                            if (attr != null)
                            {
                                text = attr.Description;
                            }
                            else
                            {
                                // No description, so the field name is used. For example,
                                // Not_Active shows as "Not Active".
                                noCopy = false;
                            }
                        }
					}

					// Beautify the Text attribute...
					if (!noCopy)
						text = text.Replace('_', ' ');

					// Add the result...
					result.Add(new EnumItem<T>(ov, text, value, field.Name));
				}
			}

			// Return the result...
			return result;
		}

		/// <summary>
		/// Selects the items in the EnumItemList based on the specified Enum.
		/// </summary>
		/// <param name="items"></param>
		/// <param name="value"></param>
		public static void SelectItems<T>(List<EnumItem<T>> items, T value) where T : Enum
		{
			foreach(var item in items)
			{
			    var enm = item.OriginalValue;

				// HasFlag makes a zero-valued item always selected, and a composite item selected
				// only when all its bits are set.
				item.IsSelected = value.HasFlag(enm);
			}
		}

		/// <summary>
		/// Gets the Enum value based on the items that have been selected in the EnumItemList.
		/// </summary>
		/// <param name="items"></param>
		/// <returns></returns>
		public static T GetValueFromSelectedItems<T>(List<EnumItem<T>> items) where T : Enum
		{
			int value = 0;
			foreach(var item in items)
			{
				if (item.IsSelected)
				{
					var enm = item.OriginalValue;

					// Add the Enum value to the value...
					value |= Convert.ToInt32(enm);
				}
			}
			// Unboxing an int as T only works when T's underlying type is int. Otherwise it throws
			// InvalidCastException.
			return (T)(object)value;
		}
	}

	/// <summary>
	/// Represents an enum item.
	/// </summary>
	/// <typeparam name="T"></typeparam>
	public class EnumItem<T>
		: BindableCore, IEnumItem
        where T : Enum
	{
		/// <summary>
		/// Initializes a new instance of the EnumItem class.
		/// </summary>
		/// <param name="originalValue"></param>
		/// <param name="text"></param>
		/// <param name="value"></param>
		/// <param name="name"></param>
		public EnumItem(T originalValue, string text, string value, string name)
		{
			// Only Text can change after construction. Value and Name are fixed here.
			this.OriginalValue = originalValue;
			this.Text = text;
			this.Value = value;
			this.Name = name;
		}

		/// <summary>
		/// Gets the original value of the enum that the EnumItem represents.
		/// </summary>
		public T OriginalValue { get; }

		#region IEnumItem 

		private string _text;

		/// <summary>
		/// Gets or sets the Text attribute associated with the enum.
		/// </summary>
		public string Text
		{
			get { return _text; }
			set { SetProperty(ref _text, value); }
		}

		/// <summary>
		/// Gets the Value attribute associated with the enum.
		/// </summary>
		public object Value { get; }

		/// <summary>
		/// Gets the Name attribute associated with the enum.
		/// </summary>
		public string Name { get; }

		#endregion
	}

	/// <summary>
	/// Implements a list of EnumItem.
	/// </summary>
	/// <typeparam name="T"></typeparam>
    public class EnumItemList<T> 
		: List<EnumItem<T>>, IEnumItemList
        where T : Enum
	{
        /// <summary>
        /// Creates a new instance of the EnumItemList class.
        /// </summary>
        internal EnumItemList()
        {            
        }

		/// <summary>
		/// Finds an item that has a value that matches the specified value.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public IEnumItem Find(object value)
		{
		    T enumValue;
		    // A T argument is matched on OriginalValue and an IEnumItem argument on Value.
		    // Anything else returns null.
		    if (value is T)
                enumValue = (T)value;
		    else
		    {
		        var item = value as IEnumItem;
                if (item != null)
                {
                    return this.FirstOrDefault(i => i.Value == item.Value);
                }

                return null;
            }

            foreach (var item in this)
            {
                if (item == null) continue;
                var enm = item;
                if (enm.OriginalValue.Equals(enumValue))
                    return enm;
            }

			return null;
		}

        public object FindValue(object value)
        {
            var enm = value as EnumItem<T>;
            if (enm != null)
                return enm.OriginalValue;

            if (value is T)
                return (T) value;

            // Unrecognised input gives the zero value of T, which looks the same as a real zero
            // member.
            return default(T);
        }

        public IEnumerable<IEnumItem> SortedByText()
        {
            // Uses the default string comparer, and the sort is evaluated lazily on enumeration.
            return this.OrderBy(i => i.Text);
        }
    }
}
