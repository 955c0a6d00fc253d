using SBConstants;
using SBUtils;
using SBBaseClasses;

namespace sbx200N
{
	/// <summary>
	/// Adds no state; both constructors pass their arguments unchanged to ESecureBlackboxError.
	/// </summary>
	internal class SbxError : ESecureBlackboxError
	{
		/// <summary>Creates a new instance of SbxError.</summary>
		public SbxError(int errorCode, string message) : base(errorCode, message) {}

		/// <summary>Creates a new instance of SbxError.</summary>
		public SbxError(int errorCode, int innerCode, string message, int kind) : base(errorCode, innerCode, message, kind) {}
	}
}
