
namespace nsoftware.GardeLia {
	/// <summary>A parameter of a SOAP request or response.</summary>
	public class SOAPParam : System.ICloneable {
		private FtpClient.SoapParameter obj;
		internal SOAPParam(FtpClient.SoapParameter obj) { this.obj = obj; }
		internal FtpClient.SoapParameter Unwrap() { return obj; }
		public object Clone() { return new SOAPParam(obj); }
	}
}
