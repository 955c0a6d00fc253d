/*
 * Holds the options for making a PKCS#7 signature and turns them into, and back from, a
 * TElRelativeDistinguishedName in which each option is a byte-array value keyed by an OID. The
 * constructor sets the defaults and creates three owned containers, which Destroy frees. SaveToRDN
 * writes each option through small static helpers that share a SignAttributeContext holding the
 * target RDN. Booleans go through DCBoolToByteArray, the version as a little-endian Int64,
 * attribute sets as serialized buffers, the signing time as UTF-8 generalized time, and custom
 * options under a prefix OID. LoadFromRDN matches each entry's OID and converts it back, and
 * options with no entry keep their current values.
 */
using System;

using SBUtils;
using SBRDN;
using SBPKCS7Utils;

namespace SBDCDef
{
	/// <summary>
	/// Represents additional sign parameters.
	/// </summary>
	public class TElDCPKCS7SignParameters : SBBaseClasses.TSBDisposableBase
	{
		protected internal byte[] FContentType;
		protected internal int FSgnDataVersion;
		/// <summary>
		/// An empty date (EmptyDateTime) means no signing time is set, and in that case SaveToRDN
		/// writes no signing-time entry.
		/// </summary>
		protected internal DateTime FSigningTime;
		protected internal bool FTimestamp;
		protected internal byte[] FTimestampServiceID;
		protected internal int FTimestampHashAlgorithm;
		protected internal bool FIncludeCertsToSgnData;
		protected internal bool FIncludeCRLsToSgnData;
		protected internal bool FIncludeRevInfoToAttributes;
		protected internal bool FIncludeCertChain;
		protected internal TElPKCS7Attributes FCustomSignedAttributes;
		protected internal TElPKCS7Attributes FCustomUnsignedAttributes;
		protected internal bool FInsertMessageDigests;
		protected internal bool FInsertSigningTime;
		protected internal bool FInsertContentType;
		protected internal bool FInsertSigningCertificateAttr;
		protected internal bool FIgnoreTimestampFailure;
		protected internal bool FUseGeneralizedTimeFormat;
		protected internal bool FForceSigningCertificateV2Usage;
		protected internal bool FUseUndefSize;
		protected internal bool FUsePSS;
		/// <summary>
		/// Free-form name/value options. Each name is stored in the RDN as the custom-option prefix
		/// OID followed by the name's bytes.
		/// </summary>
		protected internal TElRelativeDistinguishedName FCustomOptions;

		/// <summary>
		/// Initializes an instance of the <c>TElDCPKCS7SignParameters</c> class.
		/// </summary>
		public TElDCPKCS7SignParameters() : base()
		{
			// The three containers are owned by this instance, created here and freed in Destroy.
			// Their properties are getter-only, so callers change them in place instead of
			// replacing them.
			FCustomOptions = new TElRelativeDistinguishedName();
			FCustomSignedAttributes = new TElPKCS7Attributes();
			FCustomUnsignedAttributes = new TElPKCS7Attributes();

			FContentType = SBUtils.__Global.EmptyArray();
			FSgnDataVersion = 0;
			FSigningTime = SBDateUtils.__Global.EmptyDateTime();
			FTimestamp = false;
			FTimestampServiceID = SBUtils.__Global.EmptyArray();
			// The timestamp hash algorithm is kept as an integer code. SaveToRDN converts it to an
			// OID with GetOIDByHashAlgorithm, and LoadFromRDN converts it back with
			// GetHashAlgorithmByOID.
			FTimestampHashAlgorithm = 28932;
			FIncludeCertsToSgnData = true;
			FIncludeCRLsToSgnData = false;
			FIncludeRevInfoToAttributes = false;
			FIncludeCertChain = true;

			FInsertMessageDigests = true;
			FInsertSigningTime = true;
			FInsertContentType = true;
			FInsertSigningCertificateAttr = true;
			FUseGeneralizedTimeFormat = true;
			FForceSigningCertificateV2Usage = true;
			FIgnoreTimestampFailure = true;
			FUseUndefSize = true;
			FUsePSS = false;
		}

