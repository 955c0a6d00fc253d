/*
 * Defines three exception types for PKCS#5 failures. EElPKCS5Error derives from
 * SBBaseClasses.ESecureBlackboxError, and EElPKCS5InternalError and EElPKCS5InvalidPasswordError
 * both derive from EElPKCS5Error, so a handler for EElPKCS5Error also catches the other two. None
 * of the classes adds fields, properties or logic. Every constructor hands its arguments unchanged
 * to the base constructor with the same parameter list. The three classes offer the same
 * constructor overload set, so code that raises one kind can switch to another by changing only
 * the type name.
 */
using System;
namespace SBPKCS5
{
	
	/// <summary>
	/// Differs from EElPKCS5Error only in its type, which lets a catch clause single it out; each
	/// overload below forwards to the EElPKCS5Error constructor with identical parameters.
	/// </summary>
	public class EElPKCS5InternalError : SBPKCS5.EElPKCS5Error
	{
		public EElPKCS5InternalError(string AMessage)
			: base(AMessage)
		{
		}
		
		public EElPKCS5InternalError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// Overloads are chosen by argument types, so order matters: (code, int, string) picks this
		/// one, which takes a supplementary code and a plain message, while (code, string, int)
		/// picks a format string with one integer parameter.
		/// </summary>
		public EElPKCS5InternalError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// A literal null as the third argument matches both this Exception overload and the
		/// string-parameter overload, so such a call does not compile until the null is cast to
		/// Exception or string.
		/// </summary>
		public EElPKCS5InternalError(int AErrorCode, string AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}
		
		/// <summary>
		/// A bool third argument selects this overload; the flag is passed to the base as is, and
		/// the base decides what it does with the message.
		/// </summary>
		public EElPKCS5InternalError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		/// <summary>
		/// Format overloads take up to four parameters, each typed string or int in a fixed
		/// position; a combination not listed here, such as two strings followed by an int, has no
		/// matching constructor and fails to compile.
		/// </summary>
		public EElPKCS5InternalError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPKCS5InternalError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPKCS5InternalError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS5InternalError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS5InternalError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS5InternalError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS5InternalError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPKCS5InternalError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPKCS5InternalError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		/// <summary>
		/// These overloads pair a supplementary error code with a format string and, unlike the
		/// ones above, accept at most two parameters.
		/// </summary>
		public EElPKCS5InternalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPKCS5InternalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPKCS5InternalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS5InternalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS5InternalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
	/// <summary>
	/// Has the same constructor set as EElPKCS5InternalError and likewise forwards each one to
	/// EElPKCS5Error; only its type distinguishes it, letting a handler treat it apart from other
	/// EElPKCS5Error cases.
	/// </summary>
	public class EElPKCS5InvalidPasswordError : SBPKCS5.EElPKCS5Error
	{
		public EElPKCS5InvalidPasswordError(string AMessage)
			: base(AMessage)
		{
		}
		
		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
		{
		}
		
		public EElPKCS5InvalidPasswordError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElPKCS5InvalidPasswordError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPKCS5InvalidPasswordError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPKCS5InvalidPasswordError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS5InvalidPasswordError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS5InvalidPasswordError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
	/// <summary>
	/// Root of the PKCS#5 exception types here; it adds no members either, so all behaviour of
	/// these constructors, including how codes and format parameters become the message, lives in
	/// ESecureBlackboxError.
	/// </summary>
	public class EElPKCS5Error : SBBaseClasses.ESecureBlackboxError
	{
		public EElPKCS5Error(string AMessage)
			: base(AMessage)
		{
		}
		
		public EElPKCS5Error(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// The second int reaches the base as ASupplErrorCode next to AErrorCode; nothing in these
		/// classes reads either value back.
		/// </summary>
		public EElPKCS5Error(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElPKCS5Error(int AErrorCode, string AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElPKCS5Error(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EElPKCS5Error(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPKCS5Error(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPKCS5Error(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS5Error(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS5Error(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS5Error(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS5Error(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElPKCS5Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		/// <summary>
		/// This is the only overload taking four format parameters, all of them int.
		/// </summary>
		public EElPKCS5Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElPKCS5Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPKCS5Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElPKCS5Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS5Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElPKCS5Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
}
