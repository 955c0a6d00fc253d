/*
 * Callbacks that trace an authentication sequence: the methods offered, the start and result of
 * each attempt, parameters for custom methods, and token verification. Array parameters carry the
 * implementer's values back to the raiser.
 */
namespace App.Events
{
    public interface IAuthenticationEvents
    {
        void FireError(int ErrorCode, string Description);
        void FireAuthStart(string UserID, string[] AuthMethods);
        void FireAuthAttemptStart(string UserID, string AuthMethod, string RemainingAuthMethods);
        void FireCustomAuthStart(string UserID, string AuthMethod, string[] AuthMethodPars, string[] AuthMethodData);
        /// <summary>
        /// AuthRes and RemainingAuthMethods are arrays, so the implementer can revise both the
        /// result and the list of remaining methods.
        /// </summary>
        void FireAuthAttemptResult(string UserID, string AuthMethod, int[] AuthRes, string[] RemainingAuthMethods);
        void FireAuthVerify(string UserID, string AuthMethod, string AuthToken, string AuthMethodData, bool[] Valid);
        void FireNotification(string EventID, string EventParam);
    }
}
