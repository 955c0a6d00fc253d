using System;

namespace SBCompoundFile
{
	/// <summary>
	/// The unit's base error and read error (absent from the first commit, written from their callers); the
	/// constructors pass their arguments on to ESecureBlackboxError.
	/// </summary>
	public class EElCompoundFileError : SBBaseClasses.ESecureBlackboxError
	{
		public EElCompoundFileError(string AMessage) : base(AMessage) { }
		public EElCompoundFileError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElCompoundFileError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
		public EElCompoundFileError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
		public EElCompoundFileError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
		public EElCompoundFileError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElCompoundFileError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElCompoundFileError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElCompoundFileError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElCompoundFileError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElCompoundFileError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElCompoundFileError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public EElCompoundFileError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public EElCompoundFileError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
		public EElCompoundFileError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElCompoundFileError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElCompoundFileError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElCompoundFileError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElCompoundFileError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	}

	public class EElCompoundFileReadError : EElCompoundFileError
	{
		public EElCompoundFileReadError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElCompoundFileReadError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
	}
}
