// Written from its callers: the events Core/Pop3Session.cs raises on its owner (the POP3Client component),
// absent from every file of the repo.
namespace Core
{
    public interface IAuthProtocolEvents : ITlsClientEvents
    {
        void FireAuthFailed(string Auth, int ErrorCode, string ErrorMessage, string ServerReply, bool[] TryAgain);
        void FireAuthStart(string UsableAuths);
        void FireAuthSucceeded(string Auth);
        void FireCommand(string Cmd);
        void FireCommandReply(string Cmd, string Reply);
        void FireCommandReplyData(string Cmd, string Data);
        void FireProgress(long Total, long Current, bool[] Cancel);
    }
}
