// Stand-in for Mono.Android (Xamarin.Android), namespace Android.Runtime: what the generated Resource.Designer.cs files use.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ResourceDesignerAttribute : Attribute
    {
        public ResourceDesignerAttribute(string fullName)
        {
        }

        public bool IsApplication { get; set; }
    }

    public static class ResourceIdManager
    {
        // Every resource class lives in the start's one assembly: there are no library resource ids to bring up to date.
        public static void UpdateIdValues()
        {
        }
    }
}
