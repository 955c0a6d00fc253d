/*
 * Declares three exception types for PGP errors. Each is a thin wrapper whose constructors pass
 * every argument unchanged to the base constructor of the same shape and add no state or logic.
 * EElPGPStreamException and EElPGPReaderException both derive from EElPGPException, and
 * EElPGPVerifyingStreamException derives from EElPGPStreamException. A handler for the stream type
 * therefore also catches verifying-stream errors, while reader errors need their own handler or
 * one for EElPGPException. All three classes expose the same 19 constructor signatures, so a throw
 * site can switch between them without changing its arguments.
 */
using System;

namespace SBPGPExceptions
{
	/// <summary>
	/// Base of the verifying-stream exception, so catching this type also receives those errors.
	/// </summary>
	public class EElPGPStreamException : EElPGPException
	{
		/// <summary>
		/// The only overload without an error code.
		/// </summary>
		public EElPGPStreamException(string AMessage) : base(AMessage)
		{
		}



        /// <summary>
        /// An error code and plain text select this overload. A second Int32 placed before the
        /// string selects the supplementary-code overload instead.
        /// </summary>
        public EElPGPStreamException(Int32 AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }


        /// <summary>
        /// With two leading Int32 values, the second is passed on as the supplementary code rather
        /// than as a format parameter.
        /// </summary>
        public EElPGPStreamException(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }


        /// <summary>
        /// Hands a caught exception to the base as InnerException.
        /// </summary>
        public EElPGPStreamException(Int32 AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }


        /// <summary>
        /// A bool third argument resolves here, because no format overload takes a bool; the flag
        /// is passed on unchanged.
        /// </summary>
        public EElPGPStreamException(Int32 AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }

        /// <summary>
        /// From here on, the string after the code is passed as AMessageFormat with one to four
        /// trailing parameters. C# picks the overload from the static argument types, so (5, text,
        /// 7) resolves to the Int32 form and (5, text, name) to this one.
        /// </summary>
        public EElPGPStreamException(Int32 AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }


        public EElPGPStreamException(Int32 AErrorCode, string AMessageFormat, Int32 Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }


        /// <summary>
        /// String and Int32 parameters in either order each have their own overload, so mixed
        /// arguments keep their positions.
        /// </summary>
        public EElPGPStreamException(Int32 AErrorCode, string AMessageFormat, string Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }


        public EElPGPStreamException(Int32 AErrorCode, string AMessageFormat, Int32 Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }


        public EElPGPStreamException(Int32 AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }


        public EElPGPStreamException(Int32 AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }


        /// <summary>
        /// Three-parameter forms exist only with Int32 values in the second and third positions.
        /// </summary>
        public EElPGPStreamException(Int32 AErrorCode, string AMessageFormat, string Param1, Int32 Param2, Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }


        public EElPGPStreamException(Int32 AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }


        /// <summary>
        /// Four parameters are accepted only as Int32 values.
        /// </summary>
        public EElPGPStreamException(Int32 AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3, Int32 Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }


        /// <summary>
        /// These last five repeat format forms with a supplementary code between AErrorCode and
        /// AMessageFormat. A call reaches one only when its first two arguments are both Int32 and
        /// at least one argument follows the string.
        /// </summary>
        public EElPGPStreamException(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }


        public EElPGPStreamException(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }


        public EElPGPStreamException(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }


        public EElPGPStreamException(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }


        public EElPGPStreamException(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }

	/// <summary>
	/// Because it is a subtype of the stream exception, a handler that must treat verification
	/// failures differently has to place its catch before one for EElPGPStreamException.
	/// </summary>
	public class EElPGPVerifyingStreamException : EElPGPStreamException
	{
		/// <summary>
		/// Each overload passes its arguments to the same-shaped EElPGPStreamException constructor,
		/// which in turn hands them to EElPGPException.
		/// </summary>
		public EElPGPVerifyingStreamException(string AMessage) : base(AMessage)
		{
		}


        public EElPGPVerifyingStreamException(Int32 AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }


        public EElPGPVerifyingStreamException(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }


        /// <summary>
        /// The caught exception is passed through both base levels as InnerException.
        /// </summary>
        public EElPGPVerifyingStreamException(Int32 AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }


        public EElPGPVerifyingStreamException(Int32 AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }


        public EElPGPVerifyingStreamException(Int32 AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }


        public EElPGPVerifyingStreamException(Int32 AErrorCode, string AMessageFormat, Int32 Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }


        public EElPGPVerifyingStreamException(Int32 AErrorCode, string AMessageFormat, string Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }


        public EElPGPVerifyingStreamException(Int32 AErrorCode, string AMessageFormat, Int32 Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }


        public EElPGPVerifyingStreamException(Int32 AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }


        public EElPGPVerifyingStreamException(Int32 AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }


        public EElPGPVerifyingStreamException(Int32 AErrorCode, string AMessageFormat, string Param1, Int32 Param2, Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }


        public EElPGPVerifyingStreamException(Int32 AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }


        public EElPGPVerifyingStreamException(Int32 AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3, Int32 Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }


        public EElPGPVerifyingStreamException(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }


        public EElPGPVerifyingStreamException(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }


        public EElPGPVerifyingStreamException(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }


        public EElPGPVerifyingStreamException(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }


        public EElPGPVerifyingStreamException(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }

	/// <summary>
	/// A sibling of the stream exception under EElPGPException, not a subtype of it, so stream
	/// handlers do not catch it.
	/// </summary>
	public class EElPGPReaderException : EElPGPException
	{
		/// <summary>
		/// Every overload here goes straight to EElPGPException with no class in between.
		/// </summary>
		public EElPGPReaderException(string AMessage) : base(AMessage)
		{
		}


        public EElPGPReaderException(Int32 AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }


        public EElPGPReaderException(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
        }


        /// <summary>
        /// Hands a caught exception to EElPGPException as InnerException.
        /// </summary>
        public EElPGPReaderException(Int32 AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }


        public EElPGPReaderException(Int32 AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }


        public EElPGPReaderException(Int32 AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }


        public EElPGPReaderException(Int32 AErrorCode, string AMessageFormat, Int32 Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }


        public EElPGPReaderException(Int32 AErrorCode, string AMessageFormat, string Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }


        public EElPGPReaderException(Int32 AErrorCode, string AMessageFormat, Int32 Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }


        public EElPGPReaderException(Int32 AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }


        public EElPGPReaderException(Int32 AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }


        public EElPGPReaderException(Int32 AErrorCode, string AMessageFormat, string Param1, Int32 Param2, Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }


        public EElPGPReaderException(Int32 AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }


        public EElPGPReaderException(Int32 AErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2, Int32 Param3, Int32 Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }


        public EElPGPReaderException(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }


        public EElPGPReaderException(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }


        public EElPGPReaderException(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1, Int32 Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }


        public EElPGPReaderException(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, Int32 Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }


        public EElPGPReaderException(Int32 AErrorCode, Int32 ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }
}
