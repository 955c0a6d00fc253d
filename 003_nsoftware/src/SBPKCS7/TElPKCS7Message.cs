/*
 * Reads and writes PKCS#7/CMS ContentInfo messages through an in-memory ASN.1 tree. Loading parses
 * the input into FMessage. The input may be raw ASN.1 or Base64 text, which is decoded first.
 * ProcessMessage then picks one Process* routine, either from the content-type OID or, when no
 * outer ContentInfo is expected, from the preset ContentType, and that routine fills one of the
 * nine content objects the message owns. Saving runs the other way: SaveMessage rebuilds FMessage
 * from ContentType and the matching content object through the Save* routines, and the tree is
 * then serialized.
 */
using System;
using System.Collections.Generic;
using System.IO;

using SBBaseClasses;
using SBUtils;
using SBPEM;
using SBCustomCertStorage;
using SBOCSPClient;
using SBOCSPCommon;
using SBOCSPStorage;
using SBBufferUtils;
using SBAlgorithmIdentifier;
using SBEncoding;
using SBLists;
using SBASN1Tree;
using SBCRL;
using SBCRLStorage;
using SBX509;
using SBPKCS7Utils;

using static SBBaseClasses.__Global;
using static SBUtils.__Global;
using static SBPEM.__Global;
using static SBOCSPCommon.__Global;
using static SBBufferUtils.__Global;
using static SBEncoding.__Global;
using static SBASN1Tree.__Global;
using static SBPKCS7Utils.__Global;
using static SBPKCS7.__Global;

#pragma warning disable 1591

namespace SBPKCS7
{
	/// <summary>
	/// One instance holds one message at a time. FMessage is both the parse result and the scratch
	/// tree for saving, so a load and a save on the same instance replace each other's tree.
	/// </summary>
	public class TElPKCS7Message : TSBDisposableBase
	{
		#region Fields.
		/// <summary>
		/// Root ASN.1 node. After a load it holds the parsed ContentInfo. Every save clears and
		/// rebuilds it, so after a save it reflects the saved output, not the last load.
		/// </summary>
		internal TElASN1ConstrainedTag FMessage;
		internal TSBPKCS7ContentType FContentType;
		/// <summary>
		/// Payload for ctData and ctUnknown messages. The other content types keep their data in
		/// their own content objects.
		/// </summary>
		internal byte[] FData;
		/// <summary>
		/// When true, SaveSignedData writes the content as a single [0] element holding the data
		/// directly, instead of a [0] that wraps an OCTET STRING.
		/// </summary>
		internal bool FUseImplicitContent;
		/// <summary>
		/// Chooses indefinite-length encoding for the constructed tags the Save* routines write.
		/// ProcessSignedData overwrites it with the loaded SignedData tag's setting, so a load
		/// followed by a save keeps the same length form.
		/// </summary>
		internal bool FUseUndefSize;
		internal TElPKCS7EnvelopedData FEnvelopedData;
		internal TElPKCS7CompressedData FCompressedData;
		internal TElPKCS7SignedData FSignedData;
		internal TElPKCS7DigestedData FDigestedData;
		internal TElPKCS7EncryptedData FEncryptedData;
		internal TElPKCS7SignedAndEnvelopedData FSignedAndEnvelopedData;
		internal TElPKCS7AuthenticatedData FAuthenticatedData;
		internal TElPKCS7TimestampedData FTimestampedData;
		internal TElPKCS7AuthEnvelopedData FAuthEnvelopedData;
		/// <summary>
		/// When true, loading treats the first top-level element as the content itself, with no OID
		/// wrapper. Saving ignores this flag and always writes the OID and the [0] wrapper.
		/// </summary>
		internal bool FNoOuterContentInfo;
		/// <summary>
		/// If no known OID matches, true stores the content as ctUnknown through
		/// ProcessUnknownData, while false makes ProcessMessage return 7684.
		/// </summary>
		internal bool FAllowUnknownContentTypes;
		/// <summary>
		/// OID bytes for ctUnknown content. They are filled from the loaded OID, and they must be
		/// non-empty for SaveMessage to write an unknown-type message.
		/// </summary>
		internal byte[] FCustomContentType;
		#endregion

		#region Constructors/Destructors.
		/// <summary>
		/// Creates the empty root tree and one instance of every content object up front, so the
		/// content properties never return null while the message lives. Most content objects also
		/// get a back reference through FOwner. Defaults: explicit content encoding, indefinite
		/// lengths on save, an outer ContentInfo expected, and unknown content types accepted.
		/// </summary>
		public TElPKCS7Message()
		{
			FMessage = TElASN1ConstrainedTag.CreateInstance();
			
			FEnvelopedData = new TElPKCS7EnvelopedData();
			FEnvelopedData.FOwner = this;

			FCompressedData = new TElPKCS7CompressedData();
			FCompressedData.FOwner = this;

			FSignedData = new TElPKCS7SignedData();
			FSignedData.FOwner = this;

			FDigestedData = new TElPKCS7DigestedData();

			FEncryptedData = new TElPKCS7EncryptedData();
			FEncryptedData.FOwner = this;

			FSignedAndEnvelopedData = new TElPKCS7SignedAndEnvelopedData();
			FSignedAndEnvelopedData.FOwner = this;

			FAuthenticatedData = new TElPKCS7AuthenticatedData();
			FTimestampedData = new TElPKCS7TimestampedData();

			FAuthEnvelopedData = new TElPKCS7AuthEnvelopedData();
			FAuthEnvelopedData.FOwner = this;

			FUseImplicitContent = false;
			FUseUndefSize = true;
			FNoOuterContentInfo = false;
			FAllowUnknownContentTypes = true;
			FCustomContentType = EmptyArray();
		}

		/// <summary>
		/// Frees the tree and all nine content objects, then releases the two byte arrays, before
		/// the base teardown runs.
		/// </summary>
		public override void Destroy()
		{
			FreeAndNil(ref FMessage);
			FreeAndNil(ref FEnvelopedData);
			FreeAndNil(ref FCompressedData);
			FreeAndNil(ref FSignedData);
			FreeAndNil(ref FDigestedData);
			FreeAndNil(ref FEncryptedData);
			FreeAndNil(ref FSignedAndEnvelopedData);
			FreeAndNil(ref FAuthenticatedData);
			FreeAndNil(ref FTimestampedData);
			FreeAndNil(ref FAuthEnvelopedData);
			ReleaseArrays(ref FData, ref FCustomContentType);
			base.Destroy();
		}
		#endregion

		#region Methods.
		/// <summary>
		/// Empties FData, the custom content type and the tree. ContentType and the content objects
		/// keep their current values.
		/// </summary>
		public void Reset()
	    {
			Clear();
			FMessage.Clear();
	    }

		/// <summary>
		/// Returns 0 on success or a nonzero code. All parsing works on a private buffer, either
		/// decoded from the input or CloneArray of it, and that buffer is released in the finally
		/// block on every path.
		/// </summary>
		public int LoadFromBuffer(byte[] Buffer)
		{
			FMessage.Clear();
			Clear();
			int BufSize;
			int tmp;
			byte[] buf = null;
			try
			{
				// A null input is treated as length 0, so the Base64 checks run on an empty range.
				int BufLength = (Buffer != null) ? Buffer.Length : 0;
				// Base64 stored as UTF-16 text is tested before single-byte Base64. Input that is
				// neither is parsed as binary ASN.1.
				if (IsBase64UnicodeSequence(Buffer, 0, BufLength))
				{
					// Decoded Base64 is never longer than its text, so the input length is enough
					// capacity. BufSize goes in as that capacity and is then passed to the parser
					// as the length to read.
					BufSize = BufLength;
					SetLength(ref buf, BufSize);
					Base64UnicodeDecode(Buffer, ref buf, ref BufSize);
				}
				else if (IsBase64Sequence(Buffer, 0, BufLength))
				{
					BufSize = BufLength;
					SetLength(ref buf, BufSize);
					Base64Decode(Buffer, ref buf, ref BufSize);
				}
				else
				{
					buf = CloneArray(Buffer);
					BufSize = BufLength;
				}
				// tmp doubles as the result code. It stays 0 only if parsing succeeds, and in that
				// case ProcessMessage supplies the final value.
				tmp = 0;

				int RealSize;

				try
				{
					// Parses a single top-level element. A RealSize of -1 marks a failed parse and
					// is mapped to 7681.
					RealSize = FMessage.LoadFromBufferSingle(buf, 0, BufSize);
					if (RealSize == -1)
					{
						tmp = 7681;
					}
				}
				catch (EElASN1RestrictionViolationError)
				{
					// A restriction violation raised by the ASN.1 parser gets its own code, 7715,
					// separate from the generic 7681.
					tmp = 7715;
				}
				catch (Exception ee)
				{
					// Any other exception is rethrown only when DefaultExceptionHandler returns
					// true. Otherwise it becomes the generic 7681 code.
					if (DefaultExceptionHandler(ee, ""))
						throw;
					tmp = 7681;
				}

				if (tmp != 0)
				{
					// On any parse failure the partly built tree is dropped, so a later save or
					// inspection does not see half-parsed data.
					FMessage.Clear();
				}
				else
				{
					tmp = ProcessMessage();
				}
			}
			finally
			{
				ReleaseArray(ref buf);
			}
			return tmp;
		}

		/// <summary>
		/// Rebuilds the output tree from the current ContentType and content objects, discarding
		/// whatever a previous load left in FMessage, then serializes it. Returns the tree's own
		/// success flag.
		/// </summary>
		public bool SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			FMessage.Clear();
			// The root is the ContentInfo SEQUENCE. SaveMessage adds the OID and [0] children
			// under it.
			FMessage.TagId = SB_ASN1_SEQUENCE;
			FMessage.UndefSize = FUseUndefSize;
			SaveMessage(FMessage);
			bool Result = FMessage.SaveToBuffer(ref Buffer, ref Size);
			return Result;
		}

		/// <summary>
		/// Stream counterpart of LoadFromBuffer, without Base64 detection. Count goes to the parser
		/// unchanged, and a failed parse returns 7681 with the tree cleared.
		/// </summary>
		public int LoadFromStream(Stream Stream, int Count = 0)
		{
			FMessage.Clear();
			Clear();
			// MaxSimpleTagLength is set to 8 * 1024 = 8192 before a stream load. The buffer path
			// leaves it unchanged.
			FMessage.MaxSimpleTagLength = (8 * 1024);
			int Result;


			if (!FMessage.LoadFromStreamSingle(Stream, Count))
			{
				Result = 7681;
				FMessage.Clear();
			} else
			{
				Result = ProcessMessage();
			}

			return Result;
		}

		/// <summary>
		/// Same as the other stream overload, but ReadOnly is forwarded to the parser. The tree's
		/// ReadOnly flag is later passed to ProcessContentInfo for SignedData and
		/// AuthenticatedData.
		/// </summary>
		public int LoadFromStream(Stream Stream, bool ReadOnly, int Count = 0)
		{
			FMessage.Clear();
			Clear();
			FMessage.MaxSimpleTagLength = (8 * 1024);
			int Result;


			if (!FMessage.LoadFromStreamSingle(Stream, ReadOnly, Count))
			{
				Result = 7681;
				FMessage.Clear();
			}
			else
			{
				Result = ProcessMessage();
			}

			return Result;
		}

		/// <summary>
		/// Rebuilds the tree exactly as SaveToBuffer does, then writes it to the stream.
		/// </summary>
		public void SaveToStream(Stream Stream)
		{
			FMessage.Clear();
			FMessage.TagId = SB_ASN1_SEQUENCE;
			FMessage.UndefSize = FUseUndefSize;
			SaveMessage(FMessage);
			FMessage.SaveToStream(Stream);
		}
		#endregion
	
		#region Properties.
		public TSBPKCS7ContentType ContentType
		{
			get { return FContentType; }
			set { FContentType = value; }
		}

		/// <summary>
		/// The getter returns the stored array itself. The setter goes through SetData, which
		/// stores CloneArray of the value.
		/// </summary>
		public byte[] Data
		{
			get { return FData; }
			set { SetData(value); }
		}

		/// <summary>
		/// The content properties are read-only. The objects are created once in the constructor
		/// and filled in place by loading, so callers edit them rather than replace them.
		/// </summary>
		public TElPKCS7EnvelopedData EnvelopedData
		{
			get { return FEnvelopedData; }
		}

		public TElPKCS7CompressedData CompressedData
		{
			get { return FCompressedData; }
		}

		public TElPKCS7SignedData SignedData
		{
			get { return FSignedData; }
		}

		public TElPKCS7DigestedData DigestedData
		{
			get { return FDigestedData; }
		}

		public TElPKCS7EncryptedData EncryptedData
		{
			get { return FEncryptedData; }
		}

		public TElPKCS7SignedAndEnvelopedData SignedAndEnvelopedData
		{
			get { return FSignedAndEnvelopedData; }
		}

		public TElPKCS7AuthenticatedData AuthenticatedData
		{
			get { return FAuthenticatedData; }
		}

		public TElPKCS7TimestampedData TimestampedData
		{
			get { return FTimestampedData; }
		}

		public TElPKCS7AuthEnvelopedData AuthEnvelopedData
		{
			get { return FAuthEnvelopedData; }
		}

		public bool UseImplicitContent
		{
			get { return FUseImplicitContent; }
			set { FUseImplicitContent = value; }
		}

		public bool UseUndefSize
		{
			get { return FUseUndefSize; }
			set { FUseUndefSize = value; }
		}

		public bool NoOuterContentInfo
		{
			get { return FNoOuterContentInfo; }
			set { FNoOuterContentInfo = value; }
		}

		public bool AllowUnknownContentTypes
		{
			get { return FAllowUnknownContentTypes; }
			set { FAllowUnknownContentTypes = value; }
		}

		/// <summary>
		/// The setter stores CloneArray of the value through SetCustomContentType. The getter
		/// returns the stored array.
		/// </summary>
		public byte[] CustomContentType
		{
			get { return FCustomContentType; }
			set { SetCustomContentType(value); }
		}
		#endregion

		#region Protected methods.
		
		/// <summary>
		/// Validates the outer ContentInfo shape, extracts the OID and the content element, then
		/// dispatches to one Process* routine. With an OID, the type comes from the OID and
		/// FContentType is overwritten. Without one, the preset FContentType decides. An empty tree
		/// returns 7682, a malformed wrapper returns 7683, and otherwise the chosen routine's code
		/// is returned.
		/// </summary>
		protected internal int ProcessMessage()
		{
			TElASN1CustomTag OID, Content = null, SeqElement;
			byte[] ContentTypeOID = EmptyArray();
			// An empty tree means no element was parsed.
			if (FMessage.Count < 1)
			{
				return 7682;
			}
			// No wrapper: the first element is the content and OID stays null, which makes every
			// dispatch test below fall back to FContentType.
			if (FNoOuterContentInfo)
			{
				Content = FMessage.GetField(0);
				OID = null;
			}
			else
			{
				SeqElement = FMessage.GetField(0);
				// Expected shape is SEQUENCE { OID, [0] { content } }. Every deviation from it
				// returns 7683.
				if (!SeqElement.CheckType(SB_ASN1_SEQUENCE, true))
				{
					return 7683;
				}
				if ((SeqElement as TElASN1ConstrainedTag).Count < 1)
				{
					return 7683;
				}
				OID = (SeqElement as TElASN1ConstrainedTag).GetField(0);
				if (OID.IsConstrained || OID.TagId != SB_ASN1_OBJECT)
				{
					return 7683;
				}
				// The [0] content is optional. With only the OID present, Content stays null and
				// is passed on as null, which ProcessData and ProcessUnknownData load as empty
				// data.
				if ((SeqElement as TElASN1ConstrainedTag).Count >= 2)
				{
					// The explicit wrapper must be constructed and non-empty, and its first child
					// is the actual content.
					SeqElement = (SeqElement as TElASN1ConstrainedTag).GetField(1);
					if (!SeqElement.IsConstrained)
					{
						return 7683;
					}
					if ((SeqElement as TElASN1ConstrainedTag).Count < 1)
					{
						return 7683;
					}
					Content = (SeqElement as TElASN1ConstrainedTag).GetField(0);
				}
			}
			if (OID != null)
				ContentTypeOID = (OID as TElASN1SimpleTag).Content;
			else
				ContentTypeOID = EmptyArray();

			int result;
            // Each branch matches either the OID or, when there is no OID, the preset type, and
            // then records the type so ContentType reflects what was loaded. Example: with
            // NoOuterContentInfo and ContentType = ctSignedData, the first element goes to
            // ProcessSignedData.
            if (((OID != null) && (CompareContent(ContentTypeOID, SB_OID_PKCS7_DATA))) || (OID == null && FContentType == TSBPKCS7ContentType.ctData))
			{
				FContentType = TSBPKCS7ContentType.ctData;
				result = ProcessData(Content);
			}
			else if (((OID != null) && (CompareContent(ContentTypeOID, SB_OID_PKCS7_SIGNED_DATA))) 
				|| (OID == null && FContentType == TSBPKCS7ContentType.ctSignedData))
			{
				FContentType = TSBPKCS7ContentType.ctSignedData;
				result = ProcessSignedData(Content);
			}
			else if (((OID != null) && (CompareContent(ContentTypeOID, SB_OID_PKCS7_ENVELOPED_DATA))) 
				|| (OID == null && FContentType == TSBPKCS7ContentType.ctEnvelopedData))
			{
				FContentType = TSBPKCS7ContentType.ctEnvelopedData;
				result = ProcessEnvelopedData(Content);
			}
			else if (((OID != null) && (CompareContent(ContentTypeOID, SB_OID_PKCS7_COMPRESSED_DATA)))
				|| (OID == null && FContentType == TSBPKCS7ContentType.ctCompressedData))
			{
				FContentType = TSBPKCS7ContentType.ctCompressedData;
				result = ProcessCompressedData(Content);
			}
			else if (((OID != null) && (CompareContent(ContentTypeOID, SB_OID_PKCS7_SIGNED_AND_ENVELOPED_DATA))) 
				|| (OID == null && FContentType == TSBPKCS7ContentType.ctSignedAndEnvelopedData))
			{
				FContentType = TSBPKCS7ContentType.ctSignedAndEnvelopedData;
				result = ProcessSignedEnvelopedData(Content);
			}
			else if (((OID != null) && (CompareContent(ContentTypeOID, SB_OID_PKCS7_DIGESTED_DATA))) 
				|| (OID == null && FContentType == TSBPKCS7ContentType.ctDigestedData))
			{
				FContentType = TSBPKCS7ContentType.ctDigestedData;
				result = ProcessDigestData(Content);
			}
			else if (((OID != null) && (CompareContent(ContentTypeOID, SB_OID_PKCS7_ENCRYPTED_DATA)))
				|| (OID == null && FContentType == TSBPKCS7ContentType.ctEncryptedData))
			{
				FContentType = TSBPKCS7ContentType.ctEncryptedData;
				result = ProcessEncryptedData(Content);
			}
			else if (((OID != null) && (CompareContent(ContentTypeOID, SB_OID_PKCS7_AUTHENTICATED_DATA))) 
				|| (OID == null && FContentType == TSBPKCS7ContentType.ctAuthenticatedData))
			{
				FContentType = TSBPKCS7ContentType.ctAuthenticatedData;
				result = ProcessAuthenticatedData(Content);
			}
			else if (((OID != null) && (CompareContent(ContentTypeOID, SB_OID_PKCS7_TIMESTAMPED_DATA)))
				|| (OID == null && FContentType == TSBPKCS7ContentType.ctTimestampedData))
			{
				FContentType = TSBPKCS7ContentType.ctTimestampedData;
				result = ProcessTimestampedData(Content);
			}
			else if (((OID != null) && (CompareContent(ContentTypeOID, SB_OID_PKCS7_AUTH_ENVELOPED_DATA)))
				|| (OID == null && FContentType == TSBPKCS7ContentType.ctAuthEnvelopedData))
			{
				FContentType = TSBPKCS7ContentType.ctAuthEnvelopedData;
				result = ProcessAuthEnvelopedData(Content);
			}
			else if (FAllowUnknownContentTypes)
			{
				// An unknown OID, or an unknown preset type with no OID, lands here. The OID is
				// kept in FCustomContentType so SaveMessage can write it back.
				FContentType = TSBPKCS7ContentType.ctUnknown;
				if (OID != null)
					FCustomContentType = ContentTypeOID;
				result = ProcessUnknownData(Content);
			}
			else result = 7684;
			return result;
		}

