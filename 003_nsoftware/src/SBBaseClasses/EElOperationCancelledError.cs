// Written from its callers: the error the FTPS client raises when a progress handler cancels a transfer.
namespace SBBaseClasses
{
	public class EElOperationCancelledError : ESecureBlackboxError
	{
		public EElOperationCancelledError(string AMessage) : base(AMessage)
		{
		}
	}
}
