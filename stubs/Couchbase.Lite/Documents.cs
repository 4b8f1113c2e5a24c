// Stand-in for Couchbase Lite 2.x (.NET): documents, dictionaries, arrays and blobs, with only the
// members the DorvaLix/Elravan code calls. Values are held as described in Values.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Couchbase.Lite
{
	public interface IDictionaryObject
	{
		int Count { get; }
		ICollection<string> Keys { get; }
		bool Contains(string key);
		object GetValue(string key);
		string GetString(string key);
		int GetInt(string key);
		bool GetBoolean(string key);
		double GetDouble(string key);
		float GetFloat(string key);
		DateTimeOffset GetDate(string key);
		Blob GetBlob(string key);
		ArrayObject GetArray(string key);
		DictionaryObject GetDictionary(string key);
	}

	public class DictionaryObject : IDictionaryObject
	{
		internal Dictionary<string, object> Data;

		internal DictionaryObject(Dictionary<string, object> data)
		{
			Data = data ?? new Dictionary<string, object>();
		}

		protected virtual bool IsMutable => false;

		private object Raw(string key) => key != null && Data.TryGetValue(key, out var v) ? v : null;

		public int Count => Data.Count;
		public ICollection<string> Keys => Data.Keys.ToList();
		public bool Contains(string key) => key != null && Data.ContainsKey(key);
		public object GetValue(string key) => Values.Wrap(Raw(key), IsMutable);
		public string GetString(string key) => Values.ToStr(Raw(key));
		public int GetInt(string key) => (int)Values.ToLong(Raw(key));
		public bool GetBoolean(string key) => Values.ToBool(Raw(key));
		public double GetDouble(string key) => Values.ToDouble(Raw(key));
		public float GetFloat(string key) => (float)Values.ToDouble(Raw(key));
		public DateTimeOffset GetDate(string key) => Values.ToDate(Raw(key));
		public Blob GetBlob(string key) => Raw(key) as Blob;
		public ArrayObject GetArray(string key) => Values.Wrap(Raw(key) as List<object>, IsMutable) as ArrayObject;
		public DictionaryObject GetDictionary(string key) => Values.Wrap(Raw(key) as Dictionary<string, object>, IsMutable) as DictionaryObject;
	}

	public class MutableDictionaryObject : DictionaryObject
	{
		public MutableDictionaryObject() : base(null)
		{
		}

		internal MutableDictionaryObject(Dictionary<string, object> data) : base(data)
		{
		}

		protected override bool IsMutable => true;

		public MutableDictionaryObject SetValue(string key, object value)
		{
			Data[key] = Values.Normalize(value);
			return this;
		}
	}

	public class Document : DictionaryObject, IDisposable
	{
		internal Document(string id, Dictionary<string, object> data) : base(data)
		{
			Id = id;
		}

		public string Id { get; }

		public MutableDocument ToMutable() => new MutableDocument(Id, (Dictionary<string, object>)Values.Normalize(Data));

		/// <summary>
		/// Disposing does nothing in this stub; in Couchbase Lite it releases the document's native
		/// resources.
		/// </summary>
		public void Dispose()
		{
		}
	}

	public sealed class MutableDocument : Document
	{
		public MutableDocument() : this(Guid.NewGuid().ToString())
		{
		}

		public MutableDocument(string id) : base(id ?? Guid.NewGuid().ToString(), null)
		{
		}

		internal MutableDocument(string id, Dictionary<string, object> data) : base(id, data)
		{
		}

		protected override bool IsMutable => true;

		public new MutableArrayObject GetArray(string key) => (MutableArrayObject)base.GetArray(key);

		public MutableDocument SetValue(string key, object value)
		{
			Data[key] = Values.Normalize(value);
			return this;
		}

		public MutableDocument SetString(string key, string value) => SetValue(key, value);
		public MutableDocument SetInt(string key, int value) => SetValue(key, value);
		public MutableDocument SetBoolean(string key, bool value) => SetValue(key, value);
		public MutableDocument SetDouble(string key, double value) => SetValue(key, value);
		public MutableDocument SetFloat(string key, float value) => SetValue(key, value);
		public MutableDocument SetDate(string key, DateTimeOffset value) => SetValue(key, value);
		public MutableDocument SetBlob(string key, Blob value) => SetValue(key, value);
		public MutableDocument SetArray(string key, ArrayObject value) => SetValue(key, value);

		public MutableDocument Remove(string key)
		{
			Data.Remove(key);
			return this;
		}
	}

	public class ArrayObject : IEnumerable<object>
	{
		internal List<object> Data;

		internal ArrayObject(List<object> data)
		{
			Data = data ?? new List<object>();
		}

		protected virtual bool IsMutable => false;

		public int Count => Data.Count;
		public string GetString(int index) => Values.ToStr(Data[index]);
		public DictionaryObject GetDictionary(int index) => Values.Wrap(Data[index] as Dictionary<string, object>, IsMutable) as DictionaryObject;

		public IEnumerator<object> GetEnumerator() => Data.Select(v => Values.Wrap(v, IsMutable)).ToList().GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	public sealed class MutableArrayObject : ArrayObject
	{
		public MutableArrayObject() : base(null)
		{
		}

		public MutableArrayObject(IList array) : base((List<object>)Values.Normalize(array ?? new List<object>()))
		{
		}

		internal MutableArrayObject(List<object> data) : base(data)
		{
		}

		protected override bool IsMutable => true;

		public MutableArrayObject AddString(string value)
		{
			Data.Add(value);
			return this;
		}

		public MutableArrayObject AddDictionary(DictionaryObject value)
		{
			Data.Add(Values.Normalize(value));
			return this;
		}
	}

	public sealed class Blob
	{
		public Blob(string contentType, byte[] content)
		{
			ContentType = contentType;
			Content = content;
		}

		public string ContentType { get; }
		public byte[] Content { get; }
	}
}
