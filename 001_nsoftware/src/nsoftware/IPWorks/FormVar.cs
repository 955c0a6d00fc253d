namespace nsoftware.IPWorks {
	/// <summary>
	/// An item of WebForm's and WebUpload's form variable list (FormVarList), absent from the shipped files and written from the list's calls: it wraps
	/// the engine's FormData without copying it.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class FormVar {
		private CertificateTools.FormData obj;

		internal FormVar(CertificateTools.FormData obj) { this.obj = obj; }

		internal CertificateTools.FormData Unwrap() { return obj; }
	}
}
