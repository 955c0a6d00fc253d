/*
 * Declares EXMLDOMIndexSize, an error class derived from SBXMLDefs.EElXMLError that adds no
 * members of its own. Each constructor hands its arguments unchanged, in the same order, to the
 * base constructor with the matching signature. Any handling of messages, codes and format
 * parameters therefore happens in the base class, and code catching EElXMLError also catches this
 * type.
 */
using System;

namespace SBXMLCore
{
#pragma warning disable

    public class EXMLDOMIndexSize : SBXMLDefs.EElXMLError
    {
	/// <summary>
	/// Takes only a message; no error code is given.
	/// </summary>
	public EXMLDOMIndexSize(string AMessage) : base(AMessage) { }

	public EXMLDOMIndexSize(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }

	/// <summary>
	/// Carries a supplementary code next to the main error code.
	/// </summary>
	public EXMLDOMIndexSize(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }

	/// <summary>
	/// Passes the causing exception on to the base together with code and message.
	/// </summary>
	public EXMLDOMIndexSize(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }

	/// <summary>
	/// The boolean is forwarded as is; this class does not act on it.
	/// </summary>
	public EXMLDOMIndexSize(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }

	/// <summary>
	/// The overloads from here take a format string followed by one to four string or int
	/// parameters, in the type orders listed.
	/// </summary>
	public EXMLDOMIndexSize(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }

	public EXMLDOMIndexSize(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }

	public EXMLDOMIndexSize(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

	public EXMLDOMIndexSize(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

	public EXMLDOMIndexSize(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

	public EXMLDOMIndexSize(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

	/// <summary>
	/// Three-parameter forms start with either a string or an int, followed by two ints.
	/// </summary>
	public EXMLDOMIndexSize(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }

	public EXMLDOMIndexSize(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }

	public EXMLDOMIndexSize(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }

	/// <summary>
	/// The same format-string forms, each preceded by a supplementary error code.
	/// </summary>
	public EXMLDOMIndexSize(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

	public EXMLDOMIndexSize(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

	public EXMLDOMIndexSize(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

	public EXMLDOMIndexSize(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

	public EXMLDOMIndexSize(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
    }
}
