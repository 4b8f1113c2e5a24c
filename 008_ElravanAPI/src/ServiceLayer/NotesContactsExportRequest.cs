/*
 * Export request that adds nothing to RequestBase beyond its Volume and Version fields.
 */
namespace Elravan.API.ServiceLayer
{
    public class NotesContactsExportRequest : RequestBase
    {
    }
}
