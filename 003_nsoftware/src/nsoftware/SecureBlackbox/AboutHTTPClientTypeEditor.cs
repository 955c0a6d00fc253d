using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox {
using Core = Core;

  /// <summary>
	/// Provides design-time information about the HTTPClient control.
	/// </summary>
	[ComVisible(false)]
	public class AboutHTTPClientTypeEditor : Core.TypeEditorBase {}
}