		/// <summary>
		/// Frees the three owned containers, then runs the base cleanup last.
		/// </summary>
		public override void Destroy()
		{
			{
				// FreeAndNil takes its argument as a ref object, so each field is copied into an
				// object-typed local, freed there, and the nulled result is cast back into the
				// field.
				object __o1 = FCustomOptions;
				SBUtils.__Global.FreeAndNil(ref __o1);
				FCustomOptions = (TElRelativeDistinguishedName)__o1;
			}
			{
				object __o2 = FCustomSignedAttributes;
				SBUtils.__Global.FreeAndNil(ref __o2);
				FCustomSignedAttributes = (TElPKCS7Attributes)__o2;
			}
			{
				object __o3 = FCustomUnsignedAttributes;
				SBUtils.__Global.FreeAndNil(ref __o3);
				FCustomUnsignedAttributes = (TElPKCS7Attributes)__o3;
			}
			base.Destroy();
		}

		/// <summary>
		/// Saves parameters into relative distinguished name.
		/// </summary>
		public void SaveToRDN(TElRelativeDistinguishedName Rdn)
		{
			// The context struct passes the target RDN to the static helpers by ref, so every
			// helper adds its entry to the same Rdn.
			TElDCPKCS7SignParameters Self = this;
			SignAttributeContext a;
			a.Rdn = Rdn;
			int i;

			AddBoolAttribute(ref a, SBDCPKIConstants.__Global.SB_OID_DC_P7_INSERT_SIGNING_TIME, FInsertSigningTime);
			AddBoolAttribute(ref a, SBDCPKIConstants.__Global.SB_OID_DC_P7_INSERT_MESSAGE_DIGESTS, FInsertMessageDigests);
			AddBoolAttribute(ref a, SBDCPKIConstants.__Global.SB_OID_DC_P7_INSERT_CONTENT_TYPE, FInsertContentType);
			AddBoolAttribute(ref a, SBDCPKIConstants.__Global.SB_OID_DC_P7_INSERT_SIGNINGCERT_ATTR, FInsertSigningCertificateAttr);
			AddBoolAttribute(ref a, SBDCPKIConstants.__Global.SB_OID_DC_P7_USE_GENERALIZED_TIME_FORMAT, FUseGeneralizedTimeFormat);
			AddBoolAttribute(ref a, SBDCPKIConstants.__Global.SB_OID_DC_P7_FORCE_SIGNINGCERT_V2, FForceSigningCertificateV2Usage);
			AddBoolAttribute(ref a, SBDCPKIConstants.__Global.SB_OID_DC_P7_USE_UNDEF_SIZE, FUseUndefSize);
			AddBoolAttribute(ref a, SBDCPKIConstants.__Global.SB_OID_DC_P7_USE_PSS, FUsePSS);

			AddBoolAttribute(ref a, SBDCPKIConstants.__Global.SB_OID_DC_P7_INCLUDE_CERTIFICATES, FIncludeCertsToSgnData);
			AddBoolAttribute(ref a, SBDCPKIConstants.__Global.SB_OID_DC_P7_INCLUDE_CRLS, FIncludeCRLsToSgnData);
			AddBoolAttribute(ref a, SBDCPKIConstants.__Global.SB_OID_DC_P7_INCLUDE_REVINFO_TO_ATTRS, FIncludeRevInfoToAttributes);
			AddBoolAttribute(ref a, SBDCPKIConstants.__Global.SB_OID_DC_P7_INCLUDE_CHAIN, FIncludeCertChain);

			// SerializeAttributes turns each custom attribute set into one byte buffer, which is
			// stored under its own OID. LoadFromRDN reads these back with LoadFromBuffer.
			AddAttribute(ref a, SBDCPKIConstants.__Global.SB_OID_DC_P7_SIGNED_ATTRIBUTES, SerializeAttributes(ref a, FCustomSignedAttributes));
			AddAttribute(ref a, SBDCPKIConstants.__Global.SB_OID_DC_P7_UNSIGNED_ATTRIBUTES, SerializeAttributes(ref a, FCustomUnsignedAttributes));

			// The signing time is written only when insertion is on and a time is actually set. If
			// either check fails, the RDN has no entry for it, and a later LoadFromRDN leaves the
			// loader's FSigningTime unchanged.
			if (FInsertSigningTime && !SBDateUtils.__Global.IsEmptyDateTime(FSigningTime))
			{
				AddAttribute(ref a, SBDCPKIConstants.__Global.SB_OID_DC_P7_SIGNING_TIME, SBStrUtils.__Global.StrToUTF8(SBDateUtils.__Global.DateTimeToGeneralizedTime(FSigningTime)));
			}
			// An empty or null content type is omitted, so loading such an RDN keeps the loader's
			// existing content type.
			if (Self.ContentType != null && Self.ContentType.Length > 0)
			{
				AddAttribute(ref a, SBDCPKIConstants.__Global.SB_OID_DC_P7_CONTENT_TYPE, FContentType);
			}
			AddBoolAttribute(ref a, SBDCPKIConstants.__Global.SB_OID_DC_P7_TIMESTAMP, FTimestamp);
			AddAttribute(ref a, SBDCPKIConstants.__Global.SB_OID_DC_P7_TIMESTAMP_SERVICE_ID, FTimestampServiceID);
			// The version goes in as a little-endian Int64 byte array. LoadFromRDN reads it back
			// with GetInt64FromByteArrayLE and narrows the result to int.
			AddIntAttribute(ref a, SBDCPKIConstants.__Global.SB_OID_DC_P7_SGNDATA_VERSION, FSgnDataVersion);
			AddAttribute(ref a, SBDCPKIConstants.__Global.SB_OID_DC_P7_TIMESTAMP_HASH_ALGORITHM, SBConstants.__Global.GetOIDByHashAlgorithm(FTimestampHashAlgorithm));
			{
				// This is a Delphi-style for loop. The bound is Count-1, the loop is skipped when
				// Count is 0, and the bound is then raised by one so that the do/while visits
				// indices 0 through Count-1.
				int stop3 = FCustomOptions.Count - 1;
				i = 0;
				if (i <= stop3)
				{
					stop3++;
					do
					{
						// The entry key is the prefix OID joined to the option's own OID bytes, so
						// LoadFromRDN can spot it by the prefix and strip the prefix off again.
						AddAttribute(ref a, SBBufferUtils.__Global.SBConcatArrays(SBDCPKIConstants.__Global.SB_OID_DC_P7_CUSTOMOP_PFX, FCustomOptions.get_OIDs(i)), Self.CustomOptions[i]);
						i++;
					}
					while (i != stop3);
				}
			}

			AddBoolAttribute(ref a, SBDCPKIConstants.__Global.SB_OID_DC_P7_IGNORE_TIMESTAMP_FAILURE, FIgnoreTimestampFailure);
		}