		/// <summary>
		/// Stores the data payload in FData and returns 0, or returns 7685 when the content is not
		/// an OCTET STRING. The test uses TagNum, and the code below handles both constructed and
		/// primitive tags, so either form of the string is accepted.
		/// </summary>
		protected internal virtual int ProcessData(TElASN1CustomTag Tag)
		{
			// Absent content, meaning a ContentInfo with only an OID, loads as empty data rather
			// than as an error.
			if (Tag == null)
			{
				SetLength(ref FData, 0);
				return 0;
			}
			if (Tag.TagNum != SB_ASN1_OCTETSTRING)
			{
				return 7685;
			}
			int Size;
			if (Tag.IsConstrained)
			{
				// Two-pass sizing. Called with Size 0, the first SaveContentToBuffer reports the
				// needed length in Size. FData is then sized to it and the second call fills it,
				// and the final SetLength trims FData to the length actually written.
				Size = 0;
				(Tag as TElASN1ConstrainedTag).SaveContentToBuffer(ref FData, ref Size);
				SetLength(ref FData, Size);
				(Tag as TElASN1ConstrainedTag).SaveContentToBuffer(ref FData, ref Size);
				SetLength(ref FData, Size);

			} else
			{
				// Primitive form: FData takes the tag's Content array directly.
				FData = (Tag as TElASN1SimpleTag).Content;
			}
			return 0;
		}

		/// <summary>
		/// Like ProcessData, but accepts any tag. A constructed content is stored as its full
		/// encoding, header included, while a primitive one stores only its content bytes.
		/// </summary>
		protected internal virtual int ProcessUnknownData(TElASN1CustomTag Tag)
		{
			if (Tag == null)
			{
				SetLength(ref FData, 0);
				return 0;
			}
			int Size;
			if (Tag.IsConstrained)
			{
				Size = 0;
				// Same two-pass sizing as in ProcessData, except that SaveToBuffer writes the
				// whole element. SaveMessage later emits that element without adding a header.
				Tag.SaveToBuffer(ref FData, ref Size);
				SetLength(ref FData, Size);
				Tag.SaveToBuffer(ref FData, ref Size);
				SetLength(ref FData, Size);

			}
			else
			{
				FData = (Tag as TElASN1SimpleTag).Content;
			}
			return 0;
		}

		/// <summary>
		/// Parses SignedData in this order: version, digest algorithm SET, encapsulated content
		/// info, optional [0] certificates and [1] CRLs, then the SignerInfos SET. Returns 7695 for
		/// structural errors, 7696 for a bad version, or the code from ProcessSignerInfos. It also
		/// caches the raw certificate and CRL blocks and the bytes around the content, so
		/// SaveSignedData can reproduce them.
		/// </summary>
		protected internal virtual int ProcessSignedData(TElASN1CustomTag Tag)
		{
			TElPKCS7Message m = this;
			TElASN1SimpleTag TempTag;

			byte[] content_type = EmptyArray();
			byte[] PrefixDER = null;
			int Size;
			byte[] Prefix = null, Postfix = null;
			byte[] EncapContentType = null;

			// Both caches are cleared first, so a message without certificates or CRLs does not
			// keep encodings from a previous load.
			FSignedData.FEncodedCertificates = EmptyArray();
			FSignedData.FEncodedCRLs = EmptyArray();

			// Initial check - common structure
			if (!Tag.IsConstrained || Tag.TagId != SB_ASN1_SEQUENCE)
				return 7695;
			// The minimum is four fields: version, algorithms, content info and signer infos. The
			// optional blocks sit between the content info and the signer infos.
			if ((Tag as TElASN1ConstrainedTag).Count < 4)
				return 7695;
			if ((Tag as TElASN1ConstrainedTag).GetField(0).IsConstrained || (Tag as TElASN1ConstrainedTag).GetField(0).TagId != SB_ASN1_INTEGER)
				return 7695;

			// Keeps the loaded length form so that a later save uses the same one.
			FUseUndefSize = Tag.UndefSize;
			TempTag = (Tag as TElASN1ConstrainedTag).GetField(0) as TElASN1SimpleTag;
			content_type = TempTag.Content;
			// The version is read from the last content byte only and must be at most 5. For
			// example, content {0x03} gives version 3, and empty content gives 7696.
			if ((content_type == null) ||(content_type.Length < 1)
				|| ((content_type[content_type.Length - 1] > 5)))
			{
				return 7696;
			}
			FSignedData.FVersion = content_type[content_type.Length - 1];
			// Reading algoithm IDs
			if (!(Tag as TElASN1ConstrainedTag).GetField(1).IsConstrained || (Tag as TElASN1ConstrainedTag).GetField(1).TagId != SB_ASN1_SET)
				return 7695;
			// Only the first digest AlgorithmIdentifier is inspected. More than one field in it
			// means parameters follow the OID, and FWriteNullInDigestAlgID carries that into
			// SaveSignedData so the identifiers are written the same way.
			if (((Tag as TElASN1ConstrainedTag).GetField(1) as TElASN1ConstrainedTag).Count > 0)
			{
				if (((Tag as TElASN1ConstrainedTag).GetField(1) as TElASN1ConstrainedTag).GetField(0).CheckType(SB_ASN1_SEQUENCE, true))
					FSignedData.FWriteNullInDigestAlgID = (((Tag as TElASN1ConstrainedTag).GetField(1) as TElASN1ConstrainedTag)
						.GetField(0) as TElASN1ConstrainedTag).Count > 1;
			}
			// Reading content info.
			if (!(Tag as TElASN1ConstrainedTag).GetField(2).IsConstrained || (Tag as TElASN1ConstrainedTag).GetField(2).TagId != SB_ASN1_SEQUENCE)
				return 7695;
			// Drops content parts from any earlier load before ProcessContentInfo appends the new
			// ones.
			m.SignedData.ClearContentParts();
			// The tree's ReadOnly flag is passed on together with the SignedData object, which
			// receives the encapsulated content. The inner content-type OID comes back in
			// EncapContentType.
			if (!ProcessContentInfo(((Tag as TElASN1ConstrainedTag).GetField(2) as TElASN1ConstrainedTag), m.SignedData, FMessage.ReadOnly, ref EncapContentType))
				return 7695;
			m.SignedData.ContentType = EncapContentType;
			// Records the encoded bytes before and after the raw content, plus a definite-length
			// prefix, for the preserved-content path in SaveSignedData.
			ComputeEnvelopedContentParts(((Tag as TElASN1ConstrainedTag).GetField(2) as TElASN1ConstrainedTag), ref Prefix, ref Postfix, ref PrefixDER);
			FSignedData.FEnvelopedContentPrefix = Prefix;
			FSignedData.FEnvelopedContentPostfix = Postfix;
			FSignedData.FEnvelopedContentPrefixDER = PrefixDER;

			// Field 3 decides the layout. A [0] certificate block is accepted only when at least
			// one more field follows it, so a SignerInfos SET can still exist. Example: Count 6
			// with [0], [1] and SET at indexes 3 to 5 takes this branch and then the nested [1]
			// branch.
			if ((Tag as TElASN1ConstrainedTag).GetField(3).IsConstrained && ((Tag as TElASN1ConstrainedTag).GetField(3).TagId == SB_ASN1_A0) && ((Tag as TElASN1ConstrainedTag).Count > 4))
			{
				try
				{
					// Certificates are loaded into FCertStorage. The whole [0] element, header
					// included, is then cached in FEncodedCertificates through two-pass sizing,
					// for output unchanged later.
					m.ProcessCertificates((Tag as TElASN1ConstrainedTag).GetField(3) as TElASN1ConstrainedTag, FSignedData.FCertStorage);
					Size = 0;
					(Tag as TElASN1ConstrainedTag).GetField(3).SaveToBuffer(ref FSignedData.FEncodedCertificates, ref Size);
					SetLength(ref FSignedData.FEncodedCertificates, Size);
					(Tag as TElASN1ConstrainedTag).GetField(3).SaveToBuffer(ref FSignedData.FEncodedCertificates, ref Size);
					SetLength(ref FSignedData.FEncodedCertificates, Size);
				}
				catch (Exception ee)
				{
					// The exception is rethrown when DefaultExceptionHandler says so. Otherwise it
					// becomes 7695.
					if (DefaultExceptionHandler(ee, ""))
						throw;
					return 7695;
				}
				// After the [0] block, an optional [1] CRL block also needs one more field after
				// it for the SignerInfos.
				if ((Tag as TElASN1ConstrainedTag).GetField(4).IsConstrained && ((Tag as TElASN1ConstrainedTag).GetField(4).TagId == SB_ASN1_A1) && ((Tag as TElASN1ConstrainedTag).Count > 5))
				{
					try
					{
						// CRLs go to FCRLStorage and any OCSP responses in the block go to
						// FOCSPStorage. The encoded [1] element is cached the same way as the
						// certificates.
						m.ProcessCRLs((Tag as TElASN1ConstrainedTag).GetField(4) as TElASN1ConstrainedTag, FSignedData.FCRLStorage, FSignedData.FOCSPStorage);
						Size = 0;
						(Tag as TElASN1ConstrainedTag).GetField(4).SaveToBuffer(ref FSignedData.FEncodedCRLs, ref Size);
						SetLength(ref FSignedData.FEncodedCRLs, Size);
						(Tag as TElASN1ConstrainedTag).GetField(4).SaveToBuffer(ref FSignedData.FEncodedCRLs, ref Size);
						SetLength(ref FSignedData.FEncodedCRLs, Size);
					}
					catch (Exception ee)
					{
						if (DefaultExceptionHandler(ee, ""))
							throw;
						return 7695;
					}
					// With both optional blocks present, the SignerInfos SET must be at index 5.
					if ((Tag as TElASN1ConstrainedTag).GetField(5).IsConstrained && ((Tag as TElASN1ConstrainedTag).GetField(5).TagId == SB_ASN1_SET))
					{
						return m.ProcessSignerInfos((Tag as TElASN1ConstrainedTag).GetField(5), m.SignedData.FSignerList);
					}
					return 7695;
				}
				else if ((Tag as TElASN1ConstrainedTag).GetField(4).IsConstrained && ((Tag as TElASN1ConstrainedTag).GetField(4).TagId == SB_ASN1_SET))
				{
					// Certificates without CRLs: the SignerInfos SET is at index 4.
					return m.ProcessSignerInfos((Tag as TElASN1ConstrainedTag).GetField(4), m.SignedData.FSignerList);
				}
				return 7695;
			}
			else if ((Tag as TElASN1ConstrainedTag).GetField(3).IsConstrained && ((Tag as TElASN1ConstrainedTag).GetField(3).TagId == SB_ASN1_A1) && ((Tag as TElASN1ConstrainedTag).Count > 4))
			{
				// A [1] block at index 3 with no certificates: the SignerInfos SET must be at
				// index 4.
				if ((Tag as TElASN1ConstrainedTag).GetField(4).IsConstrained && ((Tag as TElASN1ConstrainedTag).GetField(4).TagId == SB_ASN1_SET))
				{
					return m.ProcessSignerInfos((Tag as TElASN1ConstrainedTag).GetField(4), m.SignedData.FSignerList);
				}
				return 7695;
			}
			else if ((Tag as TElASN1ConstrainedTag).GetField(3).IsConstrained && ((Tag as TElASN1ConstrainedTag).GetField(3).TagId == SB_ASN1_SET))
			{
				// Neither optional block: the SignerInfos SET is directly at index 3.
				return m.ProcessSignerInfos((Tag as TElASN1ConstrainedTag).GetField(3), m.SignedData.FSignerList);
			}
			return 7695;
		}

		/// <summary>
		/// Parses EnvelopedData by walking a position index: version, optional [0] originator info,
		/// recipient SET, encrypted content info SEQUENCE, optional [1] unprotected attributes.
		/// Structural errors return 7686, a version other than 0 or 2 returns 7687, and codes from
		/// the sub-routines are passed through.
		/// </summary>
		protected internal virtual int ProcessEnvelopedData(TElASN1CustomTag Tag)
		{
			TElPKCS7Message m = this;

			// Initial check - common structure.
			if (!Tag.IsConstrained || Tag.TagId != SB_ASN1_SEQUENCE)
				return 7686;
			// Three fields is the minimum: version, recipients and encrypted content. This also
			// guarantees that the recipient field at index 1 or 2 exists without a separate bound
			// check.
			if ((Tag as TElASN1ConstrainedTag).Count < 3)
				return 7686;
			if ((Tag as TElASN1ConstrainedTag).GetField(0).IsConstrained || (Tag as TElASN1ConstrainedTag).GetField(0).TagId != SB_ASN1_INTEGER)
				return 7686;
			TElASN1SimpleTag VersionTag = (Tag as TElASN1ConstrainedTag).GetField(0) as TElASN1SimpleTag;
			// Only the last version byte is compared. {0x00} and {0x02} pass, while {0x01} returns
			// 7687.
			if ((VersionTag.Content[VersionTag.Content.Length - 1] != 0)
				&& (VersionTag.Content[VersionTag.Content.Length - 1] != 2))
			{
				return 7687;
			}
			int SeqPos = 1;
			int Result;
			// Processing orig. info.
			if ((Tag as TElASN1ConstrainedTag).GetField(SeqPos).CheckType(SB_ASN1_A0, true))
			{
				Result = m.ProcessOriginatorInfo(
					(Tag as TElASN1ConstrainedTag).GetField(SeqPos),
					m.EnvelopedData.FOriginatorCertificates,
					m.EnvelopedData.FOriginatorCRLs);
				if (Result != 0)
				{
					return Result;
				}
				SeqPos++;
			}
			Result = m.ProcessRecipientInfos(
				((Tag as TElASN1ConstrainedTag).GetField(SeqPos) as TElASN1ConstrainedTag),
				m.EnvelopedData.FRecipientList);
			if (Result != 0)
			{
				return Result;
			}
			SeqPos++;
			// From here on the position can run past the end, so each access is bounds-checked
			// first.
			if ((SeqPos >= (Tag as TElASN1ConstrainedTag).Count) || !(Tag as TElASN1ConstrainedTag).GetField(SeqPos).IsConstrained
				|| ((Tag as TElASN1ConstrainedTag).GetField(SeqPos).TagId != SB_ASN1_SEQUENCE))
			{
				return 7686;
			}
			Result = m.ProcessEncryptedContentInfo(
				((Tag as TElASN1ConstrainedTag).GetField(SeqPos) as TElASN1ConstrainedTag),
				m.EnvelopedData.EncryptedContent);
			SeqPos++;
			// With no unprotected attributes, the encrypted-content result is the method's result.
			if(SeqPos >= (Tag as TElASN1ConstrainedTag).Count)
			{
				return Result;
			}
			// Process unprotected attrs
			if (!(Tag as TElASN1ConstrainedTag).GetField(SeqPos).CheckType(SB_ASN1_A1, true))
				return 7686;
			Result = ProcessAttributes((Tag as TElASN1ConstrainedTag).GetField(SeqPos), m.EnvelopedData.FUnprotectedAttributes);
			return Result;
		}

