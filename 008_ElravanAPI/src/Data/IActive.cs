/*
 * Contract for objects with an active state that can be read and set.
 */
namespace Elravan.API.Data
{
    public interface IActive
    {
        bool IsActive { get; set; }
    }
}
