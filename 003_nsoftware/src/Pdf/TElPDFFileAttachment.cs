/*
 * Holds the contents and metadata of a file attached to a PDF. Content arrives through Init or
 * InitBytes, which buffer it in memory, record its size and compute a checksum. When no content
 * was supplied, Save decodes it from the attached PDF stream object the first time it runs. Save
 * then copies the buffered content to the caller's stream, and later calls reuse that buffer.
 * Every metadata setter and both loading methods raise the shared FModified flag, and Destroy
 * frees the buffer and drops the held references.
 */
using System;
using SBPDFCore;

namespace Pdf
{
    /// <summary>
    /// Inherits the disposable base, so cleanup runs through the overridden Destroy rather than
    /// through a finalizer in this class.
    /// </summary>
    public class TElPDFFileAttachment : SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// Algorithm identifier handed to TElHashFunction when Init and InitBytes compute the value
        /// exposed as MD5Checksum.
        /// </summary>
        private const int MD5AlgorithmId = 28930;
        /// <summary>
        /// Error codes passed to EElPDFError by Save for an unusable Filter entry, a failed inflate
        /// and a predictor other than a PNG one.
        /// </summary>
        private const int ErrorUnsupportedEncodingFilter = 720920;
        private const int ErrorDecompression = 720924;
        private const int ErrorUnsupportedPredictor = 720927;

        protected internal string FObjectName;
        protected internal string FFilename;
        protected internal string FUnicodeFilename;
        protected internal string FDescription;

        /// <summary>
        /// Only FStreamObj among these PDF object references is read in this class. Save uses its
        /// Dict and Stream as the encoded source when no content has been loaded.
        /// </summary>
        protected internal TElPDFDictionary FAttObj;

        protected internal TElPDFStream FStreamObj;

        protected internal TElPDFArray FNamesObj;

        /// <summary>
        /// Accumulates inflated bytes across HandleZlibOutput callbacks. It also ends up holding
        /// the raw stream bytes when no filter applies.
        /// </summary>
        protected internal byte[] FZlibOutputBuf;
        protected internal string FSubType;
        /// <summary>
        /// Byte count of the loaded content. It is set by Init and InitBytes and not touched by
        /// Save.
        /// </summary>
        protected internal long FSize;
        protected internal DateTime FCreationDate;
        protected internal DateTime FModificationDate;
        protected internal byte[] FMD5Checksum;

        /// <summary>
        /// In-memory copy of the decoded attachment content. While it is null, Save tries to build
        /// it from FStreamObj.
        /// </summary>
        protected internal System.IO.MemoryStream FDataStream;

        protected internal TElPDFDictionary FAssociatedFilePDFObject;
        protected internal short FAssociatedFileRelationship;
        protected internal string FAssociatedFileRelationshipName;
        /// <summary>
        /// Raised by every setter and by Init and InitBytes. Among the methods in this class, only
        /// the constructor sets it to false.
        /// </summary>
        protected internal bool FModified;
        /// <summary>
        /// Zlib output callback that appends each chunk to the end of FZlibOutputBuf. For example,
        /// with 100 bytes already held and a 40-byte chunk, the buffer grows to 140 bytes and the
        /// chunk is copied starting at offset 100. It always returns true.
        /// </summary>
        protected internal bool HandleZlibOutput(byte[] Buffer, int Size, object Param)
        {
            // A null buffer counts as empty, so the first chunk is written at offset 0.
            int Pointer_ = (FZlibOutputBuf != null ? FZlibOutputBuf.Length : 0);
            SBUtils.__Global.SetLength(ref FZlibOutputBuf, Pointer_ + Size);
            SBBufferUtils.__Global.SBMove(Buffer, 0, FZlibOutputBuf, Pointer_, Size);
            return true;
        }

        protected internal void SetObjectName(string Value)
        {
            FObjectName = Value;
            FModified = true;
        }

        protected internal void SetFilename(string Value)
        {
            FFilename = Value;
            FModified = true;
        }

        protected internal void SetUnicodeFilename(string Value)
        {
            FUnicodeFilename = Value;
            FModified = true;
        }

        protected internal void SetDescription(string Value)
        {
            FDescription = Value;
            FModified = true;
        }

        protected internal void SetSubType(string Value)
        {
            FSubType = Value;
            FModified = true;
        }

        protected internal void SetCreationDate(DateTime Value)
        {
            FCreationDate = Value;
            FModified = true;
        }

        protected internal void SetModificationDate(DateTime Value)
        {
            FModificationDate = Value;
            FModified = true;
        }

        protected internal void SetAssociatedFilePDFObject(TElPDFDictionary Value)
        {
            FAssociatedFilePDFObject = Value;
            FModified = true;
        }

        protected internal void SetAssociatedFileRelationship(short Value)
        {
            FAssociatedFileRelationship = Value;
            FModified = true;
        }