		/// <summary>
		/// Loads parameters from relative distinguished name.
		/// </summary>
		public void LoadFromRDN(TElRelativeDistinguishedName Rdn)
		{
			// Entries are matched one at a time by exact OID comparison. Only options whose OID is
			// present get overwritten, and everything else keeps its current value.
			int i;
			string Gt;
			byte[] CustOp = SBUtils.__Global.EmptyArray(), CustVal = SBUtils.__Global.EmptyArray();
			byte[] Pfx = SBDCPKIConstants.__Global.SB_OID_DC_P7_CUSTOMOP_PFX;
			// CPLen is the number of leading bytes to strip from a custom-option OID. For example,
			// with a 10-byte prefix and a 13-byte OID, the option name is the last 3 bytes.
			int CPLen = Pfx != null ? Pfx.Length : 0;
			{
				// This is the same Delphi-style loop form used in SaveToRDN: indices 0 through
				// Count-1, and no passes when Rdn is empty.
				int stop4 = Rdn.Count - 1;
				i = 0;
				if (i <= stop4)
				{
					stop4++;
					do
					{
						if (SBBufferUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_INSERT_SIGNING_TIME))
						{
							// The current field value is passed as the second argument of
							// DCByteArrayToBool alongside the stored bytes.
							FInsertSigningTime = SBDC.__Global.DCByteArrayToBool(Rdn[i], FInsertSigningTime);
						}
						else if (SBBufferUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_INSERT_MESSAGE_DIGESTS))
						{
							FInsertMessageDigests = SBDC.__Global.DCByteArrayToBool(Rdn[i], FInsertMessageDigests);
						}
						else if (SBBufferUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_INSERT_CONTENT_TYPE))
						{
							FInsertContentType = SBDC.__Global.DCByteArrayToBool(Rdn[i], FInsertContentType);
						}
						else if (SBBufferUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_INSERT_SIGNINGCERT_ATTR))
						{
							FInsertSigningCertificateAttr = SBDC.__Global.DCByteArrayToBool(Rdn[i], FInsertSigningCertificateAttr);
						}
						else if (SBBufferUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_USE_GENERALIZED_TIME_FORMAT))
						{
							FUseGeneralizedTimeFormat = SBDC.__Global.DCByteArrayToBool(Rdn[i], FUseGeneralizedTimeFormat);
						}
						else if (SBBufferUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_FORCE_SIGNINGCERT_V2))
						{
							FForceSigningCertificateV2Usage = SBDC.__Global.DCByteArrayToBool(Rdn[i], FForceSigningCertificateV2Usage);
						}
						else if (SBBufferUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_USE_UNDEF_SIZE))
						{
							FUseUndefSize = SBDC.__Global.DCByteArrayToBool(Rdn[i], FUseUndefSize);
						}
						else if (SBBufferUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_USE_PSS))
						{
							FUsePSS = SBDC.__Global.DCByteArrayToBool(Rdn[i], FUsePSS);
						}
						else if (SBBufferUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_INCLUDE_CERTIFICATES))
						{
							FIncludeCertsToSgnData = SBDC.__Global.DCByteArrayToBool(Rdn[i], FIncludeCertsToSgnData);
						}
						else if (SBBufferUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_INCLUDE_CRLS))
						{
							FIncludeCRLsToSgnData = SBDC.__Global.DCByteArrayToBool(Rdn[i], FIncludeCRLsToSgnData);
						}
						else if (SBBufferUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_INCLUDE_REVINFO_TO_ATTRS))
						{
							FIncludeRevInfoToAttributes = SBDC.__Global.DCByteArrayToBool(Rdn[i], FIncludeRevInfoToAttributes);
						}
						else if (SBBufferUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_INCLUDE_CHAIN))
						{
							FIncludeCertChain = SBDC.__Global.DCByteArrayToBool(Rdn[i], FIncludeCertChain);
						}
						else if (SBBufferUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_SIGNED_ATTRIBUTES))
						{
							// An empty or null buffer is skipped, so the existing attribute set is
							// not loaded over with nothing. A non-empty buffer is loaded into the
							// already-owned container.
							if (Rdn[i] != null && Rdn[i].Length > 0)
							{
								FCustomSignedAttributes.LoadFromBuffer(Rdn[i], 0, Rdn[i] != null ? Rdn[i].Length : 0);
							}
						}
						else if (SBBufferUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_UNSIGNED_ATTRIBUTES))
						{
							if (Rdn[i] != null && Rdn[i].Length > 0)
							{
								FCustomUnsignedAttributes.LoadFromBuffer(Rdn[i], 0, Rdn[i] != null ? Rdn[i].Length : 0);
							}
						}
						else if (SBBufferUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_SIGNING_TIME))
						{
							// The stored bytes are decoded as UTF-8 generalized time. An empty
							// string resets the signing time to the empty date, which SaveToRDN
							// treats as "not set".
							Gt = SBStrUtils.__Global.UTF8ToStr(Rdn[i]);
							if (Gt != null && Gt.Length > 0)
							{
								FSigningTime = SBDateUtils.__Global.GeneralizedTimeToDateTime(Gt);
							}
							else
							{
								FSigningTime = SBDateUtils.__Global.EmptyDateTime();
							}
						}
						else if (SBBufferUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_CONTENT_TYPE))
						{
							// CloneArray copies the bytes, so the field does not share its array
							// with the RDN entry.
							FContentType = SBBufferUtils.__Global.CloneArray(Rdn[i]);
						}
						else if (SBBufferUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_TIMESTAMP))
						{
							FTimestamp = SBDC.__Global.DCByteArrayToBool(Rdn[i], FTimestamp);
						}
						else if (SBBufferUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_TIMESTAMP_SERVICE_ID))
						{
							FTimestampServiceID = SBBufferUtils.__Global.CloneArray(Rdn[i]);
						}
						else if (SBBufferUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_SGNDATA_VERSION))
						{
							// The value is read as a little-endian Int64 starting at offset 0 and
							// then cast to int. This mirrors how AddIntAttribute wrote it.
							FSgnDataVersion = (int) SBBufferUtils.__Global.GetInt64FromByteArrayLE(Rdn[i], 0);
						}
						else if (SBBufferUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_TIMESTAMP_HASH_ALGORITHM))
						{
							FTimestampHashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(Rdn[i]);
						}
						else if (SBBufferUtils.__Global.CompareContent(Rdn.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_P7_IGNORE_TIMESTAMP_FAILURE))
						{
							FIgnoreTimestampFailure = SBDC.__Global.DCByteArrayToBool(Rdn[i], FIgnoreTimestampFailure);
						}
						else if (SBBufferUtils.__Global.ArrayStartsWith(SBDCPKIConstants.__Global.SB_OID_DC_P7_CUSTOMOP_PFX, Rdn.get_OIDs(i)))
						{
							// The option name is the OID with its first CPLen bytes removed. Its
							// value is stored as the RDN's own array, without cloning.
							CustOp = SBBufferUtils.__Global.CloneArray(Rdn.get_OIDs(i), CPLen, (Rdn.get_OIDs(i) != null ? Rdn.get_OIDs(i).Length : 0) - CPLen);
							CustVal = Rdn[i];
							FCustomOptions.Add(CustOp, CustVal, 0);
						}
						i++;
					}
					while (i != stop4);
				}
			}
		}

		/// <summary>
		/// The setter keeps the caller's array reference; the cast does not copy the array.
		/// </summary>
		public byte[] ContentType
		{
			get {return FContentType; }
			set {FContentType = (byte[])(value); }
		}

		public int SgnDataVersion
		{
			get {return FSgnDataVersion; }
			set {FSgnDataVersion = value; }
		}

		public DateTime SigningTime
		{
			get {return FSigningTime; }
			set {FSigningTime = value; }
		}

		public bool Timestamp
		{
			get {return FTimestamp; }
			set {FTimestamp = value; }
		}

		/// <summary>
		/// <para>The OID of the timestamp service to use when generating the signature.</para>
		/// </summary>
		public byte[] TimestampServiceID
		{
			get {return FTimestampServiceID; }
			set {FTimestampServiceID = (byte[])(value); }
		}

		/// <summary>
		/// <para>A hash algorithm to be used to generate the timestamp request.</para>
		/// </summary>
		public int TimestampHashAlgorithm
		{
			get {return FTimestampHashAlgorithm; }
			set {FTimestampHashAlgorithm = value; }
		}

		public bool IncludeCertsToSgnData
		{
			get {return FIncludeCertsToSgnData; }
			set {FIncludeCertsToSgnData = value; }
		}

		public bool IncludeCRLsToSgnData
		{
			get {return FIncludeCRLsToSgnData; }
			set {FIncludeCRLsToSgnData = value; }
		}

		public bool IncludeRevInfoToAttributes
		{
			get {return FIncludeRevInfoToAttributes; }
			set {FIncludeRevInfoToAttributes = value; }
		}

		public bool IncludeCertChain
		{
			get {return FIncludeCertChain; }
			set {FIncludeCertChain = value; }
		}

		/// <summary>
		/// <para>If set to True then the Message Digests signed data attribute will be automatically inserted to a token.</para>
		/// </summary>
		public bool InsertMessageDigests
		{
			get {return FInsertMessageDigests; }
			set {FInsertMessageDigests = value; }
		}

		public bool InsertSigningTime
		{
			get {return FInsertSigningTime; }
			set {FInsertSigningTime = value; }
		}

		public bool InsertContentType
		{
			get {return FInsertContentType; }
			set {FInsertContentType = value; }
		}

		public bool InsertSigningCertificateAttr
		{
			get {return FInsertSigningCertificateAttr; }
			set {FInsertSigningCertificateAttr = value; }
		}

		public bool IgnoreTimestampFailure
		{
			get {return FIgnoreTimestampFailure; }
			set {FIgnoreTimestampFailure = value; }
		}

		public bool UseGeneralizedTimeFormat
		{
			get {return FUseGeneralizedTimeFormat; }
			set {FUseGeneralizedTimeFormat = value; }
		}

		public bool ForceSigningCertificateV2Usage
		{
			get {return FForceSigningCertificateV2Usage; }
			set {FForceSigningCertificateV2Usage = value; }
		}

		public bool UseUndefSize
		{
			get {return FUseUndefSize; }
			set {FUseUndefSize = value; }
		}

		public bool UsePSS
		{
			get {return FUsePSS; }
			set {FUsePSS = value; }
		}

		/// <summary>
		/// These getter-only properties expose the owned containers. Changes made through them are
		/// what SaveToRDN serializes.
		/// </summary>
		public TElPKCS7Attributes CustomSignedAttributes
		{
			get {return FCustomSignedAttributes; }
		}

		public TElPKCS7Attributes CustomUnsignedAttributes
		{
			get {return FCustomUnsignedAttributes; }
		}

		/// <summary>
		/// Each entry's OID here is the bare option name; SaveToRDN adds the prefix when writing.
		/// </summary>
		public TElRelativeDistinguishedName CustomOptions
		{
			get {return FCustomOptions; }
		}

		/// <summary>
		/// All the helpers come down to this one Add on the context's RDN, with the OID as the key
		/// and the bytes as the value.
		/// </summary>
		internal static void AddAttribute(ref TElDCPKCS7SignParameters.SignAttributeContext a, byte[] ParID, byte[] ParValue)
		{
			a.Rdn.Add(ParID, ParValue, 0);
		}

		internal static void AddBoolAttribute(ref TElDCPKCS7SignParameters.SignAttributeContext a, byte[] ParID, bool Value)
		{
			// The boolean is encoded with DCBoolToByteArray. LoadFromRDN decodes it with
			// DCByteArrayToBool.
			AddAttribute(ref a, ParID, SBDC.__Global.DCBoolToByteArray(Value));
		}

		internal static void AddIntAttribute(ref TElDCPKCS7SignParameters.SignAttributeContext a, byte[] ParID, int Value)
		{
			AddAttribute(ref a, ParID, SBBufferUtils.__Global.GetByteArrayFromInt64LE(Value));
		}

		/// <summary>
		/// Serializes in two passes. The first SaveToBuffer call gets a null buffer and a size of
		/// 0, and the size it leaves in i is used to allocate Buf. The second call writes into Buf,
		/// and the final SetLength trims Buf to the size that call reports.
		/// </summary>
		internal static byte[] SerializeAttributes(ref TElDCPKCS7SignParameters.SignAttributeContext a, TElPKCS7Attributes Attrs)
		{
			int i;
			byte[] Buf = null;

			i = 0;
			Attrs.SaveToBuffer(ref Buf, ref i);
			SBUtils.__Global.SetLength(ref Buf, i);
			Attrs.SaveToBuffer(ref Buf, ref i);
			SBUtils.__Global.SetLength(ref Buf, i);

			return Buf;
		}

		/// <summary>
		/// Holds the RDN that the static Add helpers write into during SaveToRDN.
		/// </summary>
		internal struct SignAttributeContext
		{
			public TElRelativeDistinguishedName Rdn;
		}
	}
}
