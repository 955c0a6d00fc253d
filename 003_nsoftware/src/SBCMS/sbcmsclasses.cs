/*
 * Reads and writes the ASN.1 structures that point to a CRL or an OCSP response in CMS data: an
 * issuer name with a UTC time and an optional number, and a responder ID with a generalized time
 * plus a hash of the response. Each class parses with LoadFromTag, which clears its fields first
 * and throws EElCMSError on a malformed tag, and rebuilds the same layout with SaveToTag into a
 * tag the caller supplies. TElCMSOCSPResponsesID wraps a TElCMSOCSPIdentifier and a TElCMSHash. It
 * can fill both from a TElOCSPResponse by hashing that response's basic encoding, and it can later
 * recompute the hash to test whether a response matches. Child objects are created in the
 * constructors and freed in Destroy.
 */
namespace SBCMS
{

using System;

using SBBaseClasses;
using SBRDN;
using SBASN1Tree;
using SBHashFunction;
using SBCryptoProv;
using SBOCSPClient;

/// <summary>
/// Holds an issuer name, a UTC time and an optional number; a negative FNumber means SaveToTag
/// writes no number field.
/// </summary>
public class TElCMSCRLIdentifier : TSBDisposableBase
{
	private const byte SB_ASN1_SEQUENCE = 48;
	private const byte SB_ASN1_UTCTIME = 23;
	private const byte SB_ASN1_INTEGER = 2;

