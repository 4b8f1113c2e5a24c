/*
 * Keeps lookup caches for groups, countries, states, cities and business types, all backed by one
 * database handle, plus one shared StringBuilder. Each cache is a Guid-keyed dictionary. On the
 * first request for a key it loads the entry through its subclass's GetItem and keeps it, so later
 * requests on the same Cache instance skip the database. With a null database every loader returns
 * null, and that null is stored like any other result.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace Elravan.API.Data
{
	public class Cache
	{
		public Cache(IDatabaseEBook database)
		{
			Database = database;

			Groups = new GroupCache(database);
			Countries = new CountryCache(database);
			States = new StateCache(database);
			Cities = new CityCache(database);
			BusinessTypes = new BusinessTypeCache(database);
		}

		/// <summary>
		/// One buffer with an initial capacity of 1024 is shared by every user of this Cache.
		/// Callers clear it before they build into it, so it holds only one caller's text at a
		/// time.
		/// </summary>
		public StringBuilder Builder { get; } = new StringBuilder(1024);
		public IDatabaseEBook Database { get; }
		public GroupCache Groups { get; }
		public CountryCache Countries { get; }
		public StateCache States { get; }
		public CityCache Cities { get; }
		public BusinessTypeCache BusinessTypes { get; }
	}

	public abstract class CacheList<T> : Dictionary<Guid, T> where T : IDataObject
	{
		protected CacheList(IDatabaseEBook database)
		{
			Database = database;
		}

		protected IDatabaseEBook Database { get; }

		/// <summary>
		/// A null key returns default and never touches the dictionary. A hit returns the stored
		/// value. A miss awaits GetItem and adds the result, even when it is null, so later calls
		/// for that key get the stored null instead of querying again.
		/// </summary>
		public async ValueTask<T> GetAsync(Guid? key)
		{
			if (key == null)
				return default;

			if (ContainsKey(key.Value))
				return this[key.Value];

			var item = await GetItem(key.Value).ConfigureAwait(false);
			Add(key.Value, item);
			return item;
		}

		/// <summary>
		/// Subclasses load one item by key. The shown ones return null when Database is null, and
		/// otherwise forward to the matching database getter.
		/// </summary>
		protected abstract Task<T> GetItem(Guid key);
	}

	public class GroupCache : CacheList<IDirectoryGroup>
	{
		public GroupCache(IDatabaseEBook owner) : base(owner)
		{
		}

		protected override async Task<IDirectoryGroup> GetItem(Guid key)
		{
			if (Database == null)
				return null;

			return await Database.GetGroupAsync(key).ConfigureAwait(false);
		}
	}

	public class CountryCache : CacheList<ICountry>
	{
		public CountryCache(IDatabaseEBook owner) : base(owner)
		{
		}

		protected override async Task<ICountry> GetItem(Guid key)
		{
			if (Database == null)
				return null;

			return await Database.GetCountryAsync(key).ConfigureAwait(false);
		}
	}

	public class StateCache : CacheList<IState>
	{
		public StateCache(IDatabaseEBook owner) : base(owner)
		{
		}

		protected override async Task<IState> GetItem(Guid key)
		{
			if (Database == null)
				return null;

			return await Database.GetStateAsync(key).ConfigureAwait(false);
		}
	}

	public class CityCache : CacheList<ICity>
	{
		public CityCache(IDatabaseEBook owner) : base(owner)
		{
		}

		protected override async Task<ICity> GetItem(Guid key)
		{
			if (Database == null)
				return null;

			// The second argument of GetCityAsync is passed as null here, as SetCoordinates also
			// does.
			return await Database.GetCityAsync(key, null).ConfigureAwait(false);
		}
	}

	public class BusinessTypeCache : CacheList<IBusinessType>
	{
		public BusinessTypeCache(IDatabaseEBook owner) : base(owner)
		{
		}

		protected override async Task<IBusinessType> GetItem(Guid key)
		{
			if (Database == null)
				return null;

			return await Database.GetBusinessTypeAsync(key).ConfigureAwait(false);
		}
	}
}