        /// <summary>
        /// Setting a relationship name also forces FAssociatedFileRelationship to 5, overwriting
        /// any value set earlier through AssociatedFileRelationship.
        /// </summary>
        protected internal void SetAssociatedFileRelationshipName(string Value)
        {
            FAssociatedFileRelationship = 5;
            FAssociatedFileRelationshipName = Value;
            FModified = true;
        }

        /// <summary>
        /// Starts with no content buffer and no PDF objects, empty strings and arrays, empty dates,
        /// a size of 0 and relationship 0. FModified starts false.
        /// </summary>
        public TElPDFFileAttachment() : base()
        {
            FDataStream = default;
            FModified = false;
            FObjectName = SBStrUtils.__Global.EmptyString;
            FFilename = SBStrUtils.__Global.EmptyString;
            FUnicodeFilename = SBStrUtils.__Global.EmptyString;
            FDescription = SBStrUtils.__Global.EmptyString;
            SBUtils.__Global.SetLength(ref FZlibOutputBuf, 0);
            FSubType = SBStrUtils.__Global.EmptyString;
            FSize = 0;
            FCreationDate = SBDateUtils.__Global.EmptyDateTime();
            FModificationDate = SBDateUtils.__Global.EmptyDateTime();
            SBUtils.__Global.SetLength(ref FMD5Checksum, 0);
            FAssociatedFileRelationship =
                        0;
            FAttObj = default;
            FStreamObj = default;
            FNamesObj = default;
            FAssociatedFilePDFObject = null;
        }

        /// <summary>
        /// Frees the content buffer if one exists, then releases the strings and arrays and drops
        /// the PDF object references before calling the base Destroy.
        /// </summary>
        public override void Destroy()
        {
            if (FDataStream != null)
            {
                {object TempObj = FDataStream; SBUtils.__Global.FreeAndNil(ref TempObj); FDataStream = (System.IO.MemoryStream)TempObj;}
            }


            SBUtils.__Global.ReleaseString(ref FObjectName);
            SBUtils.__Global.ReleaseString(ref FFilename);
            SBUtils.__Global.ReleaseString(ref FUnicodeFilename);
            SBUtils.__Global.ReleaseString(ref FDescription);
            SBUtils.__Global.ReleaseString(ref FSubType);
            SBUtils.__Global.ReleaseArray(ref FZlibOutputBuf);
            SBUtils.__Global.ReleaseArray(ref FMD5Checksum);
            FAttObj = null;
            FStreamObj = null;
            FNamesObj = null;
        FAssociatedFilePDFObject = null;
        base.Destroy();
        }

