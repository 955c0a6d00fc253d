/*
 * Declares four PGP exception types that add no state or behaviour of their own. Decompression and
 * signing failures derive from EElPGPStreamException, while invalid-operation and file failures
 * derive from EElPGPException. Each class repeats the same nineteen constructors, and every one
 * forwards its arguments, in the same order, to the base constructor with the identical signature.
 * A throw site picks one of these types only so that callers can catch the failure by kind. The
 * error code, the optional supplementary code, the message or format with up to four parameters,
 * and the inner exception all pass straight to the base.
 */
using System;
namespace SBPGPExceptions{
	/// <summary>
	/// Adds nothing beyond constructors, so a handler for EElPGPStreamException also catches it,
	/// while a handler for this type catches none of its sibling classes.
	/// </summary>
	public class EElPGPDecompressionStreamException : EElPGPStreamException {
		/// <summary>
		/// The only overload without an error code; every other one takes AErrorCode as its first
		/// argument.
		/// </summary>
		public EElPGPDecompressionStreamException(String AMessage) : base(AMessage) {
		}
		/// <summary>
		/// Code plus plain message; the string goes to the base as AMessage, not as a format,
		/// unlike the overloads further down that take parameters.
		/// </summary>
		public EElPGPDecompressionStreamException(int AErrorCode, String AMessage) : base(AErrorCode, AMessage) {
		}
		/// <summary>
		/// An int second argument selects this supplementary-code overload, so (5, 7, "text") lands
		/// here while (5, "text") lands on the two-argument overload above.
		/// </summary>
		public EElPGPDecompressionStreamException(int AErrorCode, int ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {
		}
		/// <summary>
		/// Keeps the exception that caused the failure; this is the only overload that takes one,
		/// and it still requires an error code.
		/// </summary>
		public EElPGPDecompressionStreamException(int AErrorCode, String AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {
		}
		/// <summary>
		/// A bool third argument picks this overload over the formatted ones, so (5, "text", true)
		/// comes here while (5, "text", "x") goes to the String-parameter overload below.
		/// </summary>
		public EElPGPDecompressionStreamException(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
		}
		/// <summary>
		/// From here on the string is passed as AMessageFormat with typed parameters, and only the
		/// parameter types decide the overload: a null Param1 converts to String but not to int, so
		/// (5, fmt, null) resolves here.
		/// </summary>
		public EElPGPDecompressionStreamException(int AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1) {
		}
		/// <summary>
		/// An int literal Param1 resolves here rather than to the String overload above, so a
		/// number needs no conversion to text before the call.
		/// </summary>
		public EElPGPDecompressionStreamException(int AErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {
		}
		/// <summary>
		/// The String/int and int/String pairs are separate overloads, so swapping the two
		/// arguments still compiles but selects the mirror overload; (5, fmt, "x", 2) resolves here
		/// and (5, fmt, 2, "x") resolves to the next one.
		/// </summary>
		public EElPGPDecompressionStreamException(int AErrorCode, String AMessageFormat, String Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElPGPDecompressionStreamException(int AErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElPGPDecompressionStreamException(int AErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
		}
		/// <summary>
		/// Two String parameters; with an extra leading int, as in (5, 7, fmt, "x"), the call
		/// resolves instead to the supplementary-code overload further down.
		/// </summary>
		public EElPGPDecompressionStreamException(int AErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
		}
		/// <summary>
		/// Three-parameter forms always end with two ints; this overload and the next one differ
		/// only in the type of Param1.
		/// </summary>
		public EElPGPDecompressionStreamException(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
		}
		public EElPGPDecompressionStreamException(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
		}
		/// <summary>
		/// Four int parameters is the widest formatted form; a fifth argument does not compile
		/// against this class.
		/// </summary>
		public EElPGPDecompressionStreamException(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
		}
		/// <summary>
		/// Overloads from here take a supplementary code after AErrorCode and before the format,
		/// followed by one or two parameters.
		/// </summary>
		public EElPGPDecompressionStreamException(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
		}
		public EElPGPDecompressionStreamException(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
		}
		public EElPGPDecompressionStreamException(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElPGPDecompressionStreamException(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElPGPDecompressionStreamException(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}
	};
	/// <summary>
	/// Same constructor set and same EElPGPStreamException base as the decompression type, so the
	/// two can be told apart only by runtime type.
	/// </summary>
	public class EElPGPSigningStreamException : EElPGPStreamException {
		public EElPGPSigningStreamException(String AMessage) : base(AMessage) {
		}
		/// <summary>
		/// Mirrors the decompression overload with the same argument list, so switching the thrown
		/// type needs no change to the arguments.
		/// </summary>
		public EElPGPSigningStreamException(int AErrorCode, String AMessage) : base(AErrorCode, AMessage) {
		}
		public EElPGPSigningStreamException(int AErrorCode, int ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {
		}
		public EElPGPSigningStreamException(int AErrorCode, String AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {
		}
		public EElPGPSigningStreamException(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
		}
		public EElPGPSigningStreamException(int AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1) {
		}
		public EElPGPSigningStreamException(int AErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {
		}
		public EElPGPSigningStreamException(int AErrorCode, String AMessageFormat, String Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElPGPSigningStreamException(int AErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElPGPSigningStreamException(int AErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElPGPSigningStreamException(int AErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElPGPSigningStreamException(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
		}
		public EElPGPSigningStreamException(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
		}
		public EElPGPSigningStreamException(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
		}
		/// <summary>
		/// Single-parameter supplementary-code overloads differ only in the parameter type: String
		/// here, int in the next one.
		/// </summary>
		public EElPGPSigningStreamException(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
		}
		public EElPGPSigningStreamException(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
		}
		public EElPGPSigningStreamException(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElPGPSigningStreamException(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}
		/// <summary>
		/// String/String here versus int/String just above: (5, 7, fmt, 1, "x") selects the
		/// previous overload and (5, 7, fmt, "a", "b") selects this one.
		/// </summary>
		public EElPGPSigningStreamException(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}
	};
	/// <summary>
	/// Its base is EElPGPException rather than the stream exception base used by the two classes
	/// above.
	/// </summary>
	public class EElPGPInvalidOperationException : EElPGPException {
		public EElPGPInvalidOperationException(String AMessage) : base(AMessage) {
		}
		/// <summary>
		/// As in the other classes, nothing is checked or altered before the base call, so a null
		/// message reaches the base unchanged.
		/// </summary>
		public EElPGPInvalidOperationException(int AErrorCode, String AMessage) : base(AErrorCode, AMessage) {
		}
		public EElPGPInvalidOperationException(int AErrorCode, int ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {
		}
		public EElPGPInvalidOperationException(int AErrorCode, String AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {
		}
		public EElPGPInvalidOperationException(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
		}
		public EElPGPInvalidOperationException(int AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1) {
		}
		public EElPGPInvalidOperationException(int AErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {
		}
		public EElPGPInvalidOperationException(int AErrorCode, String AMessageFormat, String Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElPGPInvalidOperationException(int AErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElPGPInvalidOperationException(int AErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElPGPInvalidOperationException(int AErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElPGPInvalidOperationException(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
		}
		public EElPGPInvalidOperationException(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
		}
		public EElPGPInvalidOperationException(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
		}
		public EElPGPInvalidOperationException(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
		}
		public EElPGPInvalidOperationException(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
		}
		/// <summary>
		/// Two-parameter supplementary-code forms accept only int/int here, then int/String and
		/// String/String, so (5, 7, fmt, "a", 1) matches none of them and does not compile.
		/// </summary>
		public EElPGPInvalidOperationException(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElPGPInvalidOperationException(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElPGPInvalidOperationException(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}
	};
	/// <summary>
	/// Also based on EElPGPException, with the same nineteen forwarding constructors; only its type
	/// separates it from the invalid-operation class for handlers.
	/// </summary>
	public class EElPGPFileException : EElPGPException {
		public EElPGPFileException(String AMessage) : base(AMessage) {
		}
		public EElPGPFileException(int AErrorCode, String AMessage) : base(AErrorCode, AMessage) {
		}
		public EElPGPFileException(int AErrorCode, int ASupplErrorCode, String AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {
		}
		/// <summary>
		/// A caught exception is kept as InnerException only when the throw goes through this
		/// overload.
		/// </summary>
		public EElPGPFileException(int AErrorCode, String AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) {
		}
		public EElPGPFileException(int AErrorCode, String AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
		}
		public EElPGPFileException(int AErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, AMessageFormat, Param1) {
		}
		public EElPGPFileException(int AErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {
		}
		public EElPGPFileException(int AErrorCode, String AMessageFormat, String Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
		}
		/// <summary>
		/// int first and String second: (5, fmt, 2, "path") resolves here, while (5, fmt, "path",
		/// 2) resolves to the overload above.
		/// </summary>
		public EElPGPFileException(int AErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElPGPFileException(int AErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElPGPFileException(int AErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElPGPFileException(int AErrorCode, String AMessageFormat, String Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
		}
		public EElPGPFileException(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
		}
		public EElPGPFileException(int AErrorCode, String AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
		}
		public EElPGPFileException(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
		}
		public EElPGPFileException(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
		}
		public EElPGPFileException(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElPGPFileException(int AErrorCode, int ASupplErrorCode, String AMessageFormat, int Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}
		/// <summary>
		/// Each body only calls base, so adding an overload to any of these classes needs a base
		/// constructor with the same signature.
		/// </summary>
		public EElPGPFileException(int AErrorCode, int ASupplErrorCode, String AMessageFormat, String Param1, String Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}
	};
}
