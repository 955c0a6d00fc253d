// Written from its caller (TElIMAPClient.GetStreamFromMessage): the SBMIME unit's error class, absent from every
// file of the repo. Only the constructor called; it forwards to ESecureBlackboxError.
namespace SBMIME
{
	public class EElMIMEError : SBBaseClasses.ESecureBlackboxError
	{
		public EElMIMEError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
	}
}

namespace SBMIME
{
	/// <summary>Written from its caller (SBSMIMECore's ElSMimeException, whose constructors forward here): the part handlers'
	/// error class; every constructor forwards to ESecureBlackboxError.</summary>
	public class ElMimePartHandlerException : SBBaseClasses.ESecureBlackboxError
	{
		public ElMimePartHandlerException(string AMessage) : base(AMessage) { }
		public ElMimePartHandlerException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public ElMimePartHandlerException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
		public ElMimePartHandlerException(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
		public ElMimePartHandlerException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
		public ElMimePartHandlerException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public ElMimePartHandlerException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public ElMimePartHandlerException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public ElMimePartHandlerException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public ElMimePartHandlerException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public ElMimePartHandlerException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public ElMimePartHandlerException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public ElMimePartHandlerException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public ElMimePartHandlerException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
		public ElMimePartHandlerException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public ElMimePartHandlerException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public ElMimePartHandlerException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public ElMimePartHandlerException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public ElMimePartHandlerException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	}
}
