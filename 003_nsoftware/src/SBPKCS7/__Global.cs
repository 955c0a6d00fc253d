/*
 * Reads and writes the ASN.1 structures of PKCS#7/CMS messages at the tag-tree level: ContentInfo
 * wrappers, SignerInfo records and issuer-and-serial-number identifiers. The readers walk a parsed
 * TElASN1 tag tree and check each field's tag and position. They copy values into output buffers
 * or into TElPKCS7Signer and TElPKCS7Issuer fields, and they return 0 on success or a numeric code
 * that RaisePKCS7Error turns into an exception. SaveSignerInfo and SaveIssuerAndSerialNumber build
 * the matching tree from those same fields, so details captured on read, such as whether algorithm
 * identifiers had parameters and how name attributes were grouped, shape what is written back.
 * ProcessSignerInfo threads a SignerState through ResetSignerInfo and AppendArchivalTag to collect
 * field encodings.
 */
using System;
using SBUtils;
using SBCustomCertStorage;
using SBConstants;
using SBX509;
using SBASN1;
using SBASN1Tree;
using SBMIME;
using SBPKCS7;
using SBPKCS7Utils;

namespace SBPKCS7
{
	public class __Global
	{
		/// <summary>
		/// Aliases of the content-type and recipient-type enum members, so callers can reach them
		/// through this class without qualifying the enum.
		/// </summary>
		public const TSBPKCS7ContentType ctData = TSBPKCS7ContentType.ctData;
		public const TSBPKCS7ContentType ctSignedData = TSBPKCS7ContentType.ctSignedData;
		public const TSBPKCS7ContentType ctEnvelopedData = TSBPKCS7ContentType.ctEnvelopedData;
		public const TSBPKCS7ContentType ctSignedAndEnvelopedData = TSBPKCS7ContentType.ctSignedAndEnvelopedData;
		public const TSBPKCS7ContentType ctDigestedData = TSBPKCS7ContentType.ctDigestedData;
		public const TSBPKCS7ContentType ctEncryptedData = TSBPKCS7ContentType.ctEncryptedData;
		public const TSBPKCS7ContentType ctAuthenticatedData = TSBPKCS7ContentType.ctAuthenticatedData;
		public const TSBPKCS7ContentType ctCompressedData = TSBPKCS7ContentType.ctCompressedData;
		public const TSBPKCS7ContentType ctTimestampedData = TSBPKCS7ContentType.ctTimestampedData;
		public const TSBPKCS7ContentType ctAuthEnvelopedData = TSBPKCS7ContentType.ctAuthEnvelopedData;
		public const TSBPKCS7ContentType ctUnknown = TSBPKCS7ContentType.ctUnknown;
		public const TSBPKCS7RecipientType rtUnknown = TSBPKCS7RecipientType.rtUnknown;
		public const TSBPKCS7RecipientType rtKeyTransportRecipient = TSBPKCS7RecipientType.rtKeyTransportRecipient;
		public const TSBPKCS7RecipientType rtKeyAgreementRecipient = TSBPKCS7RecipientType.rtKeyAgreementRecipient;
		/// <summary>
		/// Raw OID body bytes, without ASN.1 tag and length, in the same form ProcessContentInfo
		/// hands back through ContentType; the list covers each content type plus one compression
		/// identifier.
		/// </summary>
		public static readonly TByteArrayConst SB_OID_PKCS7_DATA = "\x2a\x86\x48\x86\xf7\x0d\x01\x07\x01";
		public static readonly TByteArrayConst SB_OID_PKCS7_SIGNED_DATA = "\x2a\x86\x48\x86\xf7\x0d\x01\x07\x02";
		public static readonly TByteArrayConst SB_OID_PKCS7_ENVELOPED_DATA = "\x2a\x86\x48\x86\xf7\x0d\x01\x07\x03";
		public static readonly TByteArrayConst SB_OID_PKCS7_SIGNED_AND_ENVELOPED_DATA = "\x2a\x86\x48\x86\xf7\x0d\x01\x07\x04";
		public static readonly TByteArrayConst SB_OID_PKCS7_DIGESTED_DATA = "\x2a\x86\x48\x86\xf7\x0d\x01\x07\x05";
		public static readonly TByteArrayConst SB_OID_PKCS7_ENCRYPTED_DATA = "\x2a\x86\x48\x86\xf7\x0d\x01\x07\x06";
		public static readonly TByteArrayConst SB_OID_PKCS7_AUTHENTICATED_DATA = "\x2a\x86\x48\x86\xf7\x0d\x01\x09\x10\x01\x02";
		public static readonly TByteArrayConst SB_OID_PKCS7_COMPRESSED_DATA = "\x2a\x86\x48\x86\xf7\x0d\x01\x09\x10\x01\x09";
		public static readonly TByteArrayConst SB_OID_PKCS7_AUTH_ENVELOPED_DATA = "\x2a\x86\x48\x86\xf7\x0d\x01\x09\x10\x01\x17";
		public static readonly TByteArrayConst SB_OID_PKCS7_TIMESTAMPED_DATA = "\x2a\x86\x48\x86\xf7\x0d\x01\x09\x10\x01\x1f";
		public static readonly TByteArrayConst SB_OID_PKCS7_COMPRESSION_ZLIB = "\x2a\x86\x48\x86\xf7\x0d\x01\x09\x10\x03\x08";
		/// <summary>
		/// Parses a ContentInfo SEQUENCE (tag 48) of one or two fields and copies the inner content
		/// into Buffer. Size is capacity on entry and length on exit: if the primitive content is
		/// 10 bytes and Size is 4, Size becomes 10 and false is returned so the caller can grow
		/// Buffer and call again; with Size 10 or more, 10 bytes are copied and true is returned. A
		/// ContentInfo with no content field yields Size 0 and true.
		/// </summary>
		public static bool ProcessContentInfo(TElASN1ConstrainedTag Tag, ref byte[] Buffer, ref int Size, ref byte[] ContentType)
		{
			{
				bool result = false;
				if (Tag.TagId != 48)
				{
					return result;
				}
				if (Tag.Count < 1 || Tag.Count > 2)
				{
					return result;
				}
				if (Tag.GetField(0).IsConstrained || Tag.GetField(0).TagId != 6)
				{
					return result;
				}
				// ContentType is assigned before the content field is checked, so a later false
				// return still leaves the OID bytes set.
				ContentType = ((TElASN1CustomTag)Tag.GetField(0)).Content;
				if (Tag.Count == 2)
				{
					// The content must sit under an explicit [0] constructed tag (0xA0) that holds
					// at least one element.
					if (!Tag.GetField(1).IsConstrained || Tag.GetField(1).TagId != 0xA0)
					{
						return result;
					}
					if (((TElASN1CustomTag)Tag.GetField(1)).Count < 1)
					{
						return result;
					}
					if (!((TElASN1CustomTag)((TElASN1CustomTag)Tag.GetField(1)).GetField(0)).IsConstrained)
					{
						if (Size < (((TElASN1CustomTag)((TElASN1CustomTag)Tag.GetField(1)).GetField(0)).Content?.Length ?? 0))
						{
							Size = ((TElASN1CustomTag)((TElASN1CustomTag)Tag.GetField(1)).GetField(0)).Content?.Length ?? 0;
							result = false;
						}
						else
						{
							Size = ((TElASN1CustomTag)((TElASN1CustomTag)Tag.GetField(1)).GetField(0)).Content?.Length ?? 0;
							SBBufferUtils.__Global.SBMove(((TElASN1CustomTag)((TElASN1CustomTag)Tag.GetField(1)).GetField(0)).Content, 0, Buffer, 0, Size);
							result = true;
						}
					}
					else
					{
						// A constructed OCTET STRING (tag number 4) is saved as its content only,
						// while any other constructed element is saved with its own tag and
						// length; result is whatever that call returns.
						if (((TElASN1CustomTag)((TElASN1CustomTag)Tag.GetField(1)).GetField(0)).TagNum == 4)
						{
							result = ((TElASN1CustomTag)((TElASN1CustomTag)Tag.GetField(1)).GetField(0)).SaveContentToBuffer(ref Buffer, ref Size);
						}
						else
						{
							result = ((TElASN1CustomTag)((TElASN1CustomTag)Tag.GetField(1)).GetField(0)).SaveToBuffer(ref Buffer, ref Size);
						}
					}
				}
				else
				{
					// No [0] field means absent content, which counts as success with zero length.
					Size = 0;
					result = true;
				}
				return result;
			}
		}
		/// <summary>
		/// Same ContentInfo checks as the buffer overload, but the content is attached to PKCS7Data
		/// as content parts instead of being copied out. Authenticated and signed data receive
		/// parts; for digested data the primitive and copying branches return false; any other
		/// object gets no part, yet the call still returns true. ReadOnly lets a chunked OCTET
		/// STRING be attached chunk by chunk from its DataSource rather than re-encoded into a new
		/// array.
		/// </summary>
		public static bool ProcessContentInfo(TElASN1ConstrainedTag Tag, object PKCS7Data, bool ReadOnly, ref byte[] ContentType)
		{
			{
				bool result = false;
				byte[] RawMultipartBuffer = null;
				byte[] MultipartBuffer = null;
				int Size = 0;
				int I = 0;
				if (Tag.TagId != 48)
				{
					return result;
				}
				if (Tag.Count < 1 || Tag.Count > 2)
				{
					return result;
				}
				if (Tag.GetField(0).IsConstrained || Tag.GetField(0).TagId != 6)
				{
					return result;
				}
				ContentType = ((TElASN1CustomTag)Tag.GetField(0)).Content;
				if (Tag.Count == 2)
				{
					if (!Tag.GetField(1).IsConstrained || Tag.GetField(1).TagId != 0xA0)
					{
						return result;
					}
					if (((TElASN1CustomTag)Tag.GetField(1)).Count < 1)
					{
						return result;
					}
					if (!((TElASN1CustomTag)((TElASN1CustomTag)Tag.GetField(1)).GetField(0)).IsConstrained)
					{
						// A primitive inner element is attached as one part straight from its
						// DataSource, and signed data is marked as not multipart.
						if (PKCS7Data is TElPKCS7AuthenticatedData)
						{
							((TElPKCS7AuthenticatedData)PKCS7Data).AddContentPart(((TElASN1CustomTag)((TElASN1CustomTag)Tag.GetField(1)).GetField(0)).DataSource);
						}
						else if (PKCS7Data is TElPKCS7SignedData)
						{
							((TElPKCS7SignedData)PKCS7Data).FIsMultipart = false;
							((TElPKCS7SignedData)PKCS7Data).AddContentPart(((TElASN1CustomTag)((TElASN1CustomTag)Tag.GetField(1)).GetField(0)).DataSource);
						}
						else if (PKCS7Data is TElPKCS7DigestedData)
						{
							result = false;
							return result;
						}
						result = true;
					}
					else
					{
						// Read-only with a constructed OCTET STRING: each child chunk becomes its
						// own part and signed data is marked multipart. The children are used as
						// given, with no tag check on them.
						if (((TElASN1CustomTag)((TElASN1CustomTag)Tag.GetField(1)).GetField(0)).TagNum == 4 && ReadOnly)
						{
							for (I = 0; I <= ((TElASN1CustomTag)((TElASN1CustomTag)Tag.GetField(1)).GetField(0)).Count - 1; I++)
							{
								if (PKCS7Data is TElPKCS7AuthenticatedData)
								{
									((TElPKCS7AuthenticatedData)PKCS7Data).AddContentPart(((TElASN1CustomTag)((TElASN1CustomTag)((TElASN1CustomTag)Tag.GetField(1)).GetField(0)).GetField(I)).DataSource);
								}
								else if (PKCS7Data is TElPKCS7SignedData)
								{
									((TElPKCS7SignedData)PKCS7Data).FIsMultipart = true;
									((TElPKCS7SignedData)PKCS7Data).AddContentPart(((TElASN1CustomTag)((TElASN1CustomTag)((TElASN1CustomTag)Tag.GetField(1)).GetField(0)).GetField(I)).DataSource);
								}
							}
						}
						else
						{
							// Otherwise the element is serialized: the first SaveToBuffer with
							// Size 0 yields the length used to size RawMultipartBuffer, and the
							// second fills it with the full encoding, tag and length included.
							Size = 0;
							((TElASN1CustomTag)((TElASN1CustomTag)Tag.GetField(1)).GetField(0)).SaveToBuffer(ref RawMultipartBuffer, ref Size);
							SBUtils.__Global.SetLength(ref RawMultipartBuffer, Size);
							((TElASN1CustomTag)((TElASN1CustomTag)Tag.GetField(1)).GetField(0)).SaveToBuffer(ref RawMultipartBuffer, ref Size);
							SBUtils.__Global.SetLength(ref RawMultipartBuffer, Size);
							// For an OCTET STRING the part is just its content, so Size is
							// recomputed by the same two-pass pattern; for any other tag the part
							// is the full raw encoding and Size stays the raw length.
							if (((TElASN1CustomTag)((TElASN1CustomTag)Tag.GetField(1)).GetField(0)).TagNum == 4)
							{
								Size = 0;
								((TElASN1CustomTag)((TElASN1CustomTag)Tag.GetField(1)).GetField(0)).SaveContentToBuffer(ref MultipartBuffer, ref Size);
								SBUtils.__Global.SetLength(ref MultipartBuffer, Size);
								((TElASN1CustomTag)((TElASN1CustomTag)Tag.GetField(1)).GetField(0)).SaveContentToBuffer(ref MultipartBuffer, ref Size);
								SBUtils.__Global.SetLength(ref MultipartBuffer, Size);
							}
							else
							{
								MultipartBuffer = SBBufferUtils.__Global.CloneArray(RawMultipartBuffer);
							}
							// Size here is the length of MultipartBuffer, so AddContentPart
							// receives exactly the bytes produced above; signed data also keeps a
							// copy of the raw encoding in FRawMultipartContent and is marked
							// multipart.
							if (PKCS7Data is TElPKCS7AuthenticatedData)
							{
								((TElPKCS7AuthenticatedData)PKCS7Data).AddContentPart(MultipartBuffer, 0, Size);
							}
							else if (PKCS7Data is TElPKCS7SignedData)
							{
								((TElPKCS7SignedData)PKCS7Data).AddContentPart(MultipartBuffer, 0, Size);
								((TElPKCS7SignedData)PKCS7Data).FRawMultipartContent = SBBufferUtils.__Global.CloneArray(RawMultipartBuffer);
								((TElPKCS7SignedData)PKCS7Data).FIsMultipart = true;
							}
							else if (PKCS7Data is TElPKCS7DigestedData)
							{
								result = false;
								return result;
							}
							SBUtils.__Global.ReleaseArray(ref MultipartBuffer);
							SBUtils.__Global.ReleaseArray(ref RawMultipartBuffer);
						}
						result = true;
					}
				}
				else
				{
					Size = 0;
					result = true;
				}
				return result;
			}
		}
		public static bool G_EnforceLongOCSPsInOtherRevInfoFormat = false;
		/// <summary>
		/// Builds a SignerInfo SEQUENCE in Tag from Signer's fields in this order: version, signer
		/// identifier, digest algorithm, optional [0] attributes, signature algorithm, signature
		/// OCTET STRING and optional [1] attributes. The version is derived rather than taken from
		/// Signer: 1 for an issuer-and-serial identifier and 3 otherwise, and it is stored back
		/// into Signer.FVersion.
		/// </summary>
		public static void SaveSignerInfo(TElASN1ConstrainedTag Tag, TElPKCS7Signer Signer)
		{
			TElASN1SimpleTag tempTag = null;
			TElASN1ConstrainedTag tempTag2 = null;
			Tag.TagId = 48;
			tempTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			tempTag.TagId = 2;
			if (Signer.FIssuer.IssuerType == TSBPKCS7IssuerType.itIssuerAndSerialNumber)
			{
				Signer.FVersion = 1;
			}
			else
			{
				Signer.FVersion = 3;
			}
			// The version is written as a one-byte INTEGER content built from FVersion.
			tempTag.Content = SBBufferUtils.__Global.GetByteArrayFromByte((byte)Signer.FVersion);
			if (Signer.FVersion == 1)
			{
				tempTag2 = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
				SaveIssuerAndSerialNumber(tempTag2, Signer.FIssuer);
			}
			else
			{
				// Version 3 identifies the signer by subject key identifier, written as an
				// implicit [0] primitive tag (0x80).
				tempTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
				tempTag.TagId = 0x80;
				tempTag.Content = Signer.FIssuer.SubjectKeyIdentifier;
			}
			tempTag2 = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
			// FWriteNullInDigestAlgID is recorded by ProcessSignerInfo from the parsed identifier
			// and passed through here so the parameter form seen on read is reproduced on write.
			SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(tempTag2, Signer.FDigestAlgorithm, null, 0, Signer.FWriteNullInDigestAlgID);
			if (Signer.FAuthenticatedAttributes.Count > 0)
			{
				// Attributes are saved as a SET (49) and then retagged to implicit [0] (0xA0);
				// only a non-empty collection produces this field.
				tempTag2 = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
				SBPKCS7Utils.__Global.SaveAttributes(tempTag2, Signer.FAuthenticatedAttributes, 49);
				tempTag2.TagId = 0xA0;
			}
			tempTag2 = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
			SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(tempTag2, Signer.FDigestEncryptionAlgorithm, Signer.FDigestEncryptionAlgorithmParams, 0, Signer.FWriteNullInDigestEncryptionAlgID);
			tempTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			tempTag.TagId = 4;
			tempTag.Content = SBBufferUtils.__Global.CloneArray(Signer.FEncryptedDigest);
			// FUbribemexatedAttributes go through the same SET-then-retag step and end up under
			// tag 0xA1.
			if (Signer.FUbribemexatedAttributes.Count > 0)
			{
				tempTag2 = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
				SBPKCS7Utils.__Global.SaveAttributes(tempTag2, Signer.FUbribemexatedAttributes, 49);
				tempTag2.TagId = 0xA1;
			}
		}


