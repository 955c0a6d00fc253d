using System;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography;

namespace ipc220m
{
	/// <summary>
	/// Exception type carrying an error code and message.
	/// </summary>
	internal sealed class EncryptException : WyQ
	{
		/// <summary>
		/// Creates an instance of the exception type.
		/// </summary>
		/// <param name="code">The error code that is associated with this error.</param>
		/// <param name="message">The message that is associated with this exception.</param>
		internal EncryptException(int code, string message) : base(code, message)
		{
		}

		/// <summary>
		/// Creates an instance of the exception type wrapping another exception type.
		/// </summary>
		/// <param name="exception">The exception to be wrapped.</param>
		/// <param name="code">The error code that is associated with this error.</param>
		/// <param name="source">The source of the error.</param>
		internal EncryptException(System.Exception exception, int code, string source) : base(exception, code, source)
		{
		}
	}

	/// <summary>
	/// Exception type carrying an error code and message.
	/// </summary>
	internal sealed class EncryptCoreException : WyQ
	{
		/// <summary>
		/// Creates an instance of the exception type.
		/// </summary>
		/// <param name="code">The error code that is associated with this error.</param>
		/// <param name="message">The message that is associated with this exception.</param>
		internal EncryptCoreException(int code, string message) : base(code, message)
		{
		}

		/// <summary>
		/// Creates an instance of the exception type wrapping another exception type.
		/// </summary>
		/// <param name="exception">The exception to be wrapped.</param>
		/// <param name="code">The error code that is associated with this error.</param>
		/// <param name="source">The source of the error.</param>
		internal EncryptCoreException(System.Exception exception, int code, string source) : base(exception, code, source)
		{
		}
	}

	/// <summary>
	/// Exception type carrying an error code and message.
	/// </summary>
	internal sealed class EncryptHelperException : WyQ
	{
		/// <summary>
		/// Creates an instance of the exception type.
		/// </summary>
		/// <param name="code">The error code that is associated with this error.</param>
		/// <param name="message">The message that is associated with this exception.</param>
		internal EncryptHelperException(int code, string message) : base(code, message)
		{
		}

		/// <summary>
		/// Creates an instance of the exception type wrapping another exception type.
		/// </summary>
		/// <param name="exception">The exception to be wrapped.</param>
		/// <param name="code">The error code that is associated with this error.</param>
		/// <param name="source">The source of the error.</param>
		internal EncryptHelperException(System.Exception exception, int code, string source) : base(exception, code, source)
		{
		}
	}
}
