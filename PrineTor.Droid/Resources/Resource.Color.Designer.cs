#pragma warning disable 1591

namespace PrineTor.Droid {
	
	
	/// <summary>
	///  Application and Library resources
	/// </summary>
	public partial class Resource {
		
		public partial class Color {
			
			static Color() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Color() {
			}
		}
	}
}
#pragma warning restore 1591
