namespace nsoftware.SecureBlackbox {
#if !NETCORE
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
#endif
    public class AboutSAMLSPServerTypeEditor : Core.TypeEditorBase {
		#region construction
        public AboutSAMLSPServerTypeEditor() {
		}
		#endregion
    }
}
