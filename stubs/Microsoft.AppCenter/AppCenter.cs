// Stand-in for the Microsoft.AppCenter packages (Analytics, Crashes): the app only names these namespaces in its usings and calls nothing in them.
namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
    }
}

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
    }
}