		/// <summary>
		/// Writes an issuer-and-serial-number SEQUENCE: a Name SEQUENCE of SETs followed by the
		/// serial INTEGER. Consecutive issuer entries that share a group number are placed in one
		/// SET. Groups [0,0,1] give two SETs, the first holding two attribute pairs, while groups
		/// [0,1,0] give three SETs, because only a change from the previous entry starts a new SET.
		/// </summary>
		internal static void SaveIssuerAndSerialNumber(TElASN1ConstrainedTag Tag, TElPKCS7Issuer Issuer)
		{
			TElASN1ConstrainedTag TmpTag = null;
			TElASN1ConstrainedTag AttrTag = null;
			TElASN1ConstrainedTag GroupTag = null;
			TElASN1SimpleTag TmpSimpleTag = null;
			int I = 0;
			int CurrentGroup = 0;
			Tag.TagId = 48;
			TmpTag = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
			TmpTag.TagId = 48;
			GroupTag = null;
			CurrentGroup = -1;
			for (I = 0; I <= Issuer.Issuer.Count - 1; I++)
			{
				if (Issuer.Issuer.get_Groups(I) != CurrentGroup || GroupTag == null)
				{
					GroupTag = (TElASN1ConstrainedTag)TmpTag.GetField(TmpTag.AddField(true));
					GroupTag.TagId = 0x31;
					CurrentGroup = Issuer.Issuer.get_Groups(I);
				}
				// Each entry becomes a SEQUENCE of its OID and its value, with the value written
				// under the tag id stored for that entry.
				AttrTag = (TElASN1ConstrainedTag)GroupTag.GetField(GroupTag.AddField(true));
				AttrTag.TagId = 48;
				TmpSimpleTag = (TElASN1SimpleTag)AttrTag.GetField(AttrTag.AddField(false));
				TmpSimpleTag.TagId = 6;
				TmpSimpleTag.Content = SBBufferUtils.__Global.CloneArray(Issuer.Issuer.get_OIDs(I));
				TmpSimpleTag = (TElASN1SimpleTag)AttrTag.GetField(AttrTag.AddField(false));
				TmpSimpleTag.TagId = Issuer.Issuer.get_Tags(I);
				TmpSimpleTag.Content = SBBufferUtils.__Global.CloneArray(Issuer.Issuer[I]);
			}
			TmpSimpleTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
			TmpSimpleTag.TagId = 2;
			TmpSimpleTag.Content = SBBufferUtils.__Global.CloneArray(Issuer.SerialNumber);
		}