	protected internal TElRelativeDistinguishedName FIssuer;
	protected internal DateTime FTime;
	protected internal int FNumber;
	protected internal void LoadFromTag(TElASN1ConstrainedTag Tag)
	{
		Clear();
		// Accepts only a SEQUENCE of two or three fields, a constructed SEQUENCE for the issuer
		// and then a primitive UTCTime; anything else raises error 9220 after Clear has already
		// reset the fields.
		if ((Tag.TagId != (byte)SB_ASN1_SEQUENCE) || (Tag.Count < 2) || (Tag.Count > 3) || !Tag.GetField(0).CheckType((byte)SB_ASN1_SEQUENCE, true) || !Tag.GetField(1).CheckType((byte)SB_ASN1_UTCTIME, false))
		{
			throw new EElCMSError(9220, "Invalid CRL Identifier");
		}
		FIssuer.LoadFromTag(((TElASN1ConstrainedTag)(Tag.GetField(0))), false);
		FTime = SBDateUtils.__Global.UTCTimeToDateTime(SBUtils.__Global.StringOfBytes((((TElASN1SimpleTag)(Tag.GetField(1))).Content)), false);
		// No third INTEGER field: Number -1, so none is written back (Clear's 0 would add one).
		FNumber = -1;
		// A third field of any other type is ignored and Number stays -1; for example, a trailing
		// INTEGER 7 gives Number 7, and a trailing OCTET STRING gives -1.
		if ((Tag.Count == 3) && Tag.GetField(2).CheckType((byte)SB_ASN1_INTEGER, false))
		{
			FNumber = SBASN1Tree.__Global.ASN1ReadInteger(((TElASN1SimpleTag)(Tag.GetField(2))));
		}
	}
	protected internal void SaveToTag(TElASN1ConstrainedTag Tag)
	{
		// Fields are added after any that Tag already holds. The issuer and time are always
		// written and the number only when it is non-negative, so Number 0 gives three fields and
		// -1 gives two.
		Tag.TagId = (byte)SB_ASN1_SEQUENCE;
		TElASN1ConstrainedTag t = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
		t.TagId = (byte)SB_ASN1_SEQUENCE;
		FIssuer.SaveToTag(t);
		TElASN1SimpleTag t0 = ((TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
		t0.TagId = (byte)SB_ASN1_UTCTIME;
		t0.Content = SBUtils.__Global.BytesOfString(SBDateUtils.__Global.DateTimeToUTCTime(FTime, false));
		if (FNumber >= 0)
		{
			t0 = ((TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
			t0.TagId = (byte)SB_ASN1_INTEGER;
			SBASN1Tree.__Global.ASN1WriteInteger(t0, FNumber);
		}
	}
	public TElCMSCRLIdentifier() : base()
	{
		FIssuer = new TElRelativeDistinguishedName();
		// Starts at OA date zero with Number 0, the same state that Clear restores.
		FTime = SBDateUtils.__Global.DateTimeFromOADate(0d);
		FNumber = 0;
	}
	public override void Destroy()
	{
		// FreeAndNil takes an Object by reference, so the field goes through a local and is
		// written back from it after the free.
		Object o = FIssuer;
		SBUtils.__Global.FreeAndNil(ref o);
		FIssuer = (TElRelativeDistinguishedName)o;
		base.Destroy();
	}
	public void Clear()
	{
		FIssuer.Clear();
		FTime = SBDateUtils.__Global.DateTimeFromOADate(0d);
		FNumber = 0;
	}
	public TElRelativeDistinguishedName Issuer
	{
		get { return FIssuer;}
	}

	public DateTime Time
	{
		get { return FTime;}
		set { FTime = value;}
	}

	public int Number
	{
		get { return FNumber;}
		set { FNumber = value;}
	}
}

/// <summary>
/// Pairs an OCSP responder ID, given either by name or by key hash, with a generalized time.
/// </summary>
public class TElCMSOCSPIdentifier : TSBDisposableBase
{
	private const byte SB_ASN1_SEQUENCE = 48;
	private const byte SB_ASN1_OCTETSTRING = 4;
	private const byte SB_ASN1_GENERALIZEDTIME = 24;
	private const byte SB_ASN1_CONTEXT = 0x80;
	private const byte SB_ASN1_CONSTRUCTED = 0x20;

	protected internal TElOCSPResponderID FResponderID;
	protected internal DateTime FTime;
	protected internal void LoadFromTag(TElASN1ConstrainedTag Tag)
	{
		Clear();
		// Requires exactly two fields, a constructed responder choice and then a primitive
		// GeneralizedTime; otherwise it raises error 9221.
		if ((Tag.TagId != (byte)SB_ASN1_SEQUENCE) || (Tag.Count != 2) || !Tag.GetField(0).IsConstrained || !Tag.GetField(1).CheckType((byte)SB_ASN1_GENERALIZEDTIME, false))
		{
			throw new EElCMSError(9221, "Invalid OCSP Identifier");
		}
		TElASN1ConstrainedTag t = ((TElASN1ConstrainedTag)(Tag.GetField(0)));
		// Context tag [1] constructed (byte 0xA1) carries the responder name inside one SEQUENCE,
		// and [2] (0xA2) carries the key hash as one OCTET STRING. Any other choice, or a wrong
		// inner count, is skipped without error and leaves the responder ID cleared.
		if (t.CheckType(((byte)((byte)(SB_ASN1_CONTEXT | SB_ASN1_CONSTRUCTED) | 1)), true))
		{
			if ((t.Count == 1) && t.GetField(0).CheckType((byte)SB_ASN1_SEQUENCE, true))
			{
				FResponderID.Name.LoadFromTag(((TElASN1ConstrainedTag)(t.GetField(0))), false);
			}
		}
		else if ((t.CheckType(((byte)((byte)(SB_ASN1_CONTEXT | SB_ASN1_CONSTRUCTED) | 2)), true) && (t.Count == 1)) && t.GetField(0).CheckType((byte)SB_ASN1_OCTETSTRING, false))
		{
			FResponderID.SHA1KeyHash = ((TElASN1SimpleTag)(t.GetField(0))).Content;
		}
		TElASN1SimpleTag t0 = ((TElASN1SimpleTag)(Tag.GetField(1)));
		FTime = SBDateUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes((t0.Content)));
	}
	protected internal void SaveToTag(TElASN1ConstrainedTag Tag)
	{
		Tag.TagId = (byte)SB_ASN1_SEQUENCE;
		TElASN1ConstrainedTag t = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
		// A non-empty key hash takes precedence: a 20-byte hash is written under [2] and the name
		// is left out even if set. A null or empty hash makes the name go under [1] instead.
		if ((FResponderID.SHA1KeyHash != null) && (FResponderID.SHA1KeyHash.Length > 0))
		{
			t.TagId = ((byte)((byte)(SB_ASN1_CONTEXT | SB_ASN1_CONSTRUCTED) | 2));
			TElASN1SimpleTag k0 = ((TElASN1SimpleTag)(t.GetField(t.AddField(false))));
			k0.TagId = (byte)SB_ASN1_OCTETSTRING;
			k0.Content = SBBufferUtils.__Global.CloneArray(FResponderID.SHA1KeyHash);
		}
		else
		{
			t.TagId = ((byte)((byte)(SB_ASN1_CONTEXT | SB_ASN1_CONSTRUCTED) | 1));
			TElASN1ConstrainedTag k = ((TElASN1ConstrainedTag)(t.GetField(t.AddField(true))));
			FResponderID.Name.SaveToTag(k);
		}
		TElASN1SimpleTag t0 = ((TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false))));
		t0.TagId = (byte)SB_ASN1_GENERALIZEDTIME;
		t0.Content = SBUtils.__Global.BytesOfString(SBDateUtils.__Global.DateTimeToGeneralizedTime(FTime));
	}
	public TElCMSOCSPIdentifier() : base()
	{
		FResponderID = new TElOCSPResponderID();
		FTime = SBDateUtils.__Global.DateTimeFromOADate(0d);
	}
	public override void Destroy()
	{
		Object o = FResponderID;
		SBUtils.__Global.FreeAndNil(ref o);
		FResponderID = (TElOCSPResponderID)o;
		base.Destroy();
	}
	/// <summary>
	/// Takes the name through Assign and a CloneArray of the key hash rather than sharing Source's
	/// responder object.
	/// </summary>
	public void Assign(TElCMSOCSPIdentifier Source)
	{
		FResponderID.Name.Assign(Source.ResponderID.Name);
		FResponderID.SHA1KeyHash = SBBufferUtils.__Global.CloneArray(Source.ResponderID.SHA1KeyHash);
		FTime = Source.FTime;
	}
	public void Clear()
	{
		FResponderID.Clear();
		FTime = SBDateUtils.__Global.DateTimeFromOADate(0d);
	}
	public TElOCSPResponderID ResponderID
	{
		get { return FResponderID;}
	}

	public DateTime Time
	{
		get { return FTime;}
		set { FTime = value;}
	}

}

/// <summary>
/// Couples an OCSP identifier with a hash over the response's basic encoding.
/// </summary>
public class TElCMSOCSPResponsesID : TSBDisposableBase
{
	private const byte SB_ASN1_SEQUENCE = 48;
	private const byte SB_ASN1_OCTETSTRING = 4;

