/*
 * Inherits the HTTP server callbacks and declares FireExternalSign again with the identical
 * signature, so one implementing method covers both declarations.
 */
using System.Runtime.CompilerServices;
namespace Core {
	 public interface IHttpExternalSignEvents : IHttpServerEvents2 {
		void FireExternalSign(long ConnectionID, string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
	}
}