		/// <summary>
		/// Requires a SEQUENCE of exactly three fields: version 0, the zlib algorithm identifier
		/// and the encapsulated content info. Anything else returns 7710, and a content piece that
		/// is not an OCTET STRING returns 7711. The compressed bytes are not inflated here; their
		/// DataSources are registered as content parts.
		/// </summary>
		protected internal virtual int ProcessCompressedData(TElASN1CustomTag Tag)
		{
			if (!Tag.CheckType(SB_ASN1_SEQUENCE, true) || ((Tag as TElASN1ConstrainedTag).Count != 3))
				return 7710;

			TElASN1ConstrainedTag GroupTag;
			TElASN1ConstrainedTag CompressedContentTag;
			TElASN1ConstrainedTag ContentTag;
			int i, j;
			// The version content must equal the single byte produced by GetByteArrayFromByte(0).
			if (!(Tag as TElASN1ConstrainedTag).GetField(0).CheckType(SB_ASN1_INTEGER, false) ||
				!CompareContent(((Tag as TElASN1ConstrainedTag).GetField(0) as TElASN1SimpleTag).Content, GetByteArrayFromByte(0)))
				return 7710;

			FCompressedData.FVersion = 0;

			if (!(Tag as TElASN1ConstrainedTag).GetField(1).CheckType(SB_ASN1_SEQUENCE, true) ||
				!(Tag as TElASN1ConstrainedTag).GetField(2).CheckType(SB_ASN1_SEQUENCE, true))
				return 7710;

			GroupTag = ((Tag as TElASN1ConstrainedTag).GetField(1) as TElASN1ConstrainedTag);
			// Only the zlib OID is accepted, and any further fields of the algorithm identifier
			// are not read.
			if (!GroupTag.GetField(0).CheckType(SB_ASN1_OBJECT, false) ||
				!CompareContent(((GroupTag.GetField(0)) as TElASN1SimpleTag).Content, SB_OID_PKCS7_COMPRESSION_ZLIB))
				return 7710;

			CompressedContentTag = (Tag as TElASN1ConstrainedTag).GetField(2) as TElASN1ConstrainedTag;
			if ((CompressedContentTag.Count < 2) || !CompressedContentTag.GetField(0).CheckType(SB_ASN1_OBJECT, false)
				|| !CompressedContentTag.GetField(1).CheckType(SB_ASN1_A0, true))
				return 7710;

			// The inner content type is kept so SaveCompressedData can write it back. When it is
			// empty, the save falls back to the data OID.
			FCompressedData.ContentType = (CompressedContentTag.GetField(0) as TElASN1SimpleTag).Content;
			if(CompressedContentTag.GetField(1).IsConstrained)
			{
				ContentTag = CompressedContentTag.GetField(1) as TElASN1ConstrainedTag;
				// Each child of [0] is either a plain OCTET STRING or a fragmented OCTET STRING
				// group. Both kinds are appended as content parts in encoding order, and a group's
				// members are checked one by one.
				for (i = 0; i <= ContentTag.Count - 1; i++)
				{
					if (ContentTag.GetField(i).CheckType(SB_ASN1_OCTETSTRING_FRG, true))
					{
						TElASN1ConstrainedTag Group = ContentTag.GetField(i) as TElASN1ConstrainedTag;
						for (j = 0; j <= Group.Count - 1; j++)
						{
							if (!Group.GetField(j).CheckType(SB_ASN1_OCTETSTRING, false))
							{
								return 7711;
							}
							FCompressedData.AddContentPart((Group.GetField(j) as TElASN1SimpleTag).DataSource);
						}
					}
					else
					{
						if (!ContentTag.GetField(i).CheckType(SB_ASN1_OCTETSTRING, false))
						{
							return 7711;
						}
						FCompressedData.AddContentPart(
							(ContentTag.GetField(i) as TElASN1SimpleTag).DataSource);
					}
				}
			}
			else
			{
				FCompressedData.AddContentPart((CompressedContentTag.GetField(1) as TElASN1SimpleTag)
					.DataSource);
			}
			return 0;
		}

		/// <summary>
		/// Parses SignedAndEnvelopedData: version 1, recipient SET, digest algorithm SET at index 2
		/// (not read here), encrypted content info at 3, then optional [0] certificates, optional
		/// [1] CRLs and the signer infos. Structural errors return 7706, a wrong version 7707, and
		/// sub-routine codes are passed through. Certificate and CRL blocks are cached raw, as in
		/// ProcessSignedData.
		/// </summary>
		protected internal virtual int ProcessSignedEnvelopedData(TElASN1CustomTag Tag)
		{
			TElPKCS7Message m = this;

			FSignedAndEnvelopedData.FEncodedCertificates = EmptyArray();
			FSignedAndEnvelopedData.FEncodedCRLs = EmptyArray();
			
			// Initial check - common structure.
			if (!Tag.IsConstrained || Tag.TagId != SB_ASN1_SEQUENCE)
				return 7706;
			// Five fields is the minimum: version, recipients, digest algorithms, encrypted
			// content and signer infos.
			if ((Tag as TElASN1ConstrainedTag).Count < 5)
				return 7706;
			if ((Tag as TElASN1ConstrainedTag).GetField(0).IsConstrained || (Tag as TElASN1ConstrainedTag).GetField(0).TagId != SB_ASN1_INTEGER)
				return 7706;
			// Checking version.
			TElASN1SimpleTag VersionTag = (Tag as TElASN1ConstrainedTag).GetField(0) as TElASN1SimpleTag;
			// The version must be exactly the one-byte content 1.
			if (!CompareContent(VersionTag.Content, BytesOfString("\x1")))
				return 7707;
			if (!(Tag as TElASN1ConstrainedTag).GetField(1).IsConstrained || (Tag as TElASN1ConstrainedTag).GetField(1).TagId != SB_ASN1_SET)
				return 7706;
			// Processing recipient infos.
			int Result = m.ProcessRecipientInfos((Tag as TElASN1ConstrainedTag).GetField(1) as TElASN1ConstrainedTag, m.SignedAndEnvelopedData.FRecipientList);
			if (Result != 0)
				return Result;
			// Processing encrypted content info.
			if (!(Tag as TElASN1ConstrainedTag).GetField(3).IsConstrained)
				return 7706;
			Result = m.ProcessEncryptedContentInfo((Tag as TElASN1ConstrainedTag).GetField(3) as TElASN1ConstrainedTag, FSignedAndEnvelopedData.FEncryptedContent);
			if (Result != 0)
				return Result;
			// Processing cert. and crls.
			if (!(Tag as TElASN1ConstrainedTag).GetField(4).IsConstrained)
				return 7706;
			// Same branching as ProcessSignedData, shifted one index to the right: a [0] at 4
			// needs another field after it, and so on.
			if ((Tag as TElASN1ConstrainedTag).GetField(4).TagId == SB_ASN1_A0 && (Tag as TElASN1ConstrainedTag).Count > 5)
			{
				try
				{
					m.ProcessCertificates((Tag as TElASN1ConstrainedTag).GetField(4) as TElASN1ConstrainedTag, FSignedAndEnvelopedData.FCertStorage);
					int Size = 0;
					(Tag as TElASN1ConstrainedTag).GetField(4).SaveToBuffer(ref FSignedAndEnvelopedData.FEncodedCertificates, ref Size);
					SetLength(ref FSignedAndEnvelopedData.FEncodedCertificates, Size);
					(Tag as TElASN1ConstrainedTag).GetField(4).SaveToBuffer(ref FSignedAndEnvelopedData.FEncodedCertificates, ref Size);
					SetLength(ref FSignedAndEnvelopedData.FEncodedCertificates, Size);
				}
				catch (Exception ee)
				{
					if (DefaultExceptionHandler(ee, ""))
						throw;
					return 7706;
				}
				// After the certificate block, field 5 is checked by tag only. With a [1] at 5,
				// the signers must be at 6.
				if ((Tag as TElASN1ConstrainedTag).GetField(5).TagId == SB_ASN1_A1 && (Tag as TElASN1ConstrainedTag).Count > 6)
				{
					try
					{
						m.ProcessCRLs((Tag as TElASN1ConstrainedTag).GetField(5) as TElASN1ConstrainedTag, FSignedAndEnvelopedData.FCRLStorage,
							FSignedAndEnvelopedData.FOCSPStorage);
						int Size = 0;
						(Tag as TElASN1ConstrainedTag).GetField(5).SaveToBuffer(ref FSignedAndEnvelopedData.FEncodedCRLs, ref Size);
						SetLength(ref FSignedAndEnvelopedData.FEncodedCRLs, Size);
						(Tag as TElASN1ConstrainedTag).GetField(5).SaveToBuffer(ref FSignedAndEnvelopedData.FEncodedCRLs, ref Size);
						SetLength(ref FSignedAndEnvelopedData.FEncodedCRLs, Size);
					}
					catch (Exception ee)
					{
						if (DefaultExceptionHandler(ee, ""))
							throw;
						return 7706;
					}
					return m.ProcessSignerInfos(
						(Tag as TElASN1ConstrainedTag).GetField(6) as TElASN1ConstrainedTag,
						m.SignedAndEnvelopedData.FSignerList);
				}
				else if ((Tag as TElASN1ConstrainedTag).GetField(5).TagId == SB_ASN1_SET)
				{
					return m.ProcessSignerInfos(
						(Tag as TElASN1ConstrainedTag).GetField(5) as TElASN1ConstrainedTag,
						m.SignedAndEnvelopedData.FSignerList);
				}
				else return 7706;
			}
			else if ((Tag as TElASN1ConstrainedTag).GetField(4).TagId == SB_ASN1_A1 && (Tag as TElASN1ConstrainedTag).Count > 5)
			{
				if (!(Tag as TElASN1ConstrainedTag).GetField(5).IsConstrained || (Tag as TElASN1ConstrainedTag).GetField(5).TagId != SB_ASN1_SET)
					return 7706;

				return m.ProcessSignerInfos(
					(Tag as TElASN1ConstrainedTag).GetField(5) as TElASN1ConstrainedTag,
					m.SignedAndEnvelopedData.FSignerList);
			}
			else if ((Tag as TElASN1ConstrainedTag).GetField(4).TagId == SB_ASN1_SET)
			{
				return m.ProcessSignerInfos(
					(Tag as TElASN1ConstrainedTag).GetField(4) as TElASN1ConstrainedTag,
					m.SignedAndEnvelopedData.FSignerList);
			}

			return 7706;
		}

		/// <summary>
		/// Parses DigestedData: exactly four fields, namely version 0, the digest algorithm, the
		/// inner content info and the digest OCTET STRING. Returns 7702 for structural errors, 7703
		/// for the version, and 0 otherwise, with the inner content and the digest stored on
		/// FDigestedData.
		/// </summary>
		protected internal virtual int ProcessDigestData(TElASN1CustomTag Tag)
		{
			byte[] InnerContentType = null,
				Content = null;

			// Initial check - common structure.
			if (!Tag.IsConstrained || Tag.TagId != SB_ASN1_SEQUENCE)
				return 7702;
			if ((Tag as TElASN1ConstrainedTag).Count != 4)
				return 7702;
			if ((Tag as TElASN1ConstrainedTag).GetField(0).TagId != SB_ASN1_INTEGER ||
				(Tag as TElASN1ConstrainedTag).GetField(0).IsConstrained)
				return 7702;
			if (!CompareContent(
				((Tag as TElASN1ConstrainedTag).GetField(0) as TElASN1SimpleTag).Content,
				GetByteArrayFromByte(0)))
				return 7703;
			ProcessAlgorithmIdentifier(
				(Tag as TElASN1ConstrainedTag).GetField(1),
				ref FDigestedData.FDigestAlgorithm,
				ref FDigestedData.FDigestAlgorithmParams, false);
			// Content info
			if (!(Tag as TElASN1ConstrainedTag).GetField(2).IsConstrained)
				return 7702;
			// ProcessContentInfo runs twice in the two-pass sizing pattern. The first call, with
			// an empty buffer, yields the content length in Size; the second fills the buffer once
			// it is sized.
			int Size = 0;
			SetLength(ref Content, Size);
			ProcessContentInfo((Tag as TElASN1ConstrainedTag).GetField(2) as TElASN1ConstrainedTag, 
				ref Content, ref Size, ref InnerContentType);
			SetLength(ref Content, Size);
			ProcessContentInfo((Tag as TElASN1ConstrainedTag).GetField(2) as TElASN1ConstrainedTag, 
				ref Content, ref Size, ref InnerContentType);
			// Digest
			if ((Tag as TElASN1ConstrainedTag).GetField(3).IsConstrained
				|| (Tag as TElASN1ConstrainedTag).GetField(3).TagId != SB_ASN1_OCTETSTRING)
				return 7702;
			// The content is stored only after the digest field has passed its check, so a
			// rejected message leaves FDigestedData's content untouched.
			FDigestedData.FContent = Content;
			FDigestedData.FDigest = ((Tag as TElASN1ConstrainedTag).GetField(3) as TElASN1SimpleTag).Content;
			return 0;		
		}

		/// <summary>
		/// Parses EncryptedData: exactly two fields, version 0 and the encrypted content info.
		/// Returns 7704 for structure, 7705 for the version, and otherwise the code from
		/// ProcessEncryptedContentInfo.
		/// </summary>
		protected internal virtual int ProcessEncryptedData(TElASN1CustomTag Tag)
		{
			TElPKCS7Message m = this;
			// Initial check - common structure.
			if (!Tag.IsConstrained || Tag.TagId != SB_ASN1_SEQUENCE)
				return 7704;
			if ((Tag as TElASN1ConstrainedTag).Count != 2)
				return 7704;
			if ((Tag as TElASN1ConstrainedTag).GetField(0).IsConstrained
				|| (Tag as TElASN1ConstrainedTag).GetField(0).TagId != SB_ASN1_INTEGER)
				return 7704;

			if (!CompareContent(
				((Tag as TElASN1ConstrainedTag).GetField(0) as TElASN1SimpleTag).Content,
				GetByteArrayFromByte(0)))
				return 7705;
			if (!(Tag as TElASN1ConstrainedTag).GetField(1).IsConstrained)
				return 7704;

			int Result = m.ProcessEncryptedContentInfo(
				(Tag as TElASN1ConstrainedTag).GetField(1) as TElASN1ConstrainedTag,
				FEncryptedData.FEncryptedContent);

			return Result;
		}

		/// <summary>
		/// Fields are walked by index, checking the bound before each access. Order: version 0,
		/// optional [0] originator info, recipient SET, MAC algorithm, optional [1] digest
		/// algorithm, content info, optional [2] authenticated attributes, MAC OCTET STRING,
		/// optional [3] ubribemexated attributes.
		/// </summary>
		protected internal virtual int ProcessAuthenticatedData(TElASN1CustomTag Tag)
		{
			TElPKCS7Message m = this;
			// Initial check - common structure.
			if (!Tag.IsConstrained || Tag.TagId != SB_ASN1_SEQUENCE)
				return 7708;
			// i is the running field position. Each optional element advances it only when that
			// element is present.
			int i = 0;
			if (i >= (Tag as TElASN1ConstrainedTag).Count ||
				(Tag as TElASN1ConstrainedTag).GetField(i).IsConstrained ||
				(Tag as TElASN1ConstrainedTag).GetField(i).TagId != SB_ASN1_INTEGER)
				return 7708;

			if (!CompareContent(
				((Tag as TElASN1ConstrainedTag).GetField(i) as TElASN1SimpleTag).Content,
				GetByteArrayFromByte(0)))
				return 7709;

			i++;
			if (i >= (Tag as TElASN1ConstrainedTag).Count)
				return 7708;
			int Result;
			if ((Tag as TElASN1ConstrainedTag).GetField(i).CheckType(SB_ASN1_A0, true))
			{
				Result = m.ProcessOriginatorInfo(
					(Tag as TElASN1ConstrainedTag).GetField(i) as TElASN1ConstrainedTag,
					FAuthenticatedData.FOriginatorCertificates,
					FAuthenticatedData.FOriginatorCRLs);
				if (Result != 0)
					return Result;
				i++;
			}
		
			if (i >= (Tag as TElASN1ConstrainedTag).Count)
				return 7708;
		
			Result = m.ProcessRecipientInfos(
				(Tag as TElASN1ConstrainedTag).GetField(i) as TElASN1ConstrainedTag,
				FAuthenticatedData.FRecipientList);
		
			if (Result != 0)
				return Result;
		
			i++;
			if (i >= (Tag as TElASN1ConstrainedTag).Count)
				return 7708;
		
			Result = ProcessAlgorithmIdentifier(
				(Tag as TElASN1ConstrainedTag).GetField(i),
				ref FAuthenticatedData.FMacAlgorithm,
				ref FAuthenticatedData.FMacAlgorithmParams, false);
		
			if (Result != 0)
				return Result;
		
			i++;
			if (i >= (Tag as TElASN1ConstrainedTag).Count)
				return 7708;
		
			// A [1] at this position is the digest algorithm. It is parsed with true as the last
			// argument, unlike the MAC algorithm just above, which passes false.
			if ((Tag as TElASN1ConstrainedTag).GetField(i).TagId == SB_ASN1_A1)
			{
				Result = ProcessAlgorithmIdentifier(
					(Tag as TElASN1ConstrainedTag).GetField(i),
					ref FAuthenticatedData.FDigestAlgorithm,
					ref FAuthenticatedData.FDigestAlgorithmParams, true);
				if (Result != 0)
					return Result;
				i++;
			}
		
			if (i >= (Tag as TElASN1ConstrainedTag).Count
				|| !(Tag as TElASN1ConstrainedTag).GetField(i).IsConstrained)
				return 7708;

			// Drops content parts from an earlier load before ProcessContentInfo fills
			// FAuthenticatedData and its content type.
			FAuthenticatedData.ClearContentParts();
			
			if (!ProcessContentInfo((Tag as TElASN1ConstrainedTag).GetField(i) as TElASN1ConstrainedTag,
				m.AuthenticatedData, FMessage.ReadOnly, ref FAuthenticatedData.FContentType))
				return 7708;
			
			i++;
			if (i >= (Tag as TElASN1ConstrainedTag).Count)
				return 7708;
			// Optional [2] authenticated attributes are only taken in constructed form. Otherwise
			// this position must already be the MAC.
			if ((Tag as TElASN1ConstrainedTag).GetField(i).TagId == SB_ASN1_A2
				&& (Tag as TElASN1ConstrainedTag).GetField(i).IsConstrained)
			{
				Result = ProcessAttributes((Tag as TElASN1ConstrainedTag).GetField(i),
					FAuthenticatedData.FAuthenticatedAttributes);
			
				if (Result != 0)
					return Result;
				i++;
			}
		
		
			if (i >= (Tag as TElASN1ConstrainedTag).Count
				|| (Tag as TElASN1ConstrainedTag).GetField(i).TagId != SB_ASN1_OCTETSTRING
				|| (Tag as TElASN1ConstrainedTag).GetField(i).IsConstrained)
				return 7708;

			// The MAC is required, and its content is stored unchanged.
			FAuthenticatedData.FMac = ((Tag as TElASN1ConstrainedTag).GetField(i) as TElASN1SimpleTag).Content;
		
			i++;
			if (i < (Tag as TElASN1ConstrainedTag).Count)
			{
				if (!(Tag as TElASN1ConstrainedTag).GetField(i).IsConstrained
					|| (Tag as TElASN1ConstrainedTag).GetField(i).TagId != SB_ASN1_A3)
					return 7708;
		
				Result = ProcessAttributes(
					(Tag as TElASN1ConstrainedTag).GetField(i),
					FAuthenticatedData.FUbribemexatedAttributes);
			}
			// Every earlier failure has already returned, so Result is 0 here unless the
			// ubribemexated attributes fail.
			return Result;
		}

