using SBConstants;
using SBUtils;
using SBBaseClasses;

namespace sbx200N
{
	/// <summary>
	/// Sealed; only code and message can be given, not inner code or kind.
	/// </summary>
	internal sealed class SbxSpecificError : SbxError
	{
		/// <summary>Creates a new instance of SbxSpecificError.</summary>
		public SbxSpecificError(int errorCode, string message) : base(errorCode, message) {}
	}
}
