/*
 * Declares error and notification callbacks plus an external-sign callback. That callback gets the
 * operation ID, hash algorithm, parameters and data, and can write into SignedData.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace Core {
	 public interface IExternalSignEvents {
		void FireError(int ErrorCode, string Description);
		void FireNotification(string EventID, string EventParam);
		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
	}
}