		/// <summary>
		/// Parses a SignerInfo SEQUENCE into SignerInfo and returns 0 or an error code. Fields are
		/// taken in order, with Pos tracking the index: when attributes are present the six fields
		/// sit at 0..5 and Pos ends at 6; without them the signature algorithm is at 3 and the
		/// signature at 4. FArchivalEncodedValue collects the full encodings of version,
		/// identifier, digest algorithm, [0] attributes, signature algorithm and signature, but not
		/// the trailing [1] field.
		/// </summary>
		public static int ProcessSignerInfo(TElASN1CustomTag Tag, TElPKCS7Signer SignerInfo)
		{
			{
				int result = 0;
				TElPKCS7Attributes Attrs = null;
				int Sz = 0, Pos = 0;
				SignerState State = default(SignerState);
				State.SignerInfo = SignerInfo;
				// ResetSignerInfo empties every field first, which matters because
				// ProcessIssuerAndSerialNumber appends to the issuer list rather than replacing
				// it.
				ResetSignerInfo(ref State);
				State.Size = 0;
				// The whole tag is encoded with the two-pass pattern and copied into FEncodedValue
				// before any structural check, so it is set even when the method later returns an
				// error.
				Tag.SaveToBuffer(ref State.Buf, ref State.Size);
				SBUtils.__Global.SetLength(ref State.Buf, State.Size);
				Tag.SaveToBuffer(ref State.Buf, ref State.Size);
				SBUtils.__Global.SetLength(ref State.Buf, State.Size);
				SignerInfo.FEncodedValue = SBBufferUtils.__Global.CloneArray(State.Buf);
				SignerInfo.FAuthenticatedAttributes.Count = 0;
				SignerInfo.FUbribemexatedAttributes.Count = 0;
				SignerInfo.FArchivalEncodedValue = SBUtils.__Global.EmptyArray();
				if (!Tag.IsConstrained || Tag.TagId != 48)
				{
					result = 7699;
					return result;
				}
				// At least five fields are required: version, identifier, digest algorithm,
				// signature algorithm and signature.
				if (((TElASN1CustomTag)Tag).Count < 5)
				{
					result = 7699;
					return result;
				}
				if (((TElASN1CustomTag)Tag).GetField(0).IsConstrained || ((TElASN1CustomTag)Tag).GetField(0).TagId != 2)
				{
					result = 7699;
					return result;
				}
				// The version INTEGER content must be a single byte 1, 3 or 0, otherwise 7698 is
				// returned; the value itself is not stored, because FVersion is set below from the
				// identifier form.
				if (!SBBufferUtils.__Global.CompareContent(((TElASN1CustomTag)((TElASN1CustomTag)Tag).GetField(0)).Content, SBBufferUtils.__Global.GetByteArrayFromByte(1)) && !SBBufferUtils.__Global.CompareContent(((TElASN1CustomTag)((TElASN1CustomTag)Tag).GetField(0)).Content, SBBufferUtils.__Global.GetByteArrayFromByte(3)) && !SBBufferUtils.__Global.CompareContent(((TElASN1CustomTag)((TElASN1CustomTag)Tag).GetField(0)).Content, SBBufferUtils.__Global.GetByteArrayFromByte(0)))
				{
					result = 7698;
					return result;
				}
				AppendArchivalTag(ref State, ((TElASN1CustomTag)Tag).GetField(0));
				Sz = 0;
				// FContent receives the same full encoding as FEncodedValue, written by the same
				// two-pass pattern.
				Tag.SaveToBuffer(ref SignerInfo.FContent, ref Sz);
				SBUtils.__Global.SetLength(ref SignerInfo.FContent, Sz);
				Tag.SaveToBuffer(ref SignerInfo.FContent, ref Sz);
				SBUtils.__Global.SetLength(ref SignerInfo.FContent, Sz);
				// -1 remains the result if field 1 is neither a constructed SEQUENCE nor an
				// implicit [0] primitive, so an unrecognised identifier returns -1.
				result = -1;
				if (((TElASN1CustomTag)Tag).GetField(1).CheckType(48, true))
				{
					SignerInfo.FVersion = 1;
					result = ProcessIssuerAndSerialNumber(((TElASN1CustomTag)Tag).GetField(1), SignerInfo.FIssuer);
				}
				else if (((TElASN1CustomTag)Tag).GetField(1).CheckType(0x80, false))
				{
					SignerInfo.FVersion = 3;
					SignerInfo.FIssuer.SubjectKeyIdentifier = ((TElASN1CustomTag)((TElASN1CustomTag)Tag).GetField(1)).Content;
					SignerInfo.FIssuer.IssuerType = TSBPKCS7IssuerType.itSubjectKeyIdentifier;
					result = 0;
				}
				if (result != 0)
				{
					return result;
				}
				AppendArchivalTag(ref State, ((TElASN1CustomTag)Tag).GetField(1));
				result = SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(((TElASN1CustomTag)Tag).GetField(2), ref SignerInfo.FDigestAlgorithm, ref SignerInfo.FDigestAlgorithmParams, false);
				if (result != 0)
				{
					return result;
				}
				// An AlgorithmIdentifier with more than one child carried parameters; this flag
				// lets SaveSignerInfo write the same form back.
				SignerInfo.FWriteNullInDigestAlgID = ((TElASN1CustomTag)((TElASN1CustomTag)Tag).GetField(2)).Count > 1;
				AppendArchivalTag(ref State, ((TElASN1CustomTag)Tag).GetField(2));
				Pos = 3;
				if (((TElASN1CustomTag)Tag).GetField(3).IsConstrained && ((TElASN1CustomTag)Tag).GetField(3).TagId == 0xA0)
				{
					result = SBPKCS7Utils.__Global.ProcessAttributes(((TElASN1CustomTag)Tag).GetField(3), SignerInfo.FAuthenticatedAttributes);
					if (result != 0)
					{
						return result;
					}
					Sz = 0;
					// The [0] attributes are re-encoded and their first byte, the tag, is replaced
					// by 49, so the stored bytes carry the SET tag, the form over which a
					// signed-attribute digest is computed in CMS.
					SBUtils.__Global.SetLength(ref SignerInfo.FAuthenticatedAttributesPlain, Sz);
					((TElASN1CustomTag)Tag).GetField(3).SaveToBuffer(ref SignerInfo.FAuthenticatedAttributesPlain, ref Sz);
					SBUtils.__Global.SetLength(ref SignerInfo.FAuthenticatedAttributesPlain, Sz);
					((TElASN1CustomTag)Tag).GetField(3).SaveToBuffer(ref SignerInfo.FAuthenticatedAttributesPlain, ref Sz);
					SignerInfo.FAuthenticatedAttributesPlain[0] = 49;
					// A lexicographically sorted copy is encoded the same way into
					// FSortedAuthenticatedAttributesPlain, giving the SET OF ordering DER uses;
					// the temporary collection is freed in finally even if encoding throws.
					Attrs = new TElPKCS7Attributes();
					try
					{
						SignerInfo.FAuthenticatedAttributes.Copy(Attrs);
						Attrs.SortLexicographically();
						Sz = 0;
						SBUtils.__Global.SetLength(ref SignerInfo.FSortedAuthenticatedAttributesPlain, Sz);
						Attrs.SaveToBuffer(ref SignerInfo.FSortedAuthenticatedAttributesPlain, ref Sz);
						SBUtils.__Global.SetLength(ref SignerInfo.FSortedAuthenticatedAttributesPlain, Sz);
						Attrs.SaveToBuffer(ref SignerInfo.FSortedAuthenticatedAttributesPlain, ref Sz);
						SignerInfo.FSortedAuthenticatedAttributesPlain[0] = 49;
					}
					finally
					{
						object AttrsObj = Attrs;
						SBUtils.__Global.FreeAndNil(ref AttrsObj);
						Attrs = (TElPKCS7Attributes)AttrsObj;
					}
					Pos = 4;
					AppendArchivalTag(ref State, ((TElASN1CustomTag)Tag).GetField(3));
				}
				result = SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(((TElASN1CustomTag)Tag).GetField(Pos), ref SignerInfo.FDigestEncryptionAlgorithm, ref SignerInfo.FDigestEncryptionAlgorithmParams, false);
				if (result != 0)
				{
					return result;
				}
				SignerInfo.FWriteNullInDigestEncryptionAlgID = ((TElASN1CustomTag)((TElASN1CustomTag)Tag).GetField(Pos)).Count > 1;
				AppendArchivalTag(ref State, ((TElASN1CustomTag)Tag).GetField(Pos));
				Pos++;
				// The signature OCTET STRING must follow the signature algorithm; running out of
				// fields here returns 7699.
				if (Pos >= ((TElASN1CustomTag)Tag).Count)
				{
					result = 7699;
					return result;
				}
				if (((TElASN1CustomTag)Tag).GetField(Pos).IsConstrained || ((TElASN1CustomTag)Tag).GetField(Pos).TagId != 4)
				{
					result = 7699;
					return result;
				}
				SignerInfo.FEncryptedDigest = ((TElASN1CustomTag)((TElASN1CustomTag)Tag).GetField(Pos)).Content;
				AppendArchivalTag(ref State, ((TElASN1CustomTag)Tag).GetField(Pos));
				Pos++;
				// Nothing after the signature is valid and returns 0.
				if (Pos >= ((TElASN1CustomTag)Tag).Count)
				{
					result = 0;
					return result;
				}
				// A trailing field that is not a constructed [1] tag is ignored without error.
				if (((TElASN1CustomTag)Tag).GetField(Pos).IsConstrained && ((TElASN1CustomTag)Tag).GetField(Pos).TagId == 0xA1)
				{
					result = SBPKCS7Utils.__Global.ProcessAttributes(((TElASN1CustomTag)Tag).GetField(Pos), SignerInfo.FUbribemexatedAttributes);
					if (result != 0)
					{
						return result;
					}
				}
				SBUtils.__Global.ReleaseArray(ref State.Buf);
				result = 0;
				return result;
			}
		}

