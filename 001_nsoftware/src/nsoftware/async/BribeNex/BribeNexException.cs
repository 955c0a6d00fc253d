using System;
using nsoftware.@async.IPWorks;

namespace nsoftware.@async.BribeNex {
	// The exception the asynchronous HTMLMailer throws, written from its calls: an IPWorksException naming the component.
	public class BribeNexException : IPWorksException {
		internal BribeNexException(TlsHandshake.MailException e, string ctl) : base(e, ctl) {}
	}
}