	protected internal TElCMSOCSPIdentifier FOCSPIdentifier;
	protected internal TElCMSHash FOCSPHash;
	protected internal void LoadFromTag(TElASN1ConstrainedTag Tag)
	{
		Clear();
		// Needs one or two fields, the first a constructed SEQUENCE. The optional hash may come as
		// a SEQUENCE or as a bare OCTET STRING, each passed to the matching TElCMSHash loader, and
		// any other second field is ignored.
		if ((Tag.TagId != (byte)SB_ASN1_SEQUENCE) || (Tag.Count < 1) || (Tag.Count > 2) || !Tag.GetField(0).CheckType((byte)SB_ASN1_SEQUENCE, true))
		{
			throw new EElCMSError(9221, "Invalid OCSP responses ID");
		}
		FOCSPIdentifier.LoadFromTag(((TElASN1ConstrainedTag)(Tag.GetField(0))));
		if ((Tag.Count == 2) && Tag.GetField(1).CheckType((byte)SB_ASN1_SEQUENCE, true))
		{
			FOCSPHash.LoadFromTag(((TElASN1ConstrainedTag)(Tag.GetField(1))));
		}
		else if ((Tag.Count == 2) && Tag.GetField(1).CheckType((byte)SB_ASN1_OCTETSTRING, false))
		{
			FOCSPHash.LoadFromTag(Tag.GetField(1));
		}
	}
	protected internal void SaveToTag(TElASN1ConstrainedTag Tag)
	{
		// Always writes both fields, the hash as a constructed field, even when no hash was ever
		// loaded or imported.
		Tag.TagId = (byte)SB_ASN1_SEQUENCE;
		TElASN1ConstrainedTag t = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
		FOCSPIdentifier.SaveToTag(t);
		t = ((TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true))));
		FOCSPHash.SaveToTag(t);
	}
	public TElCMSOCSPResponsesID() : base()
	{
		FOCSPIdentifier = new TElCMSOCSPIdentifier();
		FOCSPHash = new TElCMSHash();
	}
	public override void Destroy()
	{
		Object o = FOCSPIdentifier;
		SBUtils.__Global.FreeAndNil(ref o);
		FOCSPIdentifier = (TElCMSOCSPIdentifier)o;
		o = FOCSPHash;
		SBUtils.__Global.FreeAndNil(ref o);
		FOCSPHash = (TElCMSHash)o;
		base.Destroy();
	}
	public void Clear()
	{
		FOCSPIdentifier.Clear();
		FOCSPHash.Clear();
	}
	/// <summary>
	/// Overwrites both the identifier and the hash from Response; HashAlgorithm picks the digest,
	/// and the stored algorithm parameters are set to empty.
	/// </summary>
	public void Import(TElOCSPResponse Response, int HashAlgorithm = 28929)
	{
		int sz;
		byte[] thash = null;
		try
		{
			FOCSPIdentifier.FResponderID.Name.Assign(Response.ResponderID.Name);
			FOCSPIdentifier.FResponderID.SHA1KeyHash = SBBufferUtils.__Global.CloneArray(Response.ResponderID.SHA1KeyHash);
			FOCSPIdentifier.FTime = Response.ProducedAt;
			// SaveBasic is called twice: first with an empty buffer so it reports the needed size
			// in sz, then again into a buffer of that length.
			sz = 0;
			Response.SaveBasic(ref thash, 0, ref sz);
			SBUtils.__Global.SetLength(ref thash, sz);
			Response.SaveBasic(ref thash, 0, ref sz);
			int ta = HashAlgorithm;
			TElHashFunction ah = new TElHashFunction(ta, (TElCustomCryptoProvider)null);
			try
			{
				ah.Update(thash, 0, sz);
				FOCSPHash.FHashValue = ah.Finish();
			}
			finally
			{
				Object o = ah;
				SBUtils.__Global.FreeAndNil(ref o);
				ah = (TElHashFunction)o;
			}
			FOCSPHash.FHashAlgorithm = ta;
			FOCSPHash.FHashAlgorithmParams = SBUtils.__Global.EmptyArray();
		}
		finally
		{
			// The temporary encoding is released even when hashing throws.
			SBUtils.__Global.ReleaseArray(ref thash);
		}
	}

