using System;
using System.Text;

namespace SBBaseClasses
{
	/// <summary>
	/// Base of the unit errors: a message, an error code and a supplementary code. The format
	/// overloads fill %s/%d (or {0}, {1} ...) placeholders from the parameters in order.
	/// </summary>
	public class ESecureBlackboxError : Exception
	{
		protected internal int FErrorCode;
		protected internal int FSupplErrorCode;

		public int ErrorCode { get { return FErrorCode; } }

		public int SupplErrorCode { get { return FSupplErrorCode; } }

		public ESecureBlackboxError(string AMessage) : base(AMessage) { }
		public ESecureBlackboxError(int AErrorCode, string AMessage) : this(AErrorCode, 0, AMessage) { }
		public ESecureBlackboxError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AMessage)
		{
			FErrorCode = AErrorCode;
			FSupplErrorCode = ASupplErrorCode;
		}
		public ESecureBlackboxError(int AErrorCode, string AMessage, Exception InnerException) : base(AMessage, InnerException)
		{
			FErrorCode = AErrorCode;
		}
		public ESecureBlackboxError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage)
			: this(AErrorCode, 0, AInsertErrorCodeToMessage ? AMessage + " (error code " + AErrorCode + ")" : AMessage) { }
		public ESecureBlackboxError(int AErrorCode, string AMessageFormat, string Param1) : this(AErrorCode, 0, Fmt(AMessageFormat, Param1)) { }
		public ESecureBlackboxError(int AErrorCode, string AMessageFormat, int Param1) : this(AErrorCode, 0, Fmt(AMessageFormat, Param1)) { }
		public ESecureBlackboxError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : this(AErrorCode, 0, Fmt(AMessageFormat, Param1, Param2)) { }
		public ESecureBlackboxError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : this(AErrorCode, 0, Fmt(AMessageFormat, Param1, Param2)) { }
		public ESecureBlackboxError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : this(AErrorCode, 0, Fmt(AMessageFormat, Param1, Param2)) { }
		public ESecureBlackboxError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : this(AErrorCode, 0, Fmt(AMessageFormat, Param1, Param2)) { }
		public ESecureBlackboxError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : this(AErrorCode, 0, Fmt(AMessageFormat, Param1, Param2, Param3)) { }
		public ESecureBlackboxError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : this(AErrorCode, 0, Fmt(AMessageFormat, Param1, Param2, Param3)) { }
		public ESecureBlackboxError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : this(AErrorCode, 0, Fmt(AMessageFormat, Param1, Param2, Param3, Param4)) { }
		public ESecureBlackboxError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : this(AErrorCode, ASupplErrorCode, Fmt(AMessageFormat, Param1)) { }
		public ESecureBlackboxError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : this(AErrorCode, ASupplErrorCode, Fmt(AMessageFormat, Param1)) { }
		public ESecureBlackboxError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : this(AErrorCode, ASupplErrorCode, Fmt(AMessageFormat, Param1, Param2)) { }
		public ESecureBlackboxError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : this(AErrorCode, ASupplErrorCode, Fmt(AMessageFormat, Param1, Param2)) { }
		public ESecureBlackboxError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : this(AErrorCode, ASupplErrorCode, Fmt(AMessageFormat, Param1, Param2)) { }

		static string Fmt(string Format, params object[] Args)
		{
			if (Format.IndexOf("{0}", StringComparison.Ordinal) >= 0)
				return string.Format(Format, Args);
			StringBuilder sb = new StringBuilder();
			int k = 0;
			for (int i = 0; i < Format.Length; i++)
			{
				if (Format[i] == '%' && i + 1 < Format.Length && (Format[i + 1] == 's' || Format[i + 1] == 'd') && k < Args.Length)
				{
					sb.Append(Args[k++]);
					i++;
				}
				else
					sb.Append(Format[i]);
			}
			return sb.ToString();
		}
	}

	/// <summary>
	/// An error the components must not swallow (see TElStandardExceptionHandler).
	/// </summary>
	public class EElNonCatchableError : ESecureBlackboxError
	{
		public EElNonCatchableError(string AMessage) : base(AMessage) { }
		public EElNonCatchableError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElNonCatchableError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
		public EElNonCatchableError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
		public EElNonCatchableError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
		public EElNonCatchableError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElNonCatchableError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElNonCatchableError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElNonCatchableError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElNonCatchableError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElNonCatchableError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElNonCatchableError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public EElNonCatchableError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public EElNonCatchableError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
		public EElNonCatchableError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElNonCatchableError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElNonCatchableError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElNonCatchableError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElNonCatchableError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	}
}
