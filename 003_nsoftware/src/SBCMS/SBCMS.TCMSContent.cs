/*
 * Presents CMS content as an ordered list of data-source segments that read as one continuous byte
 * range, together with a list of known hashes for the content. The constructors build the segments
 * from the content parts of signed or signed-and-enveloped PKCS#7 data, and the Init overloads
 * replace everything with a single stream or buffer segment. Read and Size walk the segments in
 * list order, so list order defines byte order. Clear frees every owned segment, the raw content
 * and the known hashes, and Destroy relies on it before freeing the lists themselves. The rest
 * holds integer mappings for signature validity and scope, a flag mask helper, and the CMS error
 * type.
 */
using System;
namespace SBCMS
{
/// <summary>
/// TElCMSContent class represents CMS data (content) that is to be signed and/or enveloped. It is designed to handle in big chunks of data.
/// </summary>
	[SBTypes.PopulateAsyncMethods(true)]
	public class TElCMSContent : SBBaseClasses.TSBDisposableBase { 
    #region Variables
    /// <summary>
    /// Segments in logical order; the content is their concatenation, and each element is freed by
    /// Clear, so callers must not free them.
    /// </summary>
    protected internal SBLists.ArrayList FSources;
    /// <summary>
    /// Only stored and exposed through ContentIsHash; no member of this class reads it, and every
    /// constructor starts it at false.
    /// </summary>
    protected internal bool FContentIsHash;
    /// <summary>
    /// Set to a zero-length array by the default constructor, filled only by the signed-data
    /// constructor when non-empty, and otherwise left null; Clear releases it.
    /// </summary>
    protected internal byte[] FRawContent;
    /// <summary>
    /// TElCMSHash entries owned by this object and freed by RemoveKnownHash, ClearKnownHashes or
    /// Clear.
    /// </summary>
    protected internal SBLists.ArrayList FKnownHashes;
    #endregion

    #region Internals
    #region GetSource
    /// <summary>
    /// The `as` cast yields null for an element that is not an ASN1DataSource; an out-of-range
    /// Index fails in the list itself.
    /// </summary>
    protected internal SBASN1Tree.ASN1DataSource GetSource(int Index) {
		SBASN1Tree.ASN1DataSource retval = FSources[Index] as SBASN1Tree.ASN1DataSource;
		return retval;
	}
    #endregion

    #region GetSourceCount
    protected internal int GetSourceCount() {
		int retval = FSources.Count;
		return retval;
	}
    #endregion

    #region GetSize
    /// <summary>
    /// Recomputed on every call by summing segment sizes, e.g. segments of 100 and 50 bytes give
    /// 150, and no segments give 0.
    /// </summary>
    protected internal long GetSize() {

		int i;
		long result = 0;
		
		for (i = 0; i <= FSources.Count - 1; ++i)
			result += (FSources[i] as SBASN1Tree.ASN1DataSource).Size;
		return result;
	}
    #endregion

    #region GetKnownHash
    protected internal TElCMSHash GetKnownHash(int Index) {
		TElCMSHash retval = FKnownHashes[Index] as TElCMSHash;
		return retval;
	}
    #endregion

    #region GetKnownHashCount
    protected internal int GetKnownHashCount() {
		int retval = FKnownHashes.Count;
		return retval;
	}
    #endregion
    #endregion

    #region Constructors/Destructors
    #region Create
    public TElCMSContent() {
		FSources = new SBLists.ArrayList();
		FContentIsHash = false;
		SBUtils.__Global.SetLength(ref FRawContent, 0);
		FKnownHashes = new SBLists.ArrayList();
	}
    #endregion

    #region CreateFromNonEncryptedData
    /// <summary>
    /// Each part gets a fresh ASN1DataSource filled by the part's Clone, so Clear frees only
    /// sources this object created, not those held by Data.
    /// </summary>
    public TElCMSContent(SBPKCS7.TElPKCS7SignedData Data) {
		int i;
		SBASN1Tree.ASN1DataSource ds;
		
		FSources = new SBLists.ArrayList();
		
		for (i = 0; i <= Data.ContentPartCount - 1; ++i)
		{
			ds = new SBASN1Tree.ASN1DataSource();
			Data.get_ContentParts(i).Clone(ds);
			FSources.Add(ds);
		}
		
		FContentIsHash = false;
		// Null or empty multipart content leaves FRawContent null rather than a zero-length array.
		if (Data.RawMultipartContent != null && Data.RawMultipartContent.Length > 0)
			FRawContent = SBBufferUtils.__Global.CloneArray(Data.RawMultipartContent);
		FKnownHashes = new SBLists.ArrayList();
	}
    #endregion

