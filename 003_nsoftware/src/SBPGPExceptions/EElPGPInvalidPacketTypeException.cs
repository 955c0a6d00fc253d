/*
 * Defines the exception for an invalid PGP packet type, a more specific kind of
 * EElPGPPacketException. It holds no state of its own. Each constructor passes its arguments to
 * the matching base constructor, so message text, error codes and formatting all come from the
 * base class. A catch for EElPGPPacketException also catches this type.
 */
using System;

namespace SBPGPExceptions
{
	public class EElPGPInvalidPacketTypeException : EElPGPPacketException
	{
		/// <summary>
		/// Message only, with no error code.
		/// </summary>
		public EElPGPInvalidPacketTypeException(string AMessage) : base(AMessage)
		{
		}

		/// <summary>
		/// Error code plus message. No code value is checked here.
		/// </summary>
		public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }

		/// <summary>
		/// Adds a supplementary code next to the main error code.
		/// </summary>
		public EElPGPInvalidPacketTypeException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

		/// <summary>
		/// Keeps the inner exception, so the original cause stays reachable.
		/// </summary>
		public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }

		/// <summary>
		/// The flag goes to the base class, which decides whether the error code appears in the
		/// message text.
		/// </summary>
		public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

		/// <summary>
		/// From here on the message is a format string filled with the Param values. The overloads
		/// differ only in how many parameters they take and whether each is a string or an int.
		/// </summary>
		public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

		public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

		public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

		public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

		public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

		public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

		public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

		public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

		public EElPGPInvalidPacketTypeException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

		/// <summary>
		/// The same format-string forms, each with a supplementary error code after the main one.
		/// </summary>
		public EElPGPInvalidPacketTypeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

		public EElPGPInvalidPacketTypeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

		public EElPGPInvalidPacketTypeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

		public EElPGPInvalidPacketTypeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

		public EElPGPInvalidPacketTypeException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
	}
}
