#pragma warning disable 1591

[assembly: global::Android.Runtime.ResourceDesignerAttribute("PrineTor.Droid.Resource", IsApplication=true)]

namespace PrineTor.Droid
{

	/// <summary>
	/// Enumeration classes are not used in this version of Resource.Designer.cs.
	/// The newer version of Resource.Designer.cs contains enumeration classes and should
	/// be used in projects that are using newer versions of Xamarin.Android.
	/// Update the Xamarin.Android.Build.Tasks NuGet package to get the newer version.
	/// </summary>
	public partial class Resource
	{
		static Resource()
		{
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
	}
}
