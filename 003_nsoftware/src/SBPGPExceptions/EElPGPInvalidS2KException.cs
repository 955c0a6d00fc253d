/*
 * Defines the exception for an S2K specifier that cannot be used. GetSymmetricKey throws it for an
 * unknown S2K type, with a separate message for types 100 to 110. It derives from EElPGPException
 * and adds no state. Each constructor forwards its arguments unchanged to the base, so a handler
 * for EElPGPException also receives it.
 */
using System;

namespace SBPGPExceptions
{
	public class EElPGPInvalidS2KException : EElPGPException
	{
		/// <summary>
		/// The form GetSymmetricKey uses: a message with no error code.
		/// </summary>
		public EElPGPInvalidS2KException(string AMessage) : base(AMessage)
		{
		}

		public EElPGPInvalidS2KException(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }

		/// <summary>
		/// Carries main and supplementary error codes with the message.
		/// </summary>
		public EElPGPInvalidS2KException(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }

		/// <summary>
		/// Keeps an inner exception as the cause.
		/// </summary>
		public EElPGPInvalidS2KException(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }

		/// <summary>
		/// Tells the base class whether to include the error code in the message.
		/// </summary>
		public EElPGPInvalidS2KException(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

		/// <summary>
		/// Format string with one string argument. The overloads that follow vary the number and
		/// kinds of arguments, and all of them are handed to the base class.
		/// </summary>
		public EElPGPInvalidS2KException(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

		public EElPGPInvalidS2KException(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }

		public EElPGPInvalidS2KException(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

		public EElPGPInvalidS2KException(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

		public EElPGPInvalidS2KException(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

		public EElPGPInvalidS2KException(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }

		public EElPGPInvalidS2KException(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

		public EElPGPInvalidS2KException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }

		public EElPGPInvalidS2KException(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }

		/// <summary>
		/// Format forms that also carry a supplementary error code.
		/// </summary>
		public EElPGPInvalidS2KException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

		public EElPGPInvalidS2KException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }

		public EElPGPInvalidS2KException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

		public EElPGPInvalidS2KException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

		public EElPGPInvalidS2KException(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
	}
}
