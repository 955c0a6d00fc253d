/*
 * Defines the IMAP client's exception type and a small holder for one protocol line, together with
 * a flag that marks the line as a literal. The exception type adds no state of its own, so it can
 * be caught either as itself or as ESecureBlackboxError. TElIMAPLiteralContext keeps its line
 * string until Destroy releases it.
 */
using System;
using SBCustomCertStorage;
using SBUtils;
using SBConstants;
using SBSSLConstants;
using SBSSLCommon;
using SBStrUtils;
using SBStringList;
using SBTypes;
using SBIMAPUtils;
using SBBaseClasses;
using SBSASL;
using System.Runtime.CompilerServices;
using SBMessages;
namespace SBIMAPClient
{
	/// <summary>
	/// Each constructor passes its arguments unchanged, and in the same order, to the
	/// ESecureBlackboxError constructor of the same shape. The overloads differ only in which of
	/// these they carry: error code, supplementary code, inner exception, insert flag, or up to
	/// four int or string format parameters.
	/// </summary>
	public class EElIMAPError : SBBaseClasses.ESecureBlackboxError
	{
		
		public EElIMAPError(string AMessage)
			: base(AMessage)
		{
		}
		
		public EElIMAPError(int AErrorCode, string AMessage)
			: base(AErrorCode, AMessage)
		{
		}
		
		public EElIMAPError(int AErrorCode, int ASupplErrorCode, string AMessage)
			: base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		/// <summary>
		/// The caught exception goes to the base alongside the code and message.
		/// </summary>
		public EElIMAPError(int AErrorCode, string AMessage, Exception InnerException)
			: base(AErrorCode, AMessage, InnerException)
		{
		}
		
		/// <summary>
		/// AInsertErrorCodeToMessage is only passed on; what it changes is decided by the base
		/// class.
		/// </summary>
		public EElIMAPError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		/// <summary>
		/// In the format overloads, Param1 onward follow the format string in the same order they
		/// are given, so that order must match the format.
		/// </summary>
		public EElIMAPError(int AErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElIMAPError(int AErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElIMAPError(int AErrorCode, string AMessageFormat, string Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElIMAPError(int AErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElIMAPError(int AErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElIMAPError(int AErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElIMAPError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElIMAPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElIMAPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4)
			: base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		/// <summary>
		/// These add a supplementary code ahead of the format, the same way as the three-argument
		/// overload above.
		/// </summary>
		public EElIMAPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElIMAPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElIMAPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElIMAPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElIMAPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2)
			: base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}
	
	public class Unit : __Global
	{
	}
	
	/// <summary>
	/// Pairs one line of IMAP text with a literal flag. IsLiteral starts false because the
	/// constructor sets only the line.
	/// </summary>
	public class TElIMAPLiteralContext : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FLine;
		protected internal bool FIsLiteral;
		
		public TElIMAPLiteralContext(string Line)
		{
			FLine = Line;
		}
		
		/// <summary>
		/// The line is handed to ReleaseString before the base teardown runs.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FLine);
			base.Destroy();
		}
		
		public string Line
		{
			get
			{
				return FLine;
			}
			set
			{
				FLine = value;
			}
		}
		
		public bool IsLiteral
		{
			get
			{
				return FIsLiteral;
			}
			set
			{
				FIsLiteral = value;
			}
		}
	}
}
