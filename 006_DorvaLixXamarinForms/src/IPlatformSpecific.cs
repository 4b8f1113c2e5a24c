/*
 * Declares one platform hook that returns a path name, optionally a private one.
 */
namespace DorvaLix.Xamarin.Forms
{
    public interface IPlatformSpecific
    {
        string GetPathName(bool isPrivate = false);
    }
}
