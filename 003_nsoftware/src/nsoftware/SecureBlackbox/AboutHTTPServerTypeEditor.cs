/*
 * A COM-hidden type editor whose constructor only calls TypeEditorBase's and adds no members.
 */
using Core;

namespace nsoftware.SecureBlackbox {
	[global::System.Runtime.InteropServices.ComVisible(false)]
	public class AboutHTTPServerTypeEditor : TypeEditorBase
	{
		public AboutHTTPServerTypeEditor() : base() { }
	}
}
