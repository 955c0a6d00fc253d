/*
 * Defines the exception the WebDAV client raises. It is a subclass of EElWebDAVError with no state
 * of its own, so code that catches EElWebDAVError also catches it. Every constructor forwards its
 * arguments, in the same order, to the base constructor of the same shape.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using SBX509;
using SBStrUtils;
using SBConstants;
using SBCustomCertStorage;
using SBSHA;
using SBMD;
using SBUtils;
using SBWebDAVCommon;
using SBHashFunction;
using SBTypes;
using SBBaseClasses;
using SBXMLDefs;
using System.Runtime.CompilerServices;
namespace SBWebDAVCommon
{
	/// <summary>
	/// The overloads cover a plain message, an error code with an optional supplementary code, a
	/// wrapped inner exception, an insert-code flag, and a format string with one to four int or
	/// string parameters.
	/// </summary>
	public class EElWebDAVClientError : EElWebDAVError
	{
		
		public EElWebDAVClientError(string AMessage)
			: base(AMessage)
		{
		}
		
		public EElWebDAVClientError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
		{
		}
		
		public EElWebDAVClientError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// The exception passed here reaches the base unchanged, alongside the code and message.
		/// </summary>
		public EElWebDAVClientError(int AErrorCode, string AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}
		
		/// <summary>
		/// AInsertErrorCodeToMessage is only passed on; what it changes is decided by the base
		/// class.
		/// </summary>
		public EElWebDAVClientError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		/// <summary>
		/// In the format overloads, Param1 onward are handed to the base in order after the format
		/// string, so their order must follow the format.
		/// </summary>
		public EElWebDAVClientError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElWebDAVClientError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElWebDAVClientError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElWebDAVClientError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElWebDAVClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElWebDAVClientError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElWebDAVClientError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElWebDAVClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElWebDAVClientError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		/// <summary>
		/// These add a supplementary code ahead of the format, the same way as the three-argument
		/// overload above.
		/// </summary>
		public EElWebDAVClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElWebDAVClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElWebDAVClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElWebDAVClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElWebDAVClientError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
