/*
 * Maps the SOAP error numbers 168 and 170 to 174 to fixed messages. These cover a busy state, an
 * out-of-range namespace index, a missing method name or URI, a server fault and a parameter that
 * was not found.
 */
using nsoftware.core.j2cs;
namespace nsoftware.core
{
	internal class SoapError : ips61a7
	{
		internal SoapError(int code) : base(code, null)
		{
		}
		
		public override ips61n a()
		{
			// The null check means the text is built only once; later calls return dy unchanged.
			if (dy == null)
			{
				switch (dx)
				{
					
					case 168: 
						dy = ips61n.a("Busy performing current operation.");
						break;
					
					case 170: 
						dy = ips61n.a("Invalid namespace index (out of range).");
						break;
					
					case 171: 
						dy = ips61n.a("No method name. Please specify a valid MethodName.");
						break;
					
					case 172: 
						dy = ips61n.a("No method URI. Please specify a valid MethodURI.");
						break;
					
					case 173: 
						dy = ips61n.a("SOAP Fault. See the FaultCode or FaultString property for details.");
						break;
					
					case 174: 
						dy = ips61n.a("The requested parameter was not found.");
						break;
					
					// Other numbers, 169 among them, fall through to base.a(), whose result is not
					// used here.
					default: 
						base.a();
						break;
					
				}
			}
			return dy;
		}
	}
}
