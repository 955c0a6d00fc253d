/*
 * Defines authentication events: start, attempt start, custom method start, verification and
 * attempt result, plus error and notification. Array parameters such as AuthRes,
 * RemainingAuthMethods and Valid let the implementer write values back to whoever raises the
 * event.
 */
using System.ComponentModel;

namespace CadesSigning
{
    public interface IAuthFlowEvents
    {

        void FireError(int ErrorCode, string Description);

        void FireAuthStart(string UserID, string[] AuthMethods);

        void FireAuthAttemptStart(string UserID, string AuthMethod, string RemainingAuthMethods);

        void FireCustomAuthStart(string UserID, string AuthMethod, string[] AuthMethodPars, string[] AuthMethodData);

        void FireAuthAttemptResult(string UserID, string AuthMethod, int[] AuthRes, string[] RemainingAuthMethods);

        void FireAuthVerify(string UserID, string AuthMethod, string AuthToken, string AuthMethodData, bool[] Valid);

        void FireNotification(string EventID, string EventParam);
    }

};
