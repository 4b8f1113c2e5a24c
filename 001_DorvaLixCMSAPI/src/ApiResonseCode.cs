/*
 * Response status codes for API calls; NotSet is 0, so an unassigned value reads as NotSet.
 */
using System.Net.Http;

using Newtonsoft.Json;

using DorvaLix.CMS.API.Data;

namespace DorvaLix.CMS.API
{
	public enum ApiResonseCode
	{
		NotSet = 0,
		OK = 1,
		Error = 2,
		AuthFailure = 3,
		NoOp = 4
	}
}
