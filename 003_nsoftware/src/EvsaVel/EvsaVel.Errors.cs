// Written from their callers (cj): the errors and the auth token EvsaVel.cs names and no first-commit file holds.
namespace EvsaVel
{
	// Raised by the DC authenticator on a bad async state or a start the OnAuthStart handler cancelled.
	public class EElAuthenticatorError : SBBaseClasses.ESecureBlackboxError
	{
		public EElAuthenticatorError(int ErrorCode, string Message) : base(ErrorCode, Message) { }
	}

	// Raised by TElDCAuthToken.LoadFromStream on a malformed token.
	public class EElDCAuthTokenError : EElAuthenticatorError
	{
		public EElDCAuthTokenError(int ErrorCode, string Message) : base(ErrorCode, Message) { }
	}

	// The token ProcessState hands back after a verified DC signature: the signed request, its hash algorithm and signature.
	public class TElBasicDCAuthToken : TElDCAuthToken
	{
		protected internal byte[] FTBS;
		protected internal int FHashAlgorithm;
		protected internal byte[] FSignature;

		public void Compose(byte[] TBS, int HashAlgorithm, byte[] Signature)
		{
			FTBS = SBBufferUtils.__Global.CloneArray(TBS);
			FHashAlgorithm = HashAlgorithm;
			FSignature = SBBufferUtils.__Global.CloneArray(Signature);
		}
	}
}
