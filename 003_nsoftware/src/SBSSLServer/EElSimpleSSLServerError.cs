/*
 * EElSimpleSSLServerError is an exception type that adds no fields or logic of its own. Each
 * constructor passes its arguments unchanged to the EElSSLServerError constructor with the same
 * signature. The overloads cover a plain message, an error code with an optional supplementary
 * code, an inner exception, a flag for inserting the code into the message, and format strings
 * with one to four string or integer parameters.
 */
using System;


namespace SBSSLServer
{
	public class EElSimpleSSLServerError : EElSSLServerError
	{
		public EElSimpleSSLServerError(string AMessage) : base(AMessage)
		{
		}
		
		/// <summary>
		/// The error code is kept alongside the message by the base class.
		/// </summary>
		public EElSimpleSSLServerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// This adds a supplementary code next to the main error code.
		/// </summary>
		public EElSimpleSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// This wraps an underlying exception as the inner exception.
		/// </summary>
		public EElSimpleSSLServerError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}
		
		/// <summary>
		/// The flag is passed on and controls whether the code is added to the message text.
		/// </summary>
		public EElSimpleSSLServerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		/// <summary>
		/// From here on, the message is a format string whose parameters are passed separately.
		/// Combining them is done entirely by the base constructor.
		/// </summary>
		public EElSimpleSSLServerError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElSimpleSSLServerError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElSimpleSSLServerError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElSimpleSSLServerError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElSimpleSSLServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElSimpleSSLServerError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElSimpleSSLServerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElSimpleSSLServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElSimpleSSLServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		/// <summary>
		/// These overloads pair the format-string forms with a supplementary error code.
		/// </summary>
		public EElSimpleSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElSimpleSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElSimpleSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElSimpleSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElSimpleSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
	
}
