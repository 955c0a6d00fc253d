/*
 * Holds the data of one cached SSL client session: session ID or ticket, master secret, version
 * and cipher suite values, extensions, OCSP responses, named string parameters and an expiry time.
 * The constructor sets the expiry from a lifetime in seconds and Version to 1, and starts the
 * other fields it assigns as empty, null, false or zero. Update can only move that expiry later.
 * Setters for the object-valued fields keep an instance owned by the entry: a null, empty or
 * disabled value frees it and leaves the field null, and any other value is assigned or exported
 * into a held instance, created first if needed. Destroy frees these owned objects and releases
 * the byte and flag arrays before the base cleanup.
 */
using System;
using SBBaseClasses;

namespace SBSSLClient
{
/// <summary>
/// An object holding an entry of SSL client session cache.
/// </summary>
public class TElSSLSessionCacheEntry : TSBDisposableBase
{
	
	protected internal bool[] FCipherSuites;

	protected internal SBStringList.TElStringList FCustomParams;

	/// <summary>
	/// Set from the current UTC time in the constructor, and afterwards changed only by Update,
	/// which never moves it earlier.
	/// </summary>
	protected internal System.DateTime FExpiresAt;

	protected internal SBOCSPStorage.TElOCSPResponseStorage FKnownOCSPs;

	protected internal byte[] FMasterSecret;

	protected internal int FMaxFragmentLength;

	protected internal SBSSLCommon.TElPSKExchangeModesSSLExtension FPSKExchangeModes;

	protected internal SBSSLCommon.TElServerNameSSLExtension FServerName;

	protected internal byte[] FSessionID;

	protected internal byte[] FSessionTicket;

	protected internal TSSL2CipherSuite FSSL2CipherSuite;

	protected internal TSSL3CipherSuite FSSL3CipherSuite;

	protected internal SBSSLConstants.TSSLVersion FSSLVersion;

	protected internal bool FStatelessTLS;

	protected internal SBSSLCommon.TElSSLSessionTicketManager FTLS13SessionTickets;

	/// <summary>
	/// Starts at 1 in the constructor, unlike Versions, which starts at 0.
	/// </summary>
	protected internal short FVersion;

	protected internal short FVersions;

	/// <summary>
	/// The parameter list is created only by the first SetCustomParam call. Until then, every name
	/// reads as the library's empty string rather than failing on a null list.
	/// </summary>
	protected internal string GetCustomParam(string Name)
	{
		string Result;
		if (FCustomParams == null)
		{
			Result = SBStrUtils.__Global.EmptyString;
		}
		else
		{
			Result = FCustomParams.Value(Name);
		}

		return Result;
	}

	/// <summary>
	/// Resizes FCipherSuites to Value's length and copies the flags one by one into it. A null
	/// Value is treated as length 0.
	/// </summary>
	protected internal void SetCipherSuites(bool[] Value)
	{
		int i;
		int L;
		if (Value != null)
		{
			L = Value.Length;
		}
		else
		{
			L = 0;
		}
		SBUtils.__Global.SetLength(ref FCipherSuites, L);
		int stop = L - 1;
		i = 0;
		// The guard skips the loop when L is 0, so a null Value is never indexed. For a length of
		// 3, stop is 2 before the guard and 3 after the increment, so the loop copies indexes 0, 1
		// and 2.
		if (i <= stop)
		{
			stop++;
			do
			{
				FCipherSuites[i] = Value[i];
				i++;
			} while (i != stop);
		}
	}

	/// <summary>
	/// Creates the list on first use, so GetCustomParam keeps working on a null list until a value
	/// is stored.
	/// </summary>
	protected internal void SetCustomParam(string Name, string Value)
	{
		if (FCustomParams == null)
		{
			FCustomParams = new SBStringList.TElStringList();
		}

		FCustomParams.SetValue(Name, Value);
	}

	/// <summary>
	/// A null or empty storage frees the held one and leaves KnownOCSPs null. So a non-null
	/// KnownOCSPs always has come from a storage with at least one response.
	/// </summary>
	protected internal void SetKnownOCSPs(SBOCSPStorage.TElOCSPResponseStorage Value)
	{
		if ((Value == null) ? true : Value.Count == 0)
		{
			object TempObj;
			TempObj = FKnownOCSPs;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FKnownOCSPs = (SBOCSPStorage.TElOCSPResponseStorage)TempObj;
		}
		else
		{
			if (FKnownOCSPs == null)
			{
				FKnownOCSPs = new SBOCSPStorage.TElOCSPResponseStorage();
			}
			else
			{
				// Empties a storage that is being reused before the export, so responses from an
				// earlier assignment are not kept alongside the new ones.
				FKnownOCSPs.Clear();
			}

			Value.ExportTo(FKnownOCSPs);
		}
	}

