/*
 * Exception type for hash-function errors in this namespace. Each constructor passes its
 * arguments, unchanged and in the same order, to the matching ESecureBlackboxError constructor.
 * The base class therefore handles message text, error codes, formatting and inner-exception
 * chaining. This type adds no state or behavior of its own; it only lets callers catch
 * hash-function failures by type.
 */
using System;
using System.Security.Cryptography;
using SBConstants;
using SBASN1Tree;
using SBStrUtils;
using SBUtils;
using SBCryptoProv;
using Microsoft.Win32.SafeHandles;
using SBBaseClasses;

namespace SBHashFunction
{
	/// <summary>
	/// Handlers for ESecureBlackboxError also catch this type, because it derives from it.
	/// </summary>
	public class EElHashFunctionError : SBBaseClasses.ESecureBlackboxError
	{
		/// <summary>
		/// Takes only a message; this overload supplies no error code of its own.
		/// </summary>
		public EElHashFunctionError(string AMessage) : base(AMessage)
		{
		}
		public EElHashFunctionError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
		/// <summary>
		/// Carries a supplementary error code next to the primary one.
		/// </summary>
		public EElHashFunctionError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		/// <summary>
		/// Keeps the underlying exception as InnerException, so the original failure stays visible
		/// to handlers.
		/// </summary>
		public EElHashFunctionError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}
		/// <summary>
		/// The flag is passed on as is; the base constructor decides whether the code is inserted
		/// into the message.
		/// </summary>
		public EElHashFunctionError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		/// <summary>
		/// This overload and the ones after it take a message format plus one to four string or int
		/// parameters, which the base class combines into the message.
		/// </summary>
		public EElHashFunctionError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		public EElHashFunctionError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		public EElHashFunctionError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElHashFunctionError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElHashFunctionError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElHashFunctionError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElHashFunctionError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		public EElHashFunctionError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		public EElHashFunctionError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		/// <summary>
		/// The remaining overloads add the supplementary code to the format-and-parameter forms.
		/// </summary>
		public EElHashFunctionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		public EElHashFunctionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		public EElHashFunctionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElHashFunctionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		public EElHashFunctionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
