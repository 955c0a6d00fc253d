/*
 * Declares EElXMLEncodingError, a subclass of EElXMLError with no fields, properties or methods of
 * its own, so a catch for EElXMLError also receives it. Every constructor forwards its arguments
 * unchanged and in order to the base constructor of the same signature. Which overload is used
 * only decides which base constructor runs.
 */
using System;

namespace SBXMLDefs
{
#pragma warning disable

    public class EElXMLEncodingError : EElXMLError
    {
	/// <summary>
	/// Takes only a message text.
	/// </summary>
	public EElXMLEncodingError(string AMessage) : base(AMessage) { }

	public EElXMLEncodingError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }

	/// <summary>
	/// Takes the main error code plus a supplementary code before the message.
	/// </summary>
	public EElXMLEncodingError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }

	/// <summary>
	/// Hands a causing exception to the base along with code and message.
	/// </summary>
	public EElXMLEncodingError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }

	/// <summary>
	/// The flag is passed through to the base untouched.
	/// </summary>
	public EElXMLEncodingError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }

	/// <summary>
	/// Takes a format string with a single string parameter; the next overload takes a single int
	/// instead.
	/// </summary>
	public EElXMLEncodingError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }

	public EElXMLEncodingError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }

	/// <summary>
	/// The two-parameter forms cover string-int, int-string, int-int and string-string.
	/// </summary>
	public EElXMLEncodingError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

	public EElXMLEncodingError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

	public EElXMLEncodingError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

	public EElXMLEncodingError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

	/// <summary>
	/// Takes three parameters, starting with a string or an int, followed by two ints; the next
	/// form after these takes four ints.
	/// </summary>
	public EElXMLEncodingError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }

	public EElXMLEncodingError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }

	public EElXMLEncodingError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }

	/// <summary>
	/// The remaining overloads repeat the format forms with a supplementary code ahead of the
	/// format string.
	/// </summary>
	public EElXMLEncodingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

	public EElXMLEncodingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

	public EElXMLEncodingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

	public EElXMLEncodingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

	public EElXMLEncodingError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
    }
}
