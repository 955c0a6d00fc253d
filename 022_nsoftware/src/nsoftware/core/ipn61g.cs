/*
 * Supplies error messages for an error type keyed by integer codes from 301 to 333, covering SNMP
 * object indexing, protocol version and PDU checks, authentication, decryption, engine time and
 * packet validity. The constructors store a code and an optional message with the base type. p()
 * builds the message from the code only when none was supplied, and caches it in di so later calls
 * reuse it. Codes without a case here are passed to the base implementation.
 */
namespace nsoftware.core {
	using nsoftware.core.j2cs;
	using System;
	
	/// <summary>
	/// Narrows its base type to the code table below; the code and message live in the base fields
	/// dh and di.
	/// </summary>
	internal class ipn61g : ipn61ab {
		internal ipn61g(int code, ipn61i message) : base(code, message) {
		}
		/// <summary>
		/// Leaves the message null so that p() later derives it from the code.
		/// </summary>
		internal ipn61g(int code) : base(code, (ipn61i) null) {
		}
		/// <summary>
		/// Returns the message, building it at most once: a message given to the constructor, or
		/// one set by an earlier call, comes back unchanged.
		/// </summary>
		public override ipn61i p() {
    		if (di == null) {
    		   // Case order has no effect; for example, code 313 selects the decryption-failure
    		   // text even though it is listed before 315 and 314.
    		   switch (dh) {
    		      case 301:
    			     di = ipn61i.a("Bad Object Index.");
    			     break;
    		      case 302:
    			     di = ipn61i.a("Value exceeds maximum number of objects allowed.");
    			     break;
    		      case 303:
    			     di = ipn61i.a("The value must be an IP address in dotted format.");
    			     break;
    		      case 305:
    			     di = ipn61i.a("Unsupported SNMP version.");
    			     break;
    		      case 306:
    			     di = ipn61i.a("Unknown PDU type.");
    			     break;
    		      case 307:
    			     di = ipn61i.a("Busy performing current action.");
    			     break;
    		      case 308:
    			     di = ipn61i.a("User authentication failed (signature of incoming packet could not be verified with the local user credentials).");
    			     break;
    		      case 309:
    			     di = ipn61i.a("User authentication failed (incoming packet claims to be signed but local user credentials do not provide an authentication password).");
    			     break;
    		      case 310:
    			     di = ipn61i.a("User authentication failed (incoming packet claims to be signed but it is missing the signature).");
    			     break;
    		      case 323:
    		         di = ipn61i.a("Decryption failed (incoming packet claims to be encrypted but it is missing the privacy parameter).");
    		         break;
    		      case 311:
    			     di = ipn61i.a("RemoteEngineTime must be known in order to complete the requested operation. Perform a discover first.");
    			     break;
    		      case 312:
    			     di = ipn61i.a("Timeout must be positive for the requested operation.");
    			     break;
    		      case 313:
    			     di = ipn61i.a("Decryption of incoming packet failed (local user credentials are not the right ones or the packet is malformed).");
    			     break;
    		      case 315:
    			     di = ipn61i.a("Message has not been encrypted as the flaigs claim it to be.");
    			     break;
    		      case 314:
    			     di = ipn61i.a("Decryption of incoming packet failed (incoming packet is encrypted but local user credentials do not provide an encryption password).");
    			     break;
    		      case 316:
    			     di = ipn61i.a("Security model used in incoming packed is not supported.");
    			     break;
    		      case 318:
    			     di = ipn61i.a("Incoming packet is not from connected point.");
    			     break;
    		      case 317:
    			     di = ipn61i.a("Defective packet was detected.");
    			     break;
    		      case 319:
    			     di = ipn61i.a("Operation not permited in curent role.");
    			     break;
    		      case 320:
    			     di = ipn61i.a("Bad packet.");
    			     break;
    		      case 321:
    			     di = ipn61i.a("An authenticated message was expected, but the received message is not signed.");
    			     break;
    		      case 333:
    			     di = ipn61i.a("Packet contains a bad or unknown engineid.");
    			     break;
    		      case 324:
    		         di = ipn61i.a("Packet is out of time window or time is not known for that engineid.");
    		         break;
    		      case 325:
    		         di = ipn61i.a("");
    			     break;
    		      case 327:
    		         di = ipn61i.a("");
    			     break;
    		      // Unlisted codes, such as 304, go to the base p(). Its return value is discarded
    		      // here, so the result is whatever the base call leaves in di.
    		      default:
    		         base.p();
    		         break;
    		   }
    		}
    		// Returns di exactly as it stands after the lazy fill above.
    		return di;
    	}
    }
}