    #region CreateFromEncryptedData
    /// <summary>
    /// Same segment building over the encrypted content parts; FRawContent is never assigned here
    /// and stays null.
    /// </summary>
    public TElCMSContent(SBPKCS7.TElPKCS7SignedAndEnvelopedData Data) {
		int i;
		SBASN1Tree.ASN1DataSource ds;
		
		FSources = new SBLists.ArrayList();
		
		for (i = 0; i <= Data.EncryptedContent.EncryptedContentPartCount - 1; ++i)
		{
			ds = new SBASN1Tree.ASN1DataSource();
			Data.EncryptedContent[i].Clone(ds);
			FSources.Add(ds);
		}
		
		FContentIsHash = false;
		FKnownHashes = new SBLists.ArrayList();
	}
    #endregion

    #region Destroy
    /// <summary>
    /// Clear must run first because freeing the lists alone would not free the sources and hashes
    /// they contain.
    /// </summary>
    public override void Destroy() {
		this.Clear();
		object TempObj;
		// FreeAndNil takes a ref object, so each list passes through TempObj and the result, which
		// leaves the field null, is written back.
		TempObj = FSources;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		FSources = (SBLists.ArrayList)TempObj;
		TempObj = FKnownHashes;
		SBUtils.__Global.FreeAndNil(ref TempObj);
		FKnownHashes = (SBLists.ArrayList)TempObj;
		base.Destroy();
	}
    #endregion
    #endregion

    #region Methods
    #region Clear
    /// <summary>
    /// Each source is freed before the list is emptied, since after FSources.Clear the references
    /// are lost; known hashes are dropped too, so Init also discards them.
    /// </summary>
    public void Clear() {
		int i;
		for (i = 0; i <= FSources.Count - 1; ++i)
			(FSources[i] as SBASN1Tree.ASN1DataSource).Free();
		SBUtils.__Global.ReleaseArray(ref FRawContent);
		FSources.Clear();
		this.ClearKnownHashes();
	}
    #endregion

    #region Init
    /// <summary>
    /// Replaces all previous segments, raw content and known hashes with one segment over Size
    /// bytes of Stream starting at Offset.
    /// </summary>
    public void Init(System.IO.Stream Stream, long Offset, long Size) {
		SBASN1Tree.ASN1DataSource ds;
		this.Clear();
		ds = new SBASN1Tree.ASN1DataSource();
		ds.Init(Stream, Offset, Size);
		FSources.Add(ds);
	}

	/// <summary>
	/// Buffer counterpart of the stream overload, with the same full reset before adding the single
	/// segment.
	/// </summary>
	public void Init(byte[] Buffer, int StartIndex, int Size) {
		SBASN1Tree.ASN1DataSource ds;
		this.Clear();
		ds = new SBASN1Tree.ASN1DataSource();
		ds.Init(Buffer, StartIndex, Size);
		FSources.Add(ds);
	}
    #endregion