	protected internal void SetMasterSecret(byte[] Value)
	{
		FMasterSecret = SBBufferUtils.__Global.CloneArray(Value);
	}

	/// <summary>
	/// A null or disabled extension frees the held one, so a non-null PSKExchangeModes was filled
	/// by Assign from an enabled extension. The same rule applies to ServerName.
	/// </summary>
	protected internal void SetPSKExchangeModes(SBSSLCommon.TElPSKExchangeModesSSLExtension Value)
	{
		if ((Value == null) ? true : !Value.Enabled)
		{
			object TempObj;
			TempObj = FPSKExchangeModes;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FPSKExchangeModes = (SBSSLCommon.TElPSKExchangeModesSSLExtension)TempObj;
		}
		else
		{
			if (FPSKExchangeModes == null)
			{
				FPSKExchangeModes = new SBSSLCommon.TElPSKExchangeModesSSLExtension();
			}

			// Assign fills the entry's own instance rather than keeping the caller's object, so
			// Destroy frees only what the entry created.
			FPSKExchangeModes.Assign(Value);
		}
	}

	protected internal void SetServerName(SBSSLCommon.TElServerNameSSLExtension Value)
	{
		if ((Value == null) ? true : !Value.Enabled)
		{
			object TempObj;
			TempObj = FServerName;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FServerName = (SBSSLCommon.TElServerNameSSLExtension)TempObj;
		}
		else
		{
			if (FServerName == null)
			{
				FServerName = new SBSSLCommon.TElServerNameSSLExtension();
			}

			FServerName.Assign(Value);
		}
	}

	protected internal void SetSessionID(byte[] Value)
	{
		FSessionID = SBBufferUtils.__Global.CloneArray(Value);
	}

	protected internal void SetSessionTicket(byte[] Value)
	{
		FSessionTicket = SBBufferUtils.__Global.CloneArray(Value);
	}

	/// <summary>
	/// A null ticket manager and one with a Count of 0 are treated alike: both free the held
	/// manager and leave TLS13SessionTickets null.
	/// </summary>
	protected internal void SetTLS13SessionTickets(SBSSLCommon.TElSSLSessionTicketManager Value)
	{
		if (Value != null ? Value.Count == 0 : true)
		{
			object TempObj;
			TempObj = FTLS13SessionTickets;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FTLS13SessionTickets = (SBSSLCommon.TElSSLSessionTicketManager)TempObj;
		}
		else
		{
			if (FTLS13SessionTickets == null)
			{
				FTLS13SessionTickets = new SBSSLCommon.TElSSLSessionTicketManager();
			}

			FTLS13SessionTickets.Assign(Value);
		}
	}


	/// <summary>
	/// Lifetime is in seconds, counted from the current UTC time. For example, 300 makes the entry
	/// expire five minutes after construction.
	/// </summary>
	public TElSSLSessionCacheEntry(int Lifetime) : base()
	{
		FExpiresAt = SBDateUtils.__Global.DateTimeAddSeconds(SBDateUtils.__Global.DateTimeUtcNow(), Lifetime);
		SBUtils.__Global.SetLength(ref FCipherSuites, 0);
		FCustomParams = null;
		FKnownOCSPs = null;
		FMasterSecret = SBUtils.__Global.EmptyArray();
		FMaxFragmentLength = 0;
		FPSKExchangeModes = null;
		FServerName = null;
		FSessionID = SBUtils.__Global.EmptyArray();
		FSessionTicket = SBUtils.__Global.EmptyArray();
		// Both parts of the stored version are set to 0, the value that stands until SSLVersion is
		// assigned.
		FSSLVersion.Major = 0;
		FSSLVersion.Minor = 0;
		FStatelessTLS = false;
		FTLS13SessionTickets = null;
		FVersion = 1;
		FVersions = 0;
	}

	/// <summary>
	/// Frees each owned object through a temporary so the field itself ends up null, then releases
	/// the four arrays. base.Destroy runs last, after the entry's own fields are cleared.
	/// </summary>
	public override void Destroy()
	{
		object TempObj;
		TempObj = FTLS13SessionTickets;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		FTLS13SessionTickets = (SBSSLCommon.TElSSLSessionTicketManager)TempObj;
		TempObj = FServerName;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		FServerName = (SBSSLCommon.TElServerNameSSLExtension)TempObj;
		TempObj = FPSKExchangeModes;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		FPSKExchangeModes = (SBSSLCommon.TElPSKExchangeModesSSLExtension)TempObj;
		TempObj = FKnownOCSPs;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		FKnownOCSPs = (SBOCSPStorage.TElOCSPResponseStorage)TempObj;
		TempObj = FCustomParams;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		FCustomParams = (SBStringList.TElStringList)TempObj;
		SBUtils.__Global.ReleaseArray(ref FSessionTicket);
		SBUtils.__Global.ReleaseArray(ref FSessionID);
		SBUtils.__Global.ReleaseArray(ref FMasterSecret);
		SBUtils.__Global.ReleaseArray(ref FCipherSuites);
		base.Destroy();
	}

