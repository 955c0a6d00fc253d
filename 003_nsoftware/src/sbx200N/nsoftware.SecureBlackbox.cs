/*
 * Static helpers in nYK convert between integer codes, bit masks and SecureBlackbox enums, build
 * mail address, header and search strings, and compose error text from exceptions. Two of them run
 * one-time setup of the MIME/S/MIME and PDF subsystems, guarded by the SBUtils global lock. The
 * rest of the file declares event-sink interfaces, built from Fire* methods, plus several
 * delegates and one internal struct. The helpers do not call each other except inside the
 * formatting groups. The only shared state is the two setup flags M and fem, each read before and
 * again after the lock is taken.
 */
using System;
using System.Security;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Diagnostics.CodeAnalysis;

namespace sbx200N
{
   /// <summary>
   /// nYK is a stateless helper class apart from its two setup flags, so its methods can be called
   /// in any order from any component.
   /// </summary>
   [SuppressMessage("Microsoft.Design", "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
	[SuppressMessage("Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveConstructors")]
	public static class nYK
	{
		/// <summary>
		/// True when every bit set in A is also set in B. For example, A = 5 and B = 7 gives 5
		/// &amp; 7 = 5, so true, while A = 5 and B = 4 gives 4, so false. A = 0 is true for any B.
		/// </summary>
		internal static bool a(int A, int B)
		{
			return (A & B) == A;
		}

		/// <summary>
		/// Turns the bits of mask B on or off in the extension set's Included field, leaving all
		/// other bits as they were. For example, Included = 3, B = 4 and C = true gives 7, and C =
		/// false with B = 1 turns 3 into 2.
		/// </summary>
		internal static void a(SBX509Ext.TElCertificateExtensions A, int B, bool C)
		{
			if (C) A.Included = A.Included | B;
			else A.Included = A.Included & ~B;
		}

		/// <summary>
		/// Same subset test as a(int, int): true only when all bits of A are present in B.
		/// </summary>
		internal static bool K(int A, int B)
		{
			return (A & B) == A;
		}

		/// <summary>
		/// A third copy of the subset test. A = 0 always passes.
		/// </summary>
		internal static bool w(int A, int B)
		{
			return (A & B) == A;
		}

		/// <summary>
		/// Takes the text between the first "(" and the first ")" that fc.f reports, when both
		/// positions pass the fc.V() check. Failing that check gives "", and any exception inside,
		/// such as a bad length when ")" comes first, is swallowed and also gives "".
		/// </summary>
		internal static string R(string A)
		{
			try
			{
				int iFirstPos = fc.f(A, "(");
				int iSecondPos = fc.f(A, ")");
				if (iFirstPos >= fc.V() && iSecondPos >= fc.V())
				{
					return fc.B(A, iFirstPos + 1, iSecondPos - iFirstPos - 1);
				}
				return "";
			}
			catch (Exception )
			{
				return "";
			}
		}

		/// <summary>
		/// Pulls an integer error code from an exception. For fm it uses p(), for
		/// ESecureBlackboxError it uses ErrorCode, and any other type, including null, yields 0.
		/// The fm test runs first, so it wins for an object that matches both types.
		/// </summary>
		internal static int G(Exception A)
		{
			if (A as fm != null)
				return (A as fm).p();
			if (A as SBBaseClasses.ESecureBlackboxError != null)
				return (A as SBBaseClasses.ESecureBlackboxError).ErrorCode;
			return 0;
		}

		/// <summary>
		/// A null exception gets fc.x() instead of a type name, so callers can pass a missing
		/// exception without a null check here.
		/// </summary>
		internal static string B(Exception A)
		{
			if (A == null)
			{
				return fc.x();
			}
			return A.GetType().FullName;
		}

		/// <summary>
		/// Builds "[Full.Type.Name] message", for example "[System.IO.IOException] disk full".
		/// </summary>
		internal static string y(Exception A)
		{
			return "[" + B(A) + "] " + A.Message;
		}

		/// <summary>
		/// Like y, but also appends the SecureBlackbox error code as " (" + fc.OX(code) + "/0x" +
		/// fc.G(code, 5) + ")", so the same code appears in two renderings.
		/// </summary>
		internal static string m(SBBaseClasses.ESecureBlackboxError err)
		{
			return "[" + B(err) + "] " + err.Message + " (" + fc.OX(err.ErrorCode) + "/0x" + fc.G(err.ErrorCode, 5) + ")";
		}

		/// <summary>
		/// Builds the text for an error event from code C, description B and an optional cause A. A
		/// nonzero code is appended to the description through fc.OX and an 8-wide fc.G, while code
		/// 0 leaves the description bare. When a cause is present, its bracketed summary follows on
		/// a new line. SecureBlackbox errors use m, so their own code shows too, and other
		/// exceptions use y.
		/// </summary>
		internal static string K(int C, string B, Exception A)
		{
			string S;
			if (C == 0)
			{
				S = B;
			}
			else
			{
				S = B + " (" + fc.OX(C) + "/0x" + fc.G(C, 8) + ")";
			}
			if (A == null)
			{
				return S;
			}
			// A CRLF separates the description from the cause text only when fc.t rejects S.
			// Otherwise the cause text is appended to S with no separator.
			if (!fc.t(S))
			{
				S += "\r\n";
			}
			// The ESecureBlackboxError test must come before the general case, or its own error
			// code would be dropped from the message.
			if (A as SBBaseClasses.ESecureBlackboxError != null)
			{
				S += m(A as SBBaseClasses.ESecureBlackboxError);
			}
			else
			{
				S += y(A);
			}
			return S;
		}

		/// <summary>
		/// Maps the integer statement-type setting to the Authenticode enum: 1 is individual, 2 is
		/// commercial, and every other value, including 0 and negatives, becomes acsUnknown.
		/// </summary>
		internal static SBAuthenticode.TSBAuthenticodeStatementType w(int A)
		{
			switch (A)
			{
			case 1:
				return SBAuthenticode.TSBAuthenticodeStatementType.acsIndividual;
			case 2:
				return SBAuthenticode.TSBAuthenticodeStatementType.acsCommercial;
			}
			return SBAuthenticode.TSBAuthenticodeStatementType.acsUnknown;
		}

		/// <summary>
		/// Only 1 selects the legacy timestamp type. Every other value, including 0, gives the
		/// trusted type, so there is no unknown result.
		/// </summary>
		internal static SBAuthenticode.TSBAuthenticodeTimestampType f(int A)
		{
			if (A == 1)
			{
				return SBAuthenticode.TSBAuthenticodeTimestampType.actLegacy;
			}
			return SBAuthenticode.TSBAuthenticodeTimestampType.actTrusted;
		}

		/// <summary>
		/// Converts Authenticode validity into an integer result code. Valid is 0, an untrusted
		/// root is 3 and a missing certificate is 4. A generally invalid signature and a bad hash
		/// both give 2, so callers cannot tell them apart from this code alone, and anything
		/// unlisted gives 1.
		/// </summary>
		internal static int e(SBAuthenticode.TSBAuthenticodeValidity validity)
		{
			switch (validity)
			{
			case SBAuthenticode.TSBAuthenticodeValidity.avValid:
				return 0;
			case SBAuthenticode.TSBAuthenticodeValidity.avInvalid:
				return 2;
			case SBAuthenticode.TSBAuthenticodeValidity.avCertificateMissing:
				return 4;
			case SBAuthenticode.TSBAuthenticodeValidity.avUntrustedRoot:
				return 3;
			case SBAuthenticode.TSBAuthenticodeValidity.avInvalidHash:
				return 2;
			default:
				return 1;
			}
		}

		/// <summary>
		/// Set to true only after both MIME-related Initialize calls return. It is read without the
		/// lock as a fast path in a().
		/// </summary>
		internal static bool M = false;

		/// <summary>
		/// One-time setup of the MIME and S/MIME globals. It uses a check, lock, check again
		/// pattern: a thread that waited on the lock while another finished setup sees M already
		/// true and returns without initializing twice. If either Initialize throws, M stays false,
		/// the finally block still releases the lock, and the next call tries again.
		/// </summary>
		internal static void a()
		{
			if (M)
			{
				return;
			}
			SBUtils.__Global.AcquireGlobalLock();
			try
			{
				if (M)
				{
					return;
				}
				SBMIME.__Global.Initialize();
				SBSMIMECore.__Global.Initialize();
				M = true;
			}
			finally
			{
				SBUtils.__Global.ReleaseGlobalLock();
			}
		}

		/// <summary>
		/// Returns the extension of file name A. Path.GetExtension yields for example ".jpg" for
		/// "photo.jpg", and a leading dot is then cut through fc.V, because e() compares the result
		/// with the bare "jpg". A name with no extension gives whatever GetExtension returns for
		/// that case.
		/// </summary>
		internal static string K(string A)
		{
			string str;
			str = System.IO.Path.GetExtension(A);
			if (SBStrUtils.__Global.StringStartsWith(str, "."))
				str = fc.V(str, fc.V() + 1);
			return str;
		}

		/// <summary>
		/// Maps 1, 2 and 3 to 8-bit, Base64 and quoted-printable header encoding, and any other
		/// value to auto-detect. The numbering matches t(), so the same setting can be turned into
		/// both the enum and its text name.
		/// </summary>
		internal static SBMIME.TElHeaderEncoding O(int A)
		{
			switch (A)
			{
				case 1:
					return SBMIME.TElHeaderEncoding.he8bit;
				case 2:
					return SBMIME.TElHeaderEncoding.heBase64;
				case 3:
					return SBMIME.TElHeaderEncoding.heQuotedPrintable;
			}
			return SBMIME.TElHeaderEncoding.heAutoDetect;
		}

		/// <summary>
		/// Text form of the same 1 to 3 encoding codes. Values outside 1 to 3 give fc.x(), not
		/// "auto".
		/// </summary>
		internal static string t(int A)
		{
			switch (A)
			{
				case 1:
					return "8bit";
				case 2:
					return "base64";
				case 3:
					return "quoted-printable";
			}
			return fc.x();
		}

		/// <summary>
		/// Priority scale 0 to 4 with 2 as normal. Any value other than 0, 1, 3 or 4, including
		/// out-of-range numbers like 7, is treated as normal.
		/// </summary>
		internal static SBMIME.TElMIMEMessagePriority D(int A)
		{
			switch (A)
			{
				case 0:
					return SBMIME.TElMIMEMessagePriority.mpLowest;
				case 1:
					return SBMIME.TElMIMEMessagePriority.mpLow;
				case 3:
					return SBMIME.TElMIMEMessagePriority.mpHigh;
				case 4:
					return SBMIME.TElMIMEMessagePriority.mpHighest;
			}
			return SBMIME.TElMIMEMessagePriority.mpNormal;
		}

		/// <summary>
		/// Inverse of D. For n from 0 to 4, L(D(n)) returns n, and any enum value not listed,
		/// normal included, maps back to 2.
		/// </summary>
		internal static int L(SBMIME.TElMIMEMessagePriority A)
		{
			switch (A)
			{
				case SBMIME.TElMIMEMessagePriority.mpLowest:
					return 0;
				case SBMIME.TElMIMEMessagePriority.mpLow:
					return 1;
				case SBMIME.TElMIMEMessagePriority.mpHigh:
					return 3;
				case SBMIME.TElMIMEMessagePriority.mpHighest:
					return 4;
			}
			return 2;
		}

		/// <summary>
		/// Removes one pair of enclosing double quotes. Null and strings shorter than two
		/// characters come back unchanged. Otherwise the characters at fc.V() and iLen - fc.e() are
		/// both compared with '"', and only if both match does fc.B take iLen - 2 characters
		/// starting one past the first. A value quoted on one side only is returned as is.
		/// </summary>
		internal static string I(string A)
		{
			string a = A;
			int iLen = ((a != null) ? a.Length : 0);
			if (iLen < 2)
				return A;
			if (A[fc.V()] != '\"' || A[iLen - fc.e()] != '\"')
				return A;
			return fc.B(A, fc.V() + 1, iLen - 2);
		}

		/// <summary>
		/// Same rule as I, but for a pair of enclosing angle brackets, as around a message
		/// identifier. A string like "&lt;abc" with no closing bracket is left unchanged.
		/// </summary>
		internal static string J(string A)
		{
			string a = A;
			int iLen = ((a != null) ? a.Length : 0);
			if (iLen < 2)
				return A;
			if (A[fc.V()] != '<' || A[iLen - fc.e()] != '>')
				return A;
			return fc.B(A, fc.V() + 1, iLen - 2);
		}

		/// <summary>
		/// Parses an RFC 822 date into universal time and formats it with fc.L. The date starts as
		/// EmptyDateTime, and when parsing fails the result is fc.x() rather than an exception.
		/// </summary>
		internal static string Ru(string A)
		{
			DateTime date = SBUtils.__Global.EmptyDateTime();
			if (SBUtils.__Global.RFC822TimeStringToUniversalTime(A, ref date))
				return fc.L(date);
			return fc.x();
		}

		/// <summary>
		/// Sets the MIME content type and subtype on part B from the attachment A. An explicit
		/// subtype kW() wins: its type is kv(), or "image" when fc.t rejects kv(). Without a
		/// subtype, a given type kv() is used alone unless it is "image" and a file name ki() is
		/// present. In that case, and when no type is given, the type is derived from the file
		/// name's extension.
		/// </summary>
		internal static void e(nbl A, SBMIME.TElMessagePart B)
		{
			if (!fc.t(A.kW()))
			{
				if (fc.t(A.kv()))
					B.SetContentType("image", false);
				else
					B.SetContentType(A.kv(), false);

				B.SetContentSubtype(A.kW(), false);
			}
			else if (!fc.t(A.kv()) && 
				(!SBStrUtils.__Global.StringEquals(A.kv(), "image", true) || fc.t(A.ki())))
			{
				B.SetContentType(A.kv(), false);
			}
			else
			{
				// Extension-based fallback. A name with no usable extension becomes
				// application/octet-stream. Otherwise the extension is taken as an image subtype,
				// for example "logo.png" gives image/png.
				string ext = K(A.ki());
				if (fc.t(ext))
				{
					B.SetContentType("application", false);
					B.SetContentSubtype("octet-stream", false);
				}
				else 
				{
					// "jpg" is rewritten because the image subtype is "jpeg", so "photo.jpg" gives
					// image/jpeg.
					if (SBStrUtils.__Global.StringEquals(ext, "jpg"))
						ext = "jpeg";

					B.SetContentType("image", false);
					B.SetContentSubtype(ext, false);
				}
			}
		}

		/// <summary>
		/// The 12 header names RR recognises. RR scans by a fixed last index, so adding or removing
		/// an entry here also requires changing the bound in RR.
		/// </summary>
		private static readonly string[] N = new string[]
		{
			"Comments",
			"Date",
			"Disposition-Notification-To",
			"In-Reply-To",
			"Keywords",
			"Message-ID",
			"References",
			"Return-Path",
			"Return-Receipt-To",
			"Subject",
			"X-Mailer",
			"X-Priority",
		};

		/// <summary>
		/// True when A equals one of the names in N, with StringEquals called with a true flag. The
		/// bound 11 is the last index of the 12-entry array.
		/// </summary>
		internal static bool RR(string A)
		{
			int M = 11;
			for (int I = 0; I <= M; I++)
			{
				if (SBStrUtils.__Global.StringEquals(A, N[I], true))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Rearranges six flag bits from one layout to another: source bits 1, 4, 16, 2, 64 and 8
		/// become result bits 1, 2, 4, 8, 16 and 32. For example, A = 5 (bits 1 and 4) gives 1 | 2
		/// = 3. Source bits outside these six, such as 32 or 128, are dropped.
		/// </summary>
		internal static int RC(short A)
		{
			int result = 0;

			if ((A & 1) != 0)
				result = result | 1;

			if ((A & 4) != 0)
				result = result | 2;

			if ((A & 16) != 0)
				result = result | 4;

			if ((A & 2) != 0)
				result = result | 8;

			if ((A & 64) != 0)
				result = result | 16;

			if ((A & 8) != 0)
				result = result | 32;

			return result;
		}

		/// <summary>
		/// Exact inverse of RC for the six mapped bits, so RG(3) = 1 | 4 = 5 and RG(RC(x)) returns
		/// x whenever x uses only those bits. Higher input bits are ignored.
		/// </summary>
		internal static short RG(int A)
		{
			short result = 0;

			if ((A & 1) != 0)
				result |= 1;

			if ((A & 2) != 0)
				result |= 4;

			if ((A & 4) != 0)
				result |= 16;

			if ((A & 8) != 0)
				result |= 2;

			if ((A & 16) != 0)
				result |= 64;

			if ((A & 32) != 0)
				result |= 8;

			return result;
		}

		/// <summary>
		/// Formats one mailbox. A null address, or one whose alias and address are both rejected by
		/// fc.t, gives fc.x(). With no alias the bare address is returned. Otherwise the form is
		/// "\"Alias\" &lt;address&gt;", with the alias inserted without any escaping.
		/// </summary>
		internal static string RB(SBMIME.TElMailAddress A)
		{
			if (A == null || (fc.t(A.Alias) && fc.t(A.Address)))
				return fc.x();

			if (fc.t(A.Alias))
				return A.Address;

			return "\"" + A.Alias + "\" <" + A.Address + ">";
		}

		/// <summary>
		/// Formats a group as "\"Name\": first, second;". Members go through RB, and ", " is added
		/// before each one only once B is no longer rejected by fc.t. A group with no addresses
		/// still produces "\"Name\": ;".
		/// </summary>
		internal static string Ry(SBMIME.TElMailAddressGroup A)
		{
			if (A == null)
				return fc.x();

			string result = "\"" + A.Name + "\": ";
			string B = fc.x();
			int M = A.AddressesCount - 1;

			for (int I = 0; I <= M; I++)
			{
				string addr = RB(A[I]);
				if (!fc.t(B))
					B+=", ";

				B+=addr;
			}

			return result + B + ";";
		}

		/// <summary>
		/// Joins a whole address list with ", ". All groups come first, in index order, then all
		/// single addresses, so the output order can differ from the order in the original header.
		/// A null list, or one with no groups and no addresses, gives fc.x().
		/// </summary>
		internal static string Rm(SBMIME.TElMailAddressList A)
		{
			string result = fc.x();

			if (A == null || (A.Count == 0 && A.GroupsCount == 0))
				return result;

			int M = A.GroupsCount - 1;
			for (int I = 0; I <= M; I++)
			{
				string grp = Ry(A.GetGroup(I));
				if (!fc.t(result))
					result+=", ";

				result+=grp;
			}

			M = A.Count - 1;
			for (int I = 0; I <= M; I++)
			{
				string addr = RB(A.GetAddress(I));
				if (!fc.t(result))
					result+=", ";

				result+=addr;
			}

			return result;
		}

		/// <summary>
		/// Renders a header field as its value followed by "; name=value" for each parameter. For
		/// example, value "text/plain" with charset=utf-8 gives "text/plain; charset=utf-8". The
		/// separator is skipped while the result is rejected by fc.t, so an empty value starts
		/// directly with the first "name=value". Parameter values are not quoted.
		/// </summary>
		internal static string RP(SBMIME.TElMessageHeaderField A)
		{
			string result = fc.x();

			if (A == null)
				return result;

			result = A.Value;
			if (A.ParamsCount == 0)
				return result;

			int M = A.ParamsCount - 1;

			for (int I = 0; I <= M; I++)
			{
				string paramname = A.GetParamName(I);
				string paramvalue = A.GetParamValue(I);

				if (!fc.t(result))
					result+="; ";

				result+=(paramname + "=" + paramvalue);
			}

			return result;
		}

		internal static string w(string A, int I, int M)
		{
			string a0 = fc.x();
			string a1 = fc.x();

			// Answered
			if ((I & 1) != 0)
			{
				a0 = "ANSWERED";
				a1 = " ";
			}

			// Deleted
			if ((I & 2) != 0)
			{
				a0+=(a1 + "DELETED");
				a1 = " ";
			}

			// Draft
			if ((I & 4) != 0)
			{
				a0+=(a1 + "DRAFT");
				a1 = " ";
			}

			// Flagged
			if ((I & 8) != 0)
			{
				a0+=(a1 + "FLAGGED");
				a1 = " ";
			}

			// Recent
			if ((I & 16) != 0)
			{
				a0+=(a1 + "RECENT");
				a1 = " ";
			}

			// Seen
			if ((I & 32) != 0)
			{
				a0+=(a1 + "SEEN");
				a1 = " ";
			}

			// Unanswered
			if ((M & 1) != 0)
			{
				a0+=(a1 + "UNANSWERED");
				a1 = " ";
			}

			// Undeleted
			if ((M & 2) != 0)
			{
				a0+=(a1 + "UNDELETED");
				a1 = " ";
			}

			// Undraft
			if ((M & 4) != 0)
			{
				a0+=(a1 + "UNDRAFT");
				a1 = " ";
			}

			// Unflagged
			if ((M & 8) != 0)
			{
				a0+=(a1 + "UNFLAGGED");
				a1 = " ";
			}

			// Unseen
			if ((M & 32) != 0)
			{
				a0+=(a1 + "UNSEEN");
				a1 = " ";
			}

			// With no flag keywords, the result is A alone, or "ALL" when fc.t rejects A too, so
			// the criteria are never left without a term. With keywords, A is appended after a
			// space.
			if (fc.t(a0))
				if (fc.t(A))
					a0 = "ALL";
				else
					a0 = A;
			else if (!fc.t(A))
				a0+=(" " + A);

			return a0;
		}

		/// <summary>
		/// Membership test of B in array A using an ignore-case comparison. A null or empty array
		/// gives false, and the scan stops at the first match.
		/// </summary>
		internal static bool c(string[] A, string B)
		{
			bool result = false;

			if (A == null || A.Length == 0)
				return result;

			int M = A.Length - 1;
			for (int I = 0; I <= M; I++)
			{
				if (SBStrUtils.__Global.StringEqualsIgnoreCase(A[I], B))
				{
					result = true;
					return result;
				}
			}

			return result;
		}

		/// <summary>
		/// PDF counterpart of M. It becomes true only after all three modules have been initialised
		/// and the handlers registered.
		/// </summary>
		internal static bool fem = false;

		/// <summary>
		/// One-time setup of the PDF, PDF security and PAdES globals, using the same check, lock,
		/// check again pattern as a(). Each of the three security handler classes is unregistered
		/// and then registered again, so a handler that is already registered is not added twice.
		/// Errors from unregistering, such as for a handler not yet registered, are swallowed on
		/// purpose. If any later step throws, fem stays false and a later call repeats the whole
		/// setup.
		/// </summary>
		internal static void K()
		{
			if (fem)
			{
				return;
			}
			SBUtils.__Global.AcquireGlobalLock();
			try
			{
				if (fem)
				{
					return;
				}
				SBPDF.__Global.Initialize();
				SBPDFSecurity.__Global.Initialize();
				SBPAdES.__Global.Initialize();
				try
				{
					SBPDF.__Global.UnregisterSecurityHandler(SBPDFSecurity.TElPDFPasswordSecurityHandler.MetaClass.F);
					SBPDF.__Global.UnregisterSecurityHandler(SBPDFSecurity.TElPDFPublicKeySecurityHandler.MetaClass.P);
					SBPDF.__Global.UnregisterSecurityHandler(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler.MetaClass.o);
				}
				catch (Exception )
				{
				}
				SBPDF.__Global.RegisterSecurityHandler(SBPAdES.TElPDFAdvancedPublicKeySecurityHandler.MetaClass.o);
				SBPDF.__Global.RegisterSecurityHandler(SBPDFSecurity.TElPDFPasswordSecurityHandler.MetaClass.F);
				SBPDF.__Global.RegisterSecurityHandler(SBPDFSecurity.TElPDFPublicKeySecurityHandler.MetaClass.P);
				fem = true;
			}
			finally
			{
				SBUtils.__Global.ReleaseGlobalLock();
			}
		}

		/// <summary>
		/// Splits an indexed property name such as "Items[2]". D gets StringRemove of A applied at
		/// the '[' position, and C gets the number between the brackets, parsed by fc.Ou. Failure
		/// cases are reported through fc.y with code 1048580: a missing or reversed bracket pair,
		/// text that cannot be parsed, or an index at or above the item count B. For example,
		/// "Items[2]" with B = 5 sets C = 2.
		/// </summary>
		internal static void V(string A, int B, ref int C, ref string D)
		{
			int LBrak_Pos;
			int RBrak_Pos;

			LBrak_Pos = SBStrUtils.__Global.StringIndexOf(A, '[');
			RBrak_Pos = SBStrUtils.__Global.StringIndexOf(A, ']');
			if (LBrak_Pos >= 0 && RBrak_Pos >= 0 && RBrak_Pos > LBrak_Pos)
			{
				D = SBStrUtils.__Global.StringRemove(A, LBrak_Pos);
				try
				{
					C = sbx200N.fc.Ou(SBStrUtils.__Global.StringSubstring(A, LBrak_Pos + 1, RBrak_Pos - LBrak_Pos - 1));
				}
				catch (Exception )
				{
					sbx200N.fc.y(1048580, "Invalid property name");
				}
				if (C >= B)
					sbx200N.fc.y(1048580, "Property index out of bound");
			}
			else
				sbx200N.fc.y(1048580, "Invalid property name");
		}

	}

	/// <summary>
	/// Event sink for a multi-connection server. Most events carry a ConnectionId. Single-element
	/// arrays such as Accept, Identity and PSK are reference types, so values the receiver writes
	/// into them are seen by the caller after the call.
	/// </summary>
	public interface nEK
	{
		void FireAuthAttempt(long ConnectionId, string Username, string Password, bool[] Accept);
		void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
		void FireError(long ConnectionId, int ErrorCode, string Description);
		void FireConnect(long ConnectionId, string RemoteHost, int RemotePort);
		void FireDisconnect(long ConnectionId);
		void FireTLSEstablished(long ConnectionId);
		void FireTLSPSK(long ConnectionId, string IdentityHint, string[] Identity, string[] PSK);
		void FireTLSShutdown(long ConnectionId);
		void FireCertificateValidate(long ConnectionId, bool[] Accept);
		void FireTimestampRequest(long ConnectionId, string DataType, byte[] Data, string[] TimestampServer, bool[] Accept);
		void FireExternalSign(long ConnectionId, string HashAlgorithm, string PublicKeyAlgorithm, string HashValue, string SignatureValue, string[] SignatureAlgorithm);
		void FireNotification(string EventId, string EventParam);
	}

	/// <summary>
	/// Events for an extract or decrypt process. FilePath, FileCount and Accept in
	/// FireBeforeExtractFile, and Cancel in FireProgress, are arrays whose elements the receiver
	/// can overwrite to change how the caller proceeds.
	/// </summary>
	public interface nEV
	{
		void FireError(int ErrorCode, string Description);
		void FireBeforeExtractFile(string FileName, long FileSize, int[] FileCount, string[] FilePath, bool[] Accept);
		void FireAfterExtractFile(string FileName, long FileSize, int FileCount);
		void FireProgress(long OverallProgress, long OverallTotal, long FileProgress, long FileTotal, bool[] Cancel);
		void FireRecipientFound(byte[] Id, bool AzureCapable);
		void FireDecryptionPasswordNeeded(string KeyID, bool[] Retry);
		void FireSignatureFound(string SignatureAlgorithm, byte[] ParticipantIdentifier, byte[] SignatureValue, bool Valid, bool[] ValidationNeeded, bool[] ValidationResult);
		void FireNotification(string EventId, string EventParam);
	}

	/// <summary>
	/// Event sink for a client session: key, authentication, banner, command and data events.
	/// DesiredAlgorithm, OldPassword and Reschedule are writable array slots for the receiver's
	/// answer.
	/// </summary>
	public interface nEb
	{
		void FireError(int ErrorCode, string Description);
		void FireKnownKeyReceived(int Index, int KeyAlgorithm, string KeyValue);
		void FireUnknownKeyReceived(int Index, int KeyAlgorithm, string KeyValue, int[] DesiredAlgorithm);
		void FireAuthFailed(int Reason);
		void FireAuthSucceeded();
		void FireAuthAttempt(int Mechanism);
		void FireBanner(byte[] MessageType, byte[] Contents);
		void FirePasswordChangeRequest(string PasswordType, string[] OldPassword, bool[] Reschedule);
		void FirePrivateKeyNeeded(bool[] Reschedule);
		void FireConnect();
		void FireDisconnect(int Reason);
		void FireCommandCompleted(string Command, int ExitCode, string Stdout, string Stderr);
		void FireCommandStart(string Command);
		void FireDataReceived(int DataSource, int Offset, int Count);
		void FireDataSent(int SendCount, int RemainCount);
		void FireExternalSign(string HashAlgorithm, string PublicKeyAlgorithm, string HashValue, string SignatureValue, string[] SignatureAlgorithm);
		void FireNotification(string EventId, string EventParam);
	}

	/// <summary>
	/// Command and reply events for a client component. FireProgress passes a Cancel array the
	/// receiver can set.
	/// </summary>
	public interface nEi
	{
		void FireBeforeAuth();
		void FireCertificateValidate(string CommonName, bool[] Accept);
		void FireCommand(string Command);
		void FireCommandReply(string ReplyCode, string ReplyText);
		void FireCommandReplyData(string ReplyCode, string ReplyLine);
		void FireError(int ErrorCode, string Description);
		void FireProgress(long Count, long Total, bool[] Cancel);
		void FireExternalSign(string HashAlgorithm, string PublicKeyAlgorithm, string HashValue, string SignatureValue, string[] SignatureAlgorithm);
		void FireNotification(string EventId, string EventParam);
	}

	/// <summary>
	/// Counterpart of nEV for building an archive. FirePrepareFile exposes FileCount, FilePath and
	/// Include as writable arrays before each file is added.
	/// </summary>
	public interface nEl
	{
		void FireError(int ErrorCode, string Description);
		void FirePrepareFile(string FileName, long FileSize, int[] FileCount, string[] FilePath, int[] Include);
		void FireBeforeCompressFile(string FileName, long FileSize, int FileCount);
		void FireAfterCompressFile(string FileName, long FileSize, int FileCount);
		void FireProgress(long OverallProgress, long OverallTotal, long FileProgress, long FileTotal, bool[] Cancel);
		void FireRecipientFound(byte[] Id, bool AzureCapable);
		void FireDecryptionPasswordNeeded(string KeyID, bool[] Retry);
		void FireNotification(string EventId, string EventParam);
	}

	/// <summary>
	/// Signing-side sink. The Store* events hand over a certificate, CRL or OCSP response as bytes,
	/// with a Url array the receiver can fill in.
	/// </summary>
	public interface nHE
	{
		void FireError(int ErrorCode, string Description);
		void FireExternalSign(string HashAlgorithm, string PublicKeyAlgorithm, string HashValue, string SignatureValue, string[] SignatureAlgorithm);
		void FireStoreCertificate(byte[] Certificate, string[] Url);
		void FireStoreCRL(byte[] CRL, string[] Url);
		void FireStoreOCSPResponse(byte[] OCSPResponse, string[] Url);
		void FireNotification(string EventId, string EventParam);
		void FireTLSCertValidate(string ServerAddress, string ServerCertHash, bool[] Accept);
	}

	/// <summary>
	/// Verification sink covering signature, timestamp and chain results plus retrieval requests.
	/// Parameters marked with fO carry an integer result code rather than an enum.
	/// </summary>
	public interface nHG
	{
		void FireError(int ErrorCode, string Description);
		void FireSignatureFound(string SignatureAlgorithm, byte[] ParticipantIdentifier, byte[] SignatureValue, bool Valid, bool[] ValidationNeeded, bool[] ValidationResult);
		void FireSignatureValidated(string Id, byte[] ParticipantIdentifier, byte[] SignatureValue, [fO("SignatureValidity")] int ValidationResult);
		void FireChainValidated(string Id, int ValidationResult, int ValidationDetails);
		void FireTimestampFound(string SignatureAlgorithm, byte[] ParticipantIdentifier, byte[] SignatureValue, bool Valid, bool[] ValidationNeeded, bool[] ValidationResult);
		void FireTimestampValidated(string Id, byte[] ParticipantIdentifier, byte[] SignatureValue, string Time, [fO("SignatureValidity")] int ValidationResult, [fO("ChainValidity")] int ChainValidationResult, int ChainValidationDetails);
		void FireStoreCertificate(byte[] Certificate, string[] Url);
		void FireStoreCRL(byte[] CRL, string[] Url);
		void FireStoreOCSPResponse(byte[] OCSPResponse, string[] Url);
		void FireRetrieveCertificate(string Url);
		void FireRetrieveCRL(string Url);
		void FireRetrieveOCSPResponse(string Url);
		void FireFileExtractionStart(string FileName, long FileSize, string FilePath, string[] SignatureLevel);
		void FireNotification(string EventId, string EventParam);
		void FireTLSCertValidate(string ServerAddress, string ServerCertHash, bool[] Accept);
	}

	/// <summary>
	/// Server-side sink whose events carry a ConnectionId. Key-generation events expose SubjectRDN,
	/// KeySize and Algorithm as arrays the receiver can overwrite before generation.
	/// </summary>
	public interface nHP
	{
		void FireError(int ErrorCode, string Description);
		void FireAuthAttempt(long ConnectionId, string UserName, string Password, bool[] Accept);
		void FireRequest(long ConnectionId, string Operation, string Params, bool[] Cancel);
		void FireDestroyAction(long ConnectionId, string Path, int TimestampUtc, int ExpirationTimeUTC, bool[] Cancel);
		void FireBeforeGenerateKey(long ConnectionId, string[] SubjectRDN, int[] KeySize, string[] Algorithm);
		void FireBeforeGenerateCert(long ConnectionId);
		void FireAfterGenerateKey(long ConnectionId, string CertificateId);
		void FireAfterGenerateCert(long ConnectionId, string CertificateData);
		void FireExternalSign(long ConnectionId, string HashAlgorithm, string PublicKeyAlgorithm, string HashValue, string SignatureValue, string[] SignatureAlgorithm);
		void FireNotification(string EventId, string EventParam);
	}

	public interface nHc
	{
		void FireError(int ErrorCode, string Description);
		void FireExternalSign(string HashAlgorithm, string PublicKeyAlgorithm, string HashValue, string SignatureValue, string[] SignatureAlgorithm);
		void FireNotification(string EventId, string EventParam);
		void FireTLSCertValidate(string ServerAddress, string ServerCertHash, bool[] Accept);
	}

	public interface nHf
	{
		void FireError(int ErrorCode, string Description);
		void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
		void FireConnect(long ConnectionId, string RemoteAddress, int RemotePort);
		void FireDisconnect(long ConnectionId);
		void FireSessionClosed(long ConnectionId);
		void FireSessionEstablished(long ConnectionId, string SessionId);
		void FireExternalSign(long ConnectionId, string HashAlgorithm, string PublicKeyAlgorithm, string HashValue, string SignatureValue, string[] SignatureAlgorithm);
		void FireNotification(string EventId, string EventParam);
	}

	/// <summary>
	/// Decryption and verification sink. FireDecryptionInfoNeeded passes a DeferredDecryption slot,
	/// and FireRecipientFound reports for each recipient whether it is Decryptable.
	/// </summary>
	public interface nKG
	{
		void FireError(int ErrorCode, string Description);
		void FireDecryptionInfoNeeded(bool[] DeferredDecryption);
		void FireRecipientFound(string AlgorithmOID, byte[] ParticipantIdentifier, byte[] SerialNumber, bool Decryptable);
		void FireSignatureFound(string SignatureAlgorithm, byte[] ParticipantIdentifier, byte[] SignatureValue, bool Valid, bool[] ValidationNeeded, bool[] ValidationResult);
		void FireSignatureValidated(string Id, byte[] ParticipantIdentifier, byte[] SignatureValue, [fO("SignatureValidity")] int ValidationResult);
		void FireChainValidated(string Id, [fO("ChainValidity")] int ValidationResult, int ValidationDetails);
		void FireTimestampFound(string SignatureAlgorithm, byte[] ParticipantIdentifier, byte[] SignatureValue, bool Valid, bool[] ValidationNeeded, bool[] ValidationResult);
		void FireTimestampValidated(string Id, byte[] ParticipantIdentifier, byte[] SignatureValue, string Time, [fO("SignatureValidity")] int ValidationResult, [fO("ChainValidity")] int ChainValidationResult, int ChainValidationDetails);
		void FireNotification(string EventId, string EventParam);
		void FireTLSCertValidate(string ServerAddress, string ServerCertHash, bool[] Accept);
	}

	public interface nKH
	{
		void FireError(int ErrorCode, string Description);
		void FireNotification(string EventId, string EventParam);
	}

	/// <summary>
	/// Decryption sink with an external decrypt step: the receiver places its result in the
	/// DecryptedKey array.
	/// </summary>
	public interface nKK
	{
		void FireError(int ErrorCode, string Description);
		void FireDecryptionInfoNeeded(bool[] DeferredDecryption);
		void FireRecipientFound(string AlgorithmOID, byte[] ParticipantIdentifier, byte[] SerialNumber, bool Decryptable);
		void FireExternalSign(string HashAlgorithm, string PublicKeyAlgorithm, string HashValue, string SignatureValue, string[] SignatureAlgorithm);
		void FireExternalDecrypt(string AlgorithmOID, string KeyID, string EncryptedParams, string EncryptedKey, string[] DecryptedKey);
		void FireNotification(string EventId, string EventParam);
		void FireTLSCertValidate(string ServerAddress, string ServerCertHash, bool[] Accept);
	}

	public delegate void nKP(string Param);

	public delegate void nKQ(string Param);

	/// <summary>
	/// Extends nWO with the same timestamp, chain, store and retrieve events that nWs adds to nWT.
	/// </summary>
	public interface nKT : nWO
	{
		void FireTimestampFound(string SignatureAlgorithm, byte[] ParticipantIdentifier, byte[] SignatureValue, bool Valid, bool[] ValidationNeeded, bool[] ValidationResult);
		void FireTimestampValidated(string Id, byte[] ParticipantIdentifier, byte[] SignatureValue, string Time, [fO("SignatureValidity")] int ValidationResult, [fO("ChainValidity")] int ChainValidationResult, int ChainValidationDetails);
		void FireChainValidated(string Id, [fO("ChainValidity")] int ValidationResult, int ValidationDetails);
		void FireStoreCertificate(byte[] Certificate, string[] Url);
		void FireStoreCRL(byte[] CRL, string[] Url);
		void FireStoreOCSPResponse(byte[] OCSPResponse, string[] Url);
		void FireRetrieveCertificate(string Url);
		void FireRetrieveCRL(string Url);
		void FireRetrieveOCSPResponse(string Url);
		void FireTLSCertValidate(string ServerAddress, string ServerCertHash, bool[] Accept);
	}

	/// <summary>
	/// Delegate with the same parameters as FireTimestampValidated, with the result codes as plain
	/// ints.
	/// </summary>
	public delegate void nKc(string Id, byte[] ParticipantIdentifier, byte[] SignatureValue, string Time, int ValidationResult, int ChainValidationResult, int ChainValidationDetails);

	public interface nKi
	{
		void FireError(int ErrorCode, string Description);
		void FireDecryptionInfoNeeded(bool[] DeferredDecryption);
		void FireRecipientFound(string AlgorithmOID, byte[] ParticipantIdentifier, byte[] SerialNumber, bool Decryptable);
		void FireExternalDecrypt(string AlgorithmOID, string KeyID, string EncryptedParams, string EncryptedKey, string[] DecryptedKey);
		void FireNotification(string EventId, string EventParam);
	}

	/// <summary>
	/// Formatting events. Value, ElementValue and AttributeValue are arrays the receiver can
	/// replace, so the caller picks up the new text.
	/// </summary>
	public interface nKj
	{
		void FireError(int ErrorCode, string Description);
		void FireFormatText(string[] Value, int Type, int DecimalAccuracy, string Currency);
		void FireFormatElement(string[] ElementValue, string[] AttributeValue, int ValueType, string ValueFormat, bool ValueIsCanonical);
		void FireNotification(string EventId, string EventParam);
	}

	public delegate void nKm(string Param);

	public delegate void nKr(string Id, byte[] ParticipantIdentifier, byte[] SignatureValue, bool Valid, bool[] ValidationNeeded, bool[] ValidationResult);

	public interface nKs
	{
		void FireError(int ErrorCode, string Description);
		void FireExternalSign(string HashAlgorithm, string PublicKeyAlgorithm, string HashValue, string SignatureValue, string[] SignatureAlgorithm);
		void FireResolveReference(string URI, int NeedStream);
		void FireFormatText(string[] Value, int Type, int DecimalAccuracy, string Currency);
		void FireFormatElement(string[] ElementValue, string[] AttributeValue, int ValueType, string ValueFormat, bool ValueIsCanonical);
		void FireNotification(string EventId, string EventParam);
	}

	public delegate void nKu(string Param, int SymmKeyAlgorithm, int DgstAlgorithm);

	public interface nOQ
	{
		void FireError(int ErrorCode, string Description);
		void FireNotification(string EventId, string EventParam);
	}

	/// <summary>
	/// Extends Pm with two attachment events. FireBeforeSendAttachment passes a ServiceMessage
	/// slot.
	/// </summary>
	public interface nOT : Pm
	{
		void FireBeforeReceiveAttachment();
		void FireBeforeSendAttachment(bool[] ServiceMessage);
	}

	public interface nOY
	{
		void FireError(int ErrorCode, string Description);
		void FireNotification(string EventId, string EventParam);
	}

	public interface nOf
	{
		void FireError(int ErrorCode, string Description);
		void FireAccept(string RemoteAddress, int RemotePort, bool[] Accept);
		void FireConnect(long ConnectionId, string RemoteAddress, int RemotePort);
		void FireDisconnect(long ConnectionId);
		void FireSessionClosed(long ConnectionId);
		void FireSessionEstablished(long ConnectionId, string SessionId);
		void FireExternalSign(long ConnectionId, string HashAlgorithm, string PublicKeyAlgorithm, string HashValue, string SignatureValue, string[] SignatureAlgorithm);
		void FireNotification(string EventId, string EventParam);
	}

	public interface nOi
	{
		void FireError(int ErrorCode, string Description);
		void FireNotification(string EventId, string EventParam);
		void FireSignatureFound(string SignatureAlgorithm, byte[] ParticipantIdentifier, byte[] SignatureValue, bool Valid, bool[] ValidationNeeded, bool[] ValidationResult);
		void FireSignatureValidated(string Id, byte[] ParticipantIdentifier, byte[] SignatureValue, [fO("XMLSignatureValidity")] int ValidationResult);
	}

	public delegate void nOr(object Sender, int ConnectionId, string Username, int AuthResult);

	public delegate void nWE(byte[] Certificate, string[] Url);

	/// <summary>
	/// Base sink for XML signature verification: reference validation, reference resolving, and
	/// signature found and validated events. nKT extends it.
	/// </summary>
	public interface nWO
	{
		void FireError(int ErrorCode, string Description);
		void FireReferenceValidated(string Id, string URI, string Type, int ValidationResult, bool SignatureValid);
		void FireResolveReference(string Id, int NeedStream);
		void FireSignatureFound(string SignatureAlgorithm, byte[] ParticipantIdentifier, byte[] SignatureValue, bool Valid, bool[] ValidationNeeded, bool[] ValidationResult);
		void FireSignatureValidated(string Id, byte[] ParticipantIdentifier, byte[] SignatureValue, [fO("XMLSignatureValidity")] int ValidationResult);
		void FireNotification(string EventId, string EventParam);
	}

	/// <summary>
	/// Adds store and TLS certificate events to the signing events of nWQ.
	/// </summary>
	public interface nWP : nWQ
	{
		void FireStoreCertificate(byte[] Certificate, string[] Url);
		void FireStoreCRL(byte[] CRL, string[] Url);
		void FireStoreOCSPResponse(byte[] OCSPResponse, string[] Url);
		void FireTLSCertValidate(string ServerAddress, string ServerCertHash, bool[] Accept);
	}

	public interface nWQ
	{
		void FireError(int ErrorCode, string Description);
		void FireExternalSign(string HashAlgorithm, string PublicKeyAlgorithm, string HashValue, string SignatureValue, string[] SignatureAlgorithm);
		void FireResolveReference(string URI, int NeedStream);
		void FireFormatText(string[] Value, int Type, int DecimalAccuracy, string Currency);
		void FireFormatElement(string[] ElementValue, string[] AttributeValue, int ValueType, string ValueFormat, bool ValueIsCanonical);
		void FireNotification(string EventId, string EventParam);
	}

	public interface nWT
	{
		void FireError(int ErrorCode, string Description);
		void FireResolveReference(string URI, int NeedStream);
		void FireReferenceValidated(string Id, string URI, string Type, int ValidationResult, bool SignatureValid);
		void FireSignatureFound(string SignatureAlgorithm, byte[] ParticipantIdentifier, byte[] SignatureValue, bool Valid, bool[] ValidationNeeded, bool[] ValidationResult);
		void FireSignatureValidated(string Id, byte[] ParticipantIdentifier, byte[] SignatureValue, [fO("XMLSignatureValidity")] int ValidationResult);
		void FireNotification(string EventId, string EventParam);
	}

	/// <summary>
	/// Adds the store and TLS certificate events to nKs, the same four members nWP adds to nWQ.
	/// </summary>
	public interface nWW : nKs
	{
		void FireStoreCertificate(byte[] Certificate, string[] Url);
		void FireStoreCRL(byte[] CRL, string[] Url);
		void FireStoreOCSPResponse(byte[] OCSPResponse, string[] Url);
		void FireTLSCertValidate(string ServerAddress, string ServerCertHash, bool[] Accept);
	}

	public delegate void nWX(sbx200N.fi Source, string Location);

	public interface nWY
	{
		void FireError(int ErrorCode, string Description);
		void FireNotification(string EventId, string EventParam);
	}

	public delegate void nWb(byte[] Certificate, string[] Url);

	public interface nWd
	{
		void FireError(int ErrorCode, string Description);
		void FireNotification(string EventId, string EventParam);
	}

	public delegate void nWn(byte[] CRL, string[] Url);

	/// <summary>
	/// Adds timestamp, chain, store and retrieve events to nWT, matching the additions in nKT.
	/// </summary>
	public interface nWs : nWT
	{
		void FireTimestampFound(string SignatureAlgorithm, byte[] ParticipantIdentifier, byte[] SignatureValue, bool Valid, bool[] ValidationNeeded, bool[] ValidationResult);
		void FireTimestampValidated(string Id, byte[] ParticipantIdentifier, byte[] SignatureValue, string Time, [fO("SignatureValidity")] int ValidationResult, [fO("ChainValidity")] int ChainValidationResult, int ChainValidationDetails);
		void FireChainValidated(string Id, [fO("ChainValidity")] int ValidationResult, int ValidationDetails);
		void FireStoreCertificate(byte[] Certificate, string[] Url);
		void FireStoreCRL(byte[] CRL, string[] Url);
		void FireStoreOCSPResponse(byte[] OCSPResponse, string[] Url);
		void FireRetrieveCertificate(string Url);
		void FireRetrieveCRL(string Url);
		void FireRetrieveOCSPResponse(string Url);
		void FireTLSCertValidate(string ServerAddress, string ServerCertHash, bool[] Accept);
	}

	public interface nXA
	{
		void FireError(int ErrorCode, string Description);
		void FireNotification(string EventId, string EventParam);
	}

	public interface nXG
	{
		void FireError(int ErrorCode, string Description);
		void FireExternalSign(string HashAlgorithm, string PublicKeyAlgorithm, string HashValue, string SignatureValue, string[] SignatureAlgorithm);
		void FireNotification(string EventId, string EventParam);
	}

	/// <summary>
	/// Adds store and TLS certificate events to the base signing sink nXG.
	/// </summary>
	public interface nXH : nXG
	{
		void FireStoreCertificate(byte[] Certificate, string[] Url);
		void FireStoreCRL(byte[] CRL, string[] Url);
		void FireStoreOCSPResponse(byte[] OCSPResponse, string[] Url);
		void FireTLSCertValidate(string ServerAddress, string ServerCertHash, bool[] Accept);
	}

	public interface nXc
	{
		void FireError(int ErrorCode, string Description);
		void FireDecryptionPasswordNeeded(bool[] Retry);
		void FireNotification(string EventId, string EventParam);
	}

	public interface nXi
	{
		void FireError(int ErrorCode, string Description);
		void FireSignatureFound(string SignatureAlgorithm, byte[] ParticipantIdentifier, byte[] SignatureValue, bool Valid, bool[] ValidationNeeded, bool[] ValidationResult);
		void FireSignatureValidated(string Id, byte[] ParticipantIdentifier, byte[] SignatureValue, [fO("SignatureValidity")] int ValidationResult);
		void FireTimestampFound(string SignatureAlgorithm, byte[] ParticipantIdentifier, byte[] SignatureValue, bool Valid, bool[] ValidationNeeded, bool[] ValidationResult);
		void FireTimestampValidated(string Id, byte[] ParticipantIdentifier, byte[] SignatureValue, string Time, [fO("SignatureValidity")] int ValidationResult, [fO("ChainValidity")] int ChainValidationResult, int ChainValidationDetails);
		void FireChainValidated(string Id, [fO("ChainValidity")] int ValidationResult, int ValidationDetails);
		void FireStoreCertificate(byte[] Certificate, string[] Url);
		void FireStoreCRL(byte[] CRL, string[] Url);
		void FireStoreOCSPResponse(byte[] OCSPResponse, string[] Url);
		void FireRetrieveCertificate(string Url);
		void FireRetrieveCRL(string Url);
		void FireRetrieveOCSPResponse(string Url);
		void FireNotification(string EventId, string EventParam);
		void FireTLSCertValidate(string ServerAddress, string ServerCertHash, bool[] Accept);
	}

	/// <summary>
	/// Adds an external signing event, keyed by ConnectionId, to Tj.
	/// </summary>
	public interface nbG : Tj
	{
		void FireExternalSign(long ConnectionId, string HashAlgorithm, string PublicKeyAlgorithm, string HashValue, string SignatureValue, string[] SignatureAlgorithm);
	}

	/// <summary>
	/// Adds keep-alive and data events to zf. The EOR flag accompanies each text or binary data
	/// chunk.
	/// </summary>
	public interface nbX : zf
	{
		void FireKeepAliveResponse();
		void FireTextData(string Text, bool EOR);
		void FireBinaryData(byte[] Data, bool EOR);
	}
	/// <summary>
	/// Plain value struct with a string, a timestamp, a byte array and a certificate array. As a
	/// struct, a copy shares the array references but not the string and DateTime fields.
	/// </summary>
	internal struct niY
	{
		internal string E;
		internal DateTime h;
		internal byte[] q;
		internal SBX509.TElX509Certificate[] r;
	}

	public interface nnA
	{
		/// <summary>
		/// Certificate selection and signing-request events. The Password, TryAgain, KeySecret and
		/// Cancel arrays carry the receiver's answers back to the caller.
		/// </summary>
		void FireSelectCert(string[] Certificates, string[] CertNames, string[] Comments, string[] Authentics, string[] HashAlgorithms);
		void FirePasswordNeeded(string Code, string IDType, string[] Password, bool[] TryAgain);
		void FireKeySecretNeeded(string KeyID, string[] KeySecret);
		void FireParameterReceived(string ParamName, string ParamValue);
		void FireCustomParametersReceived(string CustomParams);
		void FireSignRequest(byte[] ToBeSigned, string KeyID, bool[] Cancel);
		void FireSignRequestCompleted(byte[] ToBeSigned, string Signature, byte[] SignatureValue);
		void FireError(int ErrorCode, string Description);
		void FireExternalSign(string HashAlgorithm, string PublicKeyAlgorithm, string HashValue, string SignatureValue, string[] SignatureAlgorithm);
		void FireNotification(string EventId, string EventParam);
	}

	/// <summary>
	/// Extends zP with per-connection server events. FireQueryQuota returns UsedBytes and
	/// TotalBytes through long arrays, and FireBeforeRequest lets the receiver set Reject.
	/// </summary>
	public interface nnG : zP
	{
		void FireAuthAttempt(long ConnectionId, string Username, string Password, bool[] Accept);
		void FireQueryQuota(long ConnectionId, string Folder, long[] UsedBytes, long[] TotalBytes);
		void FireBeforeRequest(long ConnectionId, string Protocol, string ResourceId, bool[] Reject);
		void FireExternalSign(long ConnectionId, string HashAlgorithm, string PublicKeyAlgorithm, string HashValue, string SignatureValue, string[] SignatureAlgorithm);
		void FireFileError(long ConnectionId, string FileName, int ErrorCode);
	}
}