    #region Read
    /// <summary>
    /// Maps the logical Offset onto segments by tracking each segment's starting position in
    /// FirstBlockOffset. With segments of 100 and 50 bytes, Offset 90 and Size 30: segment 0 covers
    /// 0..99, so it is read from local offset 90; if it returns 10 bytes, Offset becomes 100 and
    /// Size 20, and segment 1 is then read from local offset 0. The result is the number of bytes
    /// actually delivered, which can be less than Size near the end, and 0 when Offset lies past
    /// all segments.
    /// </summary>
    public int Read(ref byte[] Buffer, int StartIndex, int Size, long Offset) {
		long FirstBlockOffset = 0;
		SBASN1Tree.ASN1DataSource ds;
		int Bytes;
		int I;
		int i;
		int result = 0;
		
		I = StartIndex;
		for (i = 0; i <= FSources.Count - 1; ++i)
		{
			// Stops as soon as the request is satisfied, so later segments are not visited.
			if (Size == 0)
				break;
			ds = FSources[i] as SBASN1Tree.ASN1DataSource;
			// Segments wholly before Offset are skipped, but their size is still added below to
			// keep FirstBlockOffset correct.
			if (Offset < FirstBlockOffset + ds.Size)
			{
				// Asks for at most Size bytes at the offset local to this segment; the long result
				// is narrowed to int, which fits because it cannot exceed Size.
				Bytes = (int) ds.Read(Buffer, I, Size, (Offset - FirstBlockOffset));
				I = I + Bytes;
				Offset = Offset + Bytes;
				result = result + Bytes;
				Size = Size - Bytes;
			}
			FirstBlockOffset = FirstBlockOffset + ds.Size;
		}
		
		return result;
	}
    #endregion

    #region AddKnownHash
    /// <summary>
    /// Appends an empty entry and returns its index so the caller can fill it through the
    /// KnownHashes indexer.
    /// </summary>
    public int AddKnownHash() {
		int retval = FKnownHashes.Add(new TElCMSHash());
		return retval;
	}

	/// <summary>
	/// Passes the parameters and value through CloneArray before storing them; a repeated AlgID
	/// adds a second entry, and GetKnownHashByAlg only ever finds the first one.
	/// </summary>
	public int AddKnownHash(int AlgID, byte[] HashAlgParams, byte[] Hash) {
		int Idx = FKnownHashes.Add(new TElCMSHash());
		(FKnownHashes[Idx] as TElCMSHash).FHashAlgorithm = AlgID;
		(FKnownHashes[Idx] as TElCMSHash).FHashAlgorithmParams = SBBufferUtils.__Global.CloneArray(HashAlgParams);
		(FKnownHashes[Idx] as TElCMSHash).FHashValue = SBBufferUtils.__Global.CloneArray(Hash);
		int result = Idx;
		return result;
	}
    #endregion

    #region RemoveKnownHash
    /// <summary>
    /// The entry is freed before removal, and every later entry's index shifts down by one.
    /// </summary>
    public void RemoveKnownHash(int Index) {
		(FKnownHashes[Index] as TElCMSHash).Free();
		FKnownHashes.RemoveAt(Index);
	}
    #endregion

    #region ClearKnownHashes
    public void ClearKnownHashes() {
		int i;
		for (i = 0; i <= FKnownHashes.Count - 1; ++i)
			(FKnownHashes[i] as TElCMSHash).Free();
		FKnownHashes.Clear();
	}
    #endregion

    #region GetKnownHashByAlg
    /// <summary>
    /// Returns the stored value array of the first entry whose algorithm matches, not a copy; with
    /// no match it returns an empty array rather than null.
    /// </summary>
    public byte[] GetKnownHashByAlg(int AlgID) {
		int i;
		byte[] result = SBUtils.__Global.EmptyArray();
		for (i = 0; i <= FKnownHashes.Count - 1; ++i)
		{
			if ((FKnownHashes[i] as TElCMSHash).FHashAlgorithm == AlgID)
			{
				result = (FKnownHashes[i] as TElCMSHash).FHashValue;
				return result;
			}
		}
		
		return result;
	}
    #endregion
    #endregion

    #region Properties
    /// <summary>
    /// Not cached; each read sums the segment sizes again.
    /// </summary>
    public long Size {
		get {
			long retval = this.GetSize();
			return retval;
		}
    }
    public bool ContentIsHash {
		get {
			return FContentIsHash;
		}
		set {
			FContentIsHash = value;
		}
    }
    /// <summary>
    /// Returns the field itself, which may be null, empty or populated depending on how the object
    /// was built.
    /// </summary>
    public byte[] RawContent {
		get {
			return FRawContent;
		}
    }
    /// <summary>
    /// Gives the indexer the name KnownHashes for languages that see it as a named property.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("KnownHashes")]
	public TElCMSHash this[int Index] {
		get {
			TElCMSHash retval = this.GetKnownHash(Index);
			return retval;
		}
    }
    public int KnownHashCount {
		get {
			int retval = this.GetKnownHashCount();
			return retval;
		}
    }
    #endregion
	}

}

