/*
 * Extends ipw61c1 with constructors taking a code, an inner ipw61s, or raw data; b7 fills ho on
 * first call, using a fixed locktokens message when hn is 476.
 */
using nsoftware.core.j2cs;

namespace nsoftware.core
{
	using nsoftware.IPWorks;

	internal class ipw61cc : ipw61c1
	{
		
		
		internal ipw61cc( ipw61s inner, byte[] data) : base(ipw61s.a(inner, ipw61ap.b(data))) {
		}
		
		
		internal ipw61cc( int code, ipw61s inner) : base(code, inner) {
		}
		
		internal ipw61cc( int code) : base(code, null) {
		}
		
		
		
		public override ipw61s b7() {
			ipw61s retVal;
			// Skipped once ho is set, so an existing value is returned unchanged.
			if (ho == null) {
				int h = hn;
				if (h == 476) {
					ho = ipw61s.a("Server did not return a locktokens value.");
				} else
				base.b7();
			}
			retVal = ho;
			return retVal;
		}
		

	}
}
