namespace SBOTPCommon
{
	/// <summary>
	/// Error of the OTP generators (absent from the first commit, written from the generators' throws).
	/// </summary>
	public class EElOTPError : SBBaseClasses.ESecureBlackboxError
	{
		public EElOTPError(string AMessage) : base(AMessage) { }
	}
}
