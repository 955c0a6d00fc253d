/*
 * Declares a design-time type editor that adds nothing to TypeEditorBase beyond an empty public
 * constructor.
 */
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using nsoftware.SecureBlackbox;
using Core;

namespace nsoftware.SecureBlackbox
{
    [ComVisible(false)]
    public class AboutUtilsTypeEditor : TypeEditorBase
    {
        public AboutUtilsTypeEditor()
        {
        }
    }
}
