// Written from its callers (absent from the first commit): the base of the XML units' errors (EXMLDOMIndexSize,
// EElXMLEncodingError, EElXMLTransformError ... derive from it); every constructor passes on to ESecureBlackboxError.
using System;

namespace SBXMLDefs
{
	public class EElXMLError : SBBaseClasses.ESecureBlackboxError
	{
		public EElXMLError(string AMessage) : base(AMessage) { }
		public EElXMLError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElXMLError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
		public EElXMLError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
		public EElXMLError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
		public EElXMLError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElXMLError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElXMLError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElXMLError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElXMLError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElXMLError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElXMLError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public EElXMLError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public EElXMLError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
		public EElXMLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElXMLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElXMLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElXMLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElXMLError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	}
}

namespace SBXMLDefs
{
	public class EElXMLPathError : EElXMLError
	{
		public EElXMLPathError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
	}
}
