/*
 * Shared helpers for a wrapper layer over messaging, PDF, signing and archive modules. They
 * initialize module groups lazily under a global lock, translate integer codes to and from library
 * enums and bit sets, and render addresses, header fields and errors as text. They also build IMAP
 * search keys and parse algorithm names, OIDs, property names and timestamp settings strings. Most
 * helpers keep no state; the shared state is the initialization and registration flags and
 * Culture. After the helper class, the file declares callback delegates, event interfaces, enums
 * and structs used by other namespaces.
 */
using System;

namespace velsaNo
{
	public static class JTa
	{
		/// <summary>
		/// Null until InitCulture runs; each call to InitCulture replaces it with a fresh object.
		/// </summary>
		internal static System.Globalization.CultureInfo Culture;
		/// <summary>
		/// Read once without the lock and again inside it. It is set only after all three
		/// Initialize calls return, so a throwing Initialize leaves it false and the next call
		/// tries again.
		/// </summary>
		internal static bool messagingInitialized = false;
		internal static void InitMessaging()
		{
			if (messagingInitialized)
				return;
			// The lock is released in finally, so an Initialize call that throws does not leave it
			// held.
			SBUtils.__Global.AcquireGlobalLock();
			try
			{
				// A second thread that passed the first check while another thread held the lock
				// returns here instead of initializing a second time.
				if (messagingInitialized)
					return;
				SBMIME.__Global.Initialize();
				SBSMIMECore.__Global.Initialize();
				SBSMIMECAdES.__Global.Initialize();
				messagingInitialized = true;
			}
			finally
			{
				SBUtils.__Global.ReleaseGlobalLock();
			}
		}
		/// <summary>
		/// IsStandardHeader compares against these names without regard to case. Its loop end of 15
		/// is the last index of this 16-entry array, so adding a name means changing both.
		/// </summary>
		private static readonly string[] StandardHeaders = new string[16] {			
			"Bcc", "Cc", "Comments", "Date", "From", "In-Reply-To", 
			"Keywords", "Message-ID", "References", "Reply-To", "Return-Path", "Sender", 
			"Subject", "To", "X-Mailer", "X-Priority" };
		/// <summary>
		/// Takes the extension from Path.GetExtension, which keeps the leading dot. When the result
		/// starts with ".", it is passed through aT.xJ with an offset one past aT.f().
		/// </summary>
		internal static string GetExtension(string fileName)
		{
			string extension = System.IO.Path.GetExtension(fileName);
			if (SBStrUtils.__Global.StringStartsWith(extension, "."))
				extension = aT.xJ(extension, aT.f() + 1);
			return extension;
		}
		/// <summary>
		/// Codes 1, 2 and 3 pick 8bit, Base64 and quoted-printable. Zero, negative numbers and
		/// anything above 3 fall back to auto-detection.
		/// </summary>
		internal static SBMIME.TElHeaderEncoding ToHeaderEncoding(int encoding)
		{
			switch (encoding)
			{
				case 1:
					return SBMIME.TElHeaderEncoding.he8bit;
				case 2:
					return SBMIME.TElHeaderEncoding.heBase64;
				case 3:
					return SBMIME.TElHeaderEncoding.heQuotedPrintable;
				default:
					return SBMIME.TElHeaderEncoding.heAutoDetect;
			}
		}
		/// <summary>
		/// Uses the same 1 to 3 code set as ToHeaderEncoding and gives the matching
		/// transfer-encoding token. Any other code returns aT.e().
		/// </summary>
		internal static string ToTransferEncodingName(int encoding)
		{
			switch (encoding)
			{
				case 1:
					return "8bit";
				case 2:
					return "base64";
				case 3:
					return "quoted-printable";
				default:
					return aT.e();
			}
		}
		/// <summary>
		/// Codes 0, 1, 3 and 4 map from lowest to highest. Code 2, and any value outside 0 to 4,
		/// means normal, so FromPriority(ToPriority(x)) gives back x only for x in 0 to 4; for
		/// example, 9 comes back as 2.
		/// </summary>
		internal static SBMIME.TElMIMEMessagePriority ToPriority(int priority)
		{
			switch (priority)
			{
				case 0:
					return SBMIME.TElMIMEMessagePriority.mpLowest;
				case 1:
					return SBMIME.TElMIMEMessagePriority.mpLow;
				case 3:
					return SBMIME.TElMIMEMessagePriority.mpHigh;
				case 4:
					return SBMIME.TElMIMEMessagePriority.mpHighest;
				default:
					return SBMIME.TElMIMEMessagePriority.mpNormal;
			}
		}
		/// <summary>
		/// Inverse of ToPriority. Normal, and any enum value not listed, becomes 2, the middle of
		/// the 0 to 4 scale.
		/// </summary>
		internal static int FromPriority(SBMIME.TElMIMEMessagePriority priority)
		{
			switch (priority)
			{
				case SBMIME.TElMIMEMessagePriority.mpLowest:
					return 0;
				case SBMIME.TElMIMEMessagePriority.mpLow:
					return 1;
				case SBMIME.TElMIMEMessagePriority.mpHigh:
					return 3;
				case SBMIME.TElMIMEMessagePriority.mpHighest:
					return 4;
				default:
					return 2;
			}
		}
		/// <summary>
		/// Strips one pair of enclosing double quotes. Null, strings shorter than two characters,
		/// and values whose checked end characters are not both quotes come back unchanged.
		/// Otherwise aT.p is called with a length of length minus 2, dropping both ends.
		/// </summary>
		internal static string Unquote(string value)
		{
			int length;
			if (value != null)
				length = value.Length;
			else
				length = 0;
			// Treating null as length 0 makes it return here as null instead of being indexed.
			if (length < 2)
				return value;
			if (value[aT.f()] != '"' || value[length - aT.s()] != '"')
				return value;
			return aT.p(value, aT.f() + 1, length - 2);
		}
		/// <summary>
		/// Same shape as Unquote, but for a pair of angle brackets, as around a message id.
		/// </summary>
		internal static string StripAngleBrackets(string value)
		{
			int length;
			if (value != null)
				length = value.Length;
			else
				length = 0;
			if (length < 2)
				return value;
			if (value[aT.f()] != '<' || value[length - aT.s()] != '>')
				return value;
			return aT.p(value, aT.f() + 1, length - 2);
		}
		/// <summary>
		/// Parses an RFC 822 date into universal time and renders it through aT.U. When parsing
		/// fails, it returns aT.e() instead of throwing.
		/// </summary>
		internal static string RFC822ToDateString(string value)
		{
			System.DateTime date = SBDateUtils.__Global.EmptyDateTime();
			if (SBDateUtils.__Global.RFC822TimeStringToUniversalTime(value, ref date))
				return aT.U(date);
			else
				return aT.e();
		}
		/// <summary>
		/// Chooses a MIME part's type and subtype in three tiers. An explicit subtype P() wins,
		/// with FK() or else "image" as the type. Next, FK() is used on its own. Last, both are
		/// derived from the extension of FR().
		/// </summary>
		internal static void SetImageContentType(JdG image, SBMIME.TElMessagePart part)
		{
			if (!aT.a(image.P()))
			{
				if (aT.a(image.FK()))
					part.SetContentType("image", false);
				else
					part.SetContentType(image.FK(), false);
				part.SetContentSubtype(image.P(), false);
				return;
			}
			// Taken when FK() is present and is either some type other than "image" or FR() is
			// empty. The part then gets the type alone, and no subtype is set here.
			if (!aT.a(image.FK()) && (!SBStrUtils.__Global.StringEquals(image.FK(), "image", true) || aT.a(image.FR())))
			{
				part.SetContentType(image.FK(), false);
				return;
			}
			// A file name without an extension gives application/octet-stream. The extension "jpg"
			// is rewritten to "jpeg", so a jpg file yields image/jpeg; any other extension is used
			// as the subtype unchanged.
			string extension = GetExtension(image.FR());
			if (aT.a(extension))
			{
				part.SetContentType("application", false);
				part.SetContentSubtype("octet-stream", false);
				return;
			}
			if (SBStrUtils.__Global.StringEquals(extension, "jpg"))
				extension = "jpeg";
			part.SetContentType("image", false);
			part.SetContentSubtype(extension, false);
		}
		/// <summary>
		/// Linear search that returns on the first case-insensitive match. Null or an unknown name
		/// yields false.
		/// </summary>
		internal static bool IsStandardHeader(string name)
		{
			bool found = true;
			int last = 15;
			int i = 0;
			for (; i <= last; i++)
			{
				if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, StandardHeaders[i]))
					return found;
			}
			return false;
		}
		/// <summary>
		/// Moves bits from one flag layout to another. 1 maps to 1, 4 to 2, 16 to 4, 2 to 8, 64 to
		/// 16, 8 to 32, and 128 through 2048 each move down one position. For example, 6 (2 and 4)
		/// becomes 10 (8 and 2). Input bit 32 and bits from 4096 up are dropped. The output values
		/// match the bits BuildSearchCriteria tests.
		/// </summary>
		internal static int ImportFlags(short flags)
		{
			int result = 0;
			
			if ((flags & 1) != 0)
				result |= 1;
			if ((flags & 4) != 0)
				result |= 2;
			if ((flags & 16) != 0)
				result |= 4;
			if ((flags & 2) != 0)
				result |= 8;
			if ((flags & 64) != 0)
				result |= 16;
			if ((flags & 8) != 0)
				result |= 32;
			if ((flags & 128) != 0)
				result |= 64;
			if ((flags & 256) != 0)
				result |= 128;
			if ((flags & 512) != 0)
				result |= 256;
			if ((flags & 1024) != 0)
				result |= 512;
			if ((flags & 2048) != 0)
				result |= 1024;
			return result;
		}
		/// <summary>
		/// Exact inverse of ImportFlags for its eleven result bits. ExportFlags(ImportFlags(x))
		/// returns x whenever x uses only the bits ImportFlags reads; for example, 10 becomes 6
		/// again.
		/// </summary>
		internal static short ExportFlags(int flags)
		{
			short result = 0;

			if ((flags & 1) != 0)
				result |= 1;
			if ((flags & 2) != 0)
				result |= 4;
			if ((flags & 4) != 0)
				result |= 16;
			if ((flags & 8) != 0)
				result |= 2;
			if ((flags & 16) != 0)
				result |= 64;
			if ((flags & 32) != 0)
				result |= 8;
			if ((flags & 64) != 0)
				result |= 128;
			if ((flags & 128) != 0)
				result |= 256;
			if ((flags & 256) != 0)
				result |= 512;
			if ((flags & 512) != 0)
				result |= 1024;
			if ((flags & 1024) != 0)
				result |= 2048;
			return result;
		}
		/// <summary>
		/// Swaps the low six bits: 16 maps to 1, 32 to 2, 4 stays 4, 2 maps to 8, 1 to 16, and 8 to
		/// 32. Bits 64 through 16384 pass through unchanged. For example, 48 becomes 3, and 17
		/// stays 17.
		/// </summary>
		internal static int ImportExtendedFlags(short flags)
		{
			int result = 0;
			
			if ((flags & 16) != 0)
				result |= 1;
			if ((flags & 32) != 0)
				result |= 2;
			if ((flags & 4) != 0)
				result |= 4;
			if ((flags & 2) != 0)
				result |= 8;
			if ((flags & 1) != 0)
				result |= 16;
			if ((flags & 8) != 0)
				result |= 32;
			if ((flags & 64) != 0)
				result |= 64;
			if ((flags & 128) != 0)
				result |= 128;
			if ((flags & 256) != 0)
				result |= 256;
			if ((flags & 512) != 0)
				result |= 512;
			if ((flags & 1024) != 0)
				result |= 1024;
			if ((flags & 2048) != 0)
				result |= 2048;
			if ((flags & 4096) != 0)
				result |= 4096;
			if ((flags & 8192) != 0)
				result |= 8192;
			if ((flags & 16384) != 0)
				result |= 16384;
			// The short is widened to int with sign extension. This mask is therefore non-zero
			// exactly when bit 0x8000 is set, that is, when the short is negative, and that bit is
			// carried over as 32768.
			if ((flags & unchecked((int)0xFFFF8000)) != 0)
				result |= 32768;
			return result;
		}
		internal static string FormatAddress(SBMIME.TElMailAddress address)
		{
			if (address == null || aT.a(address.Alias) && aT.a(address.Address))
				return aT.e();
			if (aT.a(address.Alias))
				return address.Address;
			return "\"" + address.Alias + "\" <" + address.Address + ">";
		}
		internal static string FormatAddressGroup(SBMIME.TElMailAddressGroup group)
		{
			if (group == null)
				return aT.e();
			string prefix = "\"" + group.Name + "\": ";
			string addresses = aT.e();
			int last = group.AddressesCount - 1;
			int i = 0;
			for (; i <= last; i++)
			{
				string address = FormatAddress(group[i]);
				// The separator depends on whether any text has built up, not on the index. An
				// address that formats as blank at the start therefore adds no leading comma.
				if (!aT.a(addresses))
					addresses = addresses + ", ";
				addresses += address;
			}
			return prefix + addresses + ";";
		}
		/// <summary>
		/// Groups are written first and plain addresses after them, all joined by ", ". A null
		/// list, or one with no addresses and no groups, returns straight away.
		/// </summary>
		internal static string FormatAddressList(SBMIME.TElMailAddressList list)
		{
			string result = aT.e();
			if (list == null || list.Count == 0 && list.GroupsCount == 0)
				return result;
			int last = list.GroupsCount - 1;
			int i = 0;
			string item;
			for (; i <= last; i++)
			{
				item = FormatAddressGroup(list.GetGroup(i));
				if (!aT.a(result))
					result += ", ";
				result += item;
			}
			last = list.Count - 1;
			i = 0;
			for (; i <= last; i++)
			{
				item = FormatAddress(list.GetAddress(i));
				if (!aT.a(result))
					result += ", ";
				result += item;
			}
			return result;
		}
		/// <summary>
		/// Appends each parameter as "; name=value" after the field value. For example, text/plain
		/// with charset utf-8 gives text/plain; charset=utf-8. Values are appended as stored, and a
		/// blank field value makes the first parameter start without the separator.
		/// </summary>
		internal static string FormatHeaderField(SBMIME.TElMessageHeaderField field)
		{
			string result = aT.e();
			if (field == null)
				return result;
			result = field.Value;
			if (field.ParamsCount == 0)
				return result;
			int last = field.ParamsCount - 1;
			int i = 0;
			for (; i <= last; i++)
			{
				string name = field.GetParamName(i);
				string value = field.GetParamValue(i);
				if (!aT.a(result))
					result += "; ";
				result = result + name + "=" + value;
			}
			return result;
		}
		/// <summary>
		/// Builds an IMAP SEARCH key string. Each setFlags bit adds a key and each unsetFlags bit
		/// adds its negated UN form, set keys first and each group in bit order. The caller's
		/// criteria are appended last. For example, setFlags 33 with unsetFlags 2 and criteria FROM
		/// x gives "ANSWERED SEEN UNDELETED FROM x".
		/// </summary>
		internal static string BuildSearchCriteria(string criteria, int setFlags, int unsetFlags)
		{
			string result = aT.e();
			string separator = aT.e();
			if ((setFlags & 1) != 0)
			{
				result = "ANSWERED";
				// After the first key is written, the separator becomes a single space for every
				// later key.
				separator = " ";
			}
			if ((setFlags & 2) != 0)
			{
				result = result + separator + "DELETED";
				separator = " ";
			}
			if ((setFlags & 4) != 0)
			{
				result = result + separator + "DRAFT";
				separator = " ";
			}
			if ((setFlags & 8) != 0)
			{
				result = result + separator + "FLAGGED";
				separator = " ";
			}
			if ((setFlags & 16) != 0)
			{
				result = result + separator + "RECENT";
				separator = " ";
			}
			if ((setFlags & 32) != 0)
			{
				result = result + separator + "SEEN";
				separator = " ";
			}
			if ((setFlags & 64) != 0)
			{
				result = result + separator + "KEYWORD $Forwarded";
				separator = " ";
			}
			if ((setFlags & 128) != 0)
			{
				result = result + separator + "KEYWORD $MDNSent";
				separator = " ";
			}
			if ((setFlags & 256) != 0)
			{
				result = result + separator + "KEYWORD $Junk";
				separator = " ";
			}
			if ((setFlags & 512) != 0)
			{
				result = result + separator + "KEYWORD $NotJunk";
				separator = " ";
			}
			if ((setFlags & 1024) != 0)
			{
				result = result + separator + "KEYWORD $Phishing";
				separator = " ";
			}
			// Bit 16, RECENT, is not tested in unsetFlags, so no negated key is written for it.
			if ((unsetFlags & 1) != 0)
			{
				result = result + separator + "UNANSWERED";
				separator = " ";
			}
			if ((unsetFlags & 2) != 0)
			{
				result = result + separator + "UNDELETED";
				separator = " ";
			}
			if ((unsetFlags & 4) != 0)
			{
				result = result + separator + "UNDRAFT";
				separator = " ";
			}
			if ((unsetFlags & 8) != 0)
			{
				result = result + separator + "UNFLAGGED";
				separator = " ";
			}
			if ((unsetFlags & 32) != 0)
			{
				result = result + separator + "UNSEEN";
				separator = " ";
			}
			if ((unsetFlags & 64) != 0)
			{
				result = result + separator + "UNKEYWORD $Forwarded";
				separator = " ";
			}
			if ((unsetFlags & 128) != 0)
			{
				result = result + separator + "UNKEYWORD $MDNSent";
				separator = " ";
			}
			if ((unsetFlags & 256) != 0)
			{
				result = result + separator + "UNKEYWORD $Junk";
				separator = " ";
			}
			if ((unsetFlags & 512) != 0)
			{
				result = result + separator + "UNKEYWORD $NotJunk";
				separator = " ";
			}
			if ((unsetFlags & 1024) != 0)
			{
				result = result + separator + "UNKEYWORD $Phishing";
				separator = " ";
			}
			// With no flag keys, the criteria stand alone. If they are blank too, the result is
			// ALL, since an IMAP search needs at least one key.
			if (aT.a(result))
			{
				if (aT.a(criteria))
					result = "ALL";
				else
					result = criteria;
			}
			else
			{
				if (!aT.a(criteria))
					result = result + " " + criteria;
			}
			return result;
		}
		/// <summary>
		/// A null or empty list returns false. Otherwise the method returns true on the first entry
		/// that matches value without regard to case.
		/// </summary>
		internal static bool ContainsIgnoreCase(string[] list, string value)
		{
			bool found = false;
			int count;
			if (list != null)
				count = list.Length;
			else
				count = 0;
			if (count == 0)
				return found;
			int last = count - 1;
			int i = 0;
			for (; i <= last; i++)
			{
				if (SBStrUtils.__Global.StringEqualsIgnoreCase(list[i], value))
				{
					found = true;
					return found;
				}
			}
			return found;
		}
		/// <summary>
		/// Same double-checked pattern as messagingInitialized, applied to the PDF and PAdES
		/// modules.
		/// </summary>
		internal static bool pdfInitialized = false;
		internal static void InitPDF()
		{
			if (pdfInitialized)
				return;
			SBUtils.__Global.AcquireGlobalLock();
			try
			{
				if (pdfInitialized)
					return;
				SBPDF.__Global.Initialize();
				SBPDFSecurity.__Global.Initialize();
				SBPAdES.__Global.Initialize();
				// Any earlier registration of the three security handlers is removed first. A
				// failure here goes to DefaultExceptionHandler and is rethrown only when that
				// returns true.
				try
				{
					SBPDF.__Global.UnregisterSecurityHandler((SBPDFSecurity.TElPDFPasswordSecurityHandler
						.MetaClass.L));
					SBPDF.__Global.UnregisterSecurityHandler((SBPDFSecurity.TElPDFPublicKeySecurityHandler
						.MetaClass.L));
					SBPDF.__Global.UnregisterSecurityHandler((SBPAdES.TElPDFAdvancedPublicKeySecurityHandler
						.MetaClass.f));
				}
				catch (Exception exc)
				{
					if (SBBaseClasses.__Global.DefaultExceptionHandler(exc, ""))
						throw;
				}
				// Registers the handlers again in a fixed order: the advanced public-key handler,
				// then password, then public-key.
				SBPDF.__Global.RegisterSecurityHandler((SBPAdES.TElPDFAdvancedPublicKeySecurityHandler
					.MetaClass.f));
				SBPDF.__Global.RegisterSecurityHandler((SBPDFSecurity.TElPDFPasswordSecurityHandler
					.MetaClass.L));
				SBPDF.__Global.RegisterSecurityHandler((SBPDFSecurity.TElPDFPublicKeySecurityHandler
					.MetaClass.L));
				pdfInitialized = true;
			}
			finally
			{
				SBUtils.__Global.ReleaseGlobalLock();
			}
		}
		internal static string GlobalSettingA = "";
		internal static string GlobalSettingB = "";
		internal static bool errorsRegistered = false;
		/// <summary>
		/// The flag is set before the registration calls. If one of them throws, later calls still
		/// return at once, and the modules after the failing one stay unregistered.
		/// </summary>
		internal static void RegisterErrors()
		{
			if (errorsRegistered)
				return;
			errorsRegistered = true;
			SBAuthenticode.__Global.RegisterErrors();
			SBCAdES.__Global.RegisterErrors();
			SBCRL.__Global.RegisterErrors();
			SBDC.__Global.RegisterErrors();
			SBDCStateStorage.__Global.RegisterErrors();
			SBHTTPSCommon.__Global.RegisterErrors();
			SBIMAPClient.__Global.RegisterErrors();
			SBMessages.__Global.RegisterErrors();
			SBOAuth2.__Global.RegisterErrors();
			SBOCSPCommon.__Global.RegisterErrors();
			SBOfficeConstants.__Global.RegisterErrors();
			SBPDFCore.__Global.RegisterErrors();
			SBPDF.__Global.RegisterErrors();
			SBPOP3Client.__Global.RegisterErrors();
			SBSASL.__Global.RegisterErrors();
			SBSftpCommon.__Global.RegisterErrors();
			SBSimpleFTPS.__Global.RegisterErrors();
			SBSMTPClient.__Global.RegisterErrors();
			SBSocket.__Global.RegisterErrors();
			SBSSHKeyStorage.__Global.RegisterErrors();
			SBSSLConstants.__Global.RegisterErrors();
			SBTSPCommon.__Global.RegisterErrors();
			SBWebDAVCommon.__Global.RegisterErrors();
			SBXMLDefs.__Global.RegisterErrors();
			SBXMLSAMLCommon.__Global.RegisterErrors();
			SBSimpleOAuth2.__Global.RegisterErrors();
		}
		/// <summary>
		/// Clones the invariant culture because CultureInfo.InvariantCulture is read-only, so its
		/// NumberFormat cannot be changed in place. The clone then has "." set as its decimal
		/// separator.
		/// </summary>
		internal static void InitCulture()
		{
			Culture = System.Globalization.CultureInfo.InvariantCulture.Clone() as System.Globalization.CultureInfo;
			Culture.NumberFormat.NumberDecimalSeparator = ".";
		}
		/// <summary>
		/// Tests a candidate passphrase by assigning it and asking the key to validate it. The
		/// finally block restores the previous passphrase, so the key is unchanged whether
		/// validation succeeds, fails or throws.
		/// </summary>
		internal static bool CheckPassphrase(SBPGPKeys.TElPGPCustomSecretKey key, string passphrase)
		{
			string oldPassphrase = key.Passphrase;
			try
			{
				key.Passphrase = passphrase;
				return key.PassphraseValid();
			}
			finally
			{
				key.Passphrase = oldPassphrase;
			}
		}
		/// <summary>
		/// True only when every bit of flag is also in flags. A flag of 0 always gives true; flag 6
		/// against flags 4 gives false.
		/// </summary>
		internal static bool IsFlagSet(int flag, int flags)
		{
			return (flag & flags) == flag;
		}
		/// <summary>
		/// Sets or clears the given bits in Included and leaves all other bits as they were.
		/// </summary>
		internal static void SetExtensionIncluded(SBX509Ext.TElCertificateExtensions extensions, int extension, bool included)
		{
			if (included)
				extensions.Included = extensions.Included | extension;
			else
				extensions.Included = extensions.Included & ~extension;
		}
		/// <summary>
		/// Same all-bits test as IsFlagSet, under a name for option sets.
		/// </summary>
		internal static bool IsOptionSet(int option, int options)
		{
			return (option & options) == option;
		}
		internal static bool IsStateSet(int state, int states)
		{
			return (state & states) == state;
		}
		/// <summary>
		/// Takes the text between the positions aT.EZ reports for "(" and ")". It returns "" when
		/// either position is below aT.f(), and also when any call inside throws.
		/// </summary>
		internal static string ExtractParenthesized(string value)
		{
			try
			{
				int start = aT.EZ(value, "(");
				int end = aT.EZ(value, ")");
				if (start >= aT.f() && end >= aT.f())
					return aT.p(value, start + 1, end - start - 1);
				return "";
			}
			catch (Exception)
			{
				return "";
			}
		}
		/// <summary>
		/// Produces "[Full.Type.Name] message", for example "[System.IO.IOException] Disk full".
		/// </summary>
		internal static string FormatException(Exception error)
		{
			return "[" + GetExceptionClassName(error) + "] " + error.Message;
		}
		/// <summary>
		/// Same prefix as FormatException. A non-zero ErrorCode is followed by its aT.qC form and,
		/// after "/0x", its aT.xE form at width 5. A supplementary code follows when it is non-zero
		/// too. A zero ErrorCode omits the whole bracketed part, including any supplementary code.
		/// </summary>
		internal static string FormatSecureBlackboxError(SBBaseClasses.ESecureBlackboxError error)
		{
			string result = "[" + GetExceptionClassName((System.Exception)error) + "] " + error.Message;
			if (error.ErrorCode != 0)
			{
				result = result + " (" + aT.qC(error.ErrorCode) + "/0x" + aT.xE(error.ErrorCode, 5);
				if (error.SupplErrorCode != 0)
					result = result + ", " + aT.qC(error.SupplErrorCode) + "/0x" + aT.xE(error.SupplErrorCode, 5);
				result = result + ")";
			}
			return result;
		}
		/// <summary>
		/// The message comes first, then the code in brackets when it is non-zero, using width 8
		/// for the aT.xE form. If an exception is given, a CRLF follows, then the exception's
		/// formatted text; library errors also get their codes.
		/// </summary>
		internal static string FormatError(int code, string message, System.Exception error)
		{
			string result;
			if (code == 0)
				result = message;
			else
				result = message + " (" + aT.qC(code) + "/0x" + aT.xE(code, 8) + ")";
			if (error == null)
				return result;
			// The CRLF is left out when the message part is blank, so the exception text starts
			// the result.
			if (!aT.a(result))
				result = result + "\r\n";
			if (error is SBBaseClasses.ESecureBlackboxError)
				result = result + FormatSecureBlackboxError(error as SBBaseClasses.ESecureBlackboxError);
			else
				result = result + FormatException(error);
			return result;
		}
		/// <summary>
		/// aY is tested first, so its kT() value takes precedence over a library error code. Any
		/// other exception, or null, gives 0.
		/// </summary>
		internal static int GetErrorCode(System.Exception error)
		{
			if ((object)error is aY)
				return ((object)error as aY).kT();
			else
				if (error is SBBaseClasses.ESecureBlackboxError)
					return (error as SBBaseClasses.ESecureBlackboxError)
						.ErrorCode;
				else
					return 0;
		}
		/// <summary>
		/// Null gives aT.e(). Otherwise the result is the namespace-qualified type name, the text
		/// FormatException places in square brackets.
		/// </summary>
		internal static string GetExceptionClassName(System.Exception error)
		{
			if (error == null)
				return aT.e();
			else
				return error.GetType().FullName;
		}
		/// <summary>
		/// 1 maps to individual and 2 to commercial; every other value maps to unknown.
		/// </summary>
		internal static SBAuthenticode.TSBAuthenticodeStatementType ToStatementType(int statementType)
		{
			switch (statementType)
			{
				case 1:
					return SBAuthenticode.TSBAuthenticodeStatementType.acsIndividual;
				case 2:
					return SBAuthenticode.TSBAuthenticodeStatementType.acsCommercial;
				default:
					return SBAuthenticode.TSBAuthenticodeStatementType.acsUnknown;
			}
		}
		/// <summary>
		/// Only 1 selects legacy. Every other value, including 0, selects trusted.
		/// </summary>
		internal static SBAuthenticode.TSBAuthenticodeTimestampType ToTimestampType(int timestampType)
		{
			if (timestampType == 1)
				return SBAuthenticode.TSBAuthenticodeTimestampType.actLegacy;
			else
				return SBAuthenticode.TSBAuthenticodeTimestampType.actTrusted;
		}
		/// <summary>
		/// avValid and avInvalidTimestamp both become 2, so a caller cannot tell them apart from
		/// the result. Enum values not listed become 1.
		/// </summary>
		internal static int FromValidity(SBAuthenticode.TSBAuthenticodeValidity validity)
		{
			switch (validity)
			{
				case SBAuthenticode.TSBAuthenticodeValidity.avUnknown:
					return 0;
				case SBAuthenticode.TSBAuthenticodeValidity.avValid:
					return 2;
				case SBAuthenticode.TSBAuthenticodeValidity.avInvalid:
					return 4;
				case SBAuthenticode.TSBAuthenticodeValidity.avIncomplete:
					return 3;
				case SBAuthenticode.TSBAuthenticodeValidity.avInvalidTimestamp:
					return 2;
				default:
					return 1;
			}
		}
		/// <summary>
		/// Gives 1 for legacy, 2 for trusted and 0 otherwise. ToTimestampType maps that 0 back to
		/// trusted.
		/// </summary>
		internal static int FromTimestampType(SBAuthenticode.TSBAuthenticodeTimestampType timestampType)
		{
			switch (timestampType)
			{
				case SBAuthenticode.TSBAuthenticodeTimestampType.actLegacy:
					return 1;
				case SBAuthenticode.TSBAuthenticodeTimestampType.actTrusted:
					return 2;
			}
			return 0;
		}
		/// <summary>
		/// Input with no dot goes to aT.qs. Dotted input, for example 1.2.840.113549, is converted
		/// by StrToOID.
		/// </summary>
		internal static byte[] ParseOID(string oid)
		{
			if (aT.EZ(oid, ".") < 0)
				return aT.qs(oid);
			else
				return SBStrUtils.__Global.StrToOID(oid);
		}
		internal static void ApplyVirtualTimestampSettings(SBTSPClient.TElFileTSPClient client, string settings, bool allowOverride)
		{
			if (!SBStrUtils.__Global.StringStartsWith(settings, "virtual://", true))
				aT.Ed(1048584, "Unsupported timestamp type");
			JfH ini = new JfH();
			try
			{
				ini.a(settings);
				string policy = ini.b("reqpolicy", "");
				if (!aT.a(policy))
					client.ReqPolicy = SBStrUtils.__Global.StrToOID(policy);
				string halg = ini.b("halg", "");
				int ha;
				if (!aT.a(halg))
				{
					ha = JfV.kj(halg);
					// A hash algorithm different from the client's current one is applied only
					// when allowOverride is true. Otherwise aT.Ed is called with the same code.
					if (client.HashAlgorithm != ha)
						if (allowOverride)
							client.HashAlgorithm = ha;
						else
							aT.Ed(1048584, "Invalid virtual timestamp settings (failed to override hash algorithm)");
				}
				string s = ini.b("includecerts", "");
				client.IncludeCertificates = SBStrUtils.__Global.StringEquals(s, "true", true);
				s = ini.b("hashonly", "");
				client.HashOnlyNeeded = SBStrUtils.__Global.StringEquals(s, "true", true);
				s = ini.b("ignorenonce", "");
				if (SBStrUtils.__Global.StringEquals(s, "true", true))
					client.Options = client.Options | 4;
			}
			finally
			{
				// Runs in finally, so the JfH object is passed to aT.j even when parsing or one of
				// the checks fails.
				Object iniObject = ini;
				aT.j(ref iniObject);
				ini = (JfH)iniObject;
			}
		}
		/// <summary>
		/// Splits an indexed name such as Items[3]. baseName becomes everything before "[", here
		/// Items, and the text between the brackets goes to aT.qb. Anything after "]" is ignored.
		/// Both brackets must be present, with "]" after "[".
		/// </summary>
		internal static void ParseIndexedProperty(string name, int count, ref int index, ref string baseName)
		{
			int open = SBStrUtils.__Global.StringIndexOf(name, '[');
			int close = SBStrUtils.__Global.StringIndexOf(name, ']');
			if (open >= 0 && close >= 0 && close > open)
			{
				// baseName is assigned before the index is parsed, so it is already updated when
				// the index step fails.
				baseName = SBStrUtils.__Global.StringRemove(name, open);
				try
				{
					index = aT.qb(SBStrUtils.__Global.StringSubstring(name, open + 1, close - open - 1));
				}
				catch (Exception)
				{
					aT.Ed(1048580, "Invalid property name");
				}
				// count is an exclusive bound: with count 3, index 3 is rejected and 2 is
				// accepted.
				if (index >= count)
					aT.Ed(1048580, "Property index out of bound");
			}
			else
				aT.Ed(1048580, "Invalid property name");
		}
		/// <summary>
		/// Matches either an XML Encryption algorithm URI or a short name. info.a is set by family:
		/// 0 3DES, 1 AES-CBC, 2 Camellia, 3 DES, 4 RC4, 5 SEED, 6 AES-GCM. info.q is set to 128,
		/// 192 or 256 where the name carries a size. Unknown input returns false and leaves info.a
		/// unchanged.
		/// </summary>
		internal static bool ParseEncryptionAlgorithm(string algorithm, JMw info)
		{
			// q is cleared first, so 3DES, DES, SEED and unknown input all leave it at 0.
			info.q = 0;
			bool result = true;
			if (aT.EW(algorithm, "http://www.w3.org/2001/04/xmlenc#tripledes-cbc") || aT.EW(algorithm, "3DES"))
				info.a = 0;
			else if (aT.EW(algorithm, "http://www.w3.org/2001/04/xmlenc#des-cbc") || aT.EW(algorithm, "DES"))
				info.a = 3;
			else if (aT.EW(algorithm, "http://www.w3.org/2001/04/xmlenc#aes128-cbc") || aT.EW(algorithm, "AES128"))
			{
				info.a = 1;
				info.q = 128;
			}
			else if (aT.EW(algorithm, "http://www.w3.org/2001/04/xmlenc#aes192-cbc") || aT.EW(algorithm, "AES192"))
			{
				info.a = 1;
				info.q = 192;
			}
			else if (aT.EW(algorithm, "http://www.w3.org/2001/04/xmlenc#aes256-cbc") || string.IsNullOrEmpty(algorithm) || aT.EW(algorithm, "AES256"))
			{
				// Null or empty input also lands here, so AES-256 CBC is the default.
				info.a = 1;
				info.q = 256;
			}
			else if (aT.EW(algorithm, "http://www.w3.org/2001/04/xmldsig-more#camellia128-cbc") || aT.EW(algorithm, "Camellia128"))
			{
				info.a = 2;
				info.q = 128;
			}
			else if (aT.EW(algorithm, "http://www.w3.org/2001/04/xmldsig-more#camellia192-cbc") || aT.EW(algorithm, "Camellia192"))
			{
				info.a = 2;
				info.q = 192;
			}
			else if (aT.EW(algorithm, "http://www.w3.org/2001/04/xmldsig-more#camellia256-cbc") || aT.EW(algorithm, "Camellia256"))
			{
				info.a = 2;
				info.q = 256;
			}
			else if (aT.EW(algorithm, "http://www.w3.org/2001/04/xmldsig-more#arcfour") || aT.EW(algorithm, "RC4"))
			{
				info.a = 4;
				info.q = 128;
			}
			else if (aT.EW(algorithm, "http://www.w3.org/2007/05/xmldsig-more#seed128-cbc") || aT.EW(algorithm, "SEED"))
				info.a = 5;
			else if (aT.EW(algorithm, "http://www.w3.org/2009/xmlenc11#aes128-gcm") || aT.EW(algorithm, "AES128GCM"))
			{
				info.a = 6;
				info.q = 128;
			}
			else if (aT.EW(algorithm, "http://www.w3.org/2009/xmlenc11#aes192-gcm") || aT.EW(algorithm, "AES192GCM"))
			{
				info.a = 6;
				info.q = 192;
			}
			else if (aT.EW(algorithm, "http://www.w3.org/2009/xmlenc11#aes256-gcm") || aT.EW(algorithm, "AES256GCM"))
			{
				info.a = 6;
				info.q = 256;
			}
			else
				result = false;
			return result;
		}
		/// <summary>
		/// Names indexed by the ASN.1 universal tag number, for example 2 for INTEGER and 6 for
		/// OBJECT IDENTIFIER. Empty strings fill unnamed positions. SEQUENCE and SET sit at 48 and
		/// 49, their constructed-form identifier bytes.
		/// </summary>
		public static readonly string[] gvk = new string[] {
			"", "BOOLEAN", "INTEGER", "BIT STRING", "OCTET STRING", "NULL", "OBJECT IDENTIFIER", "", "",
			"REAL", "ENUMERATED", "", "UTF8String", "", "", "", "", "",
			"NumericString", "PrintableString", "T61String", "VideotexString", "IA5String", "UTCTime",
			"GeneralizedTime", "GraphicString", "VisibleString", "GeneralString", "UniversalString", "",
			"BMPString", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "",
			"SEQUENCE", "SET" };
	}
	/// <summary>
	/// bool[] skip is an array, a reference object, so a handler can write into it and the caller
	/// can see the change.
	/// </summary>
	public delegate void JJX(string filename, string extractpath, string password, byte
		[] cert, bool[] skip);
	public delegate void JJa(string version);
	public delegate void JJY(int alerttype, string alertmessage, string requestername
		, string requesteremail, int[] action);
	public delegate void JJb(int alerttype, string alertmessage, string alertdetails);
	public delegate void JJz(string filename, string message);
	public delegate void JJG(int errorcode, string message);
	public delegate void JJo(string fileName, bool[] cancel);
	public delegate void JJl(string fileName, string subject, string issuerInfo, int[] addToMessages);
	public delegate void JPa(Object Sender);
	/// <summary>
	/// Parameters typed as arrays, such as errorcode, action and cancel, are reference objects that
	/// a handler can write into, unlike the plain value parameters.
	/// </summary>
	public interface JHU
	{
		void FireError(int errorcode, string message);
		void FirePrepareFile(string file, long total, int[] errorcode, string[] details
			, int[] action);
		void FireBeforeCompressFile(string file, long total, int index);
		void FireAfterCompressFile(string file, long total, int index);
		void FireProgress(long current, long progress, long total, long totalprogress, bool[] cancel);
		void FireRecipientFound(string keyid, bool found);
		void FireDecryptionPasswordNeeded(string filename, bool[] retry);
		void FireActionNeeded(int alerttype, string alertmessage, string requestername, 
			string requesteremail, int[] action);
		void FireNotification(string eventname, string details);
	}
	/// <summary>
	/// Extends od, so implementers supply od's members as well as these two.
	/// </summary>
	public interface JHa : od
	{
		void FireDocumentLoaded(bool[] needremove);
		void FireEncrypted(bool valid, string msg, byte[] id, byte[] signerid, bool isselfsigned
			, bool[] cancel);
	}
	public interface JHf
	{
		void FireError(int errorcode, string message);
		void FireBeforeExtractFile(string file, long total, int[] index, string[] destpath, bool[] skip);
		void FireAfterExtractFile(string file, long total, int index);
		void FireProgress(long current, long progress, long total, long totalprogress, bool[] cancel);
		void FireRecipientFound(string keyid, bool found);
		void FireDecryptionPasswordNeeded(string filename, bool[] retry);
		void FireSignatureFound(string issuerrdn, byte[] serialnumber, byte[] subjectkeyid, bool certfound,
			bool[] validatesignature, bool[] validatechain);
		void FireActionNeeded(int alerttype, string alertmessage, string requestername, 
			string requesteremail, int[] action);
		void FireNotification(string eventname, string details);
	}
	public interface JMN
	{
		void FireError(int errorcode, string message);
		void FireNotification(string eventname, string details);
	}
	/// <summary>
	/// Extends GP, so implementers supply GP's members as well.
	/// </summary>
	public interface JMX : GP
	{
		void FireMessageLoaded(bool[] cancel);
		void FireResolveReference(int referenceindex, string uri);
		void FireReferenceValidated(int referenceindex, string id, string uri, string reftype, bool digestvalid);
	}
	public interface JMk
	{
		void FireError(int errorcode, string message);
		void FireNotification(string eventname, string details);
		void FireSignatureFound(int index, string issuerrdn, byte[] serialnumber, byte[] subjectkeyid,
			bool certfound, bool[] validatesignature);
		void FireSignatureValidated(int index, string issuerrdn, byte[] serialnumber, byte[] subjectkeyid,
			int[] validationresult);
		void FireEncrypted(string issuerrdn, byte[] serialnumber, byte[] subjectkeyid, bool certfound,
			bool[] needcredential);
	}
	public interface JMq : bf
	{
		void FireBeforeReceiveAttachment();
		void FireBeforeSendAttachment(bool[] skip);
	}
	public interface JMz
	{
		void FireError(int errorcode, string message);
		void FireExternalSign(string operationid, string hashalgorithm, string pars, string data,
			string[] signeddata);
		void FireResolveReference(int referenceindex, string uri);
		void FireFormatText(string[] text, int texttype, int level, string path);
		void FireFormatElement(string[] starttagwhitespace, string[] endtagwhitespace, int level,
			string path, bool haschildelements);
		void FireNotification(string eventname, string details);
	}
	/// <summary>
	/// Extends JNr, which extends GP, so implementers supply the members of all three.
	/// </summary>
	public interface JNk : JNr
	{
		void FireExternalSign(string operationid, string hashalgorithm, string pars, string data,
			string[] signeddata);
		void FireTimestampRequest(string tsa, string timestamprequest, string[] timestampresponse,
			bool[] suppressdefault);
	}
	public interface JNr : GP
	{
		void FireContainerLoaded(bool[] cancel);
		void FireFileExtractionStart(string name, long size, string contenttype, bool[] skip,
			string[] destpath);
	}
	public interface JPJ
	{
		void FireError(int errorcode, string message);
		void FireDecryptionPasswordNeeded(bool[] cancel);
		void FireNotification(string eventname, string details);
	}
}
namespace SBArcZip
{
	/// <summary>
	/// Stream and FreeStub are out parameters, so every handler must assign both before returning.
	/// </summary>
	public delegate void TSBZIPGetStubStreamEvent(object Sender, out System.IO.Stream Stream, out bool FreeStub);
	/// <summary>
	/// Explicit values 0 to 2 name where the stub comes from.
	/// </summary>
	public enum TSBZIPStubSource : int
	{
		ssStream = 0,
		ssFile = 1,
		ssResource = 2,
	}
}
namespace SBCardCommon
{
	public enum TSBCryptoCardType : int
	{
		ctUnknown = 0,
		ctPIV = 1,
		ctEMV = 2,
	}
}
namespace SBChSConvBase
{
	public delegate void TOnResourceGarbageCollector(TResourceGarbageCollector Sender);
}
namespace SBCryptoProvCard
{
	public delegate bool TSBSmartCardConditionalListFunc(object Sender, object Obj, byte[] ObjType,
		object AssociatedWithObj, object Data, SBCryptoProv.TElCPParameters Pars);
	public enum TSBSmartCardCryptoContextOperation : int
	{
		sccoUndefined = 0,
		sccoEncrypt = 1,
		sccoDecrypt = 2,
		sccoSign = 3,
		sccoVerify = 4,
		sccoSignDetached = 5,
		sccoVerifyDetached = 6,
		sccoHash = 7,
	}
	public enum TSBSmartCardCryptoContextType : int
	{
		scctUndefined = 0,
		scctSymCrypto = 1,
		scctPKICrypto = 2,
		scctHash = 3,
		scctHMAC = 4,
	}
	public enum TSBSmartCardCryptoObjectOperation : int
	{
		scooGenerateKeyPair = 0,
		scooGenerateKey = 1,
		scooCreatePublicKey = 2,
		scooCreatePrivateKey = 3,
		scooCreateSecretKey = 4,
		scooCreateCertificate = 5,
		scooCreateData = 6,
	}
	public delegate void TSBSmartCardCryptoProviderAttributesPreparedEvent(object Sender,
		SBCryptoProv.TElCustomCryptoKey CryptoKey, TSBSmartCardCryptoObjectOperation Operation);
}
namespace SBEMVCard
{
	/// <summary>
	/// Four byte-sized fields. As a struct it is copied by value on assignment, so changing a copy
	/// leaves the original as it was.
	/// </summary>
	public struct AFL_RECORD_LIST
	{
		public byte SFI;
		public byte FirstRecord;
		public byte LastRecord;
		public byte AuthRecordCount;
	}
}
namespace SBHID
{
	/// <summary>
	/// FreeDeviceInfoObject is passed by ref, so the callback can change it for the caller. The
	/// bool result is decided by the handler.
	/// </summary>
	public delegate bool TSBHIDEnumerateDevicesProc(object Data, TElHIDDeviceInfo DeviceInfo, ref bool FreeDeviceInfoObject);
}
namespace SBPGP
{
	public delegate void TSBPGPGetStubStreamEvent(object Sender, out System.IO.Stream Stream, out bool FreeStub);
	/// <summary>
	/// Same shape and values as the stub event and enum in SBArcZip.
	/// </summary>
	public enum TSBPGPStubSource : int
	{
		ssStream = 0,
		ssFile = 1,
		ssResource = 2,
	}
}
namespace SBSCWin
{
	/// <summary>
	/// Field names and uint widths match the SCARD_IO_REQUEST structure of the WinSCard smart-card
	/// API.
	/// </summary>
	public struct SCARD_IO_REQUEST
	{
		public uint dwProtocol;
		public uint cbPciLength;
	}
}
namespace SBSSHHandlers
{
	/// <summary>
	/// Buf is passed by ref, so a handler can replace the array itself, not only change its
	/// contents.
	/// </summary>
	public delegate void TSBSSHEncodedStringEvent(object Sender, ref byte[] Buf);
}
