using System;
using System.Collections.Generic;
using System.Linq;
using Couchbase.Lite;
using System.Text;
using Couchbase.Lite.Query;
using DorvaLix.Core;

namespace DorvaLix.Couchbase
{
	public static class Extensions
	{
		public static string GetId(this Result result)
		{
			return result.GetString("id");
		}

		public static DateTimeOffset? GetDateOptional(this IDictionaryObject doc, string propertyName)
		{
			var result = doc.GetString(propertyName);

			if (result == null)
				return null;

			// Text that does not parse is treated the same as a missing key.
			if (DateTimeOffset.TryParse(result, out DateTimeOffset date))
				return date;

			return null;
		}


		public static void SetDate(this MutableDocument doc, string propertyName, DateTimeOffset? date)
		{
			if (date == null)
				doc.SetValue(propertyName, null);
			else
				doc.SetDate(propertyName, date.Value);
		}


		/// <summary>
		/// Missing or blank text throws ArgumentException, while text that is not a GUID makes
		/// Guid.Parse throw a FormatException.
		/// </summary>
		public static Guid GetGuidRequired(this IDictionaryObject doc, string propertyName)
		{
			var value = doc.GetString(propertyName);

			if (string.IsNullOrWhiteSpace(value))
				throw new ArgumentException(propertyName + " is required but a value was not found.");

			return Guid.Parse(value);
		}


		public static Guid? GetGuid(this IDictionaryObject doc, string propertyName)
		{
			var result = doc.GetString(propertyName);

			if (result == null)
				return null;

			if (Guid.TryParse(result, out Guid guid))
				return guid;

			return null;
		}


		public static void SetGuid(this MutableDocument doc, string propertyName, Guid? value)
		{
			if (value == null)
				doc.SetValue(propertyName, null);
			else
				doc.SetString(propertyName, value.ToString());
		}


		public static int? GetIntOptional(this IDictionaryObject doc, string propertyName)
		{
			var result = doc.GetValue(propertyName);

			// Checking the raw value first lets a missing key come back as null instead of
			// whatever GetInt yields.
			if (result == null)
				return null;

			return doc.GetInt(propertyName);
		}


		public static double? GetDoubleOptional(this IDictionaryObject doc, string propertyName)
		{
			var result = doc.GetValue(propertyName);

			if (result == null)
				return null;

			return doc.GetDouble(propertyName);
		}

		/// <summary>
		/// Gets the type and the document ID of linked document, both are nullable.
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="propertyName"></param>
		/// <returns></returns>
		public static (string type, Guid? id) GetDocumentLink(this IDictionaryObject doc, string propertyName)
		{
			var val = doc.GetString(propertyName);
			string type = null;
			Guid? id = null;

			if (!string.IsNullOrWhiteSpace(val))
			{
				var split = val.Split('~');

				// E.g. "Order~<guid>" yields ("Order", guid); text without '~', or with an
				// unparsable second part, yields (null, null), and any parts after the second are
				// ignored.
				if (split.Length > 1 && Guid.TryParse(split[1], out Guid guid))
				{
					type = split[0];
					id = guid;
				}

			}

			return (type, id);
		}


		public static void SetDouble(this MutableDocument doc, string propertyName, double? value)
		{
			if (value == null)
				doc.SetValue(propertyName, null);
			else
				doc.SetDouble(propertyName, value.Value);
		}


		public static void SetIntOptional(this MutableDocument doc, string propertyName, int? value)
		{
			if (value == null)
				doc.SetValue(propertyName, null);
			else
				doc.SetInt(propertyName, value.Value);
		}

		public static void SetPDF(this MutableDocument doc, string propertyName, byte[] value)
		{
			// A null array clears the property; otherwise the bytes are stored as a blob typed
			// application/pdf.
			doc.SetBlob(propertyName, value == null ? null : new Blob("application/pdf", value));
		}

		public static void SetImage(this MutableDocument doc, string propertyName, byte[] value, string contentType = "image/png")
		{
			doc.SetBlob(propertyName, value == null ? null : new Blob(contentType, value));
		}

