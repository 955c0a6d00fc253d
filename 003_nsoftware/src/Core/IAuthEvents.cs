/*
 * Lists the callbacks an authentication process raises: its start, each attempt and its result,
 * custom-method setup, token verification, and errors and notifications. The array parameters are
 * reference types, so values the implementer stores in them, such as AuthRes or Valid, can be read
 * by the raiser after the call.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace Core {
	 public interface IAuthEvents {
		void FireError(int ErrorCode, string Description);
		void FireAuthStart(string UserID, string[] AuthMethods);
		void FireAuthAttemptStart(string UserID, string AuthMethod, string RemainingAuthMethods);
		void FireCustomAuthStart(string UserID, string AuthMethod, string[] AuthMethodPars, string[] AuthMethodData);
		void FireAuthAttemptResult(string UserID, string AuthMethod, int[] AuthRes, string[] RemainingAuthMethods);
		void FireAuthVerify(string UserID, string AuthMethod, string AuthToken, string AuthMethodData, bool[] Valid);
		void FireNotification(string EventID, string EventParam);
	}
}