        /// <summary>
        /// Replaces any previous content with a full in-memory copy of Stream, then hashes that
        /// copy. Afterwards Save writes this copy and does not decode FStreamObj.
        /// </summary>
        public void Init(System.IO.Stream Stream)
        {
            SBHashFunction.TElHashFunction HashFunc;
            // The old buffer is freed first so that repeated Init calls do not leave earlier
            // buffers undisposed.
            if (FDataStream != null)
            {
                {object TempObj = FDataStream; SBUtils.__Global.FreeAndNil(ref TempObj); FDataStream = (System.IO.MemoryStream)TempObj;}
            }


            FDataStream = new System.IO.MemoryStream();
            SBStreams.__Global.CopyStream(Stream, FDataStream, 0, SBStreams.__Global.StreamSize(Stream), true);
            // The copy leaves the position at the end, so it is rewound to let the hash read the
            // whole content.
            FDataStream.Position = 0;
            try
            {
                HashFunc = new SBHashFunction.TElHashFunction(MD5AlgorithmId, (SBCryptoProv.TElCustomCryptoProvider)null);
                try
                {
                    HashFunc.UpdateStream(FDataStream, 0);
                    FMD5Checksum = HashFunc.Finish();
                }
                finally
                {
                    {object TempObj = HashFunc; SBUtils.__Global.FreeAndNil(ref TempObj); HashFunc = (SBHashFunction.TElHashFunction)TempObj;}
                }
            }
            catch (Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, @""))
                    throw;
                FMD5Checksum = SBUtils.__Global.EmptyArray();
            }
            // The size is measured on the caller's source stream, not on the in-memory copy.
            FSize = SBStreams.__Global.StreamSize(Stream);
            FModified = true;
        }

        /// <summary>
        /// Same as Init, but the content comes from Count bytes of Buffer starting at StartIndex.
        /// </summary>
        public void InitBytes(byte[] Buffer, int StartIndex, int Count)
        {
            SBHashFunction.TElHashFunction HashFunc;
            if (FDataStream != null)
            {
                {object TempObj = FDataStream; SBUtils.__Global.FreeAndNil(ref TempObj); FDataStream = (System.IO.MemoryStream)TempObj;}
            }


            FDataStream = new System.IO.MemoryStream();
            FDataStream.Write(Buffer, StartIndex, Count);
            FDataStream.Position = 0;
            try
            {
                HashFunc = new SBHashFunction.TElHashFunction(MD5AlgorithmId, (SBCryptoProv.TElCustomCryptoProvider)null);
                try
                {
                    HashFunc.UpdateStream(FDataStream, 0);
                    FMD5Checksum = HashFunc.Finish();
                }
                finally
                {
                    {object TempObj = HashFunc; SBUtils.__Global.FreeAndNil(ref TempObj); HashFunc = (SBHashFunction.TElHashFunction)TempObj;}
                }
            }
            catch (Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, @""))
                    throw;
                FMD5Checksum = SBUtils.__Global.EmptyArray();
            }
            // The size is measured on the in-memory copy, so it equals Count once Write succeeds.
            FSize = SBStreams.__Global.StreamSize(FDataStream);
            FModified = true;
        }

        /// <summary>
        /// Writes the attachment content to Stream. If nothing was loaded, it first decodes
        /// FStreamObj: it resolves the Filter entry, inflates FlateDecode data through
        /// HandleZlibOutput, undoes a PNG predictor if DecodeParms asks for one, and caches the
        /// result in FDataStream. If neither a buffer nor FStreamObj exists, nothing is written.
        /// </summary>
        public void Save(System.IO.Stream Stream)
        {
            SBZlib.TZlibContext Context = default;
            TElPDFDictionary DecodeParams;
            TElPDFObject FilterObj;
            string Filter;
            byte[] Buffer;
            int Predictor, PageWidth, Colors, BitsPerComponent;
            Buffer = default;
            Filter = default;
            if (FDataStream == null){
                SBUtils.__Global.SetLength(ref Buffer, 0);
                try
                {
                    // Defaults for the PNG decoder. They stay in effect unless DecodeParms gives a
                    // Predictor above 1.
                    PageWidth = 1;
                    Colors = 1;
                    BitsPerComponent = 8;
                    if (FStreamObj != null)
                    {
                        FilterObj = FStreamObj.Dict.GetItemByName(@"Filter");
                        FilterObj = SBPDFCore.__Global.UnwrapPDFObject(FilterObj);
                        Filter = @"";
                        // Accepted Filter forms are a single name or a one-element array holding a
                        // name. An empty array or a missing entry leaves Filter empty, which means
                        // unfiltered. Any other form raises the unsupported-filter error.
                        if (FilterObj is TElPDFName) {
                            Filter = (FilterObj as TElPDFName).Name;
                        }

                        else {
                            if (FilterObj is TElPDFArray) {
                                if ((FilterObj as TElPDFArray).Count == 1)
                                {
                                    if ((FilterObj as TElPDFArray)[0] is TElPDFName) {
                                        Filter = ((FilterObj as TElPDFArray)[0] as TElPDFName).Name;
                                    }
                                    else
                                    {
                                        throw new EElPDFError(ErrorUnsupportedEncodingFilter, @"Unsupported encoding filter");
                                    }
                                }
                                else
                                {
                                    if ((FilterObj as TElPDFArray).Count > 1)
                                    {
                                        throw new EElPDFError(ErrorUnsupportedEncodingFilter, @"Unsupported encoding filter");
                                    }
                                }
                            } else
                            {
                                if (FilterObj != null)
                                {
                                    throw new EElPDFError(ErrorUnsupportedEncodingFilter, @"Unsupported encoding filter");
                                }
                            }
                        }

                        if (SBStrUtils.__Global.CompareStr(Filter, @"FlateDecode") == 0)
                        {
                            Buffer = FStreamObj.Stream;
                            SBZlib.__Global.InitializeDecompressionEx(ref Context, true);
                            try
                            {
                                try
                                {
                                    // The accumulator is cleared so that bytes from an earlier
                                    // decode are not prepended to this one.
                                    SBUtils.__Global.SetLength(ref FZlibOutputBuf, 0);
                                    SBZlib.__Global.DecompressEx(ref Context, Buffer, (uint)(Buffer != null ? (uint)(Buffer.Length) : (uint)0), new SBZlib.TSBZLibOutputFunc(HandleZlibOutput), null);
                                }
                                finally
                                {
                                    // The zlib context is finalized even when decompression
                                    // throws. The outer catch then either rethrows through
                                    // DefaultExceptionHandler or wraps the message in a
                                    // decompression EElPDFError.
                                    SBZlib.__Global.FinalizeDecompressionEx(ref Context);
                                }
                            }
                            catch (Exception E)
                            {
                                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, @""))
                                    throw;
                                throw new EElPDFError(ErrorDecompression, @"Decompression error: {0}", E.Message);
                            }

                            // A missing DecodeParms dictionary means Predictor 1, which means no
                            // post-processing.
                            DecodeParams = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(FStreamObj.Dict, @"DecodeParms", false);
                            if (DecodeParams != null)
                            {
                                Predictor = SBPDFCore.__Global.GetIntObjectFromDictionary(DecodeParams, @"Predictor", 1, false);
                                // Columns, Colors and BitsPerComponent are read only for Predictor
                                // values above 1. With DecodeParms giving Predictor 12 and Columns
                                // 5, for example, DecodePNG gets width 5, 1 color and 8 bits per
                                // component.
                                if (Predictor > 1)
                                {
                                    PageWidth = SBPDFCore.__Global.GetIntObjectFromDictionary(DecodeParams, @"Columns", 1, false);
                                    Colors = SBPDFCore.__Global.GetIntObjectFromDictionary(DecodeParams, @"Colors", 1, false);
                                    BitsPerComponent = SBPDFCore.__Global.GetIntObjectFromDictionary(DecodeParams, @"BitsPerComponent", 8, false);
                                }
                            }
                            else
                            {
                                Predictor = 1;
                            }

                            if (Predictor != 1)
                            {
                                // Only predictors recognized by IsPNGPredictor are decoded. Any
                                // other value other than 1 raises the unsupported-predictor error.
                                if (SBPDFUtils.__Global.IsPNGPredictor(Predictor))
                                {
                                    FZlibOutputBuf = SBPDFUtils.__Global.DecodePNG(FZlibOutputBuf, 0, FZlibOutputBuf != null ? FZlibOutputBuf.Length : 0, PageWidth, Colors, BitsPerComponent);
                                }
                                else
                                {
                                    throw new EElPDFError(ErrorUnsupportedPredictor, @"Unsupported predictor algorithm: {0}", Predictor);
                                }

                            }
                        }
                        else
                        {
                            // A non-empty filter other than FlateDecode is rejected. An empty
                            // filter means the stream bytes are used exactly as stored.
                            if (Filter != null && Filter.Length > 0)
                            {
                                throw new EElPDFError(ErrorUnsupportedEncodingFilter, @"Unsupported encoding filter");
                            }
                            FZlibOutputBuf = FStreamObj.Stream;
                        }

                        // The decoded content is cached, so later Save calls skip decoding and
                        // copy it directly.
                        FDataStream = new System.IO.MemoryStream();
                        SBStreams.__Global.StreamWrite(FDataStream, FZlibOutputBuf);
                    }
                } finally {
                    // Filter is released even when decoding throws.
                    SBUtils.__Global.ReleaseString(ref Filter);
                }
            }

            // Reached both after decoding and when Init or InitBytes supplied content; the whole
            // buffer is copied from offset 0.
            if (FDataStream != null)
            {
                SBStreams.__Global.CopyStream(FDataStream, Stream, 0, SBStreams.__Global.StreamSize(FDataStream), true);
            }
        }

        /// <summary>
        /// Each setter below goes through its Set method, so any assignment raises FModified.
        /// </summary>
        public string ObjectName
        {
            get { return FObjectName; }
            set { SetObjectName(value); }
        }

        public string Filename
        {
            get { return FFilename; }
            set { SetFilename(value); }
        }

        public string UnicodeFilename
        {
            get { return FUnicodeFilename; }
            set { SetUnicodeFilename(value); }
        }

        public string Description
        {
            get { return FDescription; }
            set { SetDescription(value); }
        }

        public string SubType
        {
            get { return FSubType; }
            set { SetSubType(value); }
        }

        /// <summary>
        /// Read-only. It changes only when Init or InitBytes loads content.
        /// </summary>
        public long Size
        {
            get { return FSize; }
        }

        public DateTime CreationDate
        {
            get { return FCreationDate; }
            set { SetCreationDate(value); }
        }

        public DateTime ModificationDate
        {
            get { return FModificationDate; }
            set { SetModificationDate(value); }
        }

        /// <summary>
        /// Read-only. It is filled when content is loaded and is empty if hashing failed.
        /// </summary>
        public byte[] MD5Checksum
        {
            get { return FMD5Checksum; }
        }

        public TElPDFDictionary AssociatedFilePDFObject
        {
            get { return FAssociatedFilePDFObject; }
            set { SetAssociatedFilePDFObject(value); }
        }

        public short AssociatedFileRelationship
        {
            get { return FAssociatedFileRelationship; }
            set { SetAssociatedFileRelationship(value); }
        }

        /// <summary>
        /// Assigning a name also sets AssociatedFileRelationship to 5.
        /// </summary>
        public string AssociatedFileRelationshipName
        {
            get { return FAssociatedFileRelationshipName; }
            set { SetAssociatedFileRelationshipName(value); }
        }

    }
}
