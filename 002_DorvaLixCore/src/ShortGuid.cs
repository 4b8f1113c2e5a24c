using System;
using System.IO;
using System.Linq;
using System.Text;

namespace DorvaLix.Core
{
	/// <summary>
	/// A Guid held alongside its 22-character URL-friendly Base64 text. Both fields are kept in
	/// sync by every setter and constructor.
	/// </summary>
	public struct ShortGuid
	{
		private Guid _guid;
		private string _value;

		/// <summary>
		/// Initialize the ShortId class with a string value
		/// </summary>
		public ShortGuid(string value)
		{
			_value = value;
			_guid = Decode(value);
		}

		/// <summary>
		/// Initialize the ShortId class with a Guid
		/// </summary>
		public ShortGuid(Guid guid)
		{
			_value = Encode(guid);
			_guid = guid;
		}

		/// <summary>
		/// Creates the equivalent of a Default Guid
		/// </summary>
		public static ShortGuid NewGuid()
		{
			return new ShortGuid(Guid.NewGuid());
		}
		#region Properties

		/// <summary>
		/// Gets or sets the underlying Guid
		/// </summary>
		public Guid Guid
		{
			get { return _guid; }
			set
			{
				if (value != _guid)
				{
					_guid = value;
					_value = Encode(value);
				}
			}
		}

		public string Value
		{
			get { return _value; }
			set
			{
				if (value != _value)
				{
					_value = value;
					_guid = Decode(value);
				}
			}
		}
		#endregion
		#region Overrides

		public override string ToString()
		{
			return _value;
		}

		public override bool Equals(object obj)
		{
			// Comparison uses the Guid, so two text forms that decode to the same Guid are equal.
			// A string that is not valid Base64 makes Equals throw.
			if (obj is ShortGuid)
				return _guid.Equals(((ShortGuid)obj)._guid);
			if (obj is Guid)
				return _guid.Equals((Guid)obj);
			if (obj is string value)
				return _guid.Equals(((ShortGuid)value)._guid);
			return false;
		}

		public override int GetHashCode()
		{
			return _guid.GetHashCode();
		}
		#endregion
		#region Static Members

		/// <summary>
		/// Encodes the specified string
		/// </summary>
		/// <param name="value">Guid encoded as a string</param>
		public static string Encode(string value)
		{
			var guid = new Guid(value);
			return Encode(guid);
		}

		/// <summary>
		/// Encodes the specified Guid
		/// </summary>
		/// <param name="guid">Guid value</param>
		/// <returns></returns>
		public static string Encode(Guid guid)
		{
			var encoded = Convert.ToBase64String(guid.ToByteArray());
			encoded = encoded.Replace("/", "_").Replace("+", "-");
			// Sixteen bytes encode to 24 Base64 characters whose last two are always "==" padding,
			// so trimming to 22 loses nothing. "/" and "+" are swapped out so the text is safe in
			// URLs and file names.
			return encoded.Substring(0, 22);
		}

		/// <summary>
		/// Decodes the string into a Guid
		/// </summary>
		/// <param name="value">Encoded Guid (not a true guid)</param>
		/// <returns>Guid</returns>
		public static Guid Decode(string value)
		{
			// This reverses the Encode substitutions and restores the padding. The input must be
			// exactly the 22-character form, or FromBase64String or the Guid constructor throws.
			value = value.Replace("_", "/").Replace("-", "+");
			var buffer = Convert.FromBase64String(value + "==");
			return new Guid(buffer);
		}
		#endregion
		#region Operators

		public static bool operator ==(ShortGuid x, ShortGuid y)
		{
			return x._guid == y._guid;
		}

		public static bool operator !=(ShortGuid x, ShortGuid y)
		{
			return !(x == y);
		}

		public static implicit operator string(ShortGuid shortGuid)
		{
			return shortGuid._value;
		}

		public static implicit operator Guid(ShortGuid shortGuid)
		{
			return shortGuid._guid;
		}

		public static implicit operator ShortGuid(string shortGuid)
		{
			return new ShortGuid(shortGuid);
		}

		public static implicit operator ShortGuid(Guid guid)
		{
			return new ShortGuid(guid);
		}
		#endregion

		/// <summary>
		/// Builds a unique folder path under the parent folder from the encoded guid.
		/// </summary>
		/// <param name="parentFolder"></param>
		/// <returns></returns>
		public string ConvertToFolderName(string parentFolder)
		{
			// The empty Guid is rejected, so every folder name comes from a real generated value.
			if (Guid == Guid.Empty)
				throw new NotSupportedException("Empty guid is not supported.");
			// == Encode Folder Name == //
			var folderName = ToString();
			var folder = new StringBuilder(parentFolder);
			if ((folder.Length == 0) ||
				(folder[folder.Length - 1] != Path.DirectorySeparatorChar))
				folder.Append(Path.DirectorySeparatorChar);
			var invalidCharacters = Path.GetInvalidPathChars();
			foreach (var c in folderName)
				if (!invalidCharacters.Contains(c))
					folder.Append(c);
			// We ideally should never get a repeat, but handle the repeat anyway
			var attempts = 0;
			// On a collision, digits are appended (1, then 12, then 123, and so on), because the
			// appended text accumulates instead of being replaced.
			while (Directory.Exists(folder.ToString()))
				folder.Append((++attempts).ToString());
			return folder.ToString();
		}
	}
}
