using System.Threading.Tasks;

namespace DorvaLix.Core.ViewModels
{
    /// <summary>
    /// IViewNavigator interface specifies methods that are to be
    /// implemented by ViewNavigator classes.
    /// </summary>
    public interface IViewNavigator
    {
        /// <summary>
		/// NavigateTo method
		/// </summary>
		/// <param name="view"></param>
		/// <param name="singleton"></param>
		/// <returns></returns>
		Task<T> NavigateTo<T>(
            T view = default( T ),
            bool singleton  = false );
    }
}
