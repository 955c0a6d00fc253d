/*
 * Defines an exception type for transform failures that adds no state or behaviour of its own.
 * Each constructor passes its arguments unchanged to the EElXMLSecurityError constructor with the
 * same parameter list, so the error code, the supplementary code, the message or format string and
 * its parameters are all handled by the base class. Because it derives from EElXMLSecurityError, a
 * handler for that type also catches this one.
 */
using System;
using SBUtils;

namespace SBXMLDefs
{
	public class EElXMLTransformError : EElXMLSecurityError
	{
		public EElXMLTransformError(string AMessage)
			: base(AMessage) { ; }

		public EElXMLTransformError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage) { ; }

		/// <summary>
		/// ASupplErrorCode travels alongside the main code as a second number; it is forwarded as
		/// is.
		/// </summary>
		public EElXMLTransformError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage) { ; }

		public EElXMLTransformError(int AErrorCode, string AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException) { ; }

		public EElXMLTransformError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { ; }

		/// <summary>
		/// From here on the string is named a format, and the trailing Param values of mixed string
		/// and int types are forwarded with it in the same order.
		/// </summary>
		public EElXMLTransformError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1) { ; }

		public EElXMLTransformError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1) { ; }

		public EElXMLTransformError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) { ; }

		public EElXMLTransformError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) { ; }

		public EElXMLTransformError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) { ; }

		public EElXMLTransformError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2) { ; }

		public EElXMLTransformError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { ; }

		public EElXMLTransformError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { ; }

		public EElXMLTransformError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { ; }

		/// <summary>
		/// These overloads combine a supplementary code with format parameters.
		/// </summary>
		public EElXMLTransformError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { ; }

		public EElXMLTransformError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { ; }

		public EElXMLTransformError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { ; }

		public EElXMLTransformError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { ; }

		public EElXMLTransformError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { ; }
	}
}