namespace Core
{
    using TSBCMSSignatureValidity = SBPKICommon.TSBCMSSignatureValidity;

    using TSBCAdESSignatureType = SBCAdES.TSBCAdESSignatureType;



    internal class CmsValueConverters {
        /// <summary>
        /// Maps 0→0, 1→2, 2→3, and 3 or any other value →4; the value 1 is never produced.
        /// </summary>
        public static int ConvertSignatureValidity(TSBCMSSignatureValidity Validity) {
            int result;
            TSBCMSSignatureValidity tmpParam = Validity;
            switch ((int) tmpParam) {
                case 0:
                    result = 0;
                    break;
                case 1:
                    result = 2;
                    break;
                case 2:
                    result = 3;
                    break;
                case 3:
                    result = 4;
                    break;
                default:
                    result = 4;
                    break;
            }

            return result;
        }



        /// <summary>
        /// Passes 1, 2 and 3 through unchanged and maps every other value, including 0, to 0.
        /// </summary>
        public static int ConvertSignatureScope(TSBCAdESSignatureType SigType) {
            int result;
            TSBCAdESSignatureType tmpParam = SigType;
            switch ((int) tmpParam) {
                case 1:
                    result = 1;
                    break;
                case 2:
                    result = 2;
                    break;
                case 3:
                    result = 3;
                    break;
                default:
                    result = 0;
                    break;
            }

            return result;
        }


        /// <summary>
        /// Keeps only bits 0 through 16 (values 1 to 65536), the same as flags &amp; 0x1FFFF; e.g.
        /// 0x30005 becomes 0x10005 because the 0x20000 bit is dropped. The masks are all positive,
        /// so a negative input still keeps its low bits.
        /// </summary>
        public static int KeepFlagBits(int flags) {
            var Result = 0;
            if ((1 & flags) > 0)
                Result |= 1;
            if ((2 & flags) > 0)
                Result |= 2;
            if ((4 & flags) > 0)
                Result |= 4;
            if ((8 & flags) > 0)
                Result |= 8;
            if ((16 & flags) > 0)
                Result |= 16;
            if ((32 & flags) > 0)
                Result |= 32;
            if ((64 & flags) > 0)
                Result |= 64;
            if ((128 & flags) > 0)
                Result |= 128;
            if ((256 & flags) > 0)
                Result |= 256;
            if ((512 & flags) > 0)
                Result |= 512;
            if ((1024 & flags) > 0)
                Result |= 1024;
            if ((2048 & flags) > 0)
                Result |= 2048;
            if ((4096 & flags) > 0)
                Result |= 4096;
            if ((8192 & flags) > 0)
                Result |= 8192;
            if ((16384 & flags) > 0)
                Result |= 16384;
            if ((32768 & flags) > 0)
                Result |= 32768;
            if ((65536 & flags) > 0)
                Result |= 65536;
            return Result;
        }
    }

}

namespace SBCMS
{
	/// <summary>
	/// Used by all CMS-related components to report their internal errors.
	/// </summary>
	public class EElCMSError : SBBaseClasses.ESecureBlackboxError {
		/// <summary>
		/// Every constructor forwards its arguments unchanged to the ESecureBlackboxError
		/// constructor with the same shape; the overloads differ only in which error codes and
		/// format parameters they accept.
		/// </summary>
		public EElCMSError(string AMessage) : base(AMessage) {
		}
		public EElCMSError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) {
		}
		public EElCMSError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) {
		}
		public EElCMSError(int AErrorCode, string AMessage, System.Exception InnerException) : base(AErrorCode, AMessage, InnerException) {
		}
		public EElCMSError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) {
		}
		public EElCMSError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) {
		}
		public EElCMSError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) {
		}
		public EElCMSError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElCMSError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElCMSError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElCMSError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElCMSError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
		}
		public EElCMSError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) {
		}
		public EElCMSError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) {
		}
		public EElCMSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
		}
		public EElCMSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) {
		}
		public EElCMSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElCMSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}
		public EElCMSError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) {
		}
	}

}
