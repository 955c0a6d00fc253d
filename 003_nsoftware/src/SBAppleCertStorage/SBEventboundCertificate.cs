using System;
using SBAppleCertStorage;
using SBAppleCommon;

using SBConstants;
using SBUtils;

namespace SBAppleCertStorage {
	/// <summary>
	/// This event handler is called after evaluation is compleated.
	/// </summary>
	public delegate void TElEvaluationResultEvent(object Sender, string res, SBAppleCommon.SB_SecTrustResultType resType, IntPtr trust);
}
