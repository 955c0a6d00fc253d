/*
 * Defines the exception raised for OneDrive data storage failures. Every constructor passes its
 * arguments unchanged to the constructor of SBDataStorage.EElDataStorageError with the same
 * signature, so message building, codes and inner exceptions all behave as in that base type. The
 * overloads differ in three ways: whether a supplementary error code is given, whether an inner
 * exception or the insert-code flag is supplied, and how many string or int format parameters
 * follow the message format. Choosing an overload is only a matter of which arguments the throw
 * site already has.
 */
using System;

namespace SBOneDriveDataStorageV1
{	
	public class EElOneDriveDataStorageError : SBDataStorage.EElDataStorageError
    {
		/// <summary>
		/// Message-only form, for failures that carry no numeric code.
		/// </summary>
		public EElOneDriveDataStorageError(string AMessage) : base(AMessage)
        {
        }

		/// <summary>
		/// Code-plus-message form. TElOneDriveUserInfo uses it, for example (129043, "OneDrive data
		/// storage not found") when it has no storage.
		/// </summary>
		public EElOneDriveDataStorageError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
        {
        }
		
		/// <summary>
		/// Adds a supplementary code next to the main code for the base type to keep.
		/// </summary>
		public EElOneDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
        {
            
        }
		
		/// <summary>
		/// Wraps a lower-level exception so it stays reachable as InnerException.
		/// </summary>
		public EElOneDriveDataStorageError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
        {
        }
		
		/// <summary>
		/// The flag is passed on as AInsertErrorCodeToMessage; the base type decides how the code
		/// appears in the text.
		/// </summary>
		public EElOneDriveDataStorageError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
        {
        }
		
		/// <summary>
		/// From here on the message is a format string, filled by the base type from the trailing
		/// parameters in order.
		/// </summary>
		public EElOneDriveDataStorageError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }
		
		public EElOneDriveDataStorageError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
        {
        }
		
		public EElOneDriveDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
		
		public EElOneDriveDataStorageError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
		
		public EElOneDriveDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
		
        public EElOneDriveDataStorageError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
        {
        }
		
        /// <summary>
        /// Three-parameter forms: a leading string or int, followed by two ints.
        /// </summary>
        public EElOneDriveDataStorageError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
		
        public EElOneDriveDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
        {
        }
		
		public EElOneDriveDataStorageError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
        {
        }
		
		/// <summary>
		/// These forms combine a supplementary code with one or two format parameters.
		/// </summary>
		public EElOneDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
		
		public EElOneDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
        {
        }
		
		public EElOneDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
		
		public EElOneDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }

		public EElOneDriveDataStorageError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
        {
        }
    }
}
