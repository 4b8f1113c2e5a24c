/*
 * Declares the data-access contract the document layer queries. It covers geography lookups that
 * narrow from country to state to city, listings fetched per group and optionally per city, and
 * airports, business types, filler ads and postal codes. Most lookups are asynchronous, and
 * several take an optional Cache that defaults to null. The last two members tie a
 * DocumentSearchOptions to a Document.
 */
using Elravan.API.Data;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Elravan.Document.Database
{
	/// <summary>
	/// This is the scope argument for the overload of GetStatesAsync that searches by state name or
	/// abbreviation.
	/// </summary>
	public enum InternationalFlag
	{
		Domestic,
		International,
		All
	}

	public interface IDocumentDatabase : IDatabaseEBook
	{
		IConfig Config { get; }

		Dictionary<string, string> GetCemeteryLegend(IDirectoryGroup group);
		IEnumerable<IDirectoryTextEntry> GetDirectoryTextEntries(Guid directoryGuid);
		Task<IEnumerable<ICountry>> GetCountriesAsync(string countryName);
		Task<IEnumerable<ICountry>> GetCountriesWithListingsAsync();
		/// <summary>
		/// One overload lists the states of a country by Guid; the other searches by name or
		/// abbreviation within an InternationalFlag scope.
		/// </summary>
		Task<IEnumerable<IState>> GetStatesAsync(Guid countryGuid, Cache cache = null);
		Task<IEnumerable<IState>> GetStatesAsync(InternationalFlag flag, string stateNameOrAbbr, Cache cache = null);
		Task<IEnumerable<ICity>> GetCitiesAsync(Guid countryGuid, Guid? stateGuid = null, Cache cache = null);
		Task<IEnumerable<ICity>> GetCitiesAsync(string cityName, Cache cache = null, IState[] states = null);
		Task<IEnumerable<ICity>> GetCitiesByAreaCodeAsync(string areaCode, Cache cache = null);
		Task<IEnumerable<ICity>> GetCitiesByZipCodeAsync(string zipCode, Cache cache = null);
		Task<bool> SaveListingAsync(IDirectory listing);
		Task<IEnumerable<IDirectory>> GetListingsAsync(Guid groupGuid, Guid? cityGuid = null, bool includeFillers = true);
		Task<IAirport> GetAirportAsync(Guid? rowId);
		Task<IEnumerable<NumberedAirport>> GetAirportsAsync();
		Task<IEnumerable<IBusinessType>> GetBusinessTypesAsync(string businessTypeName, bool buyersGuidOnly = true);
		IFillerAd[] GetFillers(AdWidths width, float height);
		IZipCode GetZipCode(string postalCode);

		Task<List<IDirectory>> GetDocumentListingsAsync(DocumentSearchOptions options, Document document);
		Task<bool> PopulateDocumentFromSearchAsync(DocumentSearchOptions options, Document document);
	}
}
