/*
 * Plain holder pairing an airport with its state, country and a number.
 */
using DorvaLix.Core;
using Newtonsoft.Json;

namespace Elravan.API.Data
{
	public class NumberedAirport
	{
		public IState State { get; set; }
		public ICountry Country { get; set; }
		public IAirport Airport { get; set; }
		public int Number { get; set; }
	}
}