		/// <summary>
		/// Parses TimeStampedData: version 1, optional IA5 data URI, optional metadata SEQUENCE,
		/// optional content OCTET STRING (plain or fragmented), and a final [0] holding the
		/// timestamp evidence. Structural errors return 7712 and a wrong version 7713. For each
		/// evidence entry it keeps the encoded timestamp, an optional encoded CRL and the encoding
		/// of the whole entry.
		/// </summary>
		protected internal virtual int ProcessTimestampedData(TElASN1CustomTag Tag)
		{
			TElASN1ConstrainedTag MainTag;
			int d;
			int MetaPos;
			int i, j;
			int Size;
			byte[] Buffer = null;
			if (!Tag.IsConstrained || Tag.TagId != SB_ASN1_SEQUENCE)
			{
				return 7712;
			}
			// d walks the top-level fields. Example: for [INTEGER 1, IA5 URI, SEQUENCE meta, OCTET
			// STRING, [0]] with Count 5, the URI is taken at 1, the metadata at 2 and the content
			// at 3, and the [0] at 4 = Count - 1 passes the final check.
			d = 0;
			MainTag = Tag as TElASN1ConstrainedTag;
			if (d >= MainTag.Count ||
				MainTag.GetField(d).IsConstrained
				|| MainTag.GetField(d).TagId != SB_ASN1_INTEGER)
			{
				return 7712;
			}
			if (!CompareContent((MainTag.GetField(d) as TElASN1SimpleTag).Content, GetByteArrayFromByte(1)))
				return 7713;
			d++;
			if (d < MainTag.Count && MainTag.GetField(d).CheckType(SB_ASN1_IA5STRING, false))
			{
				FTimestampedData.DataURI = (MainTag.GetField(d) as TElASN1SimpleTag).Content;
				d++;
			}
			else
			{
				FTimestampedData.DataURI = EmptyArray();
			}
			// A SEQUENCE is taken as metadata only if it is not the last field, because the last
			// field must be the [0] evidence block.
			if (d < MainTag.Count - 1 && MainTag.GetField(d).CheckType(SB_ASN1_SEQUENCE, true))
			{
				FTimestampedData.MetaDataAvailable = true;
				// MainTag points into the metadata for a while and is reset to the top-level tag
				// afterwards.
				MainTag = MainTag.GetField(d) as TElASN1ConstrainedTag;
				if (MainTag.Count < 1 || !MainTag.GetField(0).CheckType(SB_ASN1_BOOLEAN, false))
				{
					return 7712;
				}
				// The BOOLEAN hash-protected flag comes first, then an optional UTF8 file name and
				// an optional IA5 media type. A string that is absent becomes an empty array.
				FTimestampedData.HashProtected = ASN1ReadBoolean(MainTag.GetField(0) as TElASN1SimpleTag);
				MetaPos = 1;
				if (MetaPos < MainTag.Count && MainTag.GetField(MetaPos).CheckType(SB_ASN1_UTF8_STRING, false))
				{
					FTimestampedData.FileName = (MainTag.GetField(MetaPos) as TElASN1SimpleTag).Content;
					MetaPos += 1;
				}
				else
				{
					FTimestampedData.FileName = EmptyArray();
				}
				if (MetaPos < MainTag.Count && MainTag.GetField(MetaPos).CheckType(SB_ASN1_IA5STRING, false))
				{
					FTimestampedData.MediaType = (MainTag.GetField(MetaPos) as TElASN1SimpleTag).Content;
					MetaPos += 1;
				}
				else
				{
					FTimestampedData.MediaType = EmptyArray();
				}
				if (MetaPos < MainTag.Count - 1 && !MainTag.GetField(MetaPos).CheckType(SB_ASN1_SET, true))
				{
					return 7712;
				}
				MainTag = (Tag as TElASN1ConstrainedTag);
				d += 1;
			}
			else
			{
				FTimestampedData.MetaDataAvailable = false;
			}
			FTimestampedData.ClearContentParts();
			// Like the metadata, the content is only taken if it is not the last field.
			if (d < MainTag.Count - 1 && MainTag.GetField(d).CheckType(SB_ASN1_OCTETSTRING, false))
			{
				FTimestampedData.AddContentPart(
					(MainTag.GetField(d) as TElASN1SimpleTag).DataSource);
				d += 1;
			}
			else if (d < MainTag.Count - 1 && MainTag.GetField(d).CheckType(SB_ASN1_OCTETSTRING_FRG, true))
			{
				TElASN1ConstrainedTag SeqTag = (MainTag.GetField(d) as TElASN1ConstrainedTag);
				// Fragments that are not OCTET STRINGs are skipped rather than rejected.
				for (i = 0; i <= SeqTag.Count - 1; i++)
				{
					if (SeqTag.GetField(i).CheckType(SB_ASN1_OCTETSTRING, false))
					{
						FTimestampedData.AddContentPart(
							(SeqTag.GetField(i) as TElASN1SimpleTag).DataSource);
					}
				}
				d += 1;
			}
			// Exactly one [0] evidence block must remain, and it must be the last field.
			if (d != MainTag.Count - 1 || !MainTag.GetField(d).CheckType(SB_ASN1_A0, true))
			{
				return 7712;
			}
			MainTag = (MainTag.GetField(d) as TElASN1ConstrainedTag);
			// Timestamps from any earlier load are dropped before the new entries are appended.
			FTimestampedData.ClearTimestamps();
			for (i = 0; i <= MainTag.Count - 1; i++)
			{
				if (!MainTag.GetField(i).CheckType(SB_ASN1_SEQUENCE, true))
				{
					return 7712;
				}
				TElASN1ConstrainedTag TSTTag = (MainTag.GetField(i) as TElASN1ConstrainedTag);
				// Each entry is a SEQUENCE whose first element, itself a SEQUENCE, is the
				// timestamp. An optional second SEQUENCE is its CRL, and more than two elements
				// return 7712.
				if (!TSTTag.GetField(0).CheckType(SB_ASN1_SEQUENCE, true))
				{
					return 7712;
				}
				// The new entry's index j is used to fill it. The timestamp element is encoded
				// with two-pass sizing and stored as CloneArray of Buffer, because Buffer is
				// reused for the next encodings.
				j = FTimestampedData.AddTimestamp();
				Size = 0;
				TSTTag.GetField(0).SaveToBuffer(ref Buffer, 0, ref Size);
				SetLength(ref Buffer, Size);
				TSTTag.GetField(0).SaveToBuffer(ref Buffer, 0, ref Size);
				SetLength(ref Buffer, Size);
				FTimestampedData[j].EncodedTimestamp = CloneArray(Buffer);
				if (TSTTag.Count > 1)
				{
					if (TSTTag.Count > 2 || !TSTTag.GetField(1).CheckType(SB_ASN1_SEQUENCE, true))
					{
						return 7712;
					}
					Size = 0;
					TSTTag.GetField(1).SaveToBuffer(ref Buffer, 0, ref Size);
					SetLength(ref Buffer, Size);
					TSTTag.GetField(1).SaveToBuffer(ref Buffer, 0, ref Size);
					FTimestampedData[j].EncodedCRL = Buffer;
				}
				// EncodedValue receives the encoding of the whole entry SEQUENCE, header included.
				Size = 0;
				TSTTag.SaveToBuffer(ref Buffer, 0, ref Size);
				SetLength(ref Buffer, Size);
				TSTTag.SaveToBuffer(ref Buffer, 0, ref Size);
				FTimestampedData[j].EncodedValue = Buffer;
			}
			ReleaseArray(ref Buffer);
			return 0;
		}

		/// <summary>
		/// Layout: version 0, optional [0] originator info, recipient SET, encrypted content info,
		/// optional [1] authenticated attributes, MAC OCTET STRING, optional [2] ubribemexated
		/// attributes. These attribute tags differ from those of AuthenticatedData.
		/// </summary>
		protected internal virtual int ProcessAuthEnvelopedData(TElASN1CustomTag Tag)
		{
			TElPKCS7Message m = this;
			// Initial check - common structure.
			if (!Tag.IsConstrained || Tag.TagId != SB_ASN1_SEQUENCE)
				return 7716;

			// Same position walk as ProcessAuthenticatedData, but the encrypted content info
			// follows the recipients directly and there is no MAC or digest algorithm field.
			// Structural errors return 7716 and a nonzero version returns 7717.
			int i = 0;
			if (i >= (Tag as TElASN1ConstrainedTag).Count ||
				(Tag as TElASN1ConstrainedTag).GetField(i).IsConstrained ||
				(Tag as TElASN1ConstrainedTag).GetField(i).TagId != SB_ASN1_INTEGER)
				return 7716;

			if (!CompareContent(
				((Tag as TElASN1ConstrainedTag).GetField(i) as TElASN1SimpleTag).Content,
				GetByteArrayFromByte(0)))
				return 7717;

			i++;
			if (i >= (Tag as TElASN1ConstrainedTag).Count)
				return 7716;
			int Result;
			if ((Tag as TElASN1ConstrainedTag).GetField(i).CheckType(SB_ASN1_A0, true))
			{
				Result = m.ProcessOriginatorInfo(
					(Tag as TElASN1ConstrainedTag).GetField(i) as TElASN1ConstrainedTag,
					FAuthEnvelopedData.FOriginatorCertificates,
					FAuthEnvelopedData.FOriginatorCRLs);
				if (Result != 0)
					return Result;
				i++;
			}

			if (i >= (Tag as TElASN1ConstrainedTag).Count)
				return 7716;

			Result = m.ProcessRecipientInfos(
				(Tag as TElASN1ConstrainedTag).GetField(i) as TElASN1ConstrainedTag,
				FAuthEnvelopedData.FRecipientList);

			if (Result != 0)
				return Result;

			i++;
			if (i >= (Tag as TElASN1ConstrainedTag).Count
				|| !(Tag as TElASN1ConstrainedTag).GetField(i).IsConstrained)
				return 7716;

			Result = m.ProcessEncryptedContentInfo(
				(Tag as TElASN1ConstrainedTag).GetField(i) as TElASN1ConstrainedTag,
				FAuthEnvelopedData.FAuthEncryptedContent);

			if (Result != 0)
				return Result;
		
			i++;
			if (i >= (Tag as TElASN1ConstrainedTag).Count)
				return 7716;
			// Only a constructed [1] is taken as authenticated attributes. Anything else at this
			// position must be the MAC.
			if ((Tag as TElASN1ConstrainedTag).GetField(i).TagId == SB_ASN1_A1
				&& (Tag as TElASN1ConstrainedTag).GetField(i).IsConstrained)
			{
				Result = ProcessAttributes((Tag as TElASN1ConstrainedTag).GetField(i),
					FAuthEnvelopedData.FAuthenticatedAttributes);
			
				if (Result != 0)
					return Result;
				i++;
			}
			if (i >= (Tag as TElASN1ConstrainedTag).Count
				|| (Tag as TElASN1ConstrainedTag).GetField(i).TagId != SB_ASN1_OCTETSTRING
				|| (Tag as TElASN1ConstrainedTag).GetField(i).IsConstrained)
				return 7716;

			TElASN1SimpleTag Mac = (Tag as TElASN1ConstrainedTag).GetField(i) as TElASN1SimpleTag;

			FAuthEnvelopedData.FMac = Mac.Content;
			i++;
		
			if (i < (Tag as TElASN1ConstrainedTag).Count)
			{
				if (!(Tag as TElASN1ConstrainedTag).GetField(i).IsConstrained
					|| (Tag as TElASN1ConstrainedTag).GetField(i).TagId != SB_ASN1_A2)
					return 7716;
		
				Result = ProcessAttributes(
					(Tag as TElASN1ConstrainedTag).GetField(i),
					FAuthEnvelopedData.FUbribemexatedAttributes);
			}
			// Result is 0 here unless the ubribemexated attributes fail.
			return Result;
		}

		/// <summary>
		/// Requires a SET, else returns 7689, and parses each child into a new TElPKCS7Recipient
		/// appended to RecipientList. Each recipient is appended before it is parsed, so after a
		/// failure the list also holds that partly filled recipient, and the first nonzero code is
		/// returned.
		/// </summary>
		protected internal int ProcessRecipientInfos(TElASN1CustomTag Tag, ArrayList RecipientList)
		{
			if (!Tag.IsConstrained || Tag.TagId != SB_ASN1_SET)
				return 7689;
			int i;
			TElPKCS7Recipient Recipient;
			int Result;
			for (i = 0; i <= (Tag as TElASN1ConstrainedTag).Count - 1; i++)
			{
				Recipient = new TElPKCS7Recipient();
				RecipientList.Add(Recipient);
				Result = ProcessRecipientInfo((Tag as TElASN1ConstrainedTag).GetField(i), Recipient);
				if (Result != 0)
					return Result;
			}
			return 0;
		}

