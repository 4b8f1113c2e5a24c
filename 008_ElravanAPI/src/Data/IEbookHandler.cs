/*
 * Contract for creating e-book output at a path for one volume.
 */
namespace Elravan.API.Data
{
    public interface IEbookHandler
    {
        void Create(string pathName, string volume);
    }
}