	/// <summary>
	/// Update this cache entry lifetime.
	/// </summary>
	public void Update(int Lifetime)
	{
		// The new expiry is now plus Lifetime, and it is kept only if it is later than the current
		// one. For example, if an entry was created with 300 seconds and Update(60) is called 100
		// seconds later, the candidate falls at 160 seconds, which is earlier than 300, so nothing
		// changes.
		System.DateTime Temp;
		Temp = SBDateUtils.__Global.DateTimeAddSeconds(SBDateUtils.__Global.DateTimeUtcNow(), Lifetime);
		if (SBDateUtils.__Global.DateTimeAfter(Temp, FExpiresAt))
		{
			FExpiresAt = Temp;
		}
	}

	public bool[] CipherSuites
	{
		// The getter returns the entry's own array, while the setter copies the flags into it.
		// Writes made through the returned array therefore change the entry directly.
		get { return FCipherSuites;  }
		set { SetCipherSuites(value); }
	}

	/// <summary>
	/// Provides access to custom cache entry parameters.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("CustomParam")]
	public string this[string Name]
	{
		get { return GetCustomParam(Name);  }
		set {    SetCustomParam(Name, value); }
	}

	/// <summary>
	/// A time until which this cache entry is valid.
	/// </summary>
	public System.DateTime ExpiresAt { get { return FExpiresAt; } }

	/// <summary>
	/// The known OCSP information.
	/// </summary>
	public SBOCSPStorage.TElOCSPResponseStorage KnownOCSPs
	{
		// Reads null both before any assignment and after a null or empty storage has been
		// assigned.
		get { return FKnownOCSPs;  }
		set { SetKnownOCSPs(value); }
	}

	public byte[] MasterSecret
	{
		get { return FMasterSecret;  }
		set { SetMasterSecret(value); }
	}

	public int MaxFragmentLength
	{
		get { return FMaxFragmentLength;  }
		// Stored as given with no range check, and 0 after construction.
		set { FMaxFragmentLength = value; }
	}

	public SBSSLCommon.TElPSKExchangeModesSSLExtension PSKExchangeModes
	{
		get { return FPSKExchangeModes;  }
		set { SetPSKExchangeModes(value); }
	}

	public SBSSLCommon.TElServerNameSSLExtension ServerName
	{
		get { return FServerName;  }
		set { SetServerName(value); }
	}

	public byte[] SessionID
	{
		get { return FSessionID;  }
		set { SetSessionID(value); }
	}

	public byte[] SessionTicket
	{
		get { return FSessionTicket;  }
		set { SetSessionTicket(value); }
	}

	/// <summary>
	/// SSL 2.0 cipher suite of this cache entry.
	/// </summary>
	public TSSL2CipherSuite SSL2CipherSuite
	{
		get { return FSSL2CipherSuite;  }
		set { FSSL2CipherSuite = value; }
	}

	/// <summary>
	/// A two-byte cipher suite identifier.
	/// </summary>
	public TSSL3CipherSuite SSL3CipherSuite
	{
		get { return FSSL3CipherSuite;  }
		set { FSSL3CipherSuite = value; }
	}

	/// <summary>
	/// Two-byte SSL version number.
	/// </summary>
	public SBSSLConstants.TSSLVersion SSLVersion
	{
		get { return FSSLVersion;  }
		set { FSSLVersion = value; }
	}

	public bool StatelessTLS
	{
		get { return FStatelessTLS;  }
		set { FStatelessTLS = value; }
	}

	public SBSSLCommon.TElSSLSessionTicketManager TLS13SessionTickets
	{
		get { return FTLS13SessionTickets;  }
		set { SetTLS13SessionTickets(value); }
	}

	/// <summary>
	/// SSL protocol version number.
	/// </summary>
	public short Version
	{
		get { return FVersion;  }
		set { FVersion = value; }
	}

	public short Versions
	{
		get { return FVersions;  }
		// Stored as given, and 0 after construction.
		set { FVersions = value; }
	}
}
}
