/*
 * Protected-constructor base for clients of the "notes" controller; it defines no actions itself.
 */
using DorvaLix.CMS.API;
using System.Net.Http;

namespace Elravan.API.ServiceLayer
{
    public class NotesContactsHttpClient : ApiHttpClient
    {
        protected NotesContactsHttpClient(string endpoint, HttpClient client = null) : base(endpoint, "notes", client)
        {
        }
    }
}
