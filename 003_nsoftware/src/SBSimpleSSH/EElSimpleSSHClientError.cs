// Written from its callers: the simple SSH client's error, absent from the first commit.
namespace SBSimpleSSH
{
	public class EElSimpleSSHClientError : SBBaseClasses.ESecureBlackboxError
	{
		public EElSimpleSSHClientError(string Message) : base(Message) { }
		public EElSimpleSSHClientError(int ErrorCode, string MessageFormat, int Param1) : base(ErrorCode, MessageFormat, Param1) { }
	}
}
