/*
 * Updates the Android resource ID values once, when Resource is first used.
 */
using System.CodeDom.Compiler;

namespace BrineRex.Droid {
	public partial class Resource {
		/// <summary>
		/// The static constructor runs before the first access to any Resource member.
		/// </summary>
		static Resource () {
			Android.Runtime.ResourceIdManager.UpdateIdValues ();
		}
	}
}
