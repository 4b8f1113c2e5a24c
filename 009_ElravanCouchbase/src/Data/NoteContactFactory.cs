/*
 * Closes the generic note/contact factory over the Couchbase Note and Contact types.
 */
using Elravan.API.Data;

namespace Elravan.Couchbase.Data
{
    public class NoteContactFactory : NoteContactFactory<Note, Contact>
    {
        public NoteContactFactory() { }
    }
}
