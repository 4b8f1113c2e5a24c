// Stand-in for App Center Analytics: the service type AppCenter.Start is given.
namespace Microsoft.AppCenter.Analytics
{
    public class Analytics
    {
    }
}
