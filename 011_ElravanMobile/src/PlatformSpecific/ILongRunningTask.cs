/*
 * Platform contract bracketing long-running work: Begin takes a title, End closes it.
 */
namespace Elravan.Mobile.PlatformSpecific
{
	public interface ILongRunningTask
	{
		void Begin(string title);
		void End();
	}
}