		/// <summary>
		/// Parses one RecipientInfo. A SEQUENCE is a key transport recipient: version 0, issuer and
		/// serial number, key encryption algorithm, encrypted key. A constructed [1] (0xA1) is a
		/// key agreement recipient: version 3, originator, optional UKM, key encryption algorithm,
		/// recipient encrypted keys. Any other tag returns 7690 and a wrong version returns 7691.
		/// </summary>
		protected internal virtual int ProcessRecipientInfo(TElASN1CustomTag Tag, TElPKCS7Recipient Recipient)
		{
			TElASN1SimpleTag Temp;
			TElASN1ConstrainedTag CertItem, CertRef;
			int RecipEncKeysPos;
			TElPKCS7RecipientEncryptedKey RecipientEncryptedKey;
			int Result = 7690;

			if (!Tag.IsConstrained)
				return Result;
			if (Tag.TagId == SB_ASN1_SEQUENCE)
			{
				// Four fields are required, so the GetField calls for indexes 1 to 3 below are in
				// range.
				if ((Tag as TElASN1ConstrainedTag).Count < 4)
					return Result;
				Recipient.RecipientType = TSBPKCS7RecipientType.rtKeyTransportRecipient;
				if ((Tag as TElASN1ConstrainedTag).GetField(0).IsConstrained
					|| (Tag as TElASN1ConstrainedTag).GetField(0).TagId != SB_ASN1_INTEGER)
					return Result;
				Temp = (Tag as TElASN1ConstrainedTag).GetField(0) as TElASN1SimpleTag;
				// Only the last version byte is compared, and it must be 0.
				if(Temp.Content[Temp.Content.Length - 1] != 0)
				{
					return 7691;
				}
				Result = ProcessIssuerAndSerialNumber(
					(Tag as TElASN1ConstrainedTag).GetField(1), Recipient.Issuer);
				if (Result != 0)
					return Result;
				Result = ProcessAlgorithmIdentifier(
					(Tag as TElASN1ConstrainedTag).GetField(2),
					ref Recipient.FKeyEncryptionAlgorithm,
					ref Recipient.FKeyEncryptionAlgorithmParams, false);
				if (Result != 0)
					return Result;
				// Besides the OID and parameters, the whole key encryption AlgorithmIdentifier is
				// also kept as an object built from the same tag.
				Recipient.FKeyEncryptionAlgorithmIdentifier = TElAlgorithmIdentifier.CreateFromTag((Tag as TElASN1ConstrainedTag).GetField(2) as TElASN1ConstrainedTag);
				// The encrypted key must be a primitive OCTET STRING. Otherwise 7692 is returned.
				if ((Tag as TElASN1ConstrainedTag).GetField(3).IsConstrained
					|| (Tag as TElASN1ConstrainedTag).GetField(3).TagId != SB_ASN1_OCTETSTRING)
					return 7692;
				Recipient.FEncryptedKey = ((Tag as TElASN1ConstrainedTag).GetField(3) as TElASN1SimpleTag).Content;
				
				Result = 0;
			}
			else if (Tag.TagId == 0xA1)
			{
				if ((Tag as TElASN1ConstrainedTag).Count < 4)
					return 7690;
				Recipient.RecipientType = TSBPKCS7RecipientType.rtKeyAgreementRecipient;
				if ((Tag as TElASN1ConstrainedTag).GetField(0).IsConstrained
					|| (Tag as TElASN1ConstrainedTag).GetField(0).TagId != SB_ASN1_INTEGER)
					return 7690;
				Temp = (Tag as TElASN1ConstrainedTag).GetField(0) as TElASN1SimpleTag;
				if (Temp.Content[Temp.Content.Length - 1] != 3)
				{
					return 7691;
				}

				// The originator is an explicit [0] with exactly one choice inside. Any other
				// shape returns 7718.
				if (!(Tag as TElASN1ConstrainedTag).GetField(1).CheckType(SB_ASN1_A0, true))
					return 7718;
				CertItem = (Tag as TElASN1ConstrainedTag).GetField(1) as TElASN1ConstrainedTag;
				if (CertItem.Count != 1)
					return 7718;
				// There are three originator forms: a SEQUENCE issuer and serial number, a
				// primitive [0] (0x80) subject key identifier, or a constructed [1] originator
				// public key.
				if (CertItem.GetField(0).CheckType(SB_ASN1_SEQUENCE, true))
				{
					Result = ProcessIssuerAndSerialNumber(
						CertItem.GetField(0), Recipient.FIssuer, true);
					Recipient.FIssuer.IssuerType = TSBPKCS7IssuerType.itIssuerAndSerialNumber;
				}
				else if (CertItem.GetField(0).CheckType(0x80, false))
				{
					Recipient.FIssuer.SubjectKeyIdentifier =
						CloneArray((CertItem.GetField(0) as TElASN1SimpleTag).Content);
					Recipient.FIssuer.IssuerType = TSBPKCS7IssuerType.itSubjectKeyIdentifier;
				}
				else if (CertItem.GetField(0).CheckType(0xA1, true))
				{
					CertRef = (CertItem.GetField(0) as TElASN1ConstrainedTag);
					// The public key form is an AlgorithmIdentifier followed by a BIT STRING.
					// CloneArray(..., 1) skips the BIT STRING's leading unused-bits byte.
					if (CertRef.Count == 2 && CertRef.GetField(0).CheckType(SB_ASN1_SEQUENCE, true)
						&& CertRef.GetField(1).CheckType(SB_ASN1_BITSTRING, false))
					{
						Result = ProcessAlgorithmIdentifier(
							CertRef.GetField(0),
							ref Recipient.FOriginatorPublicKeyAlgorithm,
							ref Recipient.FOriginatorPublicKeyAlgorithmParams, false);
						if (Result == 0)
						{
							Recipient.FOriginatorPublicKey =
								CloneArray((CertRef.GetField(1) as TElASN1SimpleTag).Content, 1);
						}
					}
					else 
						Result = 7718;
				}
				else
					Result = 7718;
				if (Result != 0)
					return Result;
				// An optional [1] UKM moves the key encryption algorithm from index 2 to index 3.
				// The UKM is stored only when the [1] holds exactly one OCTET STRING, but the
				// shift happens either way.
				if ((Tag as TElASN1ConstrainedTag).GetField(2).CheckType(SB_ASN1_A1, true))
				{
					CertItem = (Tag as TElASN1ConstrainedTag).GetField(2) as TElASN1ConstrainedTag;
					if (CertItem.Count == 1 && CertItem.GetField(0).CheckType(SB_ASN1_OCTETSTRING, false))
						Recipient.FUKM = (CertItem.GetField(0) as TElASN1SimpleTag).Content;
					RecipEncKeysPos = 3;
				}
				else
					RecipEncKeysPos = 2;
		
				// Key encryption algorithm ID
				Result = ProcessAlgorithmIdentifier((Tag as TElASN1ConstrainedTag).GetField(RecipEncKeysPos),
					ref Recipient.FKeyEncryptionAlgorithm,
					ref Recipient.FKeyEncryptionAlgorithmParams, false);
				if (Result != 0)
					return Result;
			
				// The recipient encrypted keys SEQUENCE must follow the algorithm. If it is
				// missing or has the wrong type, 7718 is returned.
				RecipEncKeysPos++;
				if (RecipEncKeysPos >= (Tag as TElASN1ConstrainedTag).Count
					|| !(Tag as TElASN1ConstrainedTag).GetField(RecipEncKeysPos).CheckType(SB_ASN1_SEQUENCE, true))
					return 7718;
		
				CertItem = (Tag as TElASN1ConstrainedTag).GetField(RecipEncKeysPos) as TElASN1ConstrainedTag;
		
				int i;
				// Entries not shaped SEQUENCE { SEQUENCE, OCTET STRING } are skipped without
				// error. An entry whose issuer and serial number fail to parse is freed and
				// dropped, so the list can end up shorter than the encoded sequence.
				for (i = 0; i <= CertItem.Count - 1; i++)
				{
					if (!CertItem.GetField(i).CheckType(SB_ASN1_SEQUENCE, true))
						continue;
					CertRef = (CertItem.GetField(i) as TElASN1ConstrainedTag);
					if (CertRef.Count != 2)
						continue;
					if (!CertRef.GetField(0).CheckType(SB_ASN1_SEQUENCE, true))
						continue;
					if (!CertRef.GetField(1).CheckType(SB_ASN1_OCTETSTRING, false))
						continue;
					RecipientEncryptedKey = new TElPKCS7RecipientEncryptedKey();
					if (ProcessIssuerAndSerialNumber(CertRef.GetField(0),
						RecipientEncryptedKey.Recipient) == 0)
					{
						RecipientEncryptedKey.EncryptedKey = (CertRef.GetField(1) as TElASN1SimpleTag).Content;
						Recipient.FRecipientEncryptedKeys.Add(RecipientEncryptedKey);
					}
					else
						FreeAndNil(ref RecipientEncryptedKey);
				}
			}
			else
				Result = 7690;

			return Result;
		}

		/// <summary>
		/// Loads the [0] certificates and [1] CRLs of an OriginatorInfo block into the given
		/// storages and ignores any other child. Returns 7718 if the block is not a constructed
		/// [0], otherwise 0. No OCSP storage is passed, so OCSP entries in the CRL block are not
		/// kept.
		/// </summary>
		protected internal int ProcessOriginatorInfo(TElASN1CustomTag Tag, TElCustomCertStorage OriginatorCertificates, TElCustomCRLStorage OriginatorCRLs)
		{
			TElPKCS7Message m = this;

			TElASN1ConstrainedTag ConstrainedTag;
			int i;
			if (!Tag.CheckType(SB_ASN1_A0, true))
				return 7718;
			ConstrainedTag = (Tag as TElASN1ConstrainedTag);
			for (i = 0; i <= ConstrainedTag.Count - 1; i++)
			{
				if (ConstrainedTag.GetField(i).CheckType(SB_ASN1_A0, true))
				{
					m.ProcessCertificates(ConstrainedTag.GetField(i) as TElASN1ConstrainedTag, OriginatorCertificates);
				}
				else if (ConstrainedTag.GetField(i).CheckType(SB_ASN1_A1, true))
				{
					m.ProcessCRLs(ConstrainedTag.GetField(i) as TElASN1ConstrainedTag, OriginatorCRLs, null);
				}
			}
			return 0;
		}

		/// <summary>
		/// Parses EncryptedContentInfo: content-type OID, content encryption algorithm, and the
		/// encrypted content. The content is either a constructed [0] of primitive OCTET STRINGs or
		/// a primitive [0] (0x80). The encrypted bytes are registered as content parts through
		/// their DataSources, and structural errors return 7688.
		/// </summary>
		protected internal int ProcessEncryptedContentInfo(TElASN1ConstrainedTag Tag, TElPKCS7EncryptedContent EncryptedContent)
		{
			TElASN1CustomTag ContTag;
			if (!Tag.IsConstrained || Tag.TagId != SB_ASN1_SEQUENCE)
				return 7688;
			if (Tag.Count < 3)
				return 7688;
			if (Tag.GetField(0).IsConstrained || Tag.GetField(0).TagId != SB_ASN1_OBJECT)
				return 7688;
			EncryptedContent.FContentType = (Tag.GetField(0) as TElASN1SimpleTag).Content;
			int Result = ProcessAlgorithmIdentifier(Tag.GetField(1),
				ref EncryptedContent.FContentEncryptionAlgorithm,
				ref EncryptedContent.FContentEncryptionAlgorithmParams, false);
			if (Result != 0)
				return Result;

			// Content parts from any earlier load are dropped first.
			EncryptedContent.ClearContentParts();
			ContTag = Tag.GetField(2) as TElASN1CustomTag;
			// Exactly two forms are accepted: constructed 0xA0 or primitive 0x80, the same two
			// that SaveEncryptedContentInfo writes.
			if ((!(ContTag.IsConstrained && ContTag.TagId == 0xA0))
				&& !(!ContTag.IsConstrained && ContTag.TagId == 0x80))
				return 7688;
			if (ContTag.IsConstrained)
			{
				int i;
				for (i = 0; i <= (ContTag as TElASN1ConstrainedTag).Count - 1; i++)
				{
					if (((ContTag as TElASN1ConstrainedTag).GetField(i).IsConstrained)
						|| ((ContTag as TElASN1ConstrainedTag).GetField(i).TagId != SB_ASN1_OCTETSTRING))
					{
						return 7688;
					}
					EncryptedContent.AddContentPart(
						((ContTag as TElASN1ConstrainedTag).GetField(i) as TElASN1SimpleTag).DataSource);
				}
			}
			else
			{
				EncryptedContent.AddContentPart((ContTag as TElASN1SimpleTag).DataSource);
			}
			return 0;
		}

		/// <summary>
		/// Empties Storage, then parses each child of Tag as a certificate and adds it. A child
		/// that fails to load is skipped, unless DefaultExceptionHandler asks for the exception to
		/// be rethrown.
		/// </summary>
		protected internal void ProcessCertificates(TElASN1ConstrainedTag Tag, TElCustomCertStorage Storage)
		{
			int i, Size;
			byte[] ConBuffer = null;

			// Removing index 0 until the count reaches zero clears the storage one entry at a
			// time.
			while (Storage.Count > 0)
				Storage.Remove(0);
			// One certificate object is reused for every child and freed after the loop.
			TElX509Certificate Certificate = new TElX509Certificate((TSBComponentBase)null);
			for (i = 0; i <= Tag.Count - 1; i++)
			{
				try
				{
					Size = 0;
					SetLength(ref ConBuffer, Size);
					// Two-pass sizing. LoadFromBuffer parses the encoded child, header included.
					Tag.GetField(i).SaveToBuffer(ref ConBuffer, ref Size);
					SetLength(ref ConBuffer, Size);
					Tag.GetField(i).SaveToBuffer(ref ConBuffer, ref Size);
					Certificate.LoadFromBuffer(ConBuffer);
					Storage.Add(Certificate, true);
				}
				catch (Exception ee)
				{
					if (DefaultExceptionHandler(ee, ""))
						throw;
				}
			}
			ReleaseArray(ref ConBuffer);
			FreeAndNil(ref Certificate);
		}

		/// <summary>
		/// Clears Storage, then walks the children of a revocation block. A SEQUENCE is parsed as a
		/// CRL. A constructed [1] holding exactly an OID and a value is parsed as an OCSP response,
		/// but only when the OID is the OCSP response or basic response OID and OcspStorage is not
		/// null. Other children are ignored, and CRL parse errors are swallowed unless
		/// DefaultExceptionHandler asks for a rethrow.
		/// </summary>
		protected internal void ProcessCRLs(TElASN1ConstrainedTag Tag, TElCustomCRLStorage Storage, TElOCSPResponseStorage OcspStorage)
		{
			int i, Size;
			byte[] ConBuffer = null;
			TElCertificateRevocationList CRL;
			TElOCSPResponse OcspResponse;

			Storage.Clear();
		
			// One CRL object is reused for every entry and freed in the finally block together
			// with the buffer.
			CRL = new TElCertificateRevocationList((TSBComponentBase)null);
			try
			{
				for (i = 0; i <= Tag.Count - 1; i++)
				{
					if (Tag.GetField(i).CheckType(SB_ASN1_SEQUENCE, true))
					{
						Size = 0;
						try
						{
							SetLength(ref ConBuffer, Size);
							Tag.GetField(i).SaveToBuffer(ref ConBuffer, ref Size);
							SetLength(ref ConBuffer, Size);
							Tag.GetField(i).SaveToBuffer(ref ConBuffer, ref Size);
							CRL.LoadFromBuffer(ConBuffer, 0, Size);
							Storage.Add(CRL);
						}
						catch (Exception ee)
						{
							if (DefaultExceptionHandler(ee, ""))
								throw;
						}
					}
					else if (Tag.GetField(i).CheckType(0xA1, true))
					{
						TElASN1ConstrainedTag Seq = Tag.GetField(i) as TElASN1ConstrainedTag;
						if (Seq.Count == 2 && Seq.GetField(0).CheckType(SB_ASN1_OBJECT, false)
							&& CompareContent((Seq.GetField(0) as TElASN1SimpleTag).Content, SB_OID_OCSP_RESPONSE)
							&& OcspStorage != null)
						{
							Size = 0;
							Seq.GetField(1).SaveToBuffer(ref ConBuffer, ref Size);
							SetLength(ref ConBuffer, Size);
							Seq.GetField(1).SaveToBuffer(ref ConBuffer, ref Size);
							SetLength(ref ConBuffer, Size);
							OcspResponse = new TElOCSPResponse();
							try
							{
								OcspResponse.Load(ConBuffer, 0, Size);
								// OriginalOID records which of the two OIDs the response arrived
								// with. On save, SaveCRLs chooses the OID from IsBasic and a
								// global flag instead.
								OcspResponse.OriginalOID = (byte[])SB_OID_OCSP_RESPONSE;
								OcspStorage.Add(OcspResponse);
							}
							finally
							{
								FreeAndNil(ref OcspResponse);
							}
						} else if (Seq.Count == 2 && Seq.GetField(0).CheckType(SB_ASN1_OBJECT, false)
							&& CompareContent((Seq.GetField(0) as TElASN1SimpleTag).Content, SB_OCSP_OID_BASIC_RESPONSE)
							&& OcspStorage != null)
						{
							Size = 0;
							Seq.GetField(1).SaveToBuffer(ref ConBuffer, ref Size);
							SetLength(ref ConBuffer, Size);
							Seq.GetField(1).SaveToBuffer(ref ConBuffer, ref Size);
							SetLength(ref ConBuffer, Size);
							OcspResponse = new TElOCSPResponse();
							try
							{
								OcspResponse.Load(ConBuffer, 0, Size);
								OcspResponse.OriginalOID = (byte[])SB_OCSP_OID_BASIC_RESPONSE;
								OcspStorage.Add(OcspResponse);
							}
							finally
							{
								FreeAndNil(ref OcspResponse);
							}
						}
					}
				}
			}
			finally
			{
				ReleaseArray(ref ConBuffer);
				FreeAndNil(ref CRL);
			}
		}

		/// <summary>
		/// Parses each child of a constructed tag into a new TElPKCS7Signer appended to SignerList,
		/// stopping at the first nonzero code and returning it. A tag that is not constructed
		/// returns 7697 and a null list returns 7700. An empty set returns 0 and adds no signers.
		/// </summary>
		protected internal int ProcessSignerInfos(TElASN1CustomTag Tag, ArrayList SignerList)
		{
			int i;
			TElPKCS7Signer Signer;
			int Result;
			if (!Tag.IsConstrained)
				return 7697;
			if (SignerList == null)
				return 7700;
			Result = 0;
			for (i = 0; i <= (Tag as TElASN1ConstrainedTag).Count - 1; i++)
			{
				Signer = new TElPKCS7Signer();
				SignerList.Add(Signer);
				Result = ProcessSignerInfo((Tag as TElASN1ConstrainedTag).GetField(i), Signer);
				if (Result != 0)
					break;
			}
			return Result;
		}

		/// <summary>
		/// Resets only the data payload and the custom content type. ContentType and the content
		/// objects are left as they are, which is what lets a preset ContentType survive into a
		/// NoOuterContentInfo load.
		/// </summary>
		protected internal void Clear()
		{
			SetLength(ref FData, 0);
			FCustomContentType = EmptyArray();
		}

		/// <summary>
		/// Appends EnvelopedData under Tag in the order ProcessEnvelopedData reads it: version,
		/// originator info (only when there are originator certificates or CRLs), recipient SET,
		/// encrypted content info, and unprotected attributes when there are any.
		/// </summary>
		protected internal void SaveEnvelopedData(TElASN1ConstrainedTag Tag)
		{
			TElPKCS7Message m = this;
			TElASN1SimpleTag SimpleTag;
			TElASN1ConstrainedTag ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			ConstrainedTag.TagId = SB_ASN1_SEQUENCE;
			ConstrainedTag.UndefSize = FUseUndefSize;
			SimpleTag = ConstrainedTag.GetField(ConstrainedTag.AddField(false)) as TElASN1SimpleTag;
			SimpleTag.TagId = SB_ASN1_INTEGER;
			// The version is written as a single byte taken from EnvelopedData.Version.
			SimpleTag.Content = GetByteArrayFromByte((byte)m.EnvelopedData.Version);
			if ((m.EnvelopedData.FOriginatorCertificates.Count > 0) || (m.EnvelopedData.FOriginatorCRLs.Count > 0))
			{
				m.SaveOriginatorInfo(
					ConstrainedTag.GetField(ConstrainedTag.AddField(true)) as TElASN1ConstrainedTag,
					m.EnvelopedData.FOriginatorCertificates,
					m.EnvelopedData.FOriginatorCRLs);
			}
			m.SaveRecipientInfos(
				ConstrainedTag.GetField(ConstrainedTag.AddField(true)) as TElASN1ConstrainedTag,
				m.EnvelopedData.FRecipientList);
			m.SaveEncryptedContentInfo(
				ConstrainedTag.GetField(ConstrainedTag.AddField(true)) as TElASN1ConstrainedTag,
				m.EnvelopedData.FEncryptedContent);

			if (m.EnvelopedData.FUnprotectedAttributes.Count > 0)
			{
				TElASN1ConstrainedTag AttrsTag = ConstrainedTag.GetField(ConstrainedTag.AddField(true)) as TElASN1ConstrainedTag;
				// The attributes are built as a SET (0x31) and then retagged as implicit [1]
				// (0xA1).
				SaveAttributes(AttrsTag, m.EnvelopedData.FUnprotectedAttributes, 0x31);
				AttrsTag.TagId = 0xA1;
			}
		}

