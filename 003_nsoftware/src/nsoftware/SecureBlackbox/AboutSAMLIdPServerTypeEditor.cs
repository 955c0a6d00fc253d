using System.Runtime.InteropServices;
using Core;

namespace nsoftware.SecureBlackbox
{
    /// <summary>
    /// The AboutSAMLIdPServerTypeEditor type editor.
    /// </summary>
    [ComVisible(false)]
    public class AboutSAMLIdPServerTypeEditor : TypeEditorBase
    {

    }

}
