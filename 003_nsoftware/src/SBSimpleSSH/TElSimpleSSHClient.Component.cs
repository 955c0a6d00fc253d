// Written from its caller (Core/SshSession.cs subscribes a SBUtils.TSBErrorEvent): the simple client's error
// event, raised for each error of the session as fatal and local.
namespace SBSimpleSSH
{
	public partial class TElSimpleSSHClient
	{
		protected internal SBUtils.TSBErrorEvent FOnSBError;

		public new event SBUtils.TSBErrorEvent OnError
		{
			add
			{
				FOnSBError += value;
				FOnError = (Sender, ErrorCode) => { if (FOnSBError != null) FOnSBError(this, ErrorCode, true, false); };
			}
			remove { FOnSBError -= value; }
		}
	}
}