		/// <summary>
		/// Appends CompressedData: version 0, an algorithm identifier holding only the zlib OID,
		/// and the encapsulated content info with the compressed bytes under [0].
		/// </summary>
		protected internal void SaveCompressedData(TElASN1ConstrainedTag Tag)
		{
			TElPKCS7Message m = this;
			TElASN1ConstrainedTag ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			ConstrainedTag.TagId = SB_ASN1_SEQUENCE;
			ConstrainedTag.UndefSize = FUseUndefSize;

			// Version
			ConstrainedTag.AddField(false);
			(ConstrainedTag.GetField(0) as TElASN1SimpleTag).TagId = SB_ASN1_INTEGER;
			(ConstrainedTag.GetField(0) as TElASN1SimpleTag).Content = GetByteArrayFromByte(0);

			// Compression algorithm
			ConstrainedTag.AddField(true);
			(ConstrainedTag.GetField(1) as TElASN1ConstrainedTag).TagId = SB_ASN1_SEQUENCE;
			(ConstrainedTag.GetField(1) as TElASN1ConstrainedTag).AddField(false);
			((ConstrainedTag.GetField(1) as TElASN1ConstrainedTag).GetField(0) as TElASN1SimpleTag).TagId = SB_ASN1_OBJECT;
			((ConstrainedTag.GetField(1) as TElASN1ConstrainedTag).GetField(0) as TElASN1SimpleTag).Content = (byte[])SB_OID_PKCS7_COMPRESSION_ZLIB;

			// Compressed content
			ConstrainedTag.AddField(true);
			TElASN1ConstrainedTag SeqTag = ConstrainedTag.GetField(2) as TElASN1ConstrainedTag;
            SeqTag.TagId = SB_ASN1_SEQUENCE;
			SeqTag.UndefSize = FUseUndefSize;
			TElASN1SimpleTag SimpleTag;

			// Content Type
            SimpleTag = SeqTag.GetField(SeqTag.AddField(false)) as TElASN1SimpleTag;
			SimpleTag.TagId = SB_ASN1_OBJECT;
			// An empty inner content type falls back to the data OID.
			if (this.FCompressedData.ContentType != null && this.FCompressedData.ContentType.Length > 0)
				SimpleTag.Content = CloneArray(this.FCompressedData.ContentType);
			else SimpleTag.Content = (byte[])SB_OID_PKCS7_DATA;

			TElASN1ConstrainedTag CompContTag = SeqTag.GetField(SeqTag.AddField(true)) as TElASN1ConstrainedTag;
			CompContTag.TagId = SB_ASN1_A0;
			CompContTag.UndefSize = FUseUndefSize;
			SimpleTag = CompContTag.GetField(CompContTag.AddField(false)) as TElASN1SimpleTag;
			// A positive FragmentSize writes the content as a fragmented OCTET STRING with that
			// fragment size. A value of 0 writes one plain OCTET STRING.
			if (m.CompressedData.FragmentSize > 0)
			{
				SimpleTag.TagId = SB_ASN1_OCTETSTRING_FRG;
				SimpleTag.FragmentSize = m.CompressedData.FragmentSize;
			}
			else
				SimpleTag.TagId = SB_ASN1_OCTETSTRING;
			// CompressedContent is used only when there is no DataSource. Otherwise the DataSource
			// is cloned into the tag's own DataSource.
			if (m.CompressedData.DataSource == null)
				SimpleTag.Content = CloneArray(m.CompressedData.CompressedContent);
			else
				m.CompressedData.DataSource.Clone(SimpleTag.DataSource);
		}

		/// <summary>
		/// Appends TimeStampedData: version 1, the data URI and metadata when set, the content when
		/// there is any, and a [0] with one SEQUENCE per timestamp holding the stored encoded
		/// timestamp and its optional CRL.
		/// </summary>
		protected internal void SaveTimestampedData(TElASN1ConstrainedTag Tag)
		{
			TElPKCS7Message m = this;
			TElASN1ConstrainedTag ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			ConstrainedTag.TagId = SB_ASN1_SEQUENCE;
			ConstrainedTag.UndefSize = FUseUndefSize;
			TElASN1ConstrainedTag MetaDataTag;
			TElASN1SimpleTag SimpleTag;
			SimpleTag = ConstrainedTag.GetField(ConstrainedTag.AddField(false)) as TElASN1SimpleTag;
			ASN1WriteInteger(SimpleTag, 1);
			// Null or empty optional strings are left out, and ProcessTimestampedData reads them
			// back as empty arrays.
			if (FTimestampedData.DataURI != null && FTimestampedData.DataURI.Length > 0)
			{
				SimpleTag = ConstrainedTag.GetField(ConstrainedTag.AddField(false)) as TElASN1SimpleTag;
				SimpleTag.TagId = SB_ASN1_IA5STRING;
				SimpleTag.Content = FTimestampedData.DataURI;
			}
			if (FTimestampedData.MetaDataAvailable)
			{
				MetaDataTag = ConstrainedTag.GetField(ConstrainedTag.AddField(true)) as TElASN1ConstrainedTag;
				MetaDataTag.TagId = SB_ASN1_SEQUENCE;
				SimpleTag = MetaDataTag.GetField(MetaDataTag.AddField(false)) as TElASN1SimpleTag;
				ASN1WriteBoolean(SimpleTag, FTimestampedData.HashProtected);
				if (FTimestampedData.FileName != null && FTimestampedData.FileName.Length > 0)
				{
					SimpleTag = MetaDataTag.GetField(MetaDataTag.AddField(false)) as TElASN1SimpleTag;
					SimpleTag.TagId = SB_ASN1_UTF8_STRING;
					SimpleTag.Content = (FTimestampedData.FileName);
				}
				if (FTimestampedData.MediaType != null && FTimestampedData.MediaType.Length > 0)
				{
					SimpleTag = MetaDataTag.GetField(MetaDataTag.AddField(false)) as TElASN1SimpleTag;
					SimpleTag.TagId = SB_ASN1_IA5STRING;
					SimpleTag.Content = (FTimestampedData.MediaType);
				}
			}
			// Content is written when a DataSource exists or Content is non-empty. Otherwise the
			// [0] evidence block follows directly.
			if (m.TimestampedData.DataSource != null || (m.TimestampedData.Content != null && m.TimestampedData.Content.Length > 0))
			{
				SimpleTag = ConstrainedTag.GetField(ConstrainedTag.AddField(false)) as TElASN1SimpleTag;
				SimpleTag.TagId = SB_ASN1_OCTETSTRING;
				if (m.TimestampedData.DataSource == null)
					SimpleTag.Content = CloneArray(m.TimestampedData.Content);
				else
					m.TimestampedData.DataSource.Clone(SimpleTag.DataSource);
			}
			// ConstrainedTag is reassigned to the [0] evidence block, and nothing else is added to
			// the outer SEQUENCE after it. This matches the reader's rule that [0] is the last
			// field.
			ConstrainedTag = ConstrainedTag.GetField(ConstrainedTag.AddField(true)) as TElASN1ConstrainedTag;
			ConstrainedTag.TagId = SB_ASN1_A0;
			int i;
			for (i = 0; i <= m.TimestampedData.TimestampCount - 1; i++)
			{
				MetaDataTag = ConstrainedTag.GetField(ConstrainedTag.AddField(true)) as TElASN1ConstrainedTag;
				MetaDataTag.TagId = SB_ASN1_SEQUENCE;
				SimpleTag = MetaDataTag.GetField(MetaDataTag.AddField(false)) as TElASN1SimpleTag;
				// With WriteHeader false, Content is emitted as is, so the stored timestamp bytes,
				// already a complete encoded element, are not wrapped again.
				SimpleTag.WriteHeader = false;
				SimpleTag.Content = m.TimestampedData[i].EncodedTimestamp;
				if (m.TimestampedData[i].EncodedCRL != null && m.TimestampedData[i].EncodedCRL.Length > 0)
				{
					SimpleTag = MetaDataTag.GetField(MetaDataTag.AddField(false)) as TElASN1SimpleTag;
					SimpleTag.WriteHeader = false;
					SimpleTag.Content = m.TimestampedData[i].EncodedCRL;
				}
			}
		}

		/// <summary>
		/// Turns Tag into a SET and writes one RecipientInfo per list entry through
		/// WriteRecipientInfo, in list order.
		/// </summary>
		protected internal void SaveRecipientInfos(TElASN1ConstrainedTag Tag, ArrayList RecipientList)
		{
			Tag.TagId = SB_ASN1_SET;
			int i;
			TElASN1ConstrainedTag ConstrainedTag;
			for (i = 0; i <= RecipientList.Count - 1; i++)
			{
                ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
                WriteRecipientInfo(ConstrainedTag, (RecipientList[i] as TElPKCS7Recipient));
			}
		}

		/// <summary>
		/// Writes an OriginatorInfo [0] containing a [0] certificate block and a [1] CRL block,
		/// each only when its storage is non-empty. Every item is encoded with two-pass sizing and
		/// added as a header-less simple tag holding its full encoding.
		/// </summary>
		protected internal void SaveOriginatorInfo(TElASN1ConstrainedTag Tag, TElCustomCertStorage OriginatorCertificates, TElCustomCRLStorage OriginatorCRLs)
		{
			TElASN1SimpleTag SimpleTag;
			TElASN1ConstrainedTag ConstrainedTag;
			byte[] TagBuffer = null;
			Tag.TagId = SB_ASN1_A0;
			int i, Size;

			if (OriginatorCertificates.Count > 0)
			{
				ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				ConstrainedTag.TagId = SB_ASN1_A0;
				for (i = 0; i <= OriginatorCertificates.Count - 1; i++)
				{
					Size = 0;
					OriginatorCertificates[i].SaveToBuffer(ref TagBuffer, ref Size);
					SetLength(ref TagBuffer, Size);
					OriginatorCertificates[i].SaveToBuffer(ref TagBuffer, ref Size);
					SetLength(ref TagBuffer, Size);

					SimpleTag = ConstrainedTag.GetField(ConstrainedTag.AddField(false)) as TElASN1SimpleTag;
					SimpleTag.WriteHeader = false;
					SimpleTag.Content = CloneArray(TagBuffer);
				}
			}
			if (OriginatorCRLs.Count > 0)
			{
				ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				ConstrainedTag.TagId = SB_ASN1_A1;
				for (i = 0; i <= OriginatorCRLs.Count - 1; i++)
				{
					Size = 0;
					OriginatorCRLs[i].SaveToBuffer(ref TagBuffer, ref Size);
					SetLength(ref TagBuffer, Size);
					OriginatorCRLs[i].SaveToBuffer(ref TagBuffer, ref Size);
					SetLength(ref TagBuffer, Size);

					SimpleTag = ConstrainedTag.GetField(ConstrainedTag.AddField(false)) as TElASN1SimpleTag;
					SimpleTag.WriteHeader = false;
					SimpleTag.Content = CloneArray(TagBuffer);
				}
			}
		}

		/// <summary>
		/// Writes the content-type OID, the content encryption algorithm, and the encrypted bytes.
		/// The bytes go either in a constructed [0] holding an OCTET STRING or, with
		/// FUseImplicitContentEncoding, in a primitive [0] (0x80). These are the two forms
		/// ProcessEncryptedContentInfo accepts.
		/// </summary>
		protected internal void SaveEncryptedContentInfo(TElASN1ConstrainedTag Tag, TElPKCS7EncryptedContent EncryptedContent)
		{
			Tag.TagId = SB_ASN1_SEQUENCE;
			Tag.UndefSize = FUseUndefSize;

			TElASN1ConstrainedTag ConstrainedTag;
			TElASN1SimpleTag SimpleTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			SimpleTag.TagId = SB_ASN1_OBJECT;
			SimpleTag.Content = CloneArray(EncryptedContent.FContentType);
			ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			ConstrainedTag.TagId = SB_ASN1_SEQUENCE;
			
            SaveAlgorithmIdentifier(ConstrainedTag, 
                EncryptedContent.FContentEncryptionAlgorithm,
                EncryptedContent.FContentEncryptionAlgorithmParams, 0, true);
			if (!EncryptedContent.FUseImplicitContentEncoding)
			{
				ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				ConstrainedTag.TagId = SB_ASN1_A0;
				ConstrainedTag.UndefSize = FUseUndefSize;
				SimpleTag = ConstrainedTag.GetField(ConstrainedTag.AddField(false)) as TElASN1SimpleTag;
				SimpleTag.TagId = SB_ASN1_OCTETSTRING;
			}
			else
			{
				SimpleTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				SimpleTag.TagId = 0x80;
			}
			// The EncryptedContent array is used only when there is no DataSource.
			if (EncryptedContent.DataSource == null)
				SimpleTag.Content = CloneArray(EncryptedContent.EncryptedContent);
			else
				EncryptedContent.DataSource.Clone(SimpleTag.DataSource);
		}

		/// <summary>
		/// Appends SignedData: version, the deduplicated digest algorithm SET, the encapsulated
		/// content info, optional certificate and CRL blocks, and the SignerInfos SET. The content
		/// info and the certificate and CRL blocks are either rebuilt from the objects or taken
		/// from the raw bytes ProcessSignedData cached, depending on PreserveCachedContent and
		/// PreserveCachedElements.
		/// </summary>
		protected internal void SaveSignedData(TElASN1ConstrainedTag Tag)
		{
			TElPKCS7Message m = this;
			TElASN1SimpleTag SimpleTag;
			TElASN1ConstrainedTag ConstrainedTag, ConstrainedTag2;
			TElByteArrayList Array_ = null;
			byte[] Buffer = null;
            byte[] Buffer2 = null;

			Tag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			Tag.TagId = SB_ASN1_SEQUENCE;
			Tag.UndefSize = FUseUndefSize;
			SimpleTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			SimpleTag.TagId = SB_ASN1_INTEGER;
			SimpleTag.Content = GetByteArrayFromByte((byte)FSignedData.Version);
			ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			ConstrainedTag.TagId = SB_ASN1_SET;
			
			Array_ = new TElByteArrayList();
			try
			{
				int i;
				// Each distinct digest algorithm is written once, in first-seen order. For
				// example, signers using A, A and B give a SET of two identifiers, A then B.
				for (i = 0; i <= FSignedData.SignerCount - 1; i++)
				{
					if (Array_.IndexOf(FSignedData.get_Signers(i).FDigestAlgorithm) == -1)
						Array_.Add(FSignedData.get_Signers(i).FDigestAlgorithm);
				}		
				for (i = 0; i <= Array_.Count - 1; i++)
				{
					ConstrainedTag2 = ConstrainedTag.GetField(ConstrainedTag.AddField(true)) as TElASN1ConstrainedTag;
                    
                    // Buffer is emptied so the identifiers get empty parameters.
                    // FWriteNullInDigestAlgID, taken from the loaded message, decides the last
                    // argument.
                    SetLength(ref Buffer, 0);
                    SaveAlgorithmIdentifier(ConstrainedTag2, Array_[i], Buffer, 0,
                        FSignedData.FWriteNullInDigestAlgID);
				}
			}
			finally
			{
				FreeAndNil(ref Array_);
			}

			// The content info is rebuilt unless preserved content is requested and raw multipart
			// content is available.
			if ((!FSignedData.PreserveCachedContent) ||(m.SignedData.RawMultipartContent == null)
				|| (m.SignedData.RawMultipartContent.Length == 0))
			{
				ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				ConstrainedTag.TagId = SB_ASN1_SEQUENCE;
				SimpleTag = ConstrainedTag.GetField(ConstrainedTag.AddField(false)) as TElASN1SimpleTag;
				SimpleTag.TagId = SB_ASN1_OBJECT;
				// An empty encapsulated content type falls back to the data OID.
				if (FSignedData.FContentType != null && FSignedData.FContentType.Length > 0)
					SimpleTag.Content = CloneArray(FSignedData.FContentType);
				else
					SimpleTag.Content = (byte[])SB_OID_PKCS7_DATA;
                // When there are no content bytes, the content info holds only the OID and no [0]
                // is written.
                if (FSignedData.DataSource.Size > 0)
                {
                    // The implicit form writes a single [0] element holding the data directly.
                    // Otherwise a [0] wraps an OCTET STRING that holds it.
                    if (FUseImplicitContent)
                    {
                        SimpleTag = ConstrainedTag.GetField(ConstrainedTag.AddField(false)) as TElASN1SimpleTag;
                        SimpleTag.TagId = SB_ASN1_A0;
                        FSignedData.DataSource.Clone(SimpleTag.DataSource);
                    }
                    else
                    {
                        ConstrainedTag2 = ConstrainedTag.GetField(ConstrainedTag.AddField(true)) as TElASN1ConstrainedTag;
                        ConstrainedTag2.TagId = 0xA0;
                        ConstrainedTag2.UndefSize = FUseUndefSize;
                        SimpleTag = ConstrainedTag2.GetField(ConstrainedTag2.AddField(false)) as TElASN1SimpleTag;
                        SimpleTag.TagId = SB_ASN1_OCTETSTRING;
                        FSignedData.DataSource.Clone(SimpleTag.DataSource);

                    }
                    ConstrainedTag.UndefSize = FUseUndefSize;


                } 
                else
                {
                    ConstrainedTag.UndefSize = FUseUndefSize;
                }
			}
			else
			{
				// Preserved path: the prefix, the raw content and the postfix are concatenated and
				// written as one header-less element. For example, a 10-byte prefix, 100 bytes of
				// content and a 4-byte postfix give a 114-byte buffer with the parts at offsets 0,
				// 10 and 110.
				SimpleTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				SimpleTag.WriteHeader = false;
				SetLength(ref Buffer2, FSignedData.EnvelopedContentPrefix.Length
					+ m.SignedData.RawMultipartContent.Length + FSignedData.EnvelopedContentPostfix.Length);
				SBMove(
					FSignedData.FEnvelopedContentPrefix, 0, 
					Buffer2, 0, 
					FSignedData.FEnvelopedContentPrefix.Length);

				SBMove(
					FSignedData.RawMultipartContent, 0, 
					Buffer2, FSignedData.FEnvelopedContentPrefix.Length, 
					FSignedData.RawMultipartContent.Length);

				SBMove(
					FSignedData.FEnvelopedContentPostfix, 0, Buffer2, 
					FSignedData.FEnvelopedContentPrefix.Length + FSignedData.RawMultipartContent.Length, 
					FSignedData.FEnvelopedContentPostfix.Length);
				SimpleTag.Content = Buffer2;
                ReleaseArray(ref Buffer2);
			}

			// Cached certificate bytes are reused only when PreserveCachedElements is set and the
			// cache is non-empty. Otherwise a [0] block is built from FCertStorage, and only if
			// the storage holds certificates.
			if ((!FSignedData.PreserveCachedElements)
				|| (m.SignedData.FEncodedCertificates == null)
				|| (m.SignedData.FEncodedCertificates.Length == 0))
			{
				if (FSignedData.FCertStorage.Count > 0)
				{
					ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
					m.SaveCertificates(FSignedData.FCertStorage, ConstrainedTag);
					// The block's children are added first, and its tag is set to 0xA0 afterwards.
					ConstrainedTag.TagId = 0xA0;
				}
			}
			else
			{
				SimpleTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				SimpleTag.WriteHeader = false;
				SimpleTag.Content = m.SignedData.FEncodedCertificates;
			}

			if ((!FSignedData.PreserveCachedElements)
				|| (m.SignedData.FEncodedCRLs == null)
				|| (m.SignedData.FEncodedCRLs.Length == 0))
			{
				// A CRL block is written when there are CRLs or OCSP responses; the tag is set to
				// 0xA1 after the children are added.
				if ((FSignedData.FCRLStorage.Count > 0) || (FSignedData.FOCSPStorage.Count > 0))
				{
					ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
					m.SaveCRLs(FSignedData.FCRLStorage, FSignedData.FOCSPStorage, ConstrainedTag);
					ConstrainedTag.TagId = 0xA1;
				}
			}
			else
			{
				SimpleTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				SimpleTag.WriteHeader = false;
				SimpleTag.Content = m.SignedData.FEncodedCRLs;
			}

			ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			m.SaveSignerInfos(ConstrainedTag, FSignedData.FSignerList);
		}