		public static byte[] GetImage(this MutableDocument doc, string propertyName)
		{
			var image = doc.GetBlob(propertyName);
			// Returns null when no blob is stored under the name.
			return image?.Content;
		}

		public static void SetDocumentLink(this MutableDocument doc, string propertyName, DocumentBase linkedDocument)
		{
			// Writes the linked document's Id, which GetDocumentLink later splits back into type
			// and GUID; a null document writes null.
			doc.SetString(propertyName, linkedDocument?.Id);
		}


		public static void GetList<T>(this IDictionaryObject doc, IList<T> list, string propertyName, DatabaseBase database) where
			T : DocumentBase, new()
		{
			var childArray = doc.GetArray(propertyName);

			if (childArray != null)
			{
				// Items are appended, so existing list entries stay; a missing array leaves the
				// list untouched.
				for (int i = 0; i < childArray.Count; i++)
				{
					var item = new T();
					item.FromDocument(childArray.GetDictionary(i), database);
					list.Add(item);
				}
			}
		}


		public static void GetListOwned<T, O>(this IDictionaryObject doc, IList<T> list, string propertyName, DatabaseBase database, O owner) where
			T : DocumentBaseOwned<O> where
			O : DocumentBase
		{
			var childArray = doc.GetArray(propertyName);

			if (childArray != null)
			{
				// Get the constructor that uses owner.
				var childType = typeof(T);

				// Only a public constructor taking exactly one O is found, so each owned child
				// type must declare one alongside the protected (owner, type) base constructor.
				var constructor = childType.GetConstructor(new[] {typeof(O)});

				if (constructor == null)
					throw new Exception("Constructor with and owner property not found.");


				object[] parms = {owner};

				for (int i = 0; i < childArray.Count; i++)
				{
					// Every child receives the same owner before FromDocument fills it.
					var item = (T) constructor.Invoke(parms);
					item.FromDocument(childArray.GetDictionary(i), database);
					list.Add(item);
				}
			}
		}


		public static void SetList<T>(this MutableDocument doc, string propertyName, IList<T> list) where T : DocumentBase
		{
			var childArray = new MutableArrayObject();

			if (list != null)
			{
				foreach (var item in list)
				{
					var childDoc = new MutableDictionaryObject();
					var itemDoc = item.ToDocument();

					// Each child's top-level keys are copied into a nested dictionary, so children
					// are embedded rather than saved as separate documents.
					foreach (var key in itemDoc.Keys)
						childDoc.SetValue(key, itemDoc.GetValue(key));

					childArray.AddDictionary(childDoc);
				}
			}

			// A null list still writes an empty array, clearing any previous children.
			doc.SetArray(propertyName, childArray);
		}

		/// <summary>
		/// Turns a GUID into a string with underscores instead of hyphens.
		/// (Channel names cannot include dots, hyphens, or spaces.)
		/// </summary>
		/// <param name="guid"></param>
		/// <returns></returns>
		public static string ToChannel(this Guid guid)
		{
			// E.g. "1a2b…-…" becomes "1a2b…_…", since channel names cannot contain hyphens.
			return guid.ToString().Replace('-', '_');
		}


		public static void SetChannels(this MutableDocument doc, params string[] channels)
		{
			// A null array leaves any stored channels as they are.
			if (channels != null)
				doc.SetArray("channels", new MutableArrayObject(channels));
		}

		public static string ToWhereClause(this string value, char quoteChar = '\'')
		{
			// Blank input gives an empty string rather than a quoted empty value.
			if (string.IsNullOrWhiteSpace(value))
				return string.Empty;

			StringBuilder buffer = new StringBuilder(value.Length + 10);

			foreach (var ch in value)
			{
				// Most likely will fail because of single quote.
				if (ch == quoteChar)
					buffer.Append($"\\{quoteChar}");
				else if (ch == '\\')
					buffer.Append("\\\\");
				else
					buffer.Append(ch);
			}

			// The whole escaped result is lowercased, e.g. "O'Neil" becomes "o\'neil".
			return buffer.ToString().ToLower();
		}
	}
}