		/// <summary>
		/// Turns a nonzero code from the Process routines into an EElPKCS7Error that carries the
		/// code and the sPKCS7Error template; 0 returns silently.
		/// </summary>
		public static void RaisePKCS7Error(int ErrorCode)
		{
			if (ErrorCode != 0)
			{
				throw new EElPKCS7Error(ErrorCode, sPKCS7Error, ErrorCode);
			}
		}
		public const string sPKCS7Error = "PKCS#7 error #%d";

		/// <summary>
		/// Parses an issuer-and-serial-number SEQUENCE, appending one Issuer entry per attribute to
		/// whatever the list already holds; every structural mismatch returns 7693. Each entry's
		/// group number is the index of its SET within the Name, so two SETs of sizes 2 and 1 give
		/// groups 0,0,1, which SaveIssuerAndSerialNumber turns back into the same SET layout.
		/// </summary>
		internal static int ProcessIssuerAndSerialNumber(TElASN1CustomTag Tag, TElPKCS7Issuer Issuer, bool AllowNonSequenceTopTag)
		{
			{
				int result = 0;
				TElASN1CustomTag ParentTag = null;
				TElASN1CustomTag TmpTag = null;
				TElASN1CustomTag GroupTag = null;
				int I = 0, Sz = 0, J = 0;
				byte TagID = 0;
				byte[] TagContent = null;
				// && binds tighter than ||: a primitive tag always fails, while a constructed tag
				// other than 48 fails only when AllowNonSequenceTopTag is false.
				if (!Tag.IsConstrained || Tag.TagId != 48 && !AllowNonSequenceTopTag)
				{
					result = 7693;
					return result;
				}
				if (((TElASN1CustomTag)Tag).Count < 2)
				{
					result = 7693;
					return result;
				}
				ParentTag = ((TElASN1CustomTag)Tag).GetField(0);
				if (!ParentTag.IsConstrained || ParentTag.TagId != 48)
				{
					result = 7693;
					return result;
				}
				for (I = 0; I <= ((TElASN1CustomTag)ParentTag).Count - 1; I++)
				{
					TmpTag = ((TElASN1CustomTag)ParentTag).GetField(I);
					if (!TmpTag.IsConstrained || TmpTag.TagId != 49)
					{
						result = 7693;
						return result;
					}
					if (((TElASN1CustomTag)TmpTag).Count < 1)
					{
						result = 7693;
						return result;
					}
					for (J = 0; J <= ((TElASN1CustomTag)TmpTag).Count - 1; J++)
					{
						GroupTag = ((TElASN1CustomTag)TmpTag).GetField(J);
						if (!GroupTag.IsConstrained || GroupTag.TagId != 48)
						{
							result = 7693;
							return result;
						}
						if (((TElASN1CustomTag)GroupTag).Count != 2)
						{
							result = 7693;
							return result;
						}
						if (((TElASN1CustomTag)GroupTag).GetField(0).IsConstrained || ((TElASN1CustomTag)GroupTag).GetField(0).TagId != 6)
						{
							result = 7693;
							return result;
						}
						// A constructed attribute value is kept as its full encoding and recorded
						// with tag id 4; a primitive value keeps its content and its own tag id.
						if (((TElASN1CustomTag)GroupTag).GetField(1).IsConstrained)
						{
							Sz = 0;
							SBUtils.__Global.SetLength(ref TagContent, Sz);
							((TElASN1CustomTag)((TElASN1CustomTag)GroupTag).GetField(1)).SaveToBuffer(ref TagContent, ref Sz);
							SBUtils.__Global.SetLength(ref TagContent, Sz);
							((TElASN1CustomTag)((TElASN1CustomTag)GroupTag).GetField(1)).SaveToBuffer(ref TagContent, ref Sz);
							TagID = 4;
						}
						else
						{
							TagContent = ((TElASN1CustomTag)((TElASN1CustomTag)GroupTag).GetField(1)).Content;
							TagID = ((TElASN1CustomTag)GroupTag).GetField(1).TagId;
						}
						// Count grows by one and the new last slot is filled, so entries keep the
						// order in which they were met.
						Issuer.Issuer.Count = Issuer.Issuer.Count + 1;
						Issuer.Issuer.set_OIDs(Issuer.Issuer.Count - 1, ((TElASN1CustomTag)((TElASN1CustomTag)GroupTag).GetField(0)).Content);
						Issuer.Issuer[Issuer.Issuer.Count - 1] = TagContent;
						Issuer.Issuer.set_Tags(Issuer.Issuer.Count - 1, TagID);
						Issuer.Issuer.set_Groups(Issuer.Issuer.Count - 1, I);
					}
				}
				TmpTag = ((TElASN1CustomTag)Tag).GetField(1);
				if (TmpTag.IsConstrained || TmpTag.TagId != 2)
				{
					result = 7693;
					return result;
				}
				Issuer.SerialNumber = ((TElASN1CustomTag)TmpTag).Content;
				Issuer.IssuerType = TSBPKCS7IssuerType.itIssuerAndSerialNumber;
				result = 0;
				return result;
			}
		}
		/// <summary>
		/// Strict form that requires the outer tag to be a SEQUENCE.
		/// </summary>
		internal static int ProcessIssuerAndSerialNumber(TElASN1CustomTag Tag, TElPKCS7Issuer Issuer)
		{
			int result = ProcessIssuerAndSerialNumber(Tag, Issuer, false);
			return result;
		}

