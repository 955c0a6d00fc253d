/*
 * Declares a COM-hidden type editor deriving from TypeEditorBase, without members.
 */
namespace nsoftware.SecureBlackbox
{
    using System.ComponentModel.Design;
    using System.Runtime.InteropServices;


    [ComVisible(false)]
    public class AboutASiCVerifierTypeEditor : Core.TypeEditorBase
    {
    }
}