		/// <summary>
		/// Adds every certificate in Storage as a header-less simple tag whose content is the
		/// certificate's binary encoding, CertificateSize bytes long.
		/// </summary>
		protected internal void SaveCertificates(TElCustomCertStorage Storage, TElASN1ConstrainedTag Tag)
		{
			int i;
			TElASN1SimpleTag SimpleTag;
			byte[] Buffer = null;

			for (i = 0; i <= Storage.Count - 1; i++)
			{
				SimpleTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				SimpleTag.WriteHeader = false;
				SetLength(ref Buffer, Storage[i].CertificateSize);
				SBMove(
					Storage[i].CertificateBinary, 0, 
					Buffer, 0, 
					Buffer.Length);
				SimpleTag.Content = CloneArray(Buffer);
			}
			ReleaseArray(ref Buffer);
		}

		/// <summary>
		/// Adds each CRL's encoding as a header-less simple tag, then each OCSP response as a [1]
		/// holding an OID and the header-less response encoding. When
		/// G_EnforceLongOCSPsInOtherRevInfoFormat is false, a basic response gets the basic OID and
		/// Save. When it is true, a basic response gets the full-response OID and SaveFull.
		/// Non-basic responses always get the full-response OID and Save.
		/// </summary>
		protected internal void SaveCRLs(TElCustomCRLStorage Storage, TElOCSPResponseStorage OcspStorage, TElASN1ConstrainedTag Tag)
		{
			int i, Size;
			TElASN1SimpleTag SimpleTag;
			TElASN1ConstrainedTag ConstrainedTag;
			byte[] Buffer = null;

			for (i = 0; i <= Storage.Count - 1; i++)
			{
				SimpleTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				SimpleTag.WriteHeader = false;
				Size = 0;
				Storage[i].SaveToBuffer(ref Buffer, ref Size);
				SetLength(ref Buffer, Size);
				Storage[i].SaveToBuffer(ref Buffer, ref Size);
				SetLength(ref Buffer, Size);
				SimpleTag.Content = CloneArray(Buffer);
			}
			if (OcspStorage != null)
			{
				for (i = 0; i <= OcspStorage.Count - 1; i++)
				{
					ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
					ConstrainedTag.TagId = SB_ASN1_A1;
					SimpleTag = ConstrainedTag.GetField(ConstrainedTag.AddField(false)) as TElASN1SimpleTag;
					SimpleTag.TagId = SB_ASN1_OBJECT;
					if (OcspStorage[i].IsBasic && !G_EnforceLongOCSPsInOtherRevInfoFormat)
						SimpleTag.Content = (byte[])SB_OCSP_OID_BASIC_RESPONSE;
					else SimpleTag.Content = (byte[])SB_OID_OCSP_RESPONSE;
					SimpleTag = ConstrainedTag.GetField(ConstrainedTag.AddField(false)) as TElASN1SimpleTag;
					SimpleTag.WriteHeader = false;
					if (OcspStorage[i].IsBasic && G_EnforceLongOCSPsInOtherRevInfoFormat)
					{
						Size = 0;
						OcspStorage[i].SaveFull(ref Buffer, 0, ref Size);
						SetLength(ref Buffer, Size);
						OcspStorage[i].SaveFull(ref Buffer, 0, ref Size);
						SetLength(ref Buffer, Size);
					}
					else
					{
						Size = 0;
						OcspStorage[i].Save(ref Buffer, 0, ref Size);
						SetLength(ref Buffer, Size);
						OcspStorage[i].Save(ref Buffer, 0, ref Size);
						SetLength(ref Buffer, Size);
					}

					SimpleTag.Content = CloneArray(Buffer);
				}
			}
			ReleaseArray(ref Buffer);
		}

		/// <summary>
		/// Turns Tag into a SET and writes one SignerInfo per list entry, in list order.
		/// </summary>
		protected internal void SaveSignerInfos(TElASN1ConstrainedTag Tag, ArrayList SignerList)
		{
			Tag.TagId = SB_ASN1_SET;
			int i;
			for (i = 0; i <= SignerList.Count - 1; i++)
			{
                SaveSignerInfo(Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag, (SignerList[i] as TElPKCS7Signer));
			}
		}

		/// <summary>
		/// Appends DigestedData: version, digest algorithm, a content info with the content in a
		/// [0] OCTET STRING, and the digest.
		/// </summary>
		protected internal void SaveDigestedData(TElASN1ConstrainedTag Tag)
		{
			TElASN1SimpleTag SimpleTag;
			TElASN1ConstrainedTag ConstrainedTag;

			Tag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			Tag.TagId = SB_ASN1_SEQUENCE;
			Tag.UndefSize = FUseUndefSize;
			SimpleTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			SimpleTag.TagId = SB_ASN1_INTEGER;
            SimpleTag.Content = GetByteArrayFromByte((byte)FDigestedData.FVersion);
			ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;

			// Alg. ID.
			SaveAlgorithmIdentifier(ConstrainedTag, 
				FDigestedData.FDigestAlgorithm,
				FDigestedData.FDigestAlgorithmParams, 0, true);

			// Content info.
			ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			ConstrainedTag.TagId = SB_ASN1_SEQUENCE;
			SimpleTag = ConstrainedTag.GetField(ConstrainedTag.AddField(false)) as TElASN1SimpleTag;
			SimpleTag.TagId = SB_ASN1_OBJECT;
			SimpleTag.Content = (byte[])SB_OID_PKCS7_DATA;
			ConstrainedTag = ConstrainedTag.GetField(ConstrainedTag.AddField(true)) as TElASN1ConstrainedTag;
			// The content info here is always written with the data OID, whatever content type it
			// had when loaded.
			ConstrainedTag.TagId = SB_ASN1_A0;
			SimpleTag = ConstrainedTag.GetField(ConstrainedTag.AddField(false)) as TElASN1SimpleTag;
			SimpleTag.TagId = SB_ASN1_OCTETSTRING;
			SimpleTag.Content = CloneArray(FDigestedData.FContent);

			// Digest
			SimpleTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			SimpleTag.TagId = SB_ASN1_OCTETSTRING;
			SimpleTag.Content = CloneArray(FDigestedData.FDigest);
		}

		/// <summary>
		/// Appends EncryptedData: the version, then the encrypted content info.
		/// </summary>
		protected internal void SaveEncryptedData(TElASN1ConstrainedTag Tag)
		{
			TElPKCS7Message m = this;

			Tag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			Tag.TagId = SB_ASN1_SEQUENCE;
			Tag.UndefSize = FUseUndefSize;
			TElASN1SimpleTag SimpleTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			SimpleTag.TagId = SB_ASN1_INTEGER;
			SimpleTag.Content = GetByteArrayFromByte((byte)FEncryptedData.FVersion);
			m.SaveEncryptedContentInfo(Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag,
				m.EncryptedData.FEncryptedContent);
		}

		/// <summary>
		/// Appends SignedAndEnvelopedData in the order ProcessSignedEnvelopedData reads it:
		/// version, recipients, distinct digest algorithms, encrypted content info, the certificate
		/// and CRL blocks (rebuilt or cached as in SaveSignedData), then the signer infos.
		/// </summary>
		protected internal void SaveSignedAndEnvelopedData(TElASN1ConstrainedTag Tag)
		{
			TElPKCS7Message m = this;
			TElASN1SimpleTag SimpleTag;
			TElASN1ConstrainedTag ConstrainedTag, ConstrainedTag2;
			TElByteArrayList Array_ = null;

			Tag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			Tag.TagId = SB_ASN1_SEQUENCE;
			Tag.UndefSize = FUseUndefSize;
			SimpleTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			SimpleTag.TagId = SB_ASN1_INTEGER;
			SimpleTag.Content = GetByteArrayFromByte((byte)FSignedAndEnvelopedData.FVersion);
			ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			m.SaveRecipientInfos(ConstrainedTag, FSignedAndEnvelopedData.FRecipientList);
			ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			ConstrainedTag.TagId = SB_ASN1_SET;
			

			Array_ = new TElByteArrayList();
			try
			{
				int i;
				for (i = 0; i <= FSignedAndEnvelopedData.SignerCount - 1; i++)
				{
					if (Array_.IndexOf(FSignedAndEnvelopedData.get_Signers(i).FDigestAlgorithm) == -1)
						Array_.Add(FSignedAndEnvelopedData.get_Signers(i).FDigestAlgorithm);
				}		
				for (i = 0; i <= Array_.Count - 1; i++)
				{
					ConstrainedTag2 = ConstrainedTag.GetField(ConstrainedTag.AddField(true)) as TElASN1ConstrainedTag;
					// These identifiers get null parameters and always true as the last argument,
					// while SaveSignedData follows FWriteNullInDigestAlgID.
					SaveAlgorithmIdentifier(ConstrainedTag2, Array_[i], null, 0, true);
				}
			}
			finally
			{
				FreeAndNil(ref Array_);
			}

			ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			m.SaveEncryptedContentInfo(ConstrainedTag, FSignedAndEnvelopedData.FEncryptedContent);

			if ((!FSignedAndEnvelopedData.PreserveCachedElements)
				|| (m.SignedAndEnvelopedData.FEncodedCertificates == null)
				|| (m.SignedAndEnvelopedData.FEncodedCertificates.Length == 0))
			{
				if (FSignedAndEnvelopedData.FCertStorage.Count > 0)
				{
					ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
					m.SaveCertificates(m.SignedAndEnvelopedData.FCertStorage, ConstrainedTag);
					ConstrainedTag.TagId = 0xA0;
				}
			}
			else
			{
				SimpleTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				SimpleTag.WriteHeader = false;
				SimpleTag.Content = m.SignedAndEnvelopedData.FEncodedCertificates;
			}

			if ((!FSignedAndEnvelopedData.PreserveCachedElements)
				|| (m.SignedAndEnvelopedData.FEncodedCRLs == null)
				|| (m.SignedAndEnvelopedData.FEncodedCRLs.Length == 0))
			{
				if ((FSignedAndEnvelopedData.FCRLStorage.Count > 0) || (FSignedAndEnvelopedData.FOCSPStorage.Count > 0))
				{
					ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
					m.SaveCRLs(FSignedAndEnvelopedData.FCRLStorage, FSignedAndEnvelopedData.FOCSPStorage, ConstrainedTag);
					ConstrainedTag.TagId = 0xA1;
				}
			}
			else
			{
				SimpleTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				SimpleTag.WriteHeader = false;
				SimpleTag.Content = m.SignedAndEnvelopedData.FEncodedCRLs;
			}
			ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			m.SaveSignerInfos(ConstrainedTag, FSignedAndEnvelopedData.FSignerList);
		}

		/// <summary>
		/// Appends AuthenticatedData: version, optional originator info, recipients, MAC algorithm,
		/// the [1] digest algorithm and [2] attributes only when authenticated attributes exist,
		/// the encapsulated content, the MAC, and optional [3] attributes.
		/// </summary>
		protected internal void SaveAuthenticatedData(TElASN1ConstrainedTag Tag)
		{
			TElPKCS7Message m = this;
			TElASN1ConstrainedTag ConstrainedTag;
			TElASN1SimpleTag SimpleTag;
			Tag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			Tag.TagId = SB_ASN1_SEQUENCE;
			Tag.UndefSize = FUseUndefSize;
			SimpleTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			SimpleTag.TagId = SB_ASN1_INTEGER;
            SimpleTag.Content = GetByteArrayFromByte((byte)FAuthenticatedData.FVersion);
			if ((FAuthenticatedData.FOriginatorCertificates.Count > 0) || (FAuthenticatedData.FOriginatorCRLs.Count > 0))
			{
				ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				m.SaveOriginatorInfo(ConstrainedTag, FAuthenticatedData.FOriginatorCertificates, FAuthenticatedData.FOriginatorCRLs);
			}
			ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			m.SaveRecipientInfos(ConstrainedTag, FAuthenticatedData.FRecipientList);
			ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;

            // The MAC algorithm is written without parameters.
            SaveAlgorithmIdentifier(ConstrainedTag, FAuthenticatedData.FMacAlgorithm, null, 0, true);

			if (FAuthenticatedData.FAuthenticatedAttributes.Count > 0)
			{
				ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			    SaveAlgorithmIdentifier(ConstrainedTag, FAuthenticatedData.FDigestAlgorithm, null, SB_ASN1_A1, true);
			}
			
			ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			ConstrainedTag.TagId = SB_ASN1_SEQUENCE;
			// The authenticated content is required to encapsulate the content within OCTETSTRING,
			// CMS 6.3 - "enc" is an encapsulation of the "inner" content in an OCTET STRING ASN.1
			// type using "inner's" tag and length values"
			SimpleTag = ConstrainedTag.GetField(ConstrainedTag.AddField(false)) as TElASN1SimpleTag;
			SimpleTag.TagId = SB_ASN1_OBJECT;
			SimpleTag.Content = FAuthenticatedData.FContentType;
			ConstrainedTag = ConstrainedTag.GetField(ConstrainedTag.AddField(true)) as TElASN1ConstrainedTag;
			ConstrainedTag.TagId = SB_ASN1_A0;

			// Zero or one content part is written as a single OCTET STRING from DataSource. With
			// more parts, each one becomes its own OCTET STRING inside a fragmented OCTET STRING,
			// which keeps the part boundaries.
			if (FAuthenticatedData.ContentPartCount <= 1)
			{
				SimpleTag = ConstrainedTag.GetField(ConstrainedTag.AddField(false)) as TElASN1SimpleTag;
				SimpleTag.TagId = SB_ASN1_OCTETSTRING;
				FAuthenticatedData.DataSource.Clone(SimpleTag.DataSource);
			}
			else
			{
				TElASN1ConstrainedTag OctetStringsTag = ConstrainedTag.GetField(ConstrainedTag.AddField(true)) as TElASN1ConstrainedTag;
				OctetStringsTag.TagId = SB_ASN1_OCTETSTRING_FRG;
				int i;
				for (i = 0; i <= FAuthenticatedData.ContentPartCount - 1; i++)
				{
					SimpleTag = OctetStringsTag.GetField(OctetStringsTag.AddField(false)) as TElASN1SimpleTag;
					SimpleTag.TagId = SB_ASN1_OCTETSTRING;
					FAuthenticatedData.get_ContentParts(i).Clone(SimpleTag.DataSource);
				}
			}

			if (FAuthenticatedData.FAuthenticatedAttributes.Count > 0)
			{
				ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				// Built as a SET and then retagged as implicit [2]; the ubribemexated attributes
				// below become [3] the same way.
				SaveAttributes(ConstrainedTag, FAuthenticatedData.FAuthenticatedAttributes, 0x31);
				ConstrainedTag.TagId = 0xA2;
			}
			// The MAC OCTET STRING is always written, holding FMac as it stands.
			SimpleTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			SimpleTag.TagId = SB_ASN1_OCTETSTRING;
			SimpleTag.Content = FAuthenticatedData.FMac;
			if (FAuthenticatedData.FUbribemexatedAttributes.Count > 0)
			{
				ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				SaveAttributes(ConstrainedTag, FAuthenticatedData.FUbribemexatedAttributes, 0x31);
				ConstrainedTag.TagId = 0xA3;
			}
		}

