#pragma warning disable 1591

namespace ixvaTec.Droid {
	
	
	/// <summary>
	///  Fake resource class to appease IntelliSense parsers
	///  Xamarin.Android generates the actual types that are included in your app package.
	/// </summary>
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.0.99")]
	public partial class Resource {
		
		static Resource() {
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		private Resource() {
		}
		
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
