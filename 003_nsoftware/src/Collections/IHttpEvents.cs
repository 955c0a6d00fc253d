/*
 * Declares the callbacks of an HTTP client: header, document and cookie notifications, progress,
 * redirection and TLS events. FireRedirection passes NewURL and AllowRedirection as arrays, so the
 * implementer can change the target or refuse it. The other arrays carry Cancel, Accept or Abort
 * decisions and SignedData back the same way.
 */
using System;


namespace Collections {
	public interface IHttpEvents {
		void FireError(int ErrorCode, string Description);
		void FireHeadersReceived();
		void FireHeadersPrepared();
		void FireProgress(long Total, long Current, bool[] Cancel);
		void FireRedirection(string OldURL, string[] NewURL, bool[] AllowRedirection);
		void FireCookie(string CookieText);
		void FireDocumentBegin();
		void FireDocumentEnd();
		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
		void FireTLSCertValidate(string ServerHost, string ServerIP, bool[] Accept);
		void FireTLSCertNeeded(string Host, string CANames);
		void FireTLSPSK(string Host, string Hint);
		void FireTLSHandshake(string Host, bool[] Abort);
		void FireTLSEstablished(string Host, string Version, string Ciphersuite, byte[] ConnectionId, bool[] Abort);
		void FireTLSShutdown(string Host);
		void FireNotification(string EventID, string EventParam);
	}
}