		/// <summary>
		/// Appends AuthEnvelopedData: version, optional originator info, recipients, encrypted
		/// content info, optional [1] authenticated attributes, the MAC, and optional [2]
		/// attributes.
		/// </summary>
		protected internal void SaveAuthEnvelopedData(TElASN1ConstrainedTag Tag)
		{
			TElPKCS7Message m = this;
			TElASN1ConstrainedTag ConstrainedTag;
			TElASN1SimpleTag SimpleTag;
			Tag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			Tag.TagId = SB_ASN1_SEQUENCE;
			Tag.UndefSize = FUseUndefSize;
			SimpleTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			SimpleTag.TagId = SB_ASN1_INTEGER;
            SimpleTag.Content = GetByteArrayFromByte((byte)FAuthEnvelopedData.FVersion);
			if ((FAuthEnvelopedData.FOriginatorCertificates.Count > 0) || (FAuthEnvelopedData.FOriginatorCRLs.Count > 0))
			{
				ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				m.SaveOriginatorInfo(ConstrainedTag, FAuthEnvelopedData.FOriginatorCertificates, FAuthEnvelopedData.FOriginatorCRLs);
			}
			ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			m.SaveRecipientInfos(ConstrainedTag, FAuthEnvelopedData.FRecipientList);
			ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;

			m.SaveEncryptedContentInfo(ConstrainedTag, FAuthEnvelopedData.FAuthEncryptedContent);

			if (FAuthEnvelopedData.FAuthenticatedAttributes.Count > 0)
			{
				ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				// Here authenticated attributes are [1] and ubribemexated ones [2], not [2] and
				// [3] as in AuthenticatedData.
				SaveAttributes(ConstrainedTag, FAuthEnvelopedData.FAuthenticatedAttributes, 0x31);
				ConstrainedTag.TagId = 0xA1;
			}

			SimpleTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			SimpleTag.TagId = SB_ASN1_OCTETSTRING;
			// A MAC DataSource, when set, takes precedence over the FMac array.
			if (m.AuthEnvelopedData.FMacDataSource != null)
				m.AuthEnvelopedData.FMacDataSource.Clone(SimpleTag.DataSource);
			else
				SimpleTag.Content = CloneArray(FAuthEnvelopedData.FMac);
			if (FAuthEnvelopedData.FUbribemexatedAttributes.Count > 0)
			{
				ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				SaveAttributes(ConstrainedTag, FAuthEnvelopedData.FUbribemexatedAttributes, 0x31);
				ConstrainedTag.TagId = 0xA2;
			}
		}

		/// <summary>
		/// Writes the ContentInfo body: the content-type OID, then an explicit [0] holding the
		/// content chosen by FContentType. The OID tag is created first and gets its content in the
		/// matching branch. ctData writes FData as an OCTET STRING, and ctUnknown writes
		/// FCustomContentType as the OID with FData header-less.
		/// </summary>
		protected internal void SaveMessage(TElASN1ConstrainedTag Tag)
		{
			TElPKCS7Message m = this;
			TElASN1SimpleTag SimpleTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
			SimpleTag.TagId = SB_ASN1_OBJECT;
			TElASN1ConstrainedTag ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
			ConstrainedTag.TagId = 0xA0;
			ConstrainedTag.UndefSize = FUseUndefSize;
			if (FContentType == TSBPKCS7ContentType.ctEnvelopedData)
			{
				SimpleTag.Content = (byte[])SB_OID_PKCS7_ENVELOPED_DATA;
				m.SaveEnvelopedData(ConstrainedTag);
			}
			else if (FContentType == TSBPKCS7ContentType.ctSignedData)
			{
				SimpleTag.Content = (byte[])SB_OID_PKCS7_SIGNED_DATA;
				m.SaveSignedData(ConstrainedTag);
			}
			else if (FContentType == TSBPKCS7ContentType.ctDigestedData)
			{
				SimpleTag.Content = (byte[])SB_OID_PKCS7_DIGESTED_DATA;
				m.SaveDigestedData(ConstrainedTag);
			}
			else if (FContentType == TSBPKCS7ContentType.ctEncryptedData)
			{
				SimpleTag.Content = (byte[])SB_OID_PKCS7_ENCRYPTED_DATA;
				m.SaveEncryptedData(ConstrainedTag);
			}
			else if (FContentType == TSBPKCS7ContentType.ctData)
			{
				SimpleTag.Content = (byte[])SB_OID_PKCS7_DATA;
				SimpleTag = ConstrainedTag.GetField(ConstrainedTag.AddField(false)) as TElASN1SimpleTag;
				SimpleTag.TagId = SB_ASN1_OCTETSTRING;
				SimpleTag.Content = CloneArray(FData);
			}
			else if (FContentType == TSBPKCS7ContentType.ctSignedAndEnvelopedData)
			{
				SimpleTag.Content = (byte[])SB_OID_PKCS7_SIGNED_AND_ENVELOPED_DATA;
				m.SaveSignedAndEnvelopedData(ConstrainedTag);
			}
			else if (FContentType == TSBPKCS7ContentType.ctAuthenticatedData)
			{
				SimpleTag.Content = (byte[])SB_OID_PKCS7_AUTHENTICATED_DATA;
				m.SaveAuthenticatedData(ConstrainedTag);
			}
			else if (FContentType == TSBPKCS7ContentType.ctCompressedData)
			{
				SimpleTag.Content = (byte[])SB_OID_PKCS7_COMPRESSED_DATA;
				m.SaveCompressedData(ConstrainedTag);
			}
			else if (FContentType == TSBPKCS7ContentType.ctTimestampedData)
			{
				SimpleTag.Content = (byte[])SB_OID_PKCS7_TIMESTAMPED_DATA;
				m.SaveTimestampedData(ConstrainedTag);
			}
			else if (FContentType == TSBPKCS7ContentType.ctAuthEnvelopedData)
			{
				SimpleTag.Content = (byte[])SB_OID_PKCS7_AUTH_ENVELOPED_DATA;
				m.SaveAuthEnvelopedData(ConstrainedTag);
			}
			else if (FContentType == TSBPKCS7ContentType.ctUnknown && FCustomContentType != null && FCustomContentType.Length > 0)
			{
				SimpleTag.Content = FCustomContentType;
				SimpleTag = ConstrainedTag.GetField(ConstrainedTag.AddField(false)) as TElASN1SimpleTag;
				SimpleTag.TagId = SB_ASN1_OCTETSTRING;
				SimpleTag.WriteHeader = false;
				SimpleTag.Content = CloneArray(FData);
			}			
		}

		protected internal void SetData(byte[] V)
		{
			FData = CloneArray(V);
		}

		protected internal void SetCustomContentType(byte[] V) 
		{
			FCustomContentType = CloneArray(V);
		}
			
		#endregion

		#region Internal methods

		/// <summary>
		/// Works from the parsed encapsulated content info. It computes the encoded bytes that come
		/// before the raw content (Prefix) and after it (Postfix), so the content can be put back
		/// by concatenation, plus PrefixDER, a definite-length prefix. Two shapes are handled: an
		/// OID alone, or an OID with a [0] holding the content. Each indefinite level contributes a
		/// tag plus 0x80 header and a two-byte end-of-contents marker to Postfix.
		/// </summary>
		internal void ComputeEnvelopedContentParts(TElASN1ConstrainedTag EnvDataTag, ref byte[] Prefix, ref byte[] Postfix, 
			ref byte[] PrefixDER ) 
		{
			int Size;
			byte[] Buffer = null;
			byte[] InnerBuffer = null;
			bool UseUndef = false;
			byte BaseTag = SB_ASN1_OCTETSTRING;
			
			TElASN1CustomTag TempTag;

			Postfix = EmptyArray();
			Prefix = EmptyArray();
			PrefixDER = EmptyArray();
			
			// ConSize is the total size of the SignedData content parts. It is the content length
			// used for the definite-length headers in PrefixDER.
			long ConSize = 0;
			int i;
			for (i = 0; i <= FSignedData.ContentPartCount - 1; i++)
			{
				ConSize += FSignedData.get_ContentParts(i).Size;
			}
			// OID alone: the whole content info encoding becomes the prefix, and nothing comes
			// after it.
			if (EnvDataTag.Count == 1 && EnvDataTag.GetField(0).CheckType(SB_ASN1_OBJECT, false))
			{
				Size = 0;
				EnvDataTag.SaveToBuffer(ref Prefix, 0, ref Size);
				SetLength(ref Prefix, Size);
				EnvDataTag.SaveToBuffer(ref Prefix, 0, ref Size);
				SetLength(ref Prefix, Size);
			}
			else if (EnvDataTag.Count >= 2 && EnvDataTag.GetField(0).CheckType(SB_ASN1_OBJECT, false)
				&& EnvDataTag.GetField(1).CheckType(SB_ASN1_A0, true))
			{
				// Outer SEQUENCE header. An indefinite length gives the tag plus 0x80 and two zero
				// bytes at the end. A definite length writes the tag and the original content
				// size.
				if (EnvDataTag.UndefSize)
				{
					Prefix = SBConcatArrays(EnvDataTag.TagId, GetByteArrayFromByte(0x80));
					// end-of-content
					Postfix = BytesOfString("\x0\x0");
					UseUndef = true;
				}
				else
				{
					Prefix = ASN1WriteTagAndLength(EnvDataTag.TagId, EnvDataTag.TagContentSize);
				}
				Size = 0;
				EnvDataTag.GetField(0).SaveToBuffer(ref Buffer, ref Size);
				SetLength(ref Buffer, Size);
				EnvDataTag.GetField(0).SaveToBuffer(ref Buffer, ref Size);
				SetLength(ref Buffer, Size);
				// The encoded OID is also kept on its own for building PrefixDER.
				InnerBuffer = CloneArray(Buffer);
				Prefix = SBConcatArrays(Prefix, Buffer);
				if (EnvDataTag.GetField(1).UndefSize)
				{
					Prefix = SBConcatArrays(Prefix, SBConcatArrays(EnvDataTag.GetField(1).TagId, GetByteArrayFromByte(0x80)));
					// End-of-contents markers are prepended, so the marker for the innermost level
					// comes first in Postfix.
					Postfix = SBConcatArrays(BytesOfString("\x0\x0"), Postfix);
					UseUndef = true;
				}
				else Prefix = SBConcatArrays(Prefix, ASN1WriteTagAndLength(EnvDataTag.GetField(1).TagId, EnvDataTag.GetField(1).TagContentSize));
				// The first child of [0] is the content element, and its tag becomes BaseTag for
				// PrefixDER.
				TempTag = (EnvDataTag.GetField(1) as TElASN1ConstrainedTag).GetField(0);
				BaseTag = TempTag.TagId;
				// An indefinite constructed content element adds no header here, but it still
				// switches PrefixDER to the rebuilt form.
				if (TempTag.UndefSize)
				{
					if (!TempTag.IsConstrained)
					{
						Prefix = SBConcatArrays(Prefix, SBConcatArrays(TempTag.TagId, GetByteArrayFromByte(0x80)));
						Postfix = SBConcatArrays(BytesOfString("\x0\x0"), Postfix);
					}
					UseUndef = true;
				}
                else if (!TempTag.IsConstrained)
                {
                    // A definite primitive content element gets a header sized from its
                    // DataSource.
                    Prefix = SBConcatArrays(Prefix, ASN1WriteTagAndLength(TempTag.TagId, (TempTag as TElASN1SimpleTag).DataSource.Size));
                }
				else if (TempTag.TagNum == SB_ASN1_OCTETSTRING)
				{
					Prefix = SBConcatArrays(Prefix, ASN1WriteTagAndLength(TempTag.TagId, TempTag.TagContentSize));
				}
			}
			// If any level was indefinite, PrefixDER is rebuilt with definite lengths: a content
			// header for ConSize, then [0], then the OID, then the SEQUENCE. Example with ConSize
			// 100 and two-byte headers: the content and [0] headers make 4 bytes, an 11-byte OID
			// brings that to 15, and the SEQUENCE length is 15 + 100 = 115, so PrefixDER is 17
			// bytes. Otherwise PrefixDER is CloneArray of Prefix.
			if (UseUndef)
			{
				Buffer = ASN1WriteTagAndLength(BaseTag, ConSize);
				Buffer = SBConcatArrays(ASN1WriteTagAndLength(0xA0, Buffer.Length + ConSize), Buffer);
				Buffer = SBConcatArrays(InnerBuffer, Buffer);
				PrefixDER = SBConcatArrays(ASN1WriteTagAndLength(SB_ASN1_SEQUENCE, Buffer.Length + ConSize),
					Buffer);
			}	
			else
			{
				PrefixDER = CloneArray(Prefix);
			}
		}

		/// <summary>
		/// Writes one RecipientInfo from Recipient, mirroring ProcessRecipientInfo: a SEQUENCE with
		/// version 0 for key transport, or a [1] (0xA1) with version 3 for key agreement. Any other
		/// recipient type leaves Tag without children.
		/// </summary>
		internal static void WriteRecipientInfo(TElASN1ConstrainedTag Tag, TElPKCS7Recipient Recipient)
		{
			TElASN1SimpleTag SimpleTag;
			TElASN1ConstrainedTag ConstrainedTag, ConstrainedTag2;
			if (Recipient.RecipientType == TSBPKCS7RecipientType.rtKeyTransportRecipient)
			{
				Tag.TagId = SB_ASN1_SEQUENCE;
				SimpleTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				SimpleTag.TagId = SB_ASN1_INTEGER;
				SimpleTag.Content = GetByteArrayFromByte(0);
				ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				SaveIssuerAndSerialNumber(ConstrainedTag, Recipient.FIssuer);
				ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				
				SaveAlgorithmIdentifier(ConstrainedTag,
                    Recipient.FKeyEncryptionAlgorithm,
					Recipient.FKeyEncryptionAlgorithmParams, 0, true);

				SimpleTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				SimpleTag.TagId = SB_ASN1_OCTETSTRING;
				SimpleTag.Content = CloneArray(Recipient.FEncryptedKey);
			}
			else if (Recipient.RecipientType == TSBPKCS7RecipientType.rtKeyAgreementRecipient)
			{
				Tag.TagId = 0xA1;
				SimpleTag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				SimpleTag.TagId = SB_ASN1_INTEGER;
				SimpleTag.Content = GetByteArrayFromByte(3);
				ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				ConstrainedTag.TagId = 0xA0;
				// The originator is written as the public key when one is set, otherwise as issuer
				// and serial number, otherwise as a primitive [0].
				if (Recipient.OriginatorPublicKey != null && Recipient.OriginatorPublicKey.Length > 0)
				{
					ConstrainedTag = ConstrainedTag.GetField(ConstrainedTag.AddField(true)) as TElASN1ConstrainedTag;
					ConstrainedTag.TagId = 0xA1;
					ConstrainedTag2 = ConstrainedTag.GetField(ConstrainedTag.AddField(true)) as TElASN1ConstrainedTag;
					ConstrainedTag2.TagId = SB_ASN1_SEQUENCE;
					SaveAlgorithmIdentifier(
						ConstrainedTag2,
						Recipient.OriginatorPublicKeyAlgorithm,
						Recipient.OriginatorPublicKeyAlgorithmParams, 0, false);
					SimpleTag = ConstrainedTag.GetField(ConstrainedTag.AddField(false)) as TElASN1SimpleTag;
					SimpleTag.TagId = SB_ASN1_BITSTRING;
					// A zero unused-bits byte is prepended, the counterpart of the byte skipped on
					// load.
					SimpleTag.Content = SBConcatArrays((byte)0, Recipient.OriginatorPublicKey);
				}
				else if (Recipient.Issuer.IssuerType == TSBPKCS7IssuerType.itIssuerAndSerialNumber)
				{
					ConstrainedTag = ConstrainedTag.GetField(ConstrainedTag.AddField(true)) as TElASN1ConstrainedTag;
					ConstrainedTag.TagId = SB_ASN1_SEQUENCE;
					SaveIssuerAndSerialNumber(ConstrainedTag, Recipient.FIssuer);
				}
				else
				{
					SimpleTag = ConstrainedTag.GetField(ConstrainedTag.AddField(false)) as TElASN1SimpleTag;
					SimpleTag.TagId = 0x80;
					SimpleTag.Content = Recipient.FIssuer.SerialNumber;
				}
				// The [1] UKM is written only when it is non-empty, and ProcessRecipientInfo then
				// finds the algorithm at index 3 instead of 2.
				if (Recipient.FUKM != null && Recipient.FUKM.Length > 0)
				{
					ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
					ConstrainedTag.TagId = 0xA1;
					SimpleTag = ConstrainedTag.GetField(ConstrainedTag.AddField(false)) as TElASN1SimpleTag;
					SimpleTag.TagId = SB_ASN1_OCTETSTRING;
					SimpleTag.Content = Recipient.FUKM;
				}
				ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				ConstrainedTag.TagId = SB_ASN1_SEQUENCE;

                SaveAlgorithmIdentifier(ConstrainedTag,
                    Recipient.KeyEncryptionAlgorithm,
                    Recipient.KeyEncryptionAlgorithmParams, 0, true);

				ConstrainedTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				ConstrainedTag.TagId = SB_ASN1_SEQUENCE;
				
				int i;
				// Each encrypted key is written as SEQUENCE { issuer and serial number, OCTET
				// STRING }, the only entry shape the reader keeps.
				for (i = 0; i <= Recipient.RecipientEncryptedKeys.Count - 1; i++)
				{
					ConstrainedTag2 = ConstrainedTag.GetField(ConstrainedTag.AddField(true)) as TElASN1ConstrainedTag;
					ConstrainedTag2.TagId = SB_ASN1_SEQUENCE;
					SaveIssuerAndSerialNumber(ConstrainedTag2.GetField(ConstrainedTag2.AddField(true)) as TElASN1ConstrainedTag,
						(Recipient.RecipientEncryptedKeys[i] as TElPKCS7RecipientEncryptedKey).Recipient);
					SimpleTag = ConstrainedTag2.GetField(ConstrainedTag2.AddField(false)) as TElASN1SimpleTag;
					SimpleTag.TagId = SB_ASN1_OCTETSTRING;
					SimpleTag.Content = (Recipient.RecipientEncryptedKeys[i] as TElPKCS7RecipientEncryptedKey).EncryptedKey;
				}				
			}
		}

		/// <summary>
		/// Adapts the object-typed FreeAndNil to typed fields. The reference goes through an object
		/// local and is cast back, so the caller's field sees whatever the base routine left in the
		/// local.
		/// </summary>
		private static void FreeAndNil<T>(ref T Obj) where T : class
		{
			object Temp = Obj;
			SBUtils.__Global.FreeAndNil(ref Temp);
			Obj = (T)Temp;
		}

		#endregion
	}
}
