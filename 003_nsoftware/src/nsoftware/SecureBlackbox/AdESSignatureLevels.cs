namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Thirty-three signature level names numbered from zero: aslUnknown is 0, aslBaselineB is 2
	/// and aslBaselineExtendedLTA is 32, so reordering entries changes every later value.
	/// </summary>
	public enum AdESSignatureLevels {
		aslUnknown,
		aslGeneric,
		aslBaselineB,
		aslBaselineT,
		aslBaselineLT,
		aslBaselineLTA,
		aslBES,
		aslEPES,
		aslT,
		aslC,
		aslX,
		aslXType1,
		aslXType2,
		aslXL,
		aslXLType1,
		aslXLType2,
		aslA,
		aslExtendedBES,
		aslExtendedEPES,
		aslExtendedT,
		aslExtendedC,
		aslExtendedX,
		aslExtendedXType1,
		aslExtendedXType2,
		aslExtendedXLong,
		aslExtendedXL,
		aslExtendedXLType1,
		aslExtendedXLType2,
		aslExtendedA,
		aslBaselineExtendedB,
		aslBaselineExtendedT,
		aslBaselineExtendedLT,
		aslBaselineExtendedLTA
	}
}
