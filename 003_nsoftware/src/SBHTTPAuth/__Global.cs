/*
 * Builds HTTP Authorization and Proxy-Authorization header values for NTLM, Negotiate and Digest,
 * and trims a list of scheme names to those usable on the host. An AUTH_SEQ record carries one
 * handshake across calls. AddAuthorizationHeader resets it when no continuation is pending, then
 * calls AuthConverse. For NTLM and Negotiate, AuthConverse drives SSPI credential and context
 * handles stored in the record; for Digest it runs a fresh digest client on each call. AuthTerm
 * releases the SSPI handles, while AuthInit only clears the flags. AuthConverse calls AuthTerm
 * itself whenever a new conversation starts.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;


namespace SBHTTPAuth
{
public static class __Global
{
public const TSBUsernameOption unoSplitUsername = TSBUsernameOption.unoSplitUsername;
public const TSBUsernameOption unoFullUsernameNoDomain = TSBUsernameOption.unoFullUsernameNoDomain;
public const TSBUsernameOption unoFullUsernameAndDomain = TSBUsernameOption.unoFullUsernameAndDomain;
public const string cAuth = "Authorization: ";
public const string cAuth2 = "authorization: ";
public const string cPAuth = "Proxy-Authorization: ";
public const string cPAuth2 = "proxy-authorization: ";
public const string cBasic = "basic";
public const string cNTLM = "NTLM";
public const string cNegotiate = "Negotiate";
public const string cDigest = "Digest";
public static string TOKEN_SOURCE_NAME;
public const int SEC_WINNT_AUTH_IDENTITY_ANSI = 0x1;
public const int SEC_WINNT_AUTH_IDENTITY_UNICODE = 0x2;
public const int SECPKG_CRED_OUTBOUND = 0x2;
public const int SECBUFFER_TOKEN = 0x2;
public const int SECURITY_NATIVE_DREP = 0x10;
public const int SEC_I_CONTINUE_NEEDED = 0x90312;
public const int SEC_I_COMPLETE_NEEDED = 0x90313;
public const int SEC_I_COMPLETE_AND_CONTINUE = 0x90314;

private const uint ISC_REQ_CONNECTION = 0x800;

public static bool secInit = false;

/// <summary>
/// Prepares the record for a new handshake: the next AuthConverse call acquires fresh credentials
/// and treats token data as base64, and the digest nonce state is emptied.
/// </summary>
public static void AuthInit(ref AUTH_SEQ pAS)
{
	pAS.NewConversation = true;
	// do not destroy the handles here, they're either not in play or handled outside of this function
	pAS.HaveCredHandle = false;
	pAS.HaveCtxtHandle = false;
	pAS.UUEncodeData = true;
	pAS.cNonce = "";
	pAS.cNonceCount = 0;
	pAS.sNonce = "";
}

/// <summary>
/// Releases each SSPI handle the record claims and that is still valid, then clears both flags so a
/// repeated call frees nothing twice.
/// </summary>
public static void AuthTerm(ref AUTH_SEQ pAS)
{
	if (pAS.HaveCredHandle && pAS.hCred.IsValidHandle())
	{
		SBSSPI.SecurityFunctions.FreeCredentialsHandle(ref pAS.hCred);
	}
	if (pAS.HaveCtxtHandle && pAS.hCtxt.IsValidHandle())
	{
		SBSSPI.SecurityFunctions.DeleteSecurityContext(ref pAS.hCtxt);
	}
	// flag the null handles, we need to if only to prevent a bogus double-free.
	pAS.HaveCredHandle = false;
	pAS.HaveCtxtHandle = false;
}

/// <summary>
/// Zeroes the flags and the cached maximum token size without releasing any handle, so it suits a
/// record that holds none.
/// </summary>
public static void ClearAuthSeq(ref AUTH_SEQ Rec)
{
	Rec.NewConversation = false;
	Rec.HaveCredHandle = false;
	Rec.HaveCtxtHandle = false;
	Rec.UUEncodeData = false;
	Rec.MaxToken = 0;
}

/// <summary>
/// Runs one step of the handshake for Package, compared case-insensitively. It returns false when
/// the step fails or Package is not NTLM, Negotiate or Digest. On success it puts the token in
/// BuffOut and sets NeedMoreData when the server must answer again.
/// </summary>
public static bool AuthConverse(ref AUTH_SEQ pAS, byte[] BuffIn, out byte[] BuffOut, ref bool NeedMoreData, string Package, string Username, string Password, string WebDomain, TSBUsernameOption UsernameOption = TSBUsernameOption.unoSplitUsername)
{
	string Domain;
	long tsExpiry = 0;
	uint context_attributes = 0;
	byte[] tempBytes;
	nint pSPI;
	pSPI = 0;
	
	int rval;
	
	SBSSPI.SecurityWinNTAuthIdentity AuthIdentity;
	SBSSPI.SecurityPackageInfo PackInfo = new SBSSPI.SecurityPackageInfo();
	
	SBSSPI.SecurityBufferDescriptor InSB, OutSB;
	
	SBSASL.TElSASLDigestMD5Client digest;
	string ch;
	bool handled;
	string targetName;
	
	bool Result = false;
	BuffOut = null;
	
	// Negotiate shares the SSPI path with NTLM; this flag later selects the service-style target
	// name.
	handled = SBStrUtils.__Global.StringToLower(Package) == SBStrUtils.__Global.StringToLower(cNegotiate);
	if (Package.ToLower(CultureInfo.InvariantCulture) == cNTLM.ToLower(CultureInfo.InvariantCulture) || handled)
	{
		// Server tokens arrive as base64 text when UUEncodeData is set; a null or empty input, as
		// on the first step, is left untouched.
		if (pAS.UUEncodeData && !(BuffIn == null || ((Array)BuffIn).Length == 0))
		{
			ch = SBUtils.__Global.StringOfBytes(BuffIn);
			BuffIn = SBEncoding.__Global.Base64DecodeArray(ch);
			SBUtils.__Global.ReleaseString(ref ch);
		}

		// A fresh handshake first drops handles left from an earlier one, then acquires outbound
		// credentials for the split user and domain.
		if (pAS.NewConversation)
		{
			AuthTerm(ref pAS);

			Domain = "";
			
			if (!(SBStrUtils.__Global.StringIsEmpty(Username)))
			{
				CrackUserAndDomain(Username, UsernameOption, ref Username, ref Domain);
			}
			
			AuthIdentity = new SBSSPI.SecurityWinNTAuthIdentity(Username, Domain, Password);
			Domain = "";
			
			rval = SBSSPI.SecurityFunctions.AcquireCredentialsHandle(null, Package, SECPKG_CRED_OUTBOUND, 0, ref AuthIdentity, 0, 0, 
			ref pAS.hCred, ref tsExpiry);
			if (rval == 0)
			{
				pAS.HaveCredHandle = true;
				// The package's maximum token size sizes the output buffer of every
				// InitializeSecurityContext call in this handshake, so it is cached in the record.
				rval = SBSSPI.SecurityFunctions.QuerySecurityPackageInfo(Package, ref pSPI);
				PackInfo = (SBSSPI.SecurityPackageInfo)Marshal.PtrToStructure(pSPI, typeof(SBSSPI.SecurityPackageInfo));
			}
			// A failed credential acquisition or a failed package query ends the call with false.
			if (rval != 0)
			{
				return Result;
			}
			pAS.MaxToken = PackInfo.cbMaxToken;
			SBSSPI.SecurityFunctions.FreeContextBuffer(pSPI);
		}
		
		if (handled)
		{
			// For Negotiate with WebDomain "example.com" the target becomes "HTTP/EXAMPLE.COM".
			targetName = String.Concat("HTTP/", SBStrUtils.__Global.StringToUpper(WebDomain));
		}
		else
		{
			targetName = __Global.TOKEN_SOURCE_NAME;
		}
		OutSB = new SBSSPI.SecurityBufferDescriptor((int)pAS.MaxToken);
		// The first step passes no input buffer and no existing context; later steps feed the
		// decoded server token and update the same context handle in place.
		if (pAS.NewConversation)
		{
			rval = SBSSPI.SecurityFunctions.InitializeSecurityContext(ref pAS.hCred, 0, targetName, 
			ISC_REQ_CONNECTION, 0, SECURITY_NATIVE_DREP, 0, 0, ref pAS.hCtxt, ref OutSB, ref context_attributes, ref tsExpiry);
		}
		else
		{
			InSB = new SBSSPI.SecurityBufferDescriptor(BuffIn);
			rval = SBSSPI.SecurityFunctions.InitializeSecurityContext(ref pAS.hCred, ref pAS.hCtxt, targetName, 
			ISC_REQ_CONNECTION, 0, SECURITY_NATIVE_DREP, ref InSB, 0, ref pAS.hCtxt, ref OutSB, ref context_attributes, ref tsExpiry);
			InSB.Dispose();
		}
		// Set before the status check, so a context left by a failing call is still reached by
		// AuthTerm, which also checks that the handle is valid.
		pAS.HaveCtxtHandle = true;
		if (!(SBSSPI.__Global.SEC_SUCCESS(rval)))
		{
			OutSB.Dispose();

			return Result;
		}
		
		// These statuses require CompleteAuthToken on the output buffer before the token may be
		// sent.
		if (rval == SEC_I_COMPLETE_NEEDED || rval == SEC_I_COMPLETE_AND_CONTINUE)
		{
			int crval = SBSSPI.SecurityFunctions.CompleteAuthToken(ref pAS.hCtxt, ref OutSB);
			if (!(SBSSPI.__Global.SEC_SUCCESS(crval)))
			{
				OutSB.Dispose();
				return Result;
			}
		}
		tempBytes = OutSB.GetBuffer();
		OutSB.Dispose();
		// Output mirrors input: base64 text when UUEncodeData is set, otherwise a raw copy of the
		// buffer bytes.
		if (pAS.UUEncodeData)
		{
			BuffOut = SBUtils.__Global.BytesOfString(SBEncoding.__Global.Base64EncodeArray(tempBytes, false));
		}
		else
		{
			BuffOut = SBStrUtils.__Global.SBCopy(tempBytes);
		}
		
		SBUtils.__Global.ReleaseArray(ref tempBytes);
		if (pAS.NewConversation)
		{
			pAS.NewConversation = false;
		}
		// Only the continue statuses ask for another round; plain success ends the handshake with
		// NeedMoreData false.
		NeedMoreData = rval == SEC_I_CONTINUE_NEEDED || rval == SEC_I_COMPLETE_AND_CONTINUE;
		Result = true;
	}
	else if (Package.ToLower(CultureInfo.InvariantCulture) == cDigest.ToLower(CultureInfo.InvariantCulture))
	{
		// A new digest client is built and freed on every call, so no state carries between calls
		// through this object; the request URI and method come from the record.
		digest = new SBSASL.TElSASLDigestMD5Client();
		try
		{
			digest.UserName = Username;
			digest.Password = Password;
			digest.RequestURI = pAS.RequestURI;
			digest.RequestMethod = pAS.RequestMethod;
			digest.CustomRequestMethod = pAS.cRequest;
			digest.ProcessChallenge(BuffIn, out BuffOut);
			NeedMoreData = !(digest.Complete);
			Result = true;
		}
		finally
		{
			object digestObj = digest;
			SBUtils.__Global.FreeAndNil(ref digestObj);
			digest = (SBSASL.TElSASLDigestMD5Client)digestObj;
		}
	}
	return Result;
}

/// <summary>
/// Writes a full header line into Str, such as "Authorization: NTLM " followed by the token, or the
/// Proxy-Authorization form when ForProxy is set. It returns false and leaves Str unchanged when
/// AuthConverse fails.
/// </summary>
public static bool AddAuthorizationHeader(ref string Str, string Scheme, string AuthData, string UserName, string Password, string WebDomain, ref bool NeedMoreData, bool ForProxy, ref AUTH_SEQ aSeq)
{
	
	byte[] tempBytes;
	byte[] retArray = null;
	
	bool Result = false;
	// NeedMoreData false means no handshake is in progress, so the record is reset to start one;
	// true continues the current one.
	if (!(NeedMoreData))
	{
		AuthInit(ref aSeq);
	}
	if (Scheme.ToLower(CultureInfo.InvariantCulture) == cDigest.ToLower(CultureInfo.InvariantCulture))
	{
		// Digest challenges and answers pass through as plain text, not base64.
		aSeq.UUEncodeData = false;
	}
	tempBytes = SBUtils.__Global.BytesOfString(AuthData);
	SBUtils.__Global.SetLength(ref retArray, 0);
	if (!AuthConverse(ref aSeq, tempBytes, out retArray, 
		ref NeedMoreData, Scheme, UserName, 
		Password, WebDomain, 
		TSBUsernameOption.unoSplitUsername)) { return Result; }
	if (ForProxy)
	{
		Str = __Global.cPAuth + Scheme + " " + SBUtils.__Global.StringOfBytes(retArray);
	}
	else
	{
		Str = __Global.cAuth + Scheme + " " + SBUtils.__Global.StringOfBytes(retArray);
	}
	SBUtils.__Global.ReleaseArrays(ref tempBytes, ref retArray);
	Result = true;
	return Result;
}

/// <summary>
/// Removes from ls, in place, each scheme name that cannot be used here; Basic and Digest are
/// always kept, compared case-insensitively.
/// </summary>
public static void ValidateSecPacks(SBStringList.TElStringList ls)
{
	SBStringList.TElStringList PkList; 
	SBSSPI.SecurityPackageInfo pkInfo;
	uint PkCount; nint PkPtr; nint TmpPkPtr; int rval;
	
	string tpkg; int i; int j; bool Found;
	
	PkPtr = 0; PkCount = 0;
	// currently only works on Windows
	if (!(SBUtils.__Global.IsWindowsOS()))
	{
		// Walking from the end keeps the indices of unvisited entries valid after RemoveAt.
		for (i = ls.Count - 1; i >= 0; i--)
		{
			tpkg = SBStrUtils.__Global.StringToLower(ls[i]);
			if (tpkg != SBStrUtils.__Global.StringToLower(__Global.cBasic) && tpkg != SBStrUtils.__Global.StringToLower(__Global.cDigest))
			{
				ls.RemoveAt(i);
			}
		}
		return;
	}
	rval = SBSSPI.SecurityFunctions.EnumerateSecurityPackages(ref PkCount, ref PkPtr);
	if (!(SBSSPI.__Global.SEC_SUCCESS(rval)))
	{
		// When the installed packages cannot be listed, the list is reduced the same way as off
		// Windows.
		for (i = ls.Count - 1; i >= 0; i--)
		{
			tpkg = SBStrUtils.__Global.StringToLower(ls[i]);
			if (tpkg != SBStrUtils.__Global.StringToLower(__Global.cBasic) && tpkg != SBStrUtils.__Global.StringToLower(__Global.cDigest))
			{
				ls.RemoveAt(i);
			}
		}
		return;
	}
	PkList = new SBStringList.TElStringList();
	try
	{
		TmpPkPtr = PkPtr;
		// The enumerated entries lie back to back in one native array, so the pointer advances by
		// the marshaled structure size for each package.
		for (i = 1; i <= (int)PkCount; i++)
		{
			pkInfo = (SBSSPI.SecurityPackageInfo)Marshal.PtrToStructure(TmpPkPtr, typeof(SBSSPI.SecurityPackageInfo));
			TmpPkPtr += Marshal.SizeOf(typeof(SBSSPI.SecurityPackageInfo));
			PkList.Add(SBStrUtils.__Global.StringToLower(pkInfo.Name));
		}
		
		for (i = ls.Count - 1; i >= 0; i--)
		{
			Found = false;
			tpkg = SBStrUtils.__Global.StringToLower(ls[i]);
			if (tpkg == SBStrUtils.__Global.StringToLower(__Global.cBasic) || tpkg == SBStrUtils.__Global.StringToLower(__Global.cDigest))
			{
				continue;
			}
			// Any other name is kept only if it matches, ignoring case, an installed package name;
			// for example, "negotiate" stays when a Negotiate package is listed.
			for (j = PkList.Count - 1; j >= 0; j--)
			{
				if (tpkg == PkList[j])
				{
					Found = true;
					break;
				}
			}
			if (!Found)
			{
				ls.RemoveAt(i);
			}
		}
	}
	finally
	{
		object listObj = PkList;
		SBUtils.__Global.FreeAndNil(ref listObj);
		PkList = (SBStringList.TElStringList)listObj;
		// The native package array is freed even if reading it throws.
		SBSSPI.SecurityFunctions.FreeContextBuffer(PkPtr);
	}
}

public static void InitAuthLib()
{
	__Global.secInit = true;
}

/// <summary>
/// Splits a login name into user and domain, trying '/' first, then '\', then '@' as a
/// principal-name form whose handling depends on UsernameOption.
/// </summary>
internal static void CrackUserAndDomain(string DomainAndUser, TSBUsernameOption UsernameOption, ref string User, ref string Domain)
{
	string DefaultDomain = "";
	int Index;
	bool IsUpn = false;
	
	Index = SBStrUtils.__Global.StringIndexOf(DomainAndUser, '/');
	if (Index < 0)
	{
		Index = SBStrUtils.__Global.StringIndexOf(DomainAndUser, '\\');
	}
	if (Index < 0)
	{
		Index = SBStrUtils.__Global.StringIndexOf(DomainAndUser, '@');
		IsUpn = true;
	}
	
	// With no separator the whole string is the user, and the domain falls back to the
	// COMPUTERNAME environment variable, which is null where that variable is not set.
	if (Index < 0)
	{
		if (SBStrUtils.__Global.StringIsEmpty(DefaultDomain))
		{
			DefaultDomain = Environment.GetEnvironmentVariable("COMPUTERNAME");
		}
		Domain = DefaultDomain;
		User = DomainAndUser;
	}
	else if (IsUpn)
	{
		switch (UsernameOption)
		{
			case TSBUsernameOption.unoSplitUsername:
				User = SBStrUtils.__Global.StringSubstring(DomainAndUser, 0, Index);
				Domain = SBStrUtils.__Global.StringSubstring(DomainAndUser, Index + 1);
				break;
			case TSBUsernameOption.unoFullUsernameNoDomain:
				User = DomainAndUser;
				Domain = SBStrUtils.__Global.EmptyString;
				break;
			case TSBUsernameOption.unoFullUsernameAndDomain:
				User = DomainAndUser;
				Domain = SBStrUtils.__Global.StringSubstring(DomainAndUser, Index + 1);
				break;
		}
	}
	else
	{
		Domain = SBStrUtils.__Global.StringSubstring(DomainAndUser, 0, Index);
		User = SBStrUtils.__Global.StringSubstring(DomainAndUser, Index + 1, DomainAndUser.Length - Index - 1);
	}
}

internal static void TermAuthLib()
{
}
} // SBHTTPAuth
}
