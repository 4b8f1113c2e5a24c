using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
namespace DorvaLix.Core
{
	/// <summary>
	/// Extension helpers for non-generic lists and collections: joining items into delimited text
	/// and exporting objects as CSV.
	/// </summary>
	public static class List
	{
		#region Collections
		public static void AddIfNotExists(this IList list, object item)
		{
			if (item == null)
				return;

			if (!list.Contains(item))
				list.Add(item);
		}

		/// <summary>
		/// Creates a delimited string of items in an IList.
		/// </summary>
		/// <param name="list">
		/// Source list from which to create string
		/// </param>
		/// <param name="delimiter">
		/// Single character to delimit list entries.
		/// </param>
		/// <returns>Delimited string</returns>
		public static string ToStringDelimited(this IList list, char delimiter = ',')
		{
			var sb = new StringBuilder();
			// Items whose ToString is null or empty are skipped, so no doubled delimiter is
			// written; a null item throws.
			foreach (var ListItem in list)
				sb.AppendToken(ListItem.ToString(), delimiter);
			return sb.ToString();
		}

		/// <summary>
		/// Creates a delimited string of items in an IList.
		/// </summary>
		/// <param name="list">
		/// Source list from which to create string
		/// </param>
		/// <param name="delimiter">
		/// Pattern to use to set off each entry.
		/// </param>
		/// <returns>Delimited string</returns>
		public static string ToStringDelimited(this IList list, string delimiter)
		{
			var sb = new StringBuilder();
			foreach (var ListItem in list)
				sb.AppendToken(ListItem.ToString(), delimiter);
			return sb.ToString();
		}

		/// <summary>
		/// Creates a delimited string of items in an ICollection.
		/// </summary>
		/// <param name="list">
		/// Source list from which to create string
		/// </param>
		/// <param name="delimiter">
		/// Single character to delimit list entries.
		/// </param>
		/// <returns>Delimited string</returns>
		public static string ToStringDelimited(this ICollection list, char delimiter = ',')
		{
			var sb = new StringBuilder();
			foreach (var ListItem in list)
				sb.AppendToken(ListItem.ToString(), delimiter);
			return sb.ToString();
		}

		/// <summary>
		/// Creates a delimited string of items in an ICollection.
		/// </summary>
		/// <param name="list">
		/// Source list to be converted.
		/// </param>
		/// <param name="delimiter">
		/// Pattern to use to set off each entry.
		/// </param>
		/// <returns>Delimited string</returns>
		public static string ToStringDelimited(this ICollection list, string delimiter)
		{
			var sb = new StringBuilder();
			foreach (var ListItem in list)
				sb.AppendToken(ListItem.ToString(), delimiter);
			return sb.ToString();
		}

		/// <summary>
		/// The first item's runtime type fixes the columns for every row, so items of other types
		/// must share those properties. An empty collection returns an empty stream.
		/// </summary>
		public static MemoryStream ExportCSV(this ICollection list, Type[] attributesToCheckFor = null)
		{
			var stream = new MemoryStream();
			List<PropertyInfo> properties = null;
			var sw = new StreamWriter(stream);
			foreach (object item in list)
			{
				if (properties == null)
				{
					properties = item.GetType().GetProperties(attributesToCheckFor,
						BindingFlags.Instance | BindingFlags.Public);

					if (attributesToCheckFor != null)
					{
						// If there are any sortable attribute types passed in,
						// check properties to see if we need to sort them
						var sortableType = typeof(ExportableOrderedAttribute);
						Type sortedAttrType = null;
						foreach (var attr in attributesToCheckFor)
							if ((attr == sortableType) ||
								(attr.GetTypeInfo().IsSubclassOf(sortableType)))
							{
								sortedAttrType = attr;
								break;
							}

						// Only the first sortable attribute type in the array is used to order
						// columns; a property lacking it throws during sorting.
						if (sortedAttrType != null)
						{
#pragma warning disable IDE0039 // Use local function
							Func<PropertyInfo, int> sortFunction =
								p => ((ExportableOrderedAttribute)p.GetCustomAttribute(sortedAttrType, true)).ExportOrder;
#pragma warning restore IDE0039 // Use local function
							properties = properties.OrderBy(sortFunction).ToList();
						}
					}

					for (var i = 0; i < properties.Count; i++)
					{
						var outputHeader = properties[i].Name;

						// If ExportAs is set in the attribute, use that
						var attr = properties[i].GetCustomAttribute<ExportableAttribute>();
						if (!string.IsNullOrWhiteSpace(attr?.ExportAs))
							outputHeader = attr.ExportAs;
						// Header text is always quoted, with embedded quotes doubled per CSV
						// rules, e.g. a"b becomes "a""b".
						sw.Write((i == 0 ? "" : ",") + "\"" + outputHeader.Replace("\"", "\"\"") + "\"");
					}

					sw.WriteLine();
				}
				foreach (var pi in properties)
				{
					// The first column is matched by property equality rather than by index, so
					// only the first property skips the leading comma.
					if (!pi.Equals(properties[0]))
						sw.Write(',');
					var output = string.Empty;
					var value = pi.GetValue(item);
					if (value != null)
						output = value.ToString();
					// Values that parse as numbers are written unquoted. Text such as "007"
					// becomes 7, and the parse uses the current culture.
					if (double.TryParse(output, out var tempDouble))
						sw.Write(tempDouble.ToString(CultureInfo.InvariantCulture));
					else
						sw.Write("\"" + output.Replace("\"", "\"\"") + "\"");
				}
				sw.WriteLine();
			}
			sw.Flush();
			// The stream is rewound so that callers can read from the start. The writer is not
			// disposed, because disposing it would close the returned stream.
			if (stream.Length > 0)
				stream.Position = 0;
			return stream;
		}
		#endregion
	}
}
