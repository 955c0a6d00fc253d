using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using nsoftware.SecureBlackbox;
using Core;

namespace nsoftware.SecureBlackbox
{
    /// <summary>
    /// Kept hidden from COM callers.
    /// </summary>
    [ComVisible(false)]
    public class AboutUtilsTypeEditor : TypeEditorBase
    {
        public AboutUtilsTypeEditor()
        {
        }
    }
}