	/// <summary>
	/// Returns true only when the responder name, key hash and produced time all equal the stored
	/// identifier and a fresh digest of the basic encoding equals the stored hash value. The cheap
	/// field checks run first, so no encoding is built when they already differ.
	/// </summary>
	public bool OCSPResponseMatches(TElOCSPResponse Response)
	{
		int sz;
		byte[] thash = null;
		TElHashFunction ah;
		byte[] freshhash = default(byte[]);
		Object o;
		bool result;
		if (SBRDN.__Global.CompareRDN(Response.ResponderID.Name, FOCSPIdentifier.FResponderID.Name) && SBBufferUtils.__Global.CompareContent(Response.ResponderID.SHA1KeyHash, FOCSPIdentifier.FResponderID.SHA1KeyHash) && (FOCSPIdentifier.FTime == Response.ProducedAt))
		{
			try
			{
				sz = 0;
				Response.SaveBasic(ref thash, 0, ref sz);
				SBUtils.__Global.SetLength(ref thash, sz);
				Response.SaveBasic(ref thash, 0, ref sz);
				// Uses FOCSPHash.FHashAlgorithm, so the result depends on whatever Import or
				// LoadFromTag stored there.
				ah = new TElHashFunction(FOCSPHash.FHashAlgorithm, (TElCustomCryptoProvider)null);
				try
				{
					ah.Update(thash, 0, sz);
					freshhash = ah.Finish();
				}
				finally
				{
					o = ah;
					SBUtils.__Global.FreeAndNil(ref o);
					ah = (TElHashFunction)o;
				}
				result = SBBufferUtils.__Global.CompareContent(FOCSPHash.FHashValue, freshhash);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref thash);
				SBUtils.__Global.ReleaseArray(ref freshhash);
			}
		}
		else
		{
			result = false;
		}
		return result;
	}
	public TElCMSOCSPIdentifier OCSPIdentifier
	{
		get { return FOCSPIdentifier;}
	}

	public TElCMSHash OCSPHash
	{
		get { return FOCSPHash;}
	}

}
}
