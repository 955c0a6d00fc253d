/*
 * Maps numeric error codes to fixed message text, assigning the message only when none is set yet.
 */
namespace nsoftware.core
{
	using nsoftware.core.j2cs;

	internal class XmlRpcClientException:ipw61c1
	{
		/// <summary>
		/// Only the error code is given here; the message passed to the base constructor is null.
		/// </summary>
		internal XmlRpcClientException(int code):base(code, (ipw61s)null) {} 
	
		public override ipw61s b7()
		{
			// A message that is already set is kept, so the code is not consulted again.
			if (ho == null) {
				switch (hn) {
					
					case 168:
						ho=ipw61s.a("Busy performing current operation.");
						break;
					
					case 170:
						ho=ipw61s.a("Invalid namespace index (out of range).");
						break;
					
					case 171:
						ho=ipw61s.a("No method name. Please specify a valid MethodName.");
						break;
					
					case 172:
						ho=ipw61s.a("No method URI. Please specify a valid MethodURI.");
						break;
					
					case 173:
						ho=ipw61s.a("SOAP Fault. See the FaultCode or FaultString property for details.");
						break;

					case 174:
						ho=ipw61s.a("The requested parameter was not found.");
						break;

					// Codes other than 168 and 170 through 174 go to the base implementation.
					default:
						base.b7();
						break;
				}
			}
			return ho;
		}
	}
}