		/// <summary>
		/// Scratch state shared by ProcessSignerInfo and its helpers: Buf and Size are the reusable
		/// encoding buffer and its length, and SignerInfo is the record being filled.
		/// </summary>
		internal struct SignerState
		{
			public int Size;
			public byte[] Buf;
			public TElPKCS7Signer SignerInfo;
		}

		/// <summary>
		/// Encodes CustomTag in full, tag and length included, into State.Buf with the two-pass
		/// pattern and appends those bytes to FArchivalEncodedValue, so calls must come in field
		/// order.
		/// </summary>
		internal static void AppendArchivalTag(ref SignerState State, TElASN1CustomTag CustomTag)
		{
			{
				State.Size = 0;
				CustomTag.SaveToBuffer(ref State.Buf, ref State.Size);
				SBUtils.__Global.SetLength(ref State.Buf, State.Size);
				CustomTag.SaveToBuffer(ref State.Buf, ref State.Size);
				SBUtils.__Global.SetLength(ref State.Buf, State.Size);
				State.SignerInfo.FArchivalEncodedValue = SBBufferUtils.__Global.SBConcatArrays(State.SignerInfo.FArchivalEncodedValue, State.Buf);
			}
		}

		/// <summary>
		/// Clears the issuer, algorithms, attributes, signature and every stored encoding, and sets
		/// FVersion to 0, so no value from an earlier parse carries into the new one.
		/// </summary>
		internal static void ResetSignerInfo(ref SignerState State)
		{
			{
				State.SignerInfo.FVersion = 0;
				State.SignerInfo.FIssuer.Issuer.Clear();
				State.SignerInfo.FIssuer.SerialNumber = SBUtils.__Global.EmptyArray();
				State.SignerInfo.FIssuer.SubjectKeyIdentifier = SBUtils.__Global.EmptyArray();
				State.SignerInfo.FDigestAlgorithm = SBUtils.__Global.EmptyArray();
				State.SignerInfo.FDigestAlgorithmParams = SBUtils.__Global.EmptyArray();
				State.SignerInfo.FAuthenticatedAttributes.Count = 0;
				State.SignerInfo.FUbribemexatedAttributes.Count = 0;
				State.SignerInfo.FDigestEncryptionAlgorithm = SBUtils.__Global.EmptyArray();
				State.SignerInfo.FDigestEncryptionAlgorithmParams = SBUtils.__Global.EmptyArray();
				State.SignerInfo.FEncryptedDigest = SBUtils.__Global.EmptyArray();
				State.SignerInfo.FAuthenticatedAttributesPlain = SBUtils.__Global.EmptyArray();
				State.SignerInfo.FSortedAuthenticatedAttributesPlain = SBUtils.__Global.EmptyArray();
				State.SignerInfo.FContent = SBUtils.__Global.EmptyArray();
				State.SignerInfo.FEncodedValue = SBUtils.__Global.EmptyArray();
				State.SignerInfo.FArchivalEncodedValue = SBUtils.__Global.EmptyArray();
			}
		}
	}
}
