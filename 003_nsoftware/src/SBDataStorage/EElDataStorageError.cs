/*
 * The exception type raised by the data storage classes, derived from ESecureBlackboxError so that
 * a handler for the base type also catches it. Each constructor passes its arguments unchanged to
 * the base constructor with the same parameter list and adds no state or behaviour of its own.
 */
using System;

using SBBaseClasses;
using SBStrUtils;

namespace SBDataStorage
{
	/// <summary>
	/// The overloads differ only in which mix of error code, supplementary code, message or format
	/// string and parameters they accept, so callers pick the one matching the details they have.
	/// </summary>
	public class EElDataStorageError : ESecureBlackboxError
	{
		/// <summary>
		/// The message-only form passes no error code of its own.
		/// </summary>
		public EElDataStorageError(string AMessage) : base(AMessage)
		{
		}
		
		public EElDataStorageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// Carries a supplementary code beside the main error code, both handed to the base class
		/// as given.
		/// </summary>
		public EElDataStorageError (int AErrorCode, int ASupplErrorCode, string AMessage) : base (AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// The inner exception is passed to the base so the underlying failure stays attached to
		/// the raised error.
		/// </summary>
		public EElDataStorageError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}
		
		/// <summary>
		/// The flag is passed to the base as given; this class does not act on it.
		/// </summary>
		public EElDataStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		/// <summary>
		/// The format-string forms forward the format and its string or integer parameters
		/// unchanged and leave building the final message to the base class.
		/// </summary>
		public EElDataStorageError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElDataStorageError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElDataStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElDataStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		/// <summary>
		/// The same format-string forwarding, with a supplementary error code added ahead of the
		/// format.
		/// </summary>
		public EElDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElDataStorageError (int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElDataStorageError (int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElDataStorageError (int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base (AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
