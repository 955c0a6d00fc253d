// Written from its callers: the events the SMTPClient engine (Core/SBSMTPClient.cs) raises on its owner,
// absent from every file of the repo.
namespace Core
{
    public interface IProtocolClientEvents : ITlsClientEvents
    {
        void FireAuthFailed(string Auth, int ErrorCode, string ErrorMessage, string ServerReply, bool[] TryAgain);
        void FireAuthStart(string UsableAuths);
        void FireAuthSucceeded(string Auth);
        void FireCommand(string Cmd);
        void FireCommandData(string Cmd, string Data);
        void FireCommandReply(string Cmd, string Reply);
        void FireProgress(long Total, long Current, bool[] Cancel);
    }
}
