namespace nsoftware.IPWorks {
	/// <summary>
	/// An item of SOAP's parameter list (SOAPParamList), absent from the shipped files and written
	/// from the list's calls: it wraps the engine's parameter record without copying it.
	/// </summary>
	[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
	public class SOAPParam {
		private CertificateTools.SoapEngine.SoapParameter obj;

		internal SOAPParam(CertificateTools.SoapEngine.SoapParameter obj) { this.obj = obj; }

		internal CertificateTools.SoapEngine.SoapParameter Unwrap() { return obj; }
	}
}
