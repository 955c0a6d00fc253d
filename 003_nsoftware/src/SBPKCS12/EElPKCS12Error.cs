// Absent from the first commit: the unit's error class, which SBPKCS12.Errors.cs raises; written from its callers
// (moved unchanged out of the former SBPKCS12.Declarations.cs).
namespace SBPKCS12
{
	public class EElPKCS12Error : SBBaseClasses.ESecureBlackboxError
	{
		public EElPKCS12Error(string AMessage) : base(AMessage) { }
		public EElPKCS12Error(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElPKCS12Error(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
	}
}
