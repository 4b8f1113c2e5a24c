// Stand-in for App Center Crashes: the service type AppCenter.Start is given.
namespace Microsoft.AppCenter.Crashes
{
    public class Crashes
    {
    }
}
