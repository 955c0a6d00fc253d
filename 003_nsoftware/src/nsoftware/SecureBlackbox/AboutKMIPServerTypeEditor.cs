/*
 * Declares an empty editor class whose behavior comes wholly from Core.TypeEditorBase.
 */
namespace nsoftware.SecureBlackbox {
	using System.Drawing.Design;

    /// <summary>
    /// Excluded from COM visibility, so COM clients cannot see it.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AboutKMIPServerTypeEditor : Core.TypeEditorBase {}
}
