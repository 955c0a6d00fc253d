using Core;
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox
{
/// <summary>
/// Editor that shows product information.
/// </summary>
#pragma warning disable 1591
[ComVisible(false)]
public class AboutKMIPClientTypeEditor : TypeEditorBase
{
	/// <summary>
	/// The editor adds nothing beyond what TypeEditorBase provides.
	/// </summary>
	public AboutKMIPClientTypeEditor() : base() { }
}
#pragma warning restore 1591
}
