/*
 * Declares a type editor that adds no members, so all of its behavior comes from its base class.
 */
namespace nsoftware.SecureBlackbox {
    using System.ComponentModel.Design;
    using System.ComponentModel.Design.Serialization;
    using System.Runtime.InteropServices;

	/// <summary>
	/// ComVisible(false) keeps this type hidden from COM clients.
	/// </summary>
	[ComVisible(false)]
	public class AboutOfficeQuickSignerTypeEditor : Core.TypeEditorBase {
		public AboutOfficeQuickSignerTypeEditor() {
		}
    }
}
