#pragma warning disable 1591

namespace BrineRex.Droid {
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "13.2.2.120")]
	public partial class Resource {
		public partial class Drawable {
			// aapt resource value: 0x7F080000
			public const int check_mark = 2131230720;
			// aapt resource value: 0x7F080001
			public const int logo = 2131230721;
			// aapt resource value: 0x7F080002
			public const int qr_code = 2131230722;
			// aapt resource value: 0x7F080003
			public const int question_circle = 2131230723;
			// aapt resource value: 0x7F080004
			public const int shopping_cart = 2131230724;
			static Drawable() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			private Drawable() {
			}
		}
		public partial class Id {
			// aapt resource value: 0x7F0A0000
			public const int HpCFDAmountText = 2131361792;
			// aapt resource value: 0x7F0A0001
			public const int HpCFDCompanyText = 2131361793;
			// aapt resource value: 0x7F0A0002
			public const int HpCFDImage = 2131361794;
			// aapt resource value: 0x7F0A0003
			public const int HpCFDNameText = 2131361795;
			static Id() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			private Id() {
			}
		}
		public partial class Layout {
			// aapt resource value: 0x7F0C0000
			public const int FlykiosDisplayPalette = 2131492864;
			// aapt resource value: 0x7F0C0001
			public const int HpDisplayPalette = 2131492865;
			static Layout() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			private Layout() {
			}
		}
		public partial class Style {
			static Style() {
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			private Style() {
			}
		}
	}
}
#pragma warning restore 1591
