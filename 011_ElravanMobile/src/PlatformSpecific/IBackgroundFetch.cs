/*
 * Platform contract for registering periodic background fetch, plus its outcome statuses.
 */
namespace Elravan.Mobile.PlatformSpecific
{
	public enum BackgroundFetchStatuses
	{
		NoData,
		HasData,
		Error
	}

	public interface IBackgroundFetch
	{
		double RefreshInterval { get; set; }

		void Register();
		void Unregister();

	}
}
