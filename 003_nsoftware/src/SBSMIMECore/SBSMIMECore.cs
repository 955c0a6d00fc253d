/*
 * Defines the exception type raised for S/MIME errors. It derives from the MIME part handler
 * exception, so code that catches that base type also catches it. Every constructor passes its
 * arguments unchanged to the base constructor of the same shape and adds no state or logic of its
 * own. The overloads cover a plain message, error codes, an inner exception, a flag for inserting
 * the code into the message, and message formats with string or integer parameters.
 */
using System;

namespace SBSMIMECore
{
public class ElSMimeException : SBMIME.ElMimePartHandlerException
{
	public ElSMimeException(string AMessage) : base(AMessage)
	{
	}

	public ElSMimeException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
	{
	}

	/// <summary>
	/// This is the only overload that takes a supplementary error code without format parameters.
	/// Use it when a second code has to travel with AErrorCode but the message is already complete
	/// text.
	/// </summary>
	public ElSMimeException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
	{
	}

	public ElSMimeException(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
	{
	}

	public ElSMimeException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
	{
	}

	/// <summary>
	/// Among the format overloads, the compiler picks one from the argument types alone. For
	/// example, (code, format, "x") binds here, while (code, format, 5) binds to the int variant,
	/// so every string or int parameter keeps its declared type all the way down to the base.
	/// </summary>
	public ElSMimeException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
	{
	}
	public ElSMimeException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
	{
	}

	public ElSMimeException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	public ElSMimeException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	public ElSMimeException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	public ElSMimeException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	public ElSMimeException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}
	public ElSMimeException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
	{
	}
	public ElSMimeException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
	{
	}

	/// <summary>
	/// From here on, each overload adds ASupplErrorCode between AErrorCode and the format. It is
	/// forwarded together with the format parameters in the same order as they are received.
	/// </summary>
	public ElSMimeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}
	public ElSMimeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
	{
	}
	public ElSMimeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	public ElSMimeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
	public ElSMimeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
	{
	}
}

#region

/// <summary>
/// The SBSMIMECore unit provides classes for signing, encrypting, and decrypting messages using the S/MIME format.
/// </summary>
public class Unit : __Global
{
}
#endregion



}
