// Stand-in for Xamarin.Forms' platform-specifics namespaces: the app names them and uses none of their members.
namespace Xamarin.Forms.PlatformConfiguration
{
    public sealed class Android { }
}

namespace Xamarin.Forms.PlatformConfiguration.AndroidSpecific
{
    public enum WindowSoftInputModeAdjust { Pan, Resize, Unspecified }
}

namespace Xamarin.Forms.PlatformConfiguration.iOSSpecific
{
    public enum UIStatusBarAnimation { None, Slide, Fade }
}
