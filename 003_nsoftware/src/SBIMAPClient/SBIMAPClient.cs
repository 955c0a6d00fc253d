/*
 * Defines IMAP result containers and SASL helpers: an accumulator for idle notifications, lists of
 * fetch-response lines keyed by message ID, copy results, mailbox lists, a factory that picks a
 * client by mechanism name, error registration, DIGEST-MD5 challenge parsing and SCRAM building
 * blocks. Each container owns what it holds and frees it in Clear and Destroy, so objects passed
 * to Add must not be freed by the caller. TElIMAPFetchResponse does the merging:
 * TElIMAPIdleUpdate.Add and TElIMAPCopyResult.CopyFrom both go through its Append. The SCRAM
 * helpers build on each other: ScramHi derives a salted key by repeated HMAC, and
 * ScramCalculateClientProof XORs two digests into base64.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBBaseClasses;
using SBHashFunction;
using SBCryptoProv;

namespace SBIMAPClient
{
/// <summary>
/// Gathers what arrives during idling into one snapshot, so several partial updates can be folded
/// together with Add and read as one.
/// </summary>
public class TElIMAPIdleUpdate : TSBDisposableBase
{
	protected internal TSBIMAPToken FToken;
	protected internal TElIMAPMailBoxState FMailBoxState;
	/// <summary>
	/// Keyed by UID, while the expunged list is created with the UID flag off, so its IDs are taken
	/// as sequence numbers.
	/// </summary>
	protected internal TElIMAPFetchResponse FChangedMessages;
	protected internal TElIMAPFetchResponse FExpungedMessages;
	public TElIMAPIdleUpdate(): base()
	{
		FMailBoxState = new TElIMAPMailBoxState();
		FChangedMessages = new TElIMAPFetchResponse(true);
		FExpungedMessages = new TElIMAPFetchResponse(false);
	}
    /// <summary>
    /// Frees the three owned containers; FToken is only referenced and is left alone.
    /// </summary>
    public override void Destroy()
    {
		object Obj = FMailBoxState;
		SBUtils.__Global.FreeAndNil(ref Obj);
		FMailBoxState = (TElIMAPMailBoxState)Obj;
		Obj = FChangedMessages;
		SBUtils.__Global.FreeAndNil(ref Obj);
		FChangedMessages = (TElIMAPFetchResponse)Obj;
		Obj = FExpungedMessages;
		SBUtils.__Global.FreeAndNil(ref Obj);
		FExpungedMessages = (TElIMAPFetchResponse)Obj;
		base.Destroy();
    }

	/// <summary>
	/// Later updates win for the token and mailbox state, because CopyFrom overwrites them. The
	/// message lists grow instead: Append merges by ID, so a message reported twice ends up as one
	/// line holding the newer data.
	/// </summary>
	public void Add(TElIMAPIdleUpdate Update)
	{
		FToken = Update.Token;
		FMailBoxState.CopyFrom(Update.MailBoxState);
		FChangedMessages.Append(Update.ChangedMessages);
		FExpungedMessages.Append(Update.ExpungedMessages);
	}

	/// <summary>
	/// The token is kept; only the state and both message lists are emptied.
	/// </summary>
	public void Clear()
	{
		FMailBoxState.Clear();
		FChangedMessages.Clear();
		FExpungedMessages.Clear();
	}

	public TSBIMAPToken Token
	{
		get { return FToken; }
		set { FToken = value; }
	}

	public TElIMAPMailBoxState MailBoxState
	{
		get { return FMailBoxState; }
	}

	public TElIMAPFetchResponse ChangedMessages
	{
		get { return FChangedMessages; }
	}

	public TElIMAPFetchResponse ExpungedMessages
	{
		get { return FExpungedMessages; }
	}
}

/// <summary>
/// Ordered list of response lines that owns its lines. The UID flag tells whether line IDs are UIDs
/// or sequence numbers, and Append relies on it.
/// </summary>
public class TElIMAPFetchResponse : TSBDisposableBase
{
	protected internal bool FUID;
	protected internal TElIMAPFetchResponseLine[] FLines;
	protected internal int GetCount()
	{
		int result;
		result = 0;
		if (FLines != null)
			result = (FLines).Length;
		return result;
	}

	public TElIMAPFetchResponse(bool UID): base()
	{
		FUID = UID;
		FLines = new TElIMAPFetchResponseLine[0];
	}
    public override void Destroy()
    {
		Clear();
		base.Destroy();
    }

	/// <summary>
	/// Grows the array by exactly one slot per call, so adding n lines copies the array n times.
	/// The list takes ownership of Line and frees it in Clear.
	/// </summary>
	public void Add(TElIMAPFetchResponseLine Line)
	{
		int I;
		I = GetCount();
		object Lines = FLines;
		SBUtils.__Global.SetLength(ref Lines, I + 1);
		FLines = (TElIMAPFetchResponseLine[])Lines;
		FLines[I] = Line;
	}

	public void AddID(int ID)
	{
		Add(new TElIMAPFetchResponseLine(ID));
	}

	public TElIMAPFetchResponseLine Get(int Index)
	{
		TElIMAPFetchResponseLine result;
		result = FLines[Index];
		return result;
	}

	/// <summary>
	/// Linear search returning the first line whose ID matches, or null. For example, with IDs 5,
	/// 9, 9, asking for 9 returns the line at index 1.
	/// </summary>
	public TElIMAPFetchResponseLine GetByID(int ID)
	{
		TElIMAPFetchResponseLine result;
		int I;
		result = null;
		{
			int stop = Count - 1;
			I = 0;
			if (I <= stop)
			do
			{
				if (FLines[I].FID == ID)
				{
					result = FLines[I];
					break;
				}
				I++;
			} while (I != stop + 1);
		}
		return result;
	}

	/// <summary>
	/// Merges Source into this list by ID. Source lines are copied with CopyFrom rather than taken
	/// over, so Source keeps ownership of its own lines.
	/// </summary>
	public void Append(TElIMAPFetchResponse Source)
	{
		int I;
		TElIMAPFetchResponseLine Line, ResponseLine;
		// UIDs and sequence numbers cannot be mixed in one list. If the flags differ, the existing
		// content is dropped and this list switches to the source's kind.
		if (FUID != Source.UID)
		{
			Clear();
			FUID = Source.UID;
		}
		{
			int stop = Source.Count - 1;
			I = 0;
			if (I <= stop)
			do
			{
				Line = Source[I];
				// An existing line with the same ID is updated in place. Otherwise an empty line
				// with that ID is appended first, so each ID appears at most once after a merge.
				ResponseLine = GetByID(Line.ID);
				if (ResponseLine == null)
				{
					ResponseLine = new TElIMAPFetchResponseLine(Line.ID);
					Add(ResponseLine);
				}
				ResponseLine.CopyFrom(Line);
				I++;
			} while (I != stop + 1);
		}
	}

	/// <summary>
	/// Frees every owned line before truncating the array. Lines obtained through Get or the
	/// indexer become invalid after this.
	/// </summary>
	public void Clear()
	{
		object Obj;
		{
			int stop = GetCount() - 1;
			int I = 0;
			if (I <= stop)
			do
			{
				Obj = FLines[I];
				SBUtils.__Global.FreeAndNil(ref Obj);
				FLines[I] = (TElIMAPFetchResponseLine)Obj;
				I++;
			} while (I != stop + 1);
		}
		Obj = FLines;
		SBUtils.__Global.SetLength(ref Obj, 0);
		FLines = (TElIMAPFetchResponseLine[])Obj;
	}

	public int Count
	{
		get { return GetCount(); }
	}

	public bool UID
	{
		get { return FUID; }
	}
	
	/// <summary>
	/// Gives the indexer the name Lines for other .NET languages; Append reads Source[I] through
	/// it.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("Lines")]
	public TElIMAPFetchResponseLine this[int Index]
	{
		get{ return Get(Index); }
	}
}

} // namespace SBIMAPClient

namespace SBSASL
{
public class __Global
{
	public const TSBSASLSecurityLevel saslAuthOnly = TSBSASLSecurityLevel.saslAuthOnly;
	public const TSBSASLSecurityLevel saslAuthIntegrity = TSBSASLSecurityLevel.saslAuthIntegrity;
	public const TSBSASLSecurityLevel saslAuthConfidentiality = TSBSASLSecurityLevel.saslAuthConfidentiality;
	public const string SB_SASL_MECHANISM_PLAIN = "PLAIN";
	public const string SB_SASL_MECHANISM_LOGIN = "LOGIN";
	public const string SB_SASL_MECHANISM_CRAM_MD5 = "CRAM-MD5";
	public const string SB_SASL_MECHANISM_EXTERNAL = "EXTERNAL";
	public const string SB_SASL_MECHANISM_ANONYMOUS = "ANONYMOUS";
	public const string SB_SASL_MECHANISM_DIGEST_MD5 = "DIGEST-MD5";
	public const string SB_SASL_MECHANISM_NTLM = "NTLM";
	public const string SB_SASL_MECHANISM_GSSAPI = "GSSAPI";
	public const string SB_SASL_MECHANISM_XOAUTH2 = "XOAUTH2";
	public const string SB_SASL_MECHANISM_SCRAM_SHA1 = "SCRAM-SHA-1";
	public const string SB_SASL_MECHANISM_SCRAM_SHA256 = "SCRAM-SHA-256";
	/// <summary>
	/// Sits one below the first real code, so the codes run from 47697 to 47708.
	/// </summary>
	public const int SB_SASL_ERROR_BASE = 47696;
	public const int SB_SASL_CRAM_ERROR_EMPTY_CHALLENGE = 47697;
	public const int SB_SASL_CRAM_ERROR_INVALID_CHALLENGE = 47698;
	public const int SB_SASL_DIGEST_ERROR_INVALID_CHALLENGE = 47699;
	public const int SB_SASL_DIGEST_ERROR_INVALID_REALM = 47700;
	public const int SB_SASL_DIGEST_ERROR_PARAMETER_NOT_SPECIFIED = 47701;
	public const int SB_SASL_XOAUTH2_ERROR_UNKNOWN_RESPONSE = 47702;
	public const int SB_SASL_XOAUTH2_ERROR_AUTHENTICATION_FAILED = 47703;
	public const int SB_SASL_SCARM_ERROR_INVALID_SERVER_PARAMETER = 47704;
	public const int SB_SASL_SCRAM_ERROR_INVALID_SERVER_SIGNATURE = 47705;
	public const int SB_SASL_ERROR_INVALID_MECHANISM = 47706;
	public const int SB_SASL_ERROR_INVALID_PRIORITY = 47707;
	public const int SB_SASL_ERROR_INVALID_CUSTOM_REQUEST = 47708;
	/// <summary>
	/// These bounds must cover exactly the entries of ErrorDescriptions. There are 12 codes and 12
	/// descriptions, and the code FIRST+i matches index i; for example, 47702 is index 5, "Unknown
	/// OAuth 2.0 response".
	/// </summary>
	public const int SB_SASL_ERROR_FIRST = SB_SASL_CRAM_ERROR_EMPTY_CHALLENGE;
	public const int SB_SASL_ERROR_LAST = SB_SASL_ERROR_INVALID_CUSTOM_REQUEST;
	public const string SEmptyValueName = "Value name cannot be empty";
	public const string SEmptyChallenge = "Server challenge cannot be empty";
	public const string SInvalidChallenge = "Server challenge is invalid";
	public const string SRepeatedQuotation = "Repeated quotations not allowed";
	public const string SDigestMD5RealmError = "Server not contain user specified realm";
	public const string SEmptyCustomRequestCommand = "Custom request command cannot be empty";
	public const string SXOAuth2UnknownResponse = "Failed to parse server response";
	public const string SScramInvalidServerSignature = "Received server signature does not match the calculated one";
	public const string SInvalidPriority = "Mechanism priority must be greater than 0";
	public const string SDuplicateName = "Duplicate name: {0}";
	public const string SDigestMD5NoRequiredParameter = "Required parameter not specified: {0}";
	public const string SDigestMD5InvalidServerParameter = "Invalid server parameter: {0}";
	public const string SXOAuth2AuthenticationFailed = "Authentication failed with status {0}";
	public const string SInvalidMechanism = "Mechanism \"{0}\" is not supported";
	public const string SB_SASL_DIGEST_MD5_NONCE = "nonce";
	public const string SB_SASL_DIGEST_MD5_REALM = "realm";
	public const string SB_SASL_DIGEST_MD5_QOP = "qop";
	public const string SB_SASL_DIGEST_MD5_QOP_AUTH = "auth";
	public const string SB_SASL_DIGEST_MD5_QOP_AUTH_INT = "auth-int";
	public const string SB_SASL_DIGEST_MD5_QOP_AUTH_CONF = "auth-conf";
	public const string SB_SASL_DIGEST_MD5_STALE = "stale";
	public const string SB_SASL_DIGEST_MD5_MAXBUF = "maxbuf";
	public const string SB_SASL_DIGEST_MD5_CHARSET = "charset";
	public const string SB_SASL_DIGEST_MD5_CHARSET_UTF8 = "utf-8";
	public const string SB_SASL_DIGEST_MD5_ALGORITHM = "algorithm";
	public const string SB_SASL_DIGEST_MD5_ALGORITHM_MD5_SESS = "md5-sess";
	public const string SB_SASL_DIGEST_MD5_CIPHER = "cipher";
	public const string SB_SASL_DIGEST_MD5_CIPHER_3DES = "3des";
	public const string SB_SASL_DIGEST_MD5_CIPHER_DES = "des";
	public const string SB_SASL_DIGEST_MD5_CIPHER_RC4_40 = "rc4-40";
	public const string SB_SASL_DIGEST_MD5_CIPHER_RC4 = "rc4";
	public const string SB_SASL_DIGEST_MD5_CIPHER_RC4_56 = "rc4-56";
	public const string SB_SASL_DIGEST_MD5_AUTH_PARAM = "auth-param";
	public const string SB_SASL_DIGEST_MD5_USERNAME = "username";
	public const string SB_SASL_DIGEST_MD5_PASSWORD = "password";
	public const string SB_SASL_DIGEST_MD5_CNONCE = "cnonce";
	public const string SB_SASL_DIGEST_MD5_NC = "nc";
	public const string SB_SASL_DIGEST_MD5_DIGEST_URI = "digest-uri";
	public const string SB_SASL_DIGEST_MD5_SERV_TYPE = "serv-type";
	public const string SB_SASL_DIGEST_MD5_HOST = "host";
	public const string SB_SASL_DIGEST_MD5_SERV_NAME = "serv-name";
	public const string SB_SASL_DIGEST_MD5_RESPONSE = "response";
	public const string SB_SASL_DIGEST_MD5_AUTHZID = "authzid";
	public const string SB_SASL_DIGEST_MD5_RESPONSE_AUTH = "rspauth";
	/// <summary>
	/// Returns null for an empty name or a name with no branch below, including EXTERNAL, ANONYMOUS
	/// and GSSAPI. The caller owns any returned client.
	/// </summary>
	public static TElSASLClient CreateSASLClient(string Mechanism)
	{
		TElSASLClient result;
		result = null;
		if (SBStrUtils.__Global.StringIsEmpty(Mechanism))
			return result;
		// Names are compared case-insensitively, except XOAUTH2, which is matched with
		// StringEquals.
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(Mechanism, SB_SASL_MECHANISM_PLAIN))
			result = new TElSASLPlainClient();
		else
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(Mechanism, SB_SASL_MECHANISM_LOGIN))
			result = new TElSASLLoginClient();
		else
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(Mechanism, SB_SASL_MECHANISM_CRAM_MD5))
			result = new TElSASLCRAMMD5Client();
		else
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(Mechanism, SB_SASL_MECHANISM_DIGEST_MD5))
			result = new TElSASLDigestMD5Client();
		else
		if (SBStrUtils.__Global.StringEqualsIgnoreCase(Mechanism, SB_SASL_MECHANISM_NTLM))
			result = new TElSASLNTLMClient();
		else if (SBStrUtils.__Global.StringEquals(Mechanism, SB_SASL_MECHANISM_XOAUTH2))
			result = new TElSASLXOAuth2Client();
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Mechanism, SB_SASL_MECHANISM_SCRAM_SHA1))
			result = new TElSASLScramSHA1Client();
		else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Mechanism, SB_SASL_MECHANISM_SCRAM_SHA256))
			result = new TElSASLScramSHA256Client();
		return result;
	}

	/// <summary>
	/// Tries the names in array order and returns the first client created, so the array order sets
	/// the preference. A null array, an empty array or no known name gives null.
	/// </summary>
	public static TElSASLClient CreateSASLClient(string[] Mechanisms)
	{
		int I;
		TElSASLClient result;
		result = null;
		if (Mechanisms != null)
			for (I = 0; I < Mechanisms.Length; I++)
			{
				result = CreateSASLClient(Mechanisms[I]);
				if (result != null)
				{
					return result;
				}
			}
		return result;
	}

	/// <summary>
	/// Entry i describes code SB_SASL_ERROR_FIRST + i, so inserting or removing an entry shifts
	/// every later message.
	/// </summary>
	internal static readonly string[] ErrorDescriptions = new string[]
	{
		"Empty CRAM-MD5 challenge",
		"Invalid CRAM-MD5 challenge",
		"Invalid Digest-MD5 challenge",
		"",
		"Required Digest-MD5 parameter not specified",
		"Unknown OAuth 2.0 response",
		"Authentication with OAuth 2.0 failed",
		"Invalid SCRAM parameter received from server",
		"Received server signature does not match the calculated one",
		"Unsupported SASL mechanism",
		"Mechanism priority must be greater than 0",
		"Custom request command cannot be empty"
	};

	internal static bool Initialized = false;
	/// <summary>
	/// The flag is set before registration, so later calls return at once and the errors are
	/// registered only once.
	/// </summary>
	public static void Initialize()
	{
		if (Initialized)
			return;
		Initialized = true;
		  {
			InternalInitialize();
		}
	}

	public static void RegisterErrors()
	{
		SBErrors.__Global.RegisterErrors(ErrorDescriptions, SB_SASL_ERROR_FIRST, SB_SASL_ERROR_LAST);
	}

	/// <summary>
	/// Turns a DIGEST-MD5 challenge into a list of "name=value" strings, and the caller owns that
	/// list. For example, realm="r1",qop="auth" gives realm=r1 and qop=auth.
	/// </summary>
	internal static SBStringList.TElStringList DigestMD5Parse(string Challenge)
	{
		SBStringList.TElStringList result;
		SBStringList.TElStringTokenizer Tokenizer;
		string Token, Name, Value;
		int ValueLength;
		result = new SBStringList.TElStringList();
		Tokenizer = new SBStringList.TElStringTokenizer();
		try
		{
			Tokenizer.ReturnEmptyTokens = false;
			// Commas split entries, but the quote settings keep a comma inside a quoted value from
			// splitting it. Empty tokens between doubled commas are skipped.
			Tokenizer.Delimiters = new string(',', 1);
			Tokenizer.OpeningQuote = '\"';
			Tokenizer.ClosingQuote = '\"';
			Tokenizer.SourceString = Challenge;
			Token = SBStrUtils.__Global.EmptyString;
			while (Tokenizer.GetNext(ref Token))
			{
				if (SBStrUtils.__Global.StringSplitPV(Token, out Name, out Value))
				{
					Name = SBStrUtils.__Global.StringTrim(Name);
					Value = SBStrUtils.__Global.StringTrim(Value);
					{ string _v = Value; ValueLength = (_v == null) ? 0 : (_v).Length; };
					// The outer quotes are removed only when the value both starts and ends with
					// one, so "" becomes empty. A lone quote or a value quoted on one side only is
					// kept as it is.
					if (ValueLength >= 2)
					{
						if (SBStrUtils.__Global.StringEquals(Value, "\"\""))
							Value = SBStrUtils.__Global.EmptyString;
						else
						if ((Value[0] == '\"') && (Value[ValueLength - 1] == '\"'))
							Value = SBStrUtils.__Global.StringSubstring(Value, 1, ValueLength - 2);
					}
					result.Add(Name + "=" + Value);
				}
			}
		}
		finally
		{
			object Obj = Tokenizer;
			SBUtils.__Global.FreeAndNil(ref Obj);
			Tokenizer = (SBStringList.TElStringTokenizer)Obj;
		}
		return result;
	}

	/// <summary>
	/// Reads the SCRAM server-first message, such as r=abc,s=c2FsdA==,i=4096, into the nonce, the
	/// salt string and the iteration count. Items with other names are ignored. An r or s that is
	/// missing stays empty without an error, but one that is present and empty raises.
	/// </summary>
	internal static void ScramSplitServerMessage(string Value, out string R, out string S, out int I)
	{
		string[] TmpArr;
		int J;
		string TmpS, Name;
		R = SBStrUtils.__Global.EmptyString;
		S = SBStrUtils.__Global.EmptyString;
		I = 0;
		// The Value parameter is split here and then reused below as the per-item value, which is
		// safe because the split has already copied it.
		TmpArr = SBStrUtils.__Global.StringSplit(Value, ',');
		if (TmpArr != null)
		{
			for (J = 0; J < TmpArr.Length; J++)
			{
				TmpS = SBStrUtils.__Global.StringTrim(TmpArr[J]);
				SBStrUtils.__Global.StringSplitPV(TmpS, out Name, out Value);
				SBUtils.__Global.ReleaseString(ref TmpS);
				Name = SBStrUtils.__Global.StringTrim(Name);
				Value = SBStrUtils.__Global.StringTrim(Value);
				if (SBStrUtils.__Global.StringEqualsIgnoreCase(Name, new string('r', 1)))
				{
					if (SBStrUtils.__Global.StringIsEmpty(Value))
						throw new EElSASLError(SB_SASL_SCARM_ERROR_INVALID_SERVER_PARAMETER, SDigestMD5InvalidServerParameter, new string('r', 1));
					R = Value;
				}
				else
				if (SBStrUtils.__Global.StringEqualsIgnoreCase(Name, new string('s', 1)))
				{
					if (SBStrUtils.__Global.StringIsEmpty(Value))
						throw new EElSASLError(SB_SASL_SCARM_ERROR_INVALID_SERVER_PARAMETER, SDigestMD5InvalidServerParameter, new string('s', 1));
					S = Value;
				}
				else
				if (SBStrUtils.__Global.StringEqualsIgnoreCase(Name, new string('i', 1)))
				{
					// Any text that does not give a nonzero number, including "0" and text that
					// cannot be parsed, raises.
					I = SBStrUtils.__Global.StrToIntDef(Value, 0);
					if (I == 0)
						throw new EElSASLError(SB_SASL_SCARM_ERROR_INVALID_SERVER_PARAMETER, SDigestMD5InvalidServerParameter, new string('i', 1));
				}
			}
		}
		SBUtils.__Global.ReleaseArray(ref TmpArr);
	}

	/// <summary>
	/// Only encodes to UTF-8 bytes.
	/// </summary>
	internal static byte[] ScramNormalize(string Value)
	{
		byte[] result;
		result = SBStrUtils.__Global.StrToUTF8(Value);
		return result;
	}

	/// <summary>
	/// HMAC of Data keyed by Key, using the algorithm MacAlg names. The key material and the hash
	/// object are freed in finally blocks even when hashing throws.
	/// </summary>
	internal static byte[] ScramCalculateHMAC(int MacAlg, byte[] Data, byte[] Key)
	{
		byte[] result;
		TElHMACKeyMaterial KeyMat;
		TElHashFunction Hash;
		object Obj;
		KeyMat = new TElHMACKeyMaterial((SBCryptoProv.TElCustomCryptoProvider)null);
		try
		{
			KeyMat.Key = Key;
			Hash = new TElHashFunction(MacAlg, KeyMat);
			try
			{
				Hash.Update(Data);
				result = Hash.Finish();
			}
			finally
			{
				Obj = Hash;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Hash = (TElHashFunction)Obj;
			}
		}
		finally
		{
			Obj = KeyMat;
			SBUtils.__Global.FreeAndNil(ref Obj);
			KeyMat = (TElHMACKeyMaterial)Obj;
		}
		return result;
	}

	internal static byte[] ScramCalculateHMAC(int MacAlg, string Data, byte[] Key)
	{
		byte[] result;
		byte[] DataBytes;
		DataBytes = SBStrUtils.__Global.StrToUTF8(Data);
		result = ScramCalculateHMAC(MacAlg, DataBytes, Key);
		SBUtils.__Global.ReleaseArray(ref DataBytes);
		return result;
	}

	internal static void ScramXor(byte[] HiArr, byte[] U)
	{
		if (HiArr != null)
			for (int i = 0; i < HiArr.Length; i++)
			{
				HiArr[i] ^= U[i];
			}
	}

	/// <summary>
	/// SCRAM Hi: U1 = HMAC(Password, salt + INT(1)), each next Ui = HMAC(Password, Ui-1), and the
	/// result is U1 XOR every later Ui. For example, with 3 iterations the result is U1^U2^U3. Salt
	/// arrives as base64 and is decoded first.
	/// </summary>
	internal static byte[] ScramHi(int MacAlg, byte[] Password, string Salt, int Iterations)
	{
		byte[] result;
		byte[] SaltArr, M, Res;
		int SaltArrLength;
		int Step;
		SaltArr = SBEncoding.__Global.Base64DecodeArray(Salt);
		{ byte[] _v = SaltArr; SaltArrLength = (_v == null) ? 0 : (_v).Length; };
		// Appends the 4-byte big-endian block number 1 to the salt. A 16-byte salt makes a 20-byte
		// M ending 00 00 00 01.
		M = SBBufferUtils.__Global.NewByteArray(SaltArrLength + 4);
		SBBufferUtils.__Global.ZeroBytes(M);
		SBBufferUtils.__Global.SBMove(SaltArr, 0, M, 0, SaltArrLength);
		SBBufferUtils.__Global.WriteDWordToByteArrayBE(1, M, SaltArrLength);
		SBUtils.__Global.ReleaseArray(ref SaltArr);
		Res = ScramCalculateHMAC(MacAlg, M, Password);
		SBUtils.__Global.ReleaseArray(ref M);
		// With one iteration, U1 itself is returned. With 0 or fewer, the loop below never runs
		// and a copy of U1 is returned.
		if (Iterations == 1)
		{
			result = Res;
			return result;
		}
		result = SBBufferUtils.__Global.CloneArray(Res);
		// The result is a clone, so releasing each previous U in the loop never frees the
		// accumulator. Each new U is chained from the one before it.
		for (Step = 2; Step <= Iterations; Step++)
		{
			M = Res;
			Res = ScramCalculateHMAC(MacAlg, M, Password);
			SBUtils.__Global.ReleaseArray(ref M);
			ScramXor(result, Res);
		}
		return result;
	}

	/// <summary>
	/// Plain digest of Data. The finally block still frees the hash after Finish returns its value.
	/// </summary>
	internal static byte[] ScramCalculateHash(int HashAlg, byte[] Data)
	{
		TElHashFunction Hash;
		Hash = new TElHashFunction(HashAlg, (SBCryptoProv.TElCustomCryptoProvider)null);
		try
		{
			Hash.Update(Data);
			return Hash.Finish();
		}
		finally
		{
			object Obj = Hash;
			SBUtils.__Global.FreeAndNil(ref Obj);
			Hash = (TElHashFunction)Obj;
		}
	}

	/// <summary>
	/// XORs A with B byte by byte and base64-encodes the result. The output length follows A, so B
	/// must be at least as long.
	/// </summary>
	internal static string ScramCalculateClientProof(byte[] A, byte[] B)
	{
		string result;
		byte[] Proof;
		int I, ALength;
		{ byte[] _v = A; ALength = (_v == null) ? 0 : (_v).Length; };
		Proof = SBBufferUtils.__Global.NewByteArray(ALength);
		{
			int stop = ALength - 1;
			I = 0;
			if (I <= stop)
			do
			{
				Proof[I] = (byte)(A[I] ^ B[I]);
				I++;
			} while (I != stop + 1);
		}
		result = SBEncoding.__Global.Base64EncodeArray(Proof, false);
		SBUtils.__Global.ReleaseArray(ref Proof);
		return result;
	}

	internal static void InternalInitialize()
	{
		RegisterErrors();
	}
}

} // namespace SBSASL

namespace SBIMAPClient
{
/// <summary>
/// Holds the source and destination UIDs of a copy and the UID validity. Both lists are created as
/// UID lists.
/// </summary>
public class TElIMAPCopyResult : TSBDisposableBase
{
	protected internal TElIMAPFetchResponse FDstUIDs;
	protected internal TElIMAPFetchResponse FSrcUIDs;
	protected internal int FUIDValidity;
	public TElIMAPCopyResult(): base()
	{
		FSrcUIDs = new TElIMAPFetchResponse(true);
		FDstUIDs = new TElIMAPFetchResponse(true);
		FUIDValidity = 0;
	}
    public override void Destroy()
    {
		object Obj = FSrcUIDs;
		SBUtils.__Global.FreeAndNil(ref Obj);
		FSrcUIDs = (TElIMAPFetchResponse)Obj;
		Obj = FDstUIDs;
		SBUtils.__Global.FreeAndNil(ref Obj);
		FDstUIDs = (TElIMAPFetchResponse)Obj;
		base.Destroy();
    }

	public void Clear()
	{
		FUIDValidity = 0;
		FSrcUIDs.Clear();
		FDstUIDs.Clear();
	}

	/// <summary>
	/// Clear runs first, so Append starts from empty lists and produces a copy of the source lists
	/// rather than a merge.
	/// </summary>
	public void CopyFrom(TElIMAPCopyResult Source)
	{
		Clear();
		FUIDValidity = Source.UIDValidity;
		FSrcUIDs.Append(Source.SourceUIDs);
		FDstUIDs.Append(Source.DestinationUIDs);
	}

	public int UIDValidity
	{
		get { return FUIDValidity; }
		set { FUIDValidity = value; }
	}

	public TElIMAPFetchResponse SourceUIDs
	{
		get { return FSrcUIDs; }
	}

	public TElIMAPFetchResponse DestinationUIDs
	{
		get { return FDstUIDs; }
	}
}

/// <summary>
/// Owns its mailbox entries and frees them in Clear and Destroy.
/// </summary>
public class TElIMAPMailBoxesList : TSBDisposableBase
{
	protected internal TElIMAPMailBoxInfo[] FItems;
	protected internal int GetCount()
	{
		int result;
		result = 0;
		if (FItems != null)
			result = (FItems).Length;
		return result;
	}

	public TElIMAPMailBoxesList(): base()
	{
		FItems = new TElIMAPMailBoxInfo[0];
	}
    public override void Destroy()
    {
		Clear();
		base.Destroy();
    }

	/// <summary>
	/// Grows by one slot per call and takes ownership of Item.
	/// </summary>
	public void Add(TElIMAPMailBoxInfo Item)
	{
		int I;
		I = GetCount();
		object Items = FItems;
		SBUtils.__Global.SetLength(ref Items, I + 1);
		FItems = (TElIMAPMailBoxInfo[])Items;
		FItems[I] = Item;
	}

	public TElIMAPMailBoxInfo Get(int Index)
	{
		TElIMAPMailBoxInfo result;
		result = FItems[Index];
		return result;
	}

	/// <summary>
	/// Frees each entry, then empties the array. Entries fetched earlier with Get must not be used
	/// afterwards.
	/// </summary>
	public void Clear()
	{
		object Obj;
		{
			int stop = GetCount() - 1;
			int I = 0;
			if (I <= stop)
			do
			{
				Obj = FItems[I];
				SBUtils.__Global.FreeAndNil(ref Obj);
				FItems[I] = (TElIMAPMailBoxInfo)Obj;
				I++;
			} while (I != stop + 1);
		}
		Obj = FItems;
		SBUtils.__Global.SetLength(ref Obj, 0);
		FItems = (TElIMAPMailBoxInfo[])Obj;
	}

	public int Count
	{
		get { return GetCount(); }
	}
}

} // namespace SBIMAPClient
