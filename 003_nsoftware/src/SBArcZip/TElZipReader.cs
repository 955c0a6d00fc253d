/*
 * Reads ZIP archives. Opening runs a TElZipProcessor over the work stream; its header events build
 * the Directory tree, and a compressed or encrypted central directory is decoded through a unit
 * chain whose output is spooled and handed back on request. Extraction seeks to each entry's data
 * and pushes it through a chain of decryption, decompression and optional hashing units into a
 * file, a caller stream or nowhere, then compares CRCs. Passwords, user decisions, progress and
 * output streams come from events, with fallbacks when no handler is set. Open must succeed first,
 * and overlapping calls on one instance would overwrite the state the methods share in fields.
 */
using System;
using System.IO;

using SBUtils;
using SBArcBase;
using SBLists;
using SBZipUtils;
using SBZipEntities;
using SBDateUtils;
using System.Text;
using SBChSConv;
using SBAlgorithmIdentifier;
using SBX509;
using SBPublicKeyCrypto;
using SBHashFunction;
using SBCustomFSAdapter;
using SBCryptoProv;
using SBStreams;
using SBStrUtils;
using SBCustomCertStorage;
using SBDiskFSAdapter;

using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBZipUtils.__Global;
using static SBBufferUtils.__Global;
using static SBDateUtils.__Global;
using static SBRandom.__Global;
using static SBBaseClasses.__Global;
using static SBCustomFSAdapter.__Global;
using static SBArcBase.__Global;

namespace SBArcZip
{
    /// <summary>
    /// Archive reader built on TElBaseArchive; FWorkStream, FOpened, FOwnStream, FIsReadOnly,
    /// FDirectory and FFileShareMode are not declared here and come from that base.
    /// </summary>
    [SBTypes.PopulateAsyncMethods(true)]
    public class TElZipReader : TElBaseArchive
    {
        #region Variables

        /// <summary>
        /// File-name part of the extraction mask; set only by Extract(string) and cleared in its
        /// finally block, so the other Extract overloads see it empty and every file matches.
        /// </summary>
        protected internal string FFileMask;

        /// <summary>
        /// Directory part of the same mask; joined with FFileMask through PathConcatenate when
        /// matching file paths, and used alone when matching directory paths.
        /// </summary>
        protected internal string FDirectoryMask;

        /// <summary>
        /// Parser that drives opening; recreated by each InternalOpen and freed by Close, and used
        /// again by SeekToEntryData to read local headers during extraction.
        /// </summary>
        protected internal TElZipProcessor FZipProcessor;

        /// <summary>
        /// Current chain of processing units, shared by entry extraction and central-directory
        /// decoding. Index 0 always receives the raw archive bytes, and each unit hands its output
        /// to the next unit, a stream or an event.
        /// </summary>
        protected internal TSBDisposableObjectList FProcessingUnits;

        /// <summary>
        /// Set once the first central header has been handled, so certificate stores and directory
        /// signatures are read only from that header; Open(FileName) resets it.
        /// </summary>
        protected internal bool FFirstCentralHeaderLoaded;

        protected internal bool FDirectoryCompressed;

        protected internal bool FDirectoryEncrypted;

        /// <summary>
        /// Read buffer for entry data, sized to 65536 bytes by InternalBeginExtraction and reused
        /// for every block.
        /// </summary>
        protected internal byte[] FBuffer;

        /// <summary>
        /// Base folder passed to Extract; CheckExtractionTarget refuses any target that resolves
        /// outside it.
        /// </summary>
        protected internal string FExtractionPath;

        protected internal string FExtractionMask;

        /// <summary>
        /// True while an Extract call was given an output path; decides whether folders are created
        /// and entry files are opened under FExtractionPath.
        /// </summary>
        protected internal bool FExtractingToPath;

        /// <summary>
        /// Stream receiving the current entry's output; closed and freed after the entry only when
        /// FOwnExtractionStream is set.
        /// </summary>
        protected internal Stream FExtractionStream;

        /// <summary>
        /// CRC32 taken from the last non-hashing unit and compared with the entry's stored CRC
        /// after extraction.
        /// </summary>
        protected internal uint FExtractionCRC;

        /// <summary>
        /// Compressed bytes of the current entry read so far; the read loop runs until it equals
        /// Entry.CompressedSize.
        /// </summary>
        protected internal ulong FProcessed;

        /// <summary>
        /// Compressed bytes of entries finished in the current Extract call; added to FProcessed
        /// for the overall progress figure.
        /// </summary>
        protected internal ulong FOverallProcessed;

        /// <summary>
        /// Compressed bytes the current Extract call expects to read; reduced whenever an entry is
        /// declined or skipped, so overall progress can still reach the total.
        /// </summary>
        protected internal ulong FOverallTotal;

        /// <summary>
        /// True when this class opened the extraction stream itself through the file system adapter
        /// and must close it; false for entry or event streams, which stay with the caller.
        /// </summary>
        protected internal bool FOwnExtractionStream;

        /// <summary>
        /// When set, old-style decryption units get IgnorePasswordCheck, and a processing error on
        /// an encrypted entry is turned into a fatal "Invalid password" error.
        /// </summary>
        protected internal bool FIgnorePasswordCheck;

        /// <summary>
        /// Answer given for archive errors when no OnArchiveError handler is attached; the
        /// constructor sets it to true.
        /// </summary>
        protected internal bool FIgnoreArchiveErrors;

        protected internal bool FTryAltPasswordEncoding;

        /// <summary>
        /// Set when the user chose to skip the entry while its file or folder was being prepared;
        /// reset at the start of each InternalExtract.
        /// </summary>
        protected internal bool FSkipCurrentEntry;

        protected internal bool FRestoreAttributes;

        protected internal string FPassword;

        protected internal string FArchiveComment;

        /// <summary>
        /// Password most recently handed out by DoPasswordNeeded; compared there so the same stored
        /// password is not offered twice in a row.
        /// </summary>
        protected internal string FLastTriedPassword;

        /// <summary>
        /// Password that last passed a CRC check or decrypted the central directory;
        /// DoPasswordNeeded offers it first.
        /// </summary>
        protected internal string FLastSucceededPassword;

        protected internal TElCustomCertStorage FSigningCertificates;

        protected internal TElCustomCertStorage FEncryptingCertificates;

        /// <summary>
        /// Running hash over the central directory for signature checks; exists only from the first
        /// central header carrying a directory signature until ZipCentralDirectoryProcessed.
        /// </summary>
        protected internal TElHashFunction FCentralDirHashFunction;

        /// <summary>
        /// True once the central-directory chain has been finalized; with the spool length it tells
        /// ZipProcessCentralDirectory whether output is still pending.
        /// </summary>
        protected internal bool FCentralDirectoryProcessed;

        /// <summary>
        /// Decoded central-directory bytes produced by the unit chain but not yet handed to the
        /// processor; appended at the end and drained from the front.
        /// </summary>
        protected internal byte[] FCentralDirectorySpool;

        /// <summary>
        /// Flat list of entries kept by DoEntryAdded and DoEntryRemoved beside the Directory tree;
        /// cleared on open, failure and close.
        /// </summary>
        protected internal ArrayList FArchiveEntries;

        protected internal string FFilenamesCharset;

        /// <summary>
        /// Converts UTF-16 names into FFilenamesCharset; configured by SetFilenamesCharset.
        /// </summary>
        protected internal TPlConverter FFilenameToArchiveConverter;

        /// <summary>
        /// Converts archive name bytes from FFilenamesCharset back to UTF-16; configured together
        /// with the converter above.
        /// </summary>
        protected internal TPlConverter FFilenameFromArchiveConverter;

        protected internal bool FCaseSensitiveFilenames;

        /// <summary>
        /// When set, entries run through the unit chain but no output stream is prepared or
        /// written; CheckEntry sets it for the duration of a check.
        /// </summary>
        protected internal bool FDiscardOutput;

        /// <summary>
        /// Once set during a check, every later InternalExtract call returns at once, which ends
        /// the check early.
        /// </summary>
        protected internal bool FArchiveCheckFailed;

        /// <summary>
        /// Set only inside CheckEntry; a CRC mismatch then sets FArchiveCheckFailed instead of
        /// asking the user.
        /// </summary>
        protected internal bool FCheckingArchive;

        /// <summary>
        /// Cached text of the "mimetype" entry, filled lazily by GetMimeType.
        /// </summary>
        protected internal string FMimeType;

        protected internal TSBZipFilenameOriginPreference FFilenameOriginPreference;

        /// <summary>
        /// Disk adapter created in the constructor and used whenever FFileSystemAdapter is null.
        /// </summary>
        protected internal TElCustomFileSystemAdapter FDefaultFSAdapter;

        /// <summary>
        /// Adapter chosen by the caller; when present it takes precedence in CurrentFSAdapter.
        /// </summary>
        protected internal TElCustomFileSystemAdapter FFileSystemAdapter;

        protected internal TElCustomCryptoProviderManager FCryptoProviderManager;

        /// <summary>
        /// When set, central headers with a new path are added through AddUnparsedEntry instead of
        /// AddNewEntry.
        /// </summary>
        protected internal bool FFlatFoldersMode;

        /// <summary>
        /// Decides whether directories flagged FIsEphemeralDirectory count as entries in
        /// CalculateEntries.
        /// </summary>
        protected internal bool FGenerateEphemeralDirectoryEntries;

        protected internal TSBZipExtractionStreamNeededEvent FOnExtractionStreamNeeded;

        protected internal TSBZipProgressEvent FOnProgress;

        protected internal TSBZipExtractionStartEvent FOnExtractionStart;

        protected internal TSBZipExtractionFinishedEvent FOnExtractionFinished;

        protected internal TSBZipExtractionMakeDirectoryEvent FOnExtractionMakeDirectory;

        protected internal TSBZipUserActionNeededEvent FOnUserActionNeeded;

        protected internal TSBZipPasswordNeededEvent FOnPasswordNeeded;

        protected internal TSBZipPrivateKeyNeededEvent FOnPrivateKeyNeeded;

        protected internal TSBZipArchiveErrorEvent FOnArchiveError;
        #endregion

        #region Internal and protected functions

        /// <summary>
        /// Configures both converters as a pair, UTF-16 to the charset and back. A null or empty
        /// value is ignored and leaves the previous charset and converter settings in place.
        /// </summary>
        protected internal void SetFilenamesCharset(string Value)
        {
            if (Value?.Length > 0)
            {
                FFilenamesCharset = Value;
                FFilenameToArchiveConverter.SrcCharsetName = "unicode";
                FFilenameToArchiveConverter.DstCharsetName = Value;
                FFilenameFromArchiveConverter.SrcCharsetName = Value;
                FFilenameFromArchiveConverter.DstCharsetName = "unicode";
            }
        }

        // this function is called to convert the filename
        // to archive name (OEM)
        protected internal byte[] FilenameToBytes(string Filename)
        {
            // Null or empty names return an empty array without touching the converter.
            if ((Filename?.Length ?? 0) == 0)
                return EmptyArray();

            // Encoded as UTF-16 little-endian to match the "unicode" source side set by
            // SetFilenamesCharset; the converter then produces bytes in the archive charset.
            byte[] Name = System.Text.Encoding.Unicode.GetBytes(Filename);
            byte[] Output;
            FFilenameToArchiveConverter.Convert(Name, out Output, 0);
            byte[] Result = BytesOfAnsiString(Output);
            ReleaseString(ref Output);
            ReleaseString(ref Name);
            return Result;
        }

        // this function is called to convert the filename from archive name (OEM) to normal name
        protected internal string FilenameFromBytes(byte[] Filename)
        {
            byte[] _Name = null;

            // Null or empty input returns an empty string without touching the converter.
            if ((Filename?.Length ?? 0) == 0)
                return "";

            byte[] Name;
            // The converter turns archive bytes into UTF-16 output, which Encoding.Unicode then
            // decodes over the converted buffer's length.
            FFilenameFromArchiveConverter.Convert(AnsiStringOfBytes(Filename), out Name, 0);

            byte[] _S__1 = BytesOfAnsiString(Name);

            string Result = System.Text.Encoding.Unicode.GetString(_S__1, 0, Name?.Length ?? 0);
            ReleaseString(ref Name);
            ReleaseString(ref _Name);
            return Result;
        }

        /// <summary>
        /// Parses the archive in FWorkStream into the Directory tree. All state from a previous
        /// archive is cleared first, so a reopen starts with no entries, no remembered passwords
        /// and no processed central directory.
        /// </summary>
        protected internal void InternalOpen()
        {
            Directory.Clear();

            FArchiveEntries.Clear();

            FDirectoryCompressed = false;

            FDirectoryEncrypted = false;

            FLastSucceededPassword = "";

            FLastTriedPassword = "";

            FCentralDirectoryProcessed = false;

            // Any earlier processor is freed before the new one is created, so no old event wiring
            // stays attached.
            if (FZipProcessor != null)
            {
                object _ = FZipProcessor;
                FreeAndNil(ref _);
                FZipProcessor = (TElZipProcessor)_;
            }

            FZipProcessor = new TElZipProcessor();
            // Processor callbacks feed this reader: header events build entries, file-data events
            // skip entry bodies, and the central-directory events decode, spool and hash the
            // directory.
            FZipProcessor.OnLocalFileHeaderLoaded += ZipLocalFileHeaderLoaded;

            FZipProcessor.OnCentralFileHeaderLoaded += ZipCentralFileHeaderLoaded;

            FZipProcessor.OnDataDescriptorLoaded += ZipDataDescriptorLoaded;

            FZipProcessor.OnFileData += ZipFileData;

            FZipProcessor.OnFileHeadersLoaded += ZipFileHeadersLoaded;

            FZipProcessor.OnCentralDirectoryFound += ZipCentralDirectoryFound;

            FZipProcessor.OnProcessCentralDirectory += ZipProcessCentralDirectory;

            FZipProcessor.OnCentralDirectoryProcessed += ZipCentralDirectoryProcessed;

            FZipProcessor.OnArchiveError += ZipArchiveError;

            FZipProcessor.UseCentralDirectory = true;
            try
            {
                SBRndSeed(EmptyArray());
                // Process starts parsing and DataAvailable is pumped until Processed is true;
                // every callback wired above runs synchronously inside this loop.
                FZipProcessor.Process(FWorkStream);
                while (!FZipProcessor.Processed)
                {
                    FZipProcessor.DataAvailable();
                }

                // FOpened is set only after parsing finishes without an exception.
                FOpened = true;
            }
            catch (Exception)
            {
                // On failure the processor is freed and partial entries cleared before rethrowing,
                // leaving the reader unopened.
                object _ = FZipProcessor;
                FreeAndNil(ref _);
                FZipProcessor = (TElZipProcessor)_;

                Directory.Clear();

                FArchiveEntries.Clear();

                throw;
            }
        }

        /// <summary>
        /// Sums the compressed sizes of matching files under Entry, recursing into folders, which
        /// add nothing themselves. Example: a folder with files of 100 and 250 compressed bytes
        /// gives 350 without a mask, and 100 with a mask that matches only the first.
        /// </summary>
        protected internal ulong CalculateTotalExtractionSize(TElZipArchiveDirectoryEntry Entry)
        {
            int _I;
            ulong Result;
            if (Entry.IsDirectory)
            {
                Result = 0;
                for (_I = 0; _I <= Entry.EntriesCount - 1; _I++)
                {
                    Result += CalculateTotalExtractionSize(Entry[_I]);
                }
            }
            else
            {
                // With either mask set, a file counts only if its full path matches directory mask
                // plus file mask; case sensitivity follows CaseSensitiveFilenames.
                if (FFileMask?.Length > 0 || FDirectoryMask?.Length > 0)
                {
                    if (PathMatchesMask(Entry.Path, PathConcatenate(FDirectoryMask, FFileMask), FCaseSensitiveFilenames))
                        Result = Entry.CompressedSize;
                    else
                        Result = 0;
                }
                else
                    Result = Entry.CompressedSize;
            }

            return Result;
        }

        /// <summary>
        /// Counts entries that will be processed: a file is 1, a named folder is 1 plus its
        /// children, and the unnamed root, or an ephemeral folder while
        /// FGenerateEphemeralDirectoryEntries is off, counts only its children. Example: root
        /// holding folder "a" with two files gives 0 + 1 + 2 = 3.
        /// </summary>
        protected internal ulong CalculateEntries(TElZipArchiveDirectoryEntry Entry)
        {
            int _I;
            ulong Result;
            // An entry whose Process flag is off contributes 0, its whole subtree included.
            if (!Entry.Process)
            {
                Result = 0;
                return Result;
            }

            if (Entry.IsDirectory)
            {
                if ((Entry.FileName?.Length > 0)
                    && (Entry.FIsEphemeralDirectory ? FGenerateEphemeralDirectoryEntries : true))
                    Result = 1;
                else
                    Result = 0;

                for (_I = 0; _I <= Entry.EntriesCount - 1; _I++)
                {
                    Result += CalculateEntries(Entry[_I]);
                }
            }
            else
            {
                Result = 1;
            }

            return Result;
        }

        /// <summary>
        /// Builds the unit chain for one entry: a decompressor writing to FExtractionStream, a
        /// decryptor placed in front of it when the entry is encrypted, and a hashing unit appended
        /// when it is signed. Example: an encrypted, signed Deflate entry gives [decryptor, Deflate
        /// unit, hashing unit], with raw data entering at index 0.
        /// </summary>
        protected internal virtual void CreateExtractionProcessingUnits(TElZipArchiveDirectoryEntry Entry)
        {
            ClearProcessingUnits();

            // First unit is the visible one - the one that filters data uploaded by zip_extract_stream

            if (Entry.CompressionMethod == 0)
            {
                // Method 0 is handled by TElZipStoredProcessingUnit, writing straight to the
                // extraction stream.
                FProcessingUnits.Add(null);
                FProcessingUnits[0] = new TElZipStoredProcessingUnit();

                ((TElZipStoredProcessingUnit)FProcessingUnits[0]).OutputStream = FExtractionStream;
                ((TElZipStoredProcessingUnit)FProcessingUnits[0]).ProcessingEntry = Entry;
            }
            else if (Entry.CompressionMethod == 8 || Entry.CompressionMethod == 9)
            {
                // Methods 8 and 9 share the Deflate unit; its Deflate64 mode is switched on only
                // for method 9.
                FProcessingUnits.Add(null);
                FProcessingUnits[0] = new TElZipDeflateDecompressingUnit();

                ((TElZipDeflateDecompressingUnit)FProcessingUnits[0]).OutputStream = FExtractionStream;
                ((TElZipDeflateDecompressingUnit)FProcessingUnits[0]).ProcessingEntry = Entry;
                ((TElZipDeflateDecompressingUnit)FProcessingUnits[0]).Deflate64 = Entry.CompressionMethod == 9;
            }
            else if (Entry.CompressionMethod == 12)
            {
                FProcessingUnits.Add(null);
                FProcessingUnits[0] = new TElZipBZip2DecompressingUnit();

                ((TElZipBZip2DecompressingUnit)FProcessingUnits[0]).OutputStream = FExtractionStream;
                ((TElZipBZip2DecompressingUnit)FProcessingUnits[0]).ProcessingEntry = Entry;
            }
            else if (Entry.CompressionMethod == 14)
            {
                FProcessingUnits.Add(null);
                FProcessingUnits[0] = new TElZipLzmaDecompressingUnit();

                ((TElZipLzmaDecompressingUnit)FProcessingUnits[0]).OutputStream = FExtractionStream;
                ((TElZipLzmaDecompressingUnit)FProcessingUnits[0]).ProcessingEntry = Entry;
            }
            else
            {
                // Any other method stops extraction with a fatal error before any entry data is
                // read, since the seek has happened but no block has been processed yet.
                throw new EElZipFatalError(124933, "Compression algorithm is not supported");
            }

            // Set up decryption, if any

            if (Entry.Encrypted)
            {
                // The decompressor moves to slot 1 so the decryptor can take slot 0 and see the
                // raw bytes first; it forwards its output to slot 1 through OutputProcessingUnit.
                FProcessingUnits.Add(null);
                FProcessingUnits[1] = FProcessingUnits[0];
                // WinZip AES is checked before strong encryption, and every other encrypted entry
                // falls back to the old-style decryptor.
                if (Entry.WinZipEncryption)
                {
                    FProcessingUnits[0] = new TElZipWinZipAesDecryptingUnit();

                    ((TElZipWinZipAesDecryptingUnit)FProcessingUnits[0]).OutputProcessingUnit =
                        (TElZipProcessingUnit)FProcessingUnits[1];
                    ((TElZipWinZipAesDecryptingUnit)FProcessingUnits[0]).ProcessingEntry = Entry;
                    ((TElZipWinZipAesDecryptingUnit)FProcessingUnits[0]).Password = FPassword;
                    ((TElZipWinZipAesDecryptingUnit)FProcessingUnits[0]).OnPasswordNeeded =
                        ProcessingUnitPasswordNeeded;
                }
                else if (Entry.StrongEncryption)
                {
                    // Strong encryption also gets the expected CRC and file size and can ask for a
                    // private key as well as a password.
                    FProcessingUnits[0] = new TElZipStrongEncryptionDecryptingUnit();

                    ((TElZipStrongEncryptionDecryptingUnit)FProcessingUnits[0]).OutputProcessingUnit =
                        (TElZipProcessingUnit)FProcessingUnits[1];
                    ((TElZipStrongEncryptionDecryptingUnit)FProcessingUnits[0]).ProcessingEntry = Entry;
                    ((TElZipStrongEncryptionDecryptingUnit)FProcessingUnits[0]).Password = FPassword;
                    ((TElZipStrongEncryptionDecryptingUnit)FProcessingUnits[0]).FileCRC32 = Entry.CRC32;
                    ((TElZipStrongEncryptionDecryptingUnit)FProcessingUnits[0]).FileSize = (long)Entry.FileSize;
                    ((TElZipStrongEncryptionDecryptingUnit)FProcessingUnits[0]).OnPasswordNeeded =
                        ProcessingUnitPasswordNeeded;
                    ((TElZipStrongEncryptionDecryptingUnit)FProcessingUnits[0]).OnPrivateKeyNeeded =
                        ProcessingUnitPrivateKeyNeeded;
                }
                else
                {
                    // Only this decryptor is given IgnorePasswordCheck and TryAltPasswordEncoding.
                    FProcessingUnits[0] = new TElZipOldStyleDecryptingUnit();

                    ((TElZipOldStyleDecryptingUnit)FProcessingUnits[0]).OutputProcessingUnit =
                        (TElZipProcessingUnit)FProcessingUnits[1];
                    ((TElZipOldStyleDecryptingUnit)FProcessingUnits[0]).ProcessingEntry = Entry;
                    ((TElZipOldStyleDecryptingUnit)FProcessingUnits[0]).Password = FPassword;
                    ((TElZipOldStyleDecryptingUnit)FProcessingUnits[0]).IgnorePasswordCheck = FIgnorePasswordCheck;
                    ((TElZipOldStyleDecryptingUnit)FProcessingUnits[0]).TryAltPasswordEncoding = FTryAltPasswordEncoding;
                    ((TElZipOldStyleDecryptingUnit)FProcessingUnits[0]).OnPasswordNeeded = ProcessingUnitPasswordNeeded;
                }
            }

            // Set up hashing/signing, if any

            if (Entry.Signed)
            {
                // The hashing unit is appended last; Add returns its index, so _ - 1 is the
                // previous tail, which stops writing to the stream and forwards its output to the
                // hasher, which writes to the stream instead.
                var _obj = new TElZipStrongEncryptionHashingUnit();
                int _ = FProcessingUnits.Add(_obj);

                ((TElZipStrongEncryptionHashingUnit)FProcessingUnits[_]).ProcessingEntry = Entry;

                ((TElZipProcessingUnit)FProcessingUnits[_ - 1]).OutputStream = null;
                ((TElZipProcessingUnit)FProcessingUnits[_ - 1]).OutputProcessingUnit =
                    (TElZipProcessingUnit)FProcessingUnits[_];
                ((TElZipStrongEncryptionHashingUnit)FProcessingUnits[_]).OutputStream = FExtractionStream;
                ((TElZipStrongEncryptionHashingUnit)FProcessingUnits[_]).HashAlgorithm = 0;
            }

            // Units get the crypto provider manager and are initialized only after the whole chain
            // has been wired.
            for (int _I = 0; _I <= FProcessingUnits.Count - 1; _I++)
            {
                ((TElZipProcessingUnit)FProcessingUnits[_I]).CryptoProviderManager = FCryptoProviderManager;
                ((TElZipProcessingUnit)FProcessingUnits[_I]).InitializeProcessing();
            }
        }

        /// <summary>
        /// Called before each chain is built and after each entry, so a chain never outlives the
        /// entry or directory it was built for.
        /// </summary>
        protected internal void ClearProcessingUnits()
        {
            FProcessingUnits.Clear();
        }

        /// <summary>
        /// Opens the output file through the current adapter, asking the user when it exists or
        /// cannot be created. Returns null with FSkipCurrentEntry set when the answer is 4100, and
        /// throws for answers it does not handle.
        /// </summary>
        protected internal Stream CreateExtractionFile(TElZipArchiveDirectoryEntry Entry, string Path)
        {
            int Action = 0;
            TElCustomFileSystemAdapter input = CurrentFSAdapter();
            if (input.FileExists(Path))
            {
                // For an existing file, answer 4097 goes on to open it, 4100 skips, and 4098, the
                // default without a handler, raises "File already exists".
                DoUserActionNeeded(4100, "File already exists", Entry, Path, ref Action);

                if (Action == 4098)
                {
                    throw new EElZipFatalError(124946, "File already exists");
                }
                
                if (Action == 4100)
                {
                    FSkipCurrentEntry = true;
                    return null;
                }
                
                if (Action != 4097)
                {
                    throw new EElZipFatalError(124945, "Invalid action requested");
                }
            }

            Stream Result = null;
            var _RetryRequested = false;

            int FSRes;
            do
            {
                try
                {
                    // A non-zero adapter result is turned into an exception, so both kinds of
                    // failure reach the same catch.
                    FSRes = input.GetFileStream(Path, 4, FFileShareMode, ref Result);
                    if (FSRes != 0)
                    {
                        RaiseVFSAdapterErrorEx(input, FSRes, Path);
                    }
                }
                catch (Exception E)
                {
                    // Exceptions that DefaultExceptionHandler claims are rethrown without asking
                    // the user.
                    if (DefaultExceptionHandler(E, InternalObjectID))
                    {
                        throw;
                    }

                    // Answer 4099 repeats the attempt; 4098, the default, ends the loop with
                    // Result still null, so the check below raises "Cannot create file"; 4100
                    // skips the entry.
                    DoUserActionNeeded(4101, "Cannot create file", Entry, Path, ref Action);

                    if (Action == 4098)
                    {
                        _RetryRequested = true;
                    }
                    else if (Action == 4100)
                    {
                        FSkipCurrentEntry = true;
                        return null;
                    }
                    else
                    {
                        if (Action != 4099)
                        {
                            throw new EElZipFatalError(124945, "Invalid action requested");
                        }
                    }
                }
            } while (!(Result != null || _RetryRequested));

            // Result is null here only when the loop ended through answer 4098.
            if (Result == null)
            {
                throw new EElZipFatalError(124947, "Cannot create file");
            }

            return Result;
        }

        /// <summary>
        /// Prepares one entry for reading: gets the output stream unless Discard is set, moves
        /// FWorkStream to the entry's data, builds the unit chain and resets FProcessed. Callers
        /// then call InternalUpdateExtraction until FProcessed reaches CompressedSize, and
        /// InternalFinishExtraction after that.
        /// </summary>
        protected internal void InternalBeginExtraction(TElZipArchiveDirectoryEntry Entry, bool Discard)
        {
            // Clearing the last tried password lets DoPasswordNeeded offer the stored passwords
            // again for this entry.
            FLastTriedPassword = "";

            if (!Discard)
            {
                // FExtractionStream is passed by reference, so PrepareExtractionStream's direct
                // assignments to the field and to its parameter land in the same variable.
                PrepareExtractionStream(Entry, ref FExtractionStream);
                if (FSkipCurrentEntry)
                    return;

                // Reached when no branch in PrepareExtractionStream produced a stream.
                if (FExtractionStream == null)
                {
                    throw new EElZipError(124935, "No output stream");
                }
            }

            // The seek comes before the chain is built, so a bad offset or local header fails
            // before any unit exists.
            SeekToEntryData(Entry);

            // Create and chain up all the processing units
            CreateExtractionProcessingUnits(Entry);
            // For the case of "discard output" we modify the last unit in the chain
            // so that it discards any output without any further processing

            if (Discard)
            {
                ((TElZipProcessingUnit)FProcessingUnits[FProcessingUnits.Count - 1]).OutputStream = null;
            }

            // The read loop compares this counter with Entry.CompressedSize.
            FProcessed = 0;

            // Setting up buffer
            SetLength(ref FBuffer, 65536);
        }

        /// <summary>
        /// Reads at most one 64 KiB block of compressed data, pushes it into unit 0 and reports
        /// progress. Example: CompressedSize 150000 with FProcessed 131072 reads min(65536, 18928)
        /// = 18928 bytes, the last block.
        /// </summary>
        protected internal void InternalUpdateExtraction(TElZipArchiveDirectoryEntry Entry)
        {
            int lBufferSize;

            bool Cancel = false;

            lBufferSize = 65536;
            if ((ulong)lBufferSize > Entry.CompressedSize - FProcessed)
            {
                lBufferSize = (int)(Entry.CompressedSize - FProcessed);
            }

            // Reading data from archive
            lBufferSize = FWorkStream.Read(FBuffer, 0, lBufferSize);
            // A zero or negative read before CompressedSize is reached means the archive ends
            // early.
            if (lBufferSize <= 0)
            {
                throw new EElZipFatalError(124934, "Unexpected end of archive");
            }

            try
            {
                int _I = lBufferSize;
                var proc = FProcessingUnits[0] as TElZipProcessingUnit;
                // Unit 0 receives the whole block and passes data down the chain itself.
                proc.ProcessBlock(FBuffer, 0, ref _I);
            }
            catch (Exception E)
            {
                if (DefaultExceptionHandler(E, InternalObjectID))
                {
                    throw;
                }

                // With IgnorePasswordCheck set, a processing error on an encrypted entry becomes a
                // fatal "Invalid password" error instead of the original exception.
                if (Entry.Encrypted && FIgnorePasswordCheck)
                {
                    throw new EElZipFatalError(124937, "Invalid password");
                }
                
                throw;
            }

            // Progress counts compressed bytes read, not bytes written to the output.
            FProcessed += (uint)lBufferSize;
            DoProgress(FProcessed, Entry.CompressedSize, ref Cancel);
            // Cancelling through OnProgress aborts the whole operation with
            // EElZipOperationCancelledError, which InternalExtract rethrows untouched.
            if (Cancel)
            {
                throw new EElZipOperationCancelledError(124968, "Synchronous operation has been cancelled");
            }
        }

        /// <summary>
        /// Finalizes every unit in chain order so buffered output reaches its target, then reads
        /// the CRC from the tail unit, or from the unit before it when the tail is the hashing
        /// unit.
        /// </summary>
        protected internal virtual void InternalFinishExtraction(TElZipArchiveDirectoryEntry Entry)
        {
            int _I;

            // Finalizing processing
            for (_I = 0; _I <= FProcessingUnits.Count - 1; _I++)
                ((TElZipProcessingUnit)FProcessingUnits[_I]).FinalizeProcessing();

            _I = FProcessingUnits.Count - 1;
            if (FProcessingUnits[_I] is TElZipStrongEncryptionHashingUnit)
            {
                _I--; // hashing unit is bypassed
            }

            FExtractionCRC = ((TElZipProcessingUnit)FProcessingUnits[_I]).CRC32;
        }

        /// <summary>
        /// Extracts one entry, recursing into folders. A folder is created or announced, then its
        /// children are visited; a file is read through the unit chain, CRC-checked and retried
        /// when the user asks. Declined or skipped entries have their compressed size removed from
        /// FOverallTotal.
        /// </summary>
        protected internal virtual void InternalExtract(TElZipArchiveDirectoryEntry Entry)
        {
            int _I = 0;

            bool DoExtract = false;

            FSkipCurrentEntry = false;

            // Once a check has failed, the remaining entries are skipped, which also cuts the
            // recursion short.
            if ((FCheckingArchive && FArchiveCheckFailed))
            {
                return;
            }

            // if it is directory - just write directory information
            if (Entry.IsDirectory)
            {
                // The unnamed root has no folder step of its own and goes straight to its
                // children.
                if (Entry.FileName?.Length > 0)
                {
                    do
                    {
                        try
                        {
                            NotifyExtractionStart(Entry, ref DoExtract);
                            if (!DoExtract)
                            {
                                // Declining a folder drops its whole subtree's size from the total
                                // and skips its children.
                                FOverallTotal -= CalculateTotalExtractionSize(Entry);
                                return;
                            }

                            // The folder is made when no mask is set, when its own path matches
                            // the directory mask, or when any descendant matches; otherwise it and
                            // its children are skipped.
                            if ((FDirectoryMask?.Length ?? 0) == 0 && (FFileMask?.Length ?? 0) == 0
                                || FDirectoryMask?.Length > 0
                                   && PathMatchesMask(Entry.Path, FDirectoryMask, FCaseSensitiveFilenames)
                                || SubentriesMatchingExtractionMask(Entry))
                            {
                                PrepareExtractionDirectory(Entry);
                                if (FSkipCurrentEntry)
                                {
                                    FOverallTotal -= CalculateTotalExtractionSize(Entry);
                                    return;
                                }

                                NotifyExtractionFinished(Entry);

                                // Ends the retry loop after the folder step succeeds.
                                DoExtract = false;
                            }
                            else
                            {
                                return;
                            }
                        }
                        catch (EElZipOperationCancelledError)
                        {
                            throw;
                        }
                        catch (Exception E)
                        {
                            if (DefaultExceptionHandler(E, InternalObjectID))
                            {
                                throw;
                            }

                            // For other errors the user decides: 4099 repeats the folder step,
                            // 4097 goes on to the children, and any other answer, including the
                            // default 4098, rethrows.
                            DoUserActionNeeded(4097, E.Message, Entry, "", ref _I);

                            if (_I == 4099)
                            {
                                DoExtract = true;
                            }
                            else if (_I == 4097)
                            {
                                DoExtract = false;
                            }
                            else
                            {
                                throw;
                            }
                        }
                    } while (DoExtract);
                }

                // Each child's output path is built from its parent's, so nested entries end up
                // under the same base folder.
                for (_I = 0; _I <= Entry.EntriesCount - 1; _I++)
                {
                    if (FExtractingToPath)
                    {
                        Entry[_I].ExtractionPath =
                            PathConcatenate(Entry.ExtractionPath, Entry[_I].FileName);
                    }

                    // Subfolders are always visited; files only when no file mask is set or their
                    // path matches directory mask plus file mask.
                    if ((Entry[_I].IsDirectory)
                        || (FFileMask?.Length ?? 0) == 0
                        || PathMatchesMask(Entry[_I].Path, PathConcatenate(FDirectoryMask, FFileMask),
                            FCaseSensitiveFilenames))
                        InternalExtract(Entry[_I]);
                }
            }
            else
            {
                // Loop for "OnDoEntryExtractionStart"
                // This is used for retry functionality
                do
                {
                    try
                    {
                        // A declined file leaves the retry loop and only adjusts the total.
                        NotifyExtractionStart(Entry, ref DoExtract);
                        if (!DoExtract)
                        {
                            FOverallTotal -= Entry.CompressedSize;
                            break;
                        }

                        try
                        {
                            // Begin extraction
                            InternalBeginExtraction(Entry, FDiscardOutput);
                            // The user chose to skip while the output file was being created.
                            if (FSkipCurrentEntry)
                            {
                                FOverallTotal -= Entry.CompressedSize;
                                break;
                            }

                            // Loop to extract data from archive into the extraction stream
                            // Loop stops when no more data available or error occured
                            while (FProcessed < Entry.CompressedSize)
                            {
                                // Each call adds the bytes read to FProcessed, so the loop ends at
                                // exactly CompressedSize or throws on a short read.
                                InternalUpdateExtraction(Entry);
                            }

                            InternalFinishExtraction(Entry);
                        }
                        finally
                        {
                            // The chain is cleared and an owned stream closed even when extraction
                            // throws, so no file stays open before a retry or rethrow.
                            ClearProcessingUnits();
                            if (FOwnExtractionStream && FExtractionStream != null)
                            {
                                FExtractionStream.Close();
                                object _ = FExtractionStream;
                                FreeAndNil(ref _);
                                FExtractionStream = (Stream)_;
                            }
                        }

                        // restore attrs
                        if (!FDiscardOutput 
                            && (FExtractingToPath || Entry.ExtractionPath?.Length > 0) 
                            && FRestoreAttributes)
                            DoSetEntryAttributes(Entry, "");

                        // Reset before the CRC check; a mismatch or a caught error can set it
                        // again to retry the entry.
                        DoExtract = false;
                        var verify = true;
                        // For WinZip-encrypted entries with encryption version above 1, the CRC is
                        // not compared.
                        if (Entry.WinZipEncryption && Entry.WinZipEncryptionVersion > 1)
                            verify = false;

                        if (verify && FExtractionCRC != Entry.CRC32)
                        {
                            // During CheckEntry a mismatch is recorded without prompting and ends
                            // this entry.
                            if (FCheckingArchive)
                            {
                                FArchiveCheckFailed = true;
                                break;
                            }

                            // Answer 4099 retries the whole entry, 4097 accepts the mismatch
                            // without firing OnExtractionFinished or counting progress, and any
                            // other answer, including the default 4098, throws.
                            DoUserActionNeeded(
                                4098, 
                                "CRC mismatch",
                                Entry, "", ref _I);

                            if (_I == 4099)
                                DoExtract = true;
                            else
                            {
                                if (_I != 4097)
                                    throw new EElZipFatalError(124934, "CRC mismatch");
                            }
                        }
                        else
                        {
                            NotifyExtractionFinished(Entry);

                            // Counted only on success, so overall progress leaves out failed or
                            // retried attempts; the tried password is remembered as successful for
                            // encrypted entries.
                            FOverallProcessed += Entry.CompressedSize;

                            // mark password as "successful"; used for "reset password"
                            if (Entry.Encrypted)
                                FLastSucceededPassword = FLastTriedPassword;
                        }
                    }
                    catch (EElZipOperationCancelledError)
                    {
                        // Cancellation and fatal errors bypass the user prompt and propagate at
                        // once.
                        throw;
                    }
                    catch (EElZipFatalError)
                    {
                        throw;
                    }
                    catch (Exception E)
                    {
                        if (DefaultExceptionHandler(E, InternalObjectID))
                        {
                            throw;
                        }

                        // For other errors, 4099 retries, 4097 skips the entry and removes its
                        // size from the total, and any other answer rethrows.
                        DoUserActionNeeded(4097, E.Message, Entry, "", ref _I);

                        if (_I == 4099)
                            DoExtract = true;
                        else
                        {
                            if (_I == 4097)
                            {
                                FOverallTotal -= Entry.CompressedSize;
                                DoExtract = false;
                            }
                            else
                                throw;
                        }
                    }
                } while (DoExtract);
            }
        }

        // load local file header
        protected internal void ZipLocalFileHeaderLoaded(object Sender, TElZipLocalFileHeader Header)
        {
            // Names flagged with general-purpose bit 11 (0x800) are UTF-8 whatever
            // FilenameOriginPreference says. Otherwise fopHeader converts with
            // FilenamesCharset. fopExtension requires the Unicode path extra field with a valid CRC
            // and fails without it. fopAuto tries that field and falls back to the
            // charset.
            TElZipArchiveDirectoryEntry _Entry;
            string _S = null;

            if ((Header.GeneralBitFlag & 0x800) != 0)
            {
                // use UTF-8
                _S = UTF8ToStr(Header.FileName);
            }
            else
            {
                switch (FilenameOriginPreference)
                {
                    case TSBZipFilenameOriginPreference.fopHeader:
                        _S = FilenameFromBytes(Header.FileName);
                        break;
                    case TSBZipFilenameOriginPreference.fopExtension:
                        {
                            var utf8Extension = Header.Extensions.ExtensionByType(0x7075, 0) as TElZipEntityUTF8FileNameExtension;
                            if (utf8Extension != null && utf8Extension.CRC32Valid)
                            {
                                _S = UTF8ToStr(utf8Extension.FileName);
                            }
                            else
                            {
                                throw new EElZipFatalError(124934, "Invalid local file header");
                            }
                            break;
                        }
                    case TSBZipFilenameOriginPreference.fopAuto:
                        var utf8Ext = Header.Extensions.ExtensionByType(0x7075, 0) as TElZipEntityUTF8FileNameExtension;
                        if (utf8Ext != null && utf8Ext.CRC32Valid)
                        {
                            _S = UTF8ToStr(utf8Ext.FileName);
                        }
                        else
                        {
                            _S = FilenameFromBytes(Header.FileName);
                        }
                        break;
                }
            }

            // Each local header adds a new entry; a null result from AddNewEntry is treated as an
            // internal error.
            _Entry = Directory.AddNewEntry(_S);
            if (_Entry != null)
                _Entry.LoadFromLocalFileHeader(Header);
            else
            {
                throw new EElZipFatalError(124929, "Internal error");
            }

            // Entries read from the archive are flagged as already compressed.
            _Entry.FAlreadyCompressed = true;
        }

        // load data_desc
        protected internal void ZipDataDescriptorLoaded(object Sender, TElZipLocalFileHeader Header)
        {
        }

        // load file_header
        protected internal void ZipCentralFileHeaderLoaded(object Sender, TElZipCentralFileHeader Header)
        {
            TElZipArchiveDirectoryEntry _Entry;
            TElZipStrongEncryptionSignatureInfo SigInfo;

            byte[] TmpBuf = null;

            int _I;

            string _S = null;

            // Names are decoded exactly as in ZipLocalFileHeaderLoaded, so both headers of one
            // file give the same path and the lookup below can pair them.
            if ((Header.GeneralBitFlag & 0x800) != 0)
            {
                // use UTF-8
                _S = UTF8ToStr(Header.FileName);
            }
            else
            {
                switch (FilenameOriginPreference)
                {
                    case TSBZipFilenameOriginPreference.fopHeader:
                        _S = FilenameFromBytes(Header.FileName);
                        break;
                    case TSBZipFilenameOriginPreference.fopExtension:
                        {
                            var utf8Extension = Header.Extensions.ExtensionByType(0x7075, 0) as TElZipEntityUTF8FileNameExtension;
                            if (utf8Extension != null && utf8Extension.CRC32Valid)
                            {
                                _S = UTF8ToStr(utf8Extension.FileName);
                            }
                            else
                            {
                                throw new EElZipFatalError(124934, "Invalid local file header");
                            }
                            break;
                        }
                    case TSBZipFilenameOriginPreference.fopAuto:
                        var utf8Ext = Header.Extensions.ExtensionByType(0x7075, 0) as TElZipEntityUTF8FileNameExtension;
                        if (utf8Ext != null && utf8Ext.CRC32Valid)
                        {
                            _S = UTF8ToStr(utf8Ext.FileName);
                        }
                        else
                        {
                            _S = FilenameFromBytes(Header.FileName);
                        }
                        break;
                }
            }

            // Check whether the local header was loaded

            _Entry = Directory.EntryWithPath(_S);
            
            // A new entry is added when no entry has this path or the existing one already has a
            // central header, so duplicate names become separate entries. In FlatFoldersMode,
            // AddUnparsedEntry is used instead of AddNewEntry.
            if (_Entry == null || _Entry.CentralHeaderLoaded)
            {
                if (FFlatFoldersMode)
                {
                    _Entry = Directory.AddUnparsedEntry(_S);
                }
                else
                {
                    _Entry = Directory.AddNewEntry(_S);
                }
            }

            // Central header data is loaded onto whatever the local header already put into the
            // entry.
            if (_Entry != null)
                _Entry.LoadFromCentralFileHeader(Header);
            else
            {
                throw new EElZipFatalError(124929, "Internal error");
            }

            _Entry.FAlreadyCompressed = true;

            // Load special info from the first file header

            if (!FFirstCentralHeaderLoaded)
            {
                // Certificate stores and directory signatures are read only once per open, from
                // the first central header and the archive extra data.
                FFirstCentralHeaderLoaded = true;

                // certificates
                if (Header.Extensions.CertificateStore != null)
                {
                    TmpBuf = Header.Extensions.CertificateStore.StoreData;
                    // The certificate store is loaded as PKCS#7; a non-zero result aborts opening
                    // with "Invalid certificate storage".
                    _I = FSigningCertificates.LoadFromBufferPKCS7(TmpBuf);
                    if (_I != 0)
                    {
                        throw new EElZipError(124944, "Invalid certificate storage");
                    }
                }

                // Central directory signature
                if (Header.Extensions.CentralDirectorySignature != null)
                {
                    // A directory signature adds a signature record to the root and starts a hash
                    // over the central directory with the algorithm that record names; any earlier
                    // hash object is freed first.
                    SigInfo = new TElZipStrongEncryptionSignatureInfo();
                    SigInfo.FSignatureExtension.Assign(Header.Extensions.CentralDirectorySignature);
                    SigInfo.LoadFromExtension();

                    Directory.FSignatures.Add(SigInfo);

                    if (FCentralDirHashFunction != null)
                    {
                        object _ = FCentralDirHashFunction;
                        FreeAndNil(ref _);
                        FCentralDirHashFunction = (TElHashFunction)_;
                    }

                    // Preparing hash function
                    FCentralDirHashFunction =
                        new TElHashFunction(ZipHashAlgorithmToSBB((int)SigInfo.HashAlgorithm), (TElCustomCryptoProvider)null);
                }

                // Digital signature (again, if it is present)
                // Digital signature is located in archive data; the only way to detect if it is present, is to open all archive entries
                // What we CAN do here, is to check if it is present - by checking if directory is compressed or encrypted
                if ((FZipProcessor.CentralDirectoryCompressed
                     || FZipProcessor.CentralDirectoryEncrypted)
                    && FZipProcessor.ArchiveExtraData != null)
                {
                    // Directory signature
                    if (FZipProcessor.ArchiveExtraData.Extensions.CentralDirectorySignature != null)
                    {
                        SigInfo = new TElZipStrongEncryptionSignatureInfo();
                        SigInfo.FSignatureExtension.Assign(FZipProcessor.ArchiveExtraData.Extensions
                            .CentralDirectorySignature);
                        SigInfo.LoadFromExtension();

                        Directory.FSignatures.Add(SigInfo);

                        if (FCentralDirHashFunction != null)
                        {
                            object _ = FCentralDirHashFunction;
                            FreeAndNil(ref _);
                            FCentralDirHashFunction =
                                (TElHashFunction)_;
                        }

                        // Preparing hash function
                        FCentralDirHashFunction =
                            new TElHashFunction(ZipHashAlgorithmToSBB((int)SigInfo.HashAlgorithm), (TElCustomCryptoProvider)null);

                        // The hash starts with the archive extra data record: its 0x08064B50
                        // signature followed by its body.
                        SetLength(ref TmpBuf, 4);
                        UINT32ToBuffer(ref TmpBuf, 0, 0x08064B50u);

                        FCentralDirHashFunction.Update(TmpBuf, 0, 4);

                        FCentralDirHashFunction.Update(FZipProcessor.ArchiveExtraData.Body, 0,
                            FZipProcessor.ArchiveExtraData.Body?.Length ?? 0);

                        ReleaseArray(ref TmpBuf);
                    }

                    // certificates
                    if (FZipProcessor.ArchiveExtraData.Extensions.CertificateStore != null)
                    {
                        TmpBuf = FZipProcessor.ArchiveExtraData.Extensions.CertificateStore.StoreData;
                        _I = FSigningCertificates.LoadFromBufferPKCS7(TmpBuf);
                        if (_I != 0)
                        {
                            throw new EElZipError(124944, "Invalid certificate storage");
                        }
                    }
                }
            }

            // central directory signature
            if (FCentralDirHashFunction != null)
            {
                // Every central header, the first included, is fed to the hash as its 0x02014B50
                // signature plus body, in directory order.
                SetLength(ref TmpBuf, 4);
                UINT32ToBuffer(ref TmpBuf, 0, 0x02014B50u);

                FCentralDirHashFunction.Update(TmpBuf, 0, 4);

                FCentralDirHashFunction.Update(Header.Body, 0,
                    Header.Body?.Length ?? 0);

                ReleaseArray(ref TmpBuf);
            }
        }

        // load file data
        protected internal void ZipFileData(object Sender, TElZipLocalFileHeader Header)
        {
            // Skips the entry's compressed bytes while opening; the data is read later by
            // SeekToEntryData and the extraction loop.
            FWorkStream.Seek((long)Header.CompressedSize, SeekOrigin.Current);
        }

        // called when all file headers loaded
        protected internal void ZipFileHeadersLoaded(object Sender)
        {
        }

        // called when the central directory is found (actual loading / data processing / decompression / decryption still not started, though)
        protected internal void ZipCentralDirectoryFound(object Sender)
        {
            // Runs before the directory itself is read: records the archive comment and, for a
            // compressed or encrypted directory, builds the decoding chain and empties the spool.
            FArchiveComment = StringOfBytes(FZipProcessor.EndOfCentralDir.Comment);

            DirectoryCompressed = FZipProcessor.CentralDirectoryCompressed;
            DirectoryEncrypted = FZipProcessor.CentralDirectoryEncrypted;

            if (DirectoryCompressed || DirectoryEncrypted)
            {
                // Creating and preparing data processing units
                FCentralDirectoryProcessed = false;

                SetLength(ref FCentralDirectorySpool, 0);

                // This chain occupies FProcessingUnits until ZipProcessCentralDirectory finalizes
                // and clears it.
                InitializeCentralDirectoryUnits();
            }
        }

        /// <summary>
        /// Called by the processor for decoded directory bytes: raw input goes into the unit chain,
        /// its output lands in the spool through ZipCentralDirectoryOutput, and up to ProcessedSize
        /// spooled bytes are returned. A call with Size 0 finalizes and clears the chain; later
        /// calls only drain the spool, and ProcessedSize becomes 0 once it is empty.
        /// </summary>
        protected internal void ZipProcessCentralDirectory(object Sender, byte[] Buffer, int Index, int Size, ref byte[] ProcessedData, int ProcessedIndex, ref int ProcessedSize)
        {
            if (!FCentralDirectoryProcessed || FCentralDirectorySpool?.Length > 0)
            {
                if (!FCentralDirectoryProcessed)
                {
                    // process raw data
                    ((TElZipProcessingUnit)FProcessingUnits[0]).ProcessBlock(Buffer, 0, ref Size);
                }

                // Finalizing can flush more output into the spool, which the copy below then hands
                // back.
                if (Size == 0)
                {
                    // Finalize data processing
                    for (int _I = 0; _I <= FProcessingUnits.Count - 1; _I++)
                        ((TElZipProcessingUnit)FProcessingUnits[_I]).FinalizeProcessing();

                    ClearProcessingUnits();

                    FCentralDirectoryProcessed = true;
                }

                // Example: a spool of 10 bytes and ProcessedSize 4 copies 4 bytes out, moves the
                // remaining 6 to the front and shrinks the spool to 6.
                int _I2 = (int)Min(ProcessedSize, FCentralDirectorySpool?.Length ?? 0);
                ProcessedSize = _I2;
                if (_I2 > 0)
                {
                    SBMove(FCentralDirectorySpool, 0, ProcessedData, ProcessedIndex, _I2);
                    SBMove(
                        FCentralDirectorySpool, _I2, 
                        FCentralDirectorySpool, 0, 
                        (FCentralDirectorySpool?.Length ?? 0) - _I2);
                    SetLength(ref FCentralDirectorySpool, 
                        (FCentralDirectorySpool?.Length ?? 0) - _I2);
                }
            }
            else
            {
                ProcessedSize = 0;
            }
        }

        /// <summary>
        /// Tail of the central-directory chain: appends each output block to the spool. Example: a
        /// spool of length 5 and Size 3 grows to 8, with the block at positions 5 to 7.
        /// </summary>
        protected internal void ZipCentralDirectoryOutput(object Sender, byte[] Buffer, int Index, int Size)
        {
            if (Size > 0)
            {
                int _I = FCentralDirectorySpool?.Length ?? 0;
                SetLength(ref FCentralDirectorySpool, _I + Size);
                SBMove(Buffer, Index, FCentralDirectorySpool, _I, Size);
            }
        }

        /// <summary>
        /// Completes the directory signature: the finished hash becomes the first signature's
        /// ContentHash, which ValidateDirectorySignature needs, and the hash object is freed.
        /// </summary>
        protected internal void ZipCentralDirectoryProcessed(object Sender)
        {

            if (FCentralDirHashFunction != null && Directory.Signed)
            {
                Directory.Signatures[0].ContentHash = FCentralDirHashFunction.Finish();

                object _S = FCentralDirHashFunction;
                FreeAndNil(ref _S);
                FCentralDirHashFunction = (TElHashFunction)_S;
            }

            // The stored signature bytes are reversed into FSignatureData before ValidateSignature
            // uses them.
            if (Directory.Signed && FZipProcessor.CentralDirectorySignature != null)
            {
                Directory.Signatures[0].FSignatureData =
                    ReverseBuffer(FZipProcessor.CentralDirectorySignature.CentralSignature);
            }

            // A directory that decrypted marks the last tried password as successful, so entries
            // get it first.
            if (FZipProcessor.CentralDirectoryEncrypted)
            {
                FLastSucceededPassword = FLastTriedPassword;
            }
        }

        /// <summary>
        /// Without a handler, the processor's TryContinue becomes IgnoreArchiveErrors, which the
        /// constructor sets to true.
        /// </summary>
        protected internal void ZipArchiveError(object Sender, int ErrorCode, string ErrorMessage, ref bool TryContinue)
        {
            if (FOnArchiveError != null)
            {
                FOnArchiveError(Sender, ErrorCode, ErrorMessage, ref TryContinue);
            }
            else
            {
                TryContinue = FIgnoreArchiveErrors;
            }
        }

        /// <summary>
        /// Returns true as soon as any descendant matches: subfolders against the directory mask,
        /// searched deeper only when they do not match themselves, and files against directory plus
        /// file mask. A file entry passed as Parent gives false.
        /// </summary>
        protected internal bool SubentriesMatchingExtractionMask(TElZipArchiveDirectoryEntry Parent)
        {
            int _I;
            bool Result = false;
            if (Parent.IsDirectory)
            {
                for (_I = 0; _I <= Parent.EntriesCount - 1; _I++)
                {
                    if (Parent[_I].IsDirectory)
                    {
                        Result = Result || PathMatchesMask(Parent[_I].Path, FDirectoryMask, FCaseSensitiveFilenames);
                        if (!Result)
                        {
                            Result = Result || SubentriesMatchingExtractionMask(Parent[_I]);
                        }
                    }
                    else
                    {
                        Result = Result || PathMatchesMask(Parent[_I].Path,
                            PathConcatenate(FDirectoryMask, FFileMask), FCaseSensitiveFilenames);
                    }

                    if (Result)
                        return Result;
                }
            }
            else
            {
                Result = false;
            }

            return Result;
        }

        /// <summary>
        /// Virtual hooks that keep FArchiveEntries as a flat list of entries alongside the tree.
        /// </summary>
        protected internal virtual void DoEntryAdded(TElZipArchiveDirectoryEntry Entry)
        {
            FArchiveEntries.Add(Entry);
        }

        protected internal virtual void DoEntryRemoved(TElZipArchiveDirectoryEntry Entry)
        {
            FArchiveEntries.Remove(Entry);
        }

        /// <summary>
        /// Applies stored attributes and times to an extracted file or folder. The target is
        /// LocalPath if given, otherwise Entry.ExtractionPath; with neither, nothing happens even
        /// while extracting to a path. FileAttributesCompatibility 0 uses raw attributes and one
        /// time for all three dates, 3 prefers the Unix times when present, and other values set
        /// times only.
        /// </summary>
        protected internal void DoSetEntryAttributes(TElZipArchiveDirectoryEntry Entry, string LocalPath)
        {
            if (FExtractingToPath || Entry.ExtractionPath?.Length > 0 || LocalPath?.Length > 0)
            {
                TElVFSEntryInformation Info;
                string TargetPath;

                if (LocalPath?.Length > 0)
                {
                    TargetPath = LocalPath;
                }
                else if (Entry.ExtractionPath?.Length > 0)
                {
                    TargetPath = Entry.ExtractionPath;
                }
                else
                {
                    TargetPath = "";
                }

                if (TargetPath.Length == 0)
                    return;

                // Field mask passed to SetEntryInformation; the last branch clears bit 0, passing
                // 14 instead of 15, and sets no attributes there.
                int WhichTimestamp = 15;

                if (Entry.FileAttributesCompatibility == 0)
                {
                    // MS-DOS
                    Info = new TElVFSEntryInformation();
                    try
                    {
                        Info.Attributes = Entry.Attributes.RawAttributes;
                        // ModTime is passed through LocalTimeToUTCTime, so it is treated as local
                        // time.
                        Info.DateModified = LocalTimeToUTCTime(Entry.Attributes.ModTime);
                        Info.DateAccessed = Info.DateModified;
                        Info.DateCreated = Info.DateModified;

                        CurrentFSAdapter().SetEntryInformation(TargetPath, Info, WhichTimestamp);
                    }
                    finally
                    {
                        // The info object is freed even when the adapter call throws.
                        object _ = Info;
                        FreeAndNil(ref _);
                        Info = (TElVFSEntryInformation)_;
                    }
                }
                else if (Entry.FileAttributesCompatibility == 3)
                {
                    // Unix
                    Info = new TElVFSEntryInformation();
                    try
                    {
                        Info.Attributes = Entry.Attributes.RawAttributes;
                        Info.DateModified = LocalTimeToUTCTime(Entry.Attributes.ModTime);
                        // Unix times replace the DOS time when available; a missing access or
                        // creation time falls back to the modification time.
                        if (Entry.UnixAttributes.ModifyTimeAvailable)
                        {
                            Info.DateModified = LocalTimeToUTCTime(Entry.UnixAttributes.ModifyTime);
                        }

                        if (Entry.UnixAttributes.AccessTimeAvailable)
                        {
                            Info.DateAccessed = LocalTimeToUTCTime(Entry.UnixAttributes.AccessTime);
                        }
                        else
                        {
                            Info.DateAccessed = Info.DateModified;
                        }

                        if (Entry.UnixAttributes.CreateTimeAvailable)
                        {
                            Info.DateCreated = LocalTimeToUTCTime(Entry.UnixAttributes.CreateTime);
                        }
                        else
                        {
                            Info.DateCreated = Info.DateModified;
                        }

                        CurrentFSAdapter().SetEntryInformation(TargetPath, Info, WhichTimestamp);
                    }
                    finally
                    {
                        object _ = Info;
                        FreeAndNil(ref _);
                        Info = (TElVFSEntryInformation)_;
                    }
                }
                else
                {
                    // other platform
                    Info = new TElVFSEntryInformation();
                    try
                    {
                        Info.DateModified = LocalTimeToUTCTime(Entry.Attributes.ModTime);
                        Info.DateAccessed = Info.DateModified;
                        Info.DateCreated = Info.DateModified;

                        CurrentFSAdapter().SetEntryInformation(TargetPath, Info, WhichTimestamp & ~1);
                    }
                    finally
                    {
                        object _ = Info;
                        FreeAndNil(ref _);
                        Info = (TElVFSEntryInformation)_;
                    }
                }
            }
        }

        /// <summary>
        /// Reports entry progress plus overall progress. Example: 2000 bytes finished in earlier
        /// entries and 500 read from the current one give an overall value of 2500 against
        /// FOverallTotal.
        /// </summary>
        protected internal void DoProgress(ulong Processed, ulong Total, ref bool Cancel)
        {
            Cancel = false;
            if (FOnProgress != null)
                FOnProgress(this, (long)Processed, (long)Total, (long)(FOverallProcessed + Processed),
                    (long)FOverallTotal, ref Cancel);
        }

        /// <summary>
        /// ForEvent tells the handler what happened, as used in this class: 4100 existing file,
        /// 4101 file creation failure, 4102 existing folder, 4098 CRC mismatch, 4097 other error.
        /// </summary>
        protected internal void DoUserActionNeeded(int ForEvent, string Description, TElZipArchiveDirectoryEntry Param, string DestPath, ref int UserAction)
        {
            // If there is no external handler, the default action is kept
            UserAction = 4098;
            if (FOnUserActionNeeded != null)
            {
                FOnUserActionNeeded(this, ForEvent, Description, Param, DestPath, ref UserAction);
            }
        }

        /// <summary>
        /// Supplies passwords in order: the last successful one, then the Password property, then
        /// OnPasswordNeeded; a stored one is skipped when it equals the last tried value, so a
        /// failing password is not offered twice in a row. Example: with Password "p1" and nothing
        /// succeeded yet, the first request gets "p1"; the next goes to the handler, or is
        /// cancelled without one.
        /// </summary>
        protected internal void DoPasswordNeeded(object Param, ref string Passphrase, ref bool Cancel)
        {
            string _S = FLastSucceededPassword;

            // Check if we have FLastSucceededPassword
            if (_S?.Length > 0 && CompareStr(FLastSucceededPassword, FLastTriedPassword) != 0)
            {
                Passphrase = FLastSucceededPassword;
                FLastTriedPassword = FLastSucceededPassword;
                Cancel = false;
            }
            // Check FPassword
            else if (FPassword?.Length > 0 && CompareStr(FPassword, FLastTriedPassword) != 0)
            {
                Passphrase = FPassword;
                FLastTriedPassword = FPassword;
                Cancel = false;
            }
            // Check if there is external handler
            else if (FOnPasswordNeeded != null)
            {
                FOnPasswordNeeded(this, Param, ref Passphrase, ref Cancel);
                // The handler's answer is recorded as tried, so it is compared on the next
                // request.
                FLastTriedPassword = Passphrase;
            }
            else
            {
                Passphrase = "";
                Cancel = true;
            }
        }

        protected internal void DoPrivateKeyNeeded(object Param, TElByteArrayList RecipientHashes, TElX509Certificate Certificate)
        {
            if (FOnPrivateKeyNeeded != null)
                FOnPrivateKeyNeeded(this, Param, RecipientHashes, Certificate);
        }

        /// <summary>
        /// Passes the entry the unit is processing, not the unit's own Param, to the password
        /// logic; for the central directory that entry is null.
        /// </summary>
        protected internal void ProcessingUnitPasswordNeeded(object Sender, object Param, ref string Passphrase, ref bool Cancel)
        {
            DoPasswordNeeded(((TElZipProcessingUnit)Sender).ProcessingEntry, ref Passphrase, ref Cancel);
        }

        /// <summary>
        /// Unlike the password adapter, this passes the unit's Param through unchanged.
        /// </summary>
        protected internal void ProcessingUnitPrivateKeyNeeded(object Sender, object Param, TElByteArrayList RecipientHashes, TElX509Certificate Certificate)
        {
            DoPrivateKeyNeeded(Param, RecipientHashes, Certificate);
        }

        // retrieves current FS adapter
        protected internal TElCustomFileSystemAdapter CurrentFSAdapter()
        {
            TElCustomFileSystemAdapter Result;
            // A null FileSystemAdapter means the disk adapter created in the constructor.
            if (FFileSystemAdapter == null)
                Result = FDefaultFSAdapter;
            else
                Result = FFileSystemAdapter;

            return Result;
        }

        // returns actual directory
        protected internal TElZipArchiveDirectoryEntry GetDirectory()
        {
            // Null if the base FDirectory is not a TElZipArchiveDirectoryEntry; the constructor
            // always sets one.
            TElZipArchiveDirectoryEntry Result = FDirectory as TElZipArchiveDirectoryEntry;
            return Result;
        }

        // return whether central directory is "DirectoryCompressed"
        protected internal virtual bool GetDirectoryCompressed()
        {
            bool Result = FDirectoryCompressed;
            return Result;
        }

        // set whether central directory is "DirectoryCompressed"
        protected internal virtual void SetDirectoryCompressed(bool Value)
        {
            FDirectoryCompressed = Value;
        }

        // return whether central directory is "DirectoryEncrypted"
        protected internal virtual bool GetDirectoryEncrypted()
        {
            bool Result = FDirectoryEncrypted;
            return Result;
        }

        // set whether central directory is "DirectoryEncrypted"
        protected internal virtual void SetDirectoryEncrypted(bool Value)
        {
            FDirectoryEncrypted = Value;
        }

        protected internal void SetFileSystemAdapter(TElCustomFileSystemAdapter Value)
        {
            FFileSystemAdapter = Value;
        }

        protected internal void SetCryptoProviderManager(TElCustomCryptoProviderManager Value)
        {
            FCryptoProviderManager = Value;
        }

        /// <summary>
        /// Reads the "mimetype" entry once and caches its UTF-8 text; reading runs a full
        /// ExtractContents, so extraction events fire. Without such an entry the field stays empty
        /// and each call searches again.
        /// </summary>
        protected internal string GetMimeType()
        {
            TElZipArchiveDirectoryEntry _E1;

            if ((FMimeType?.Length ?? 0) == 0)
            {
                // find "mimetype" entry
                _E1 = Directory.EntryWithPath("mimetype");
                if (_E1 != null)
                {
                    FMimeType = UTF8ToStr(ExtractContents(_E1));
                }
            }

            return FMimeType;
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Sets defaults for a reader that is not yet open. The converters must exist before
        /// FilenamesCharset is assigned, because its setter configures them.
        /// </summary>
        public TElZipReader(SBBaseClasses.TSBComponentBase AOwner)
        {
            FFileSystemAdapter = null;

            FWorkStream = null;
            FOpened = false;
            FIsReadOnly = false;
            FDirectory = new TElZipArchiveDirectoryEntry(this);
            FDirectory.FileName = "";
            FDirectory.IsDirectory = true;
            FOwnStream = false;
            FExtractionPath = "";
            FExtractingToPath = false;
            FExtractionStream = null;
            FOnExtractionStreamNeeded = null;
            FOnProgress = null;
            FOnUserActionNeeded = null;
            FOnExtractionFinished = null;
            FOnPasswordNeeded = null;
            FPassword = "";
            FProcessingUnits = new TSBDisposableObjectList();
            FFirstCentralHeaderLoaded = false;
            FDirectoryCompressed = false;
            FDirectoryEncrypted = false;
            FLastTriedPassword = "";
            FLastSucceededPassword = "";
            FFileMask = "";
            FDirectoryMask = "";
            FMimeType = "";

            FIgnorePasswordCheck = false;

            FTryAltPasswordEncoding = false;

            FOnPrivateKeyNeeded = null;
            FSigningCertificates = new TElMemoryCertStorage();
            FEncryptingCertificates = new TElMemoryCertStorage();

            FCentralDirectoryProcessed = false;
            FCentralDirHashFunction = null;

            FArchiveEntries = new ArrayList();

            FDefaultFSAdapter = new TElDiskFileSystemAdapter();

            FCryptoProviderManager = null;

            FFilenameToArchiveConverter = new TPlConverter();
            FFilenameFromArchiveConverter = new TPlConverter();
            // The default charset is the OEM encoding name, applied through the property setter.
            FilenamesCharset = OEMEncodingName();

            FRestoreAttributes = true;

            // Without an OnArchiveError handler, ZipArchiveError therefore sets TryContinue to
            // true.
            FIgnoreArchiveErrors = true;

            FCaseSensitiveFilenames = false;

            FDiscardOutput = false;

            FCheckingArchive = false;
            FArchiveCheckFailed = false;

            // With fopHeader, names without the UTF-8 flag are converted with FilenamesCharset.
            FFilenameOriginPreference = TSBZipFilenameOriginPreference.fopHeader;

            FFlatFoldersMode = false;

            FGenerateEphemeralDirectoryEntries = true;
        }

        /// <summary>
        /// Passes a null owner; the two assignments repeat values the other constructor already
        /// set.
        /// </summary>
        public TElZipReader() : this(null)
        {
            FFlatFoldersMode = false;

            FGenerateEphemeralDirectoryEntries = true;
        }

        /// <summary>
        /// Closes an open archive first, then frees owned objects. FExtractionStream and
        /// FCryptoProviderManager are only dropped, not freed.
        /// </summary>
        public override void Destroy()
        {
            if (Opened)
                Close();

            object _ = FDirectory;
            FreeAndNil(ref _);
            FDirectory = (TElArchiveDirectoryEntry)_;

            _ = FProcessingUnits;
            FreeAndNil(ref _);
            FProcessingUnits = (TSBDisposableObjectList)_;

            _ = FEncryptingCertificates;
            FreeAndNil(ref _);
            FEncryptingCertificates = (TElCustomCertStorage)_;

            _ = FSigningCertificates;
            FreeAndNil(ref _);
            FSigningCertificates = (TElCustomCertStorage)_;

            if (FCentralDirHashFunction != null)
            {
                _ = FCentralDirHashFunction;
                FreeAndNil(ref _);
                FCentralDirHashFunction = (TElHashFunction)_;
            }

            _ = FDefaultFSAdapter;
            FreeAndNil(ref _);
            FDefaultFSAdapter = (TElCustomFileSystemAdapter)_;

            _ = FArchiveEntries;
            FreeAndNil(ref _);
            FArchiveEntries = (ArrayList)_;

            _ = FFilenameToArchiveConverter;
            FreeAndNil(ref _);
            FFilenameToArchiveConverter = (TPlConverter)_;

            _ = FFilenameFromArchiveConverter;
            FreeAndNil(ref _);
            FFilenameFromArchiveConverter = (TPlConverter)_;

            ReleaseString(ref FFileMask);

            ReleaseString(ref FDirectoryMask);

            ReleaseString(ref FExtractionPath);

            ReleaseString(ref FExtractionMask);

            ReleaseString(ref FPassword, true);
            ReleaseString(ref FArchiveComment);
            ReleaseString(ref FLastTriedPassword, true);
            ReleaseString(ref FLastSucceededPassword, true);
            ReleaseString(ref FFilenamesCharset);

            ReleaseArray(ref FBuffer);

            ReleaseArray(ref FCentralDirectorySpool);

            FExtractionStream = null;

            FSigningCertificates = null;
            FEncryptingCertificates = null;
            FCentralDirHashFunction = null;
            FCryptoProviderManager = null;

            // The FileSystemAdapter set by the caller is freed here as well.
            _ = FFileSystemAdapter;
            FreeAndNil(ref _);
            FFileSystemAdapter = (TElCustomFileSystemAdapter)_;

            base.Destroy();
        }

        /// <summary>
        /// Opens a file through the current adapter and parses it; the stream is owned and closed
        /// by this reader. ReadOnly selects mode 1 with ssmDenyWrite, otherwise mode 3 with
        /// FFileShareMode.
        /// </summary>
        public override void Open(string FileName, bool ReadOnly)
        {
            // Throws EElLicenseError when a license key is set that lacks the package this reader
            // checks for.
            CheckLicenseKey();
            if (SwSLicenseKeySet()
                && !SwSPackageIncluded(6))
                throw new SBBaseClasses.EElLicenseError("Your ZalreNo license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");

            if (1u - GetTimeLen() != 0)
            {
                TickCounter();
            }

            int FSRes;
            TElCustomFileSystemAdapter FSAdapter = CurrentFSAdapter();
            if (ReadOnly)
            {
                FSRes = FSAdapter.GetFileStream(FileName, 1u,
                    TSBFileShareMode.ssmDenyWrite, ref FWorkStream);
                if (FSRes != 0)
                {
                    RaiseVFSAdapterErrorEx(FSAdapter, FSRes, FileName);
                }
            }
            else
            {
                FSRes = FSAdapter.GetFileStream(FileName, 3u,
                    FFileShareMode, ref FWorkStream);
                if (FSRes != 0)
                {
                    RaiseVFSAdapterErrorEx(FSAdapter, FSRes, FileName);
                }
            }

            FIsReadOnly = ReadOnly;
            FOwnStream = true;

            // Reset so the first central header of this archive loads certificates and signatures
            // again.
            FFirstCentralHeaderLoaded = false;

            try
            {
                InternalOpen();
            }
            catch (Exception)
            {
                // On parse failure the owned stream is closed and freed before rethrowing.
                FWorkStream.Close();
                object _ = FWorkStream;
                FreeAndNil(ref _);
                FWorkStream = (Stream)_;

                throw;
            }
        }

        /// <summary>
        /// Parses a caller-supplied stream; FOwnStream stays false, so Close leaves that stream
        /// open.
        /// </summary>
        public override void Open(Stream Stream)
        {
            CheckLicenseKey();
            if (SwSLicenseKeySet()
                && !SwSPackageIncluded(6))
                throw new SBBaseClasses.EElLicenseError("Your ZalreNo license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");

            if (1u - GetTimeLen() != 0)
            {
                TickCounter();
            }

            FWorkStream = Stream;
            FIsReadOnly = false;
            FOwnStream = false;

            InternalOpen();
        }

        /// <summary>
        /// Does nothing unless opened. Frees the processor, closes the stream only if owned, clears
        /// all entries and remembered passwords, and asks the adapter to close its files.
        /// </summary>
        public override void Close()
        {
            if (!FOpened)
                return;

            if (1u - GetTimeLen() != 0)
            {
                TickCounter();
            }

            SBRndSeed(EmptyArray());

            TElCustomFileSystemAdapter FSAdapter;

            object _ = FZipProcessor;
            FreeAndNil(ref _);
            FZipProcessor = (TElZipProcessor)_;

            // Only a stream opened by Open(FileName) is closed here.
            if (FOwnStream)
            {
                FWorkStream.Close();
                FWorkStream = null;
                FOwnStream = false;
            }

            Directory.Clear();

            FArchiveEntries.Clear();

            FOpened = false;

            FLastSucceededPassword = "";
            FLastTriedPassword = "";

            // close all files in the adapter
            FSAdapter = CurrentFSAdapter();
            if (FSAdapter != null)
            {
                FSAdapter.CloseAllFiles();
            }
        }

        /// <summary>
        /// Extracts one entry, or a folder with its subtree, and then puts FWorkStream back where
        /// it was, since extraction seeks freely. With OutputPath the entry goes to OutputPath plus
        /// its file name; otherwise PrepareExtractionStream uses the entry's stream, its
        /// ExtractionPath or OnExtractionStreamNeeded.
        /// </summary>
        public void Extract(TElZipArchiveDirectoryEntry Entry, string OutputPath = "")
        {
            long pos = 0;

            if (FWorkStream != null)
            {
                pos = FWorkStream.Position;
            }

            if (OutputPath?.Length > 0)
            {
                FExtractingToPath = true;

                FExtractionPath = OutputPath;

                Entry.ExtractionPath = PathConcatenate(FExtractionPath, Entry.FileName);
            }
            else
            {
                FExtractingToPath = false;
            }

            FOverallProcessed = 0;

            FOverallTotal = CalculateTotalExtractionSize(Entry);

            InternalExtract(Entry);

            // The position is restored only when InternalExtract returns normally.
            if (FWorkStream != null)
            {
                FWorkStream.Seek(pos, SeekOrigin.Begin);
            }
        }

        /// <summary>
        /// Sums all entries' sizes first so overall progress covers the whole list, then extracts
        /// each in order. A list item of another type becomes null through the as cast, and the
        /// size calculation then throws.
        /// </summary>
        public void Extract(ArrayList Entries, string OutputPath = "")
        {
            int I1;

            if (OutputPath?.Length > 0)
            {
                FExtractingToPath = true;
                FExtractionPath = OutputPath;
            }
            else
            {
                FExtractingToPath = false;
            }

            FOverallProcessed = 0;

            FOverallTotal = 0;
            for (I1 = 0; I1 <= Entries.Count - 1; I1++)
            {
                FOverallTotal += CalculateTotalExtractionSize(Entries[I1] as TElZipArchiveDirectoryEntry);
            }

            for (I1 = 0; I1 <= Entries.Count - 1; I1++)
            {
                if (FExtractingToPath)
                {
                    (Entries[I1] as TElZipArchiveDirectoryEntry).ExtractionPath = PathConcatenate(FExtractionPath,
                        (Entries[I1] as TElZipArchiveDirectoryEntry).FileName);
                }

                InternalExtract(Entries[I1] as TElZipArchiveDirectoryEntry);
            }
        }

        /// <summary>
        /// Extracts every entry matching Mask by walking from the root; the mask is split into file
        /// and directory parts that the matching helpers read from fields, and both are cleared
        /// afterwards even on failure. With OutputPath, the root's ExtractionPath is set so
        /// children build their paths under it.
        /// </summary>
        public void Extract(string Mask, string OutputPath = "")
        {
            if (OutputPath?.Length > 0)
            {
                FExtractingToPath = true;

                FExtractionPath = OutputPath;

                Directory.ExtractionPath = FExtractionPath;
            }
            else
            {
                FExtractingToPath = false;
            }

            FFileMask = SBExtractFileName(Mask);
            FDirectoryMask = SBExtractFilePath(Mask);

            FOverallProcessed = 0;

            FOverallTotal = CalculateTotalExtractionSize(Directory);
            try
            {
                InternalExtract(Directory);
            }
            finally
            {
                FFileMask = "";
                FDirectoryMask = "";
            }
        }

        /// <summary>
        /// Extracts a single file into memory. The MemoryStream set as the entry's ExtractionStream
        /// is picked first by PrepareExtractionStream and treated as not owned, so it survives
        /// InternalExtract and can be read back; the entry's stream is reset to null afterwards.
        /// </summary>
        public byte[] ExtractContents(TElZipArchiveDirectoryEntry Entry)
        {
            byte[] Result = null;

            if (Entry.IsDirectory)
            {
                throw new EElZipError(124957, "Invalid parameter");
            }

            FExtractingToPath = false;
            FOverallProcessed = 0;

            FOverallTotal = CalculateTotalExtractionSize(Entry);
            var MemStream = new MemoryStream();
            Entry.ExtractionStream = MemStream;
            try
            {
                InternalExtract(Entry);

                // The stream is rewound so the whole written content is copied into Result.
                MemStream.Position = 0;
                SetLength(ref Result, (int)MemStream.Length);
                MemStream.Read(Result, 0, Result?.Length ?? 0);
            }
            finally
            {
                Entry.ExtractionStream = null;
                object _ = MemStream;
                FreeAndNil(ref _);
                MemStream = (MemoryStream)_;
            }

            return Result;
        }

        /// <summary>
        /// Checks one RSA signature of an entry, or of the central directory when Entry is
        /// Directory. The signer is looked up in SigningCertificates and cached on the signature;
        /// an entry without a content hash is first read in full with output discarded.
        /// </summary>
        public bool ValidateSignature(TElZipArchiveDirectoryEntry Entry, int SignatureIndex)
        {
            int _I, _KeyAlgorithm;
            TElZipStrongEncryptionSignatureInfo SignInfo;

            TElRSAPublicKeyCrypto RC;
            bool Result = false;

            // Check if we have signature
            if (SignatureIndex < 0 || SignatureIndex >= Entry.SignatureCount)
            {
                throw new EElZipError(124950, "Invalid index");
            }

            SignInfo = Entry.Signatures[SignatureIndex];

            // Try to find signing certificate
            if (SignInfo.SigningCertificate == null)
            {
                for (_I = 0; _I <= FSigningCertificates.Count - 1; _I++)
                {
                    // A certificate matches when its issuer RDN contains the signature's issuer
                    // and the serial numbers have equal content.
                    if (FSigningCertificates[_I].IssuerRDN.Contains(SignInfo.Issuer, false)
                        && CompareContent(FSigningCertificates[_I].SerialNumber, SignInfo.SerialNumber))
                    {
                        SignInfo.SigningCertificate = FSigningCertificates[_I];
                        break;
                    }
                }
            }

            // Check if we have signing certificate
            if (SignInfo.SigningCertificate == null)
            {
                throw new EElZipError(124949, "Signer certificate not found");
            }

            if ((!(SignInfo.SigningCertificate.PublicKeyAlgorithmIdentifier is
                    TElRSAAlgorithmIdentifier)))
            {
                throw new EElZipError(124944, "Invalid certificate algorithm");
            }

            // No output stream is prepared; the entry is read from its data offset to the end and
            // its units are finalized.
            if ((SignInfo.ContentHash?.Length ?? 0) == 0 && Entry != Directory)
            {
                FOverallTotal = Entry.CompressedSize;
                InternalBeginExtraction(Entry, true);
                while (FProcessed < Entry.CompressedSize)
                {
                    InternalUpdateExtraction(Entry);
                }

                InternalFinishExtraction(Entry);
            }

            // A signature that still has no hash gives false rather than an error.
            if ((SignInfo.ContentHash?.Length ?? 0) == 0)
                return Result;

            if (SignInfo.HashAlgorithm == 0x8004)
            {
                _KeyAlgorithm = 3; // RSA with MD5
            }
            else if (SignInfo.HashAlgorithm == 0x8003)
            {
                _KeyAlgorithm = 2; // RSA with SHA-1
            }
            else if (SignInfo.HashAlgorithm == 0x800C)
            {
                _KeyAlgorithm = 8; // RSA with SHA-256
            }
            else if (SignInfo.HashAlgorithm == 0x800D)
            {
                _KeyAlgorithm = 9; // RSA with SHA-384
            }
            else if (SignInfo.HashAlgorithm == 0x800E)
            {
                _KeyAlgorithm = 10; // RSA with SHA-512
            }
            else
            {
                throw new EElZipError(124944, "Invalid hash algorithm");
            }

            // The hash mapping above selects the RSA variant; InputIsHash lets VerifyDetached take
            // ContentHash as the hash itself, and the object is freed in the finally block.
            RC = new TElRSAPublicKeyCrypto(_KeyAlgorithm, FCryptoProviderManager, (TElCustomCryptoProvider)null);

            try
            {
                RC.KeyMaterial = SignInfo.SigningCertificate.KeyMaterial;
                RC.InputIsHash = true;

                // Verifying
                Result = (RC.VerifyDetached(SignInfo.ContentHash, 0, SignInfo.ContentHash?.Length ?? 0,
                              SignInfo.SignatureData, 0, SignInfo.SignatureData?.Length ?? 0)
                          == TSBPublicKeyVerificationResult.pkvrSuccess);
            }
            finally
            {
                object _ = RC;
                FreeAndNil(ref _);
                RC = (TElRSAPublicKeyCrypto)_;
            }

            return Result;
        }

        /// <summary>
        /// Returns false without calling ValidateSignature when the root has no signature or no
        /// computed hash; that hash exists only after ZipCentralDirectoryProcessed.
        /// </summary>
        public bool ValidateDirectorySignature()
        {
            bool _Val = Directory.SignatureCount > 0 && Directory.Signatures[0].ContentHash?.Length > 0;

            return _Val && ValidateSignature(Directory, 0);
        }

        /// <summary>
        /// Test-extracts an entry with output discarded; a CRC mismatch sets FArchiveCheckFailed
        /// instead of prompting, and exceptions not claimed by DefaultExceptionHandler count as
        /// failure. DiscardOutput and checking mode are restored afterwards.
        /// </summary>
        public bool CheckEntry(TElZipArchiveDirectoryEntry Entry)
        {
            bool Result;
            FCheckingArchive = true;
            FArchiveCheckFailed = false;
            bool OldOuputDiscardOutput = FDiscardOutput;
            FDiscardOutput = true;
            try
            {
                // No path is passed, and discarding skips stream preparation, so nothing is
                // written anywhere.
                Extract(Entry, "");
                Result = !FArchiveCheckFailed;
            }
            catch (Exception E)
            {
                if (DefaultExceptionHandler(E, InternalObjectID))
                {
                    throw;
                }

                Result = false;
            }
            finally
            {
                FDiscardOutput = OldOuputDiscardOutput;
                FCheckingArchive = false;
            }

            return Result;
        }

        /// <summary>
        /// Checks the entire archive for errors.
        /// </summary>
        /// <returns>bool True if the archive contains no errors</returns>
        public bool CheckArchive()
        {
            bool Result = CheckEntry(Directory);
            return Result;
        }

        //* Sets extracted entry attributes (date/time, etc..)
        public void SetEntryAttributes(TElZipArchiveDirectoryEntry Entry, string LocalPath)
        {
            // Lets a caller apply attributes after writing the file itself; LocalPath takes
            // precedence over the entry's ExtractionPath.
            DoSetEntryAttributes(Entry, LocalPath);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Set from the processor when the central directory is found; assigning it changes only
        /// the reported flag.
        /// </summary>
        public bool DirectoryCompressed
        {
            get { return GetDirectoryCompressed(); }
            set { SetDirectoryCompressed(value); }
        }

        public bool DirectoryEncrypted
        {
            get { return GetDirectoryEncrypted(); }
            set { SetDirectoryEncrypted(value); }
        }

        public TElZipArchiveDirectoryEntry Directory
        {
            get { return GetDirectory(); }
        }

        /// <summary>
        /// Given to each decryption unit when a chain is built and offered by DoPasswordNeeded
        /// after the last successful password.
        /// </summary>
        public string Password
        {
            get { return FPassword; }
            set { FPassword = value; }
        }

        /// <summary>
        /// Filled from the end-of-central-directory comment when the directory is found.
        /// </summary>
        public string ArchiveComment
        {
            get { return FArchiveComment; }
            set { FArchiveComment = value; }
        }

        public TElCustomCertStorage SigningCertificates
        {
            get { return FSigningCertificates; }
        }

        public TElCustomCertStorage EncryptingCertificates
        {
            get { return FEncryptingCertificates; }
        }

        public bool IgnorePasswordCheck
        {
            get { return FIgnorePasswordCheck; }
            set { FIgnorePasswordCheck = value; }
        }

        public bool TryAltPasswordEncoding
        {
            get { return FTryAltPasswordEncoding; }
            set { FTryAltPasswordEncoding = value; }
        }

        public bool RestoreAttributes
        {
            get { return FRestoreAttributes; }
            set { FRestoreAttributes = value; }
        }

        /// <summary>
        /// Assigning null or an empty string is ignored.
        /// </summary>
        public string FilenamesCharset
        {
            get { return FFilenamesCharset; }
            set { SetFilenamesCharset(value); }
        }

        public bool IgnoreArchiveErrors
        {
            get { return FIgnoreArchiveErrors; }
            set { FIgnoreArchiveErrors = value; }
        }

        public bool CaseSensitiveFilenames
        {
            get { return FCaseSensitiveFilenames; }
            set { FCaseSensitiveFilenames = value; }
        }

        public string MimeType
        {
            get { return GetMimeType(); }
        }

        /// <summary>
        /// Read only while central headers load, so it takes effect only when set before Open.
        /// </summary>
        public bool FlatFoldersMode
        {
            get { return FFlatFoldersMode; }
            set { FFlatFoldersMode = value; }
        }

        /// <summary>
        /// Read only while headers load, so it affects names only when set before Open.
        /// </summary>
        public TSBZipFilenameOriginPreference FilenameOriginPreference
        {
            get { return FFilenameOriginPreference; }
            set { FFilenameOriginPreference = value; }
        }

        /// <summary>
        /// Null selects the built-in disk adapter.
        /// </summary>
        public TElCustomFileSystemAdapter FileSystemAdapter
        {
            get { return FFileSystemAdapter; }
            set { SetFileSystemAdapter(value); }
        }

        /// <summary>
        /// Passed to every unit when a chain is built and to RSA verification in ValidateSignature.
        /// </summary>
        public TElCustomCryptoProviderManager CryptoProviderManager
        {
            get { return FCryptoProviderManager; }
            set { SetCryptoProviderManager(value); }
        }

        #endregion

        #region Published events

        /// <summary>
        /// Handlers are combined into multicast delegates, so several can attach; for ref
        /// parameters each handler sees the value left by the one before, and the last one's value
        /// is used.
        /// </summary>
        public event TSBZipExtractionStreamNeededEvent OnExtractionStreamNeeded
        {
            add { FOnExtractionStreamNeeded = Delegate.Combine(FOnExtractionStreamNeeded, value) as TSBZipExtractionStreamNeededEvent; }
            remove { FOnExtractionStreamNeeded = Delegate.Remove(FOnExtractionStreamNeeded, value) as TSBZipExtractionStreamNeededEvent; }
        }

        public event TSBZipExtractionMakeDirectoryEvent OnExtractionMakeDirectory
        {
            add { FOnExtractionMakeDirectory = Delegate.Combine(FOnExtractionMakeDirectory, value) as TSBZipExtractionMakeDirectoryEvent; }
            remove { FOnExtractionMakeDirectory = Delegate.Remove(FOnExtractionMakeDirectory, value) as TSBZipExtractionMakeDirectoryEvent; }
        }

        public event TSBZipProgressEvent OnProgress
        {
            add { FOnProgress = Delegate.Combine(FOnProgress, value) as TSBZipProgressEvent; }
            remove { FOnProgress = Delegate.Remove(FOnProgress, value) as TSBZipProgressEvent; }
        }

        public event TSBZipExtractionStartEvent OnExtractionStart
        {
            add { FOnExtractionStart = Delegate.Combine(FOnExtractionStart, value) as TSBZipExtractionStartEvent; }
            remove { FOnExtractionStart = Delegate.Remove(FOnExtractionStart, value) as TSBZipExtractionStartEvent; }
        }

        public event TSBZipExtractionFinishedEvent OnExtractionFinished
        {
            add { FOnExtractionFinished = Delegate.Combine(FOnExtractionFinished, value) as TSBZipExtractionFinishedEvent; }
            remove { FOnExtractionFinished = Delegate.Remove(FOnExtractionFinished, value) as TSBZipExtractionFinishedEvent; }
        }

        public event TSBZipUserActionNeededEvent OnUserActionNeeded
        {
            add { FOnUserActionNeeded = Delegate.Combine(FOnUserActionNeeded, value) as TSBZipUserActionNeededEvent; }
            remove { FOnUserActionNeeded = Delegate.Remove(FOnUserActionNeeded, value) as TSBZipUserActionNeededEvent; }
        }
        
        public event TSBZipPasswordNeededEvent OnPasswordNeeded
        {
            add { FOnPasswordNeeded = Delegate.Combine(FOnPasswordNeeded, value) as TSBZipPasswordNeededEvent; }
            remove { FOnPasswordNeeded = Delegate.Remove(FOnPasswordNeeded, value) as TSBZipPasswordNeededEvent; }
        }

        public event TSBZipPrivateKeyNeededEvent OnPrivateKeyNeeded
        {
            add { FOnPrivateKeyNeeded = Delegate.Combine(FOnPrivateKeyNeeded, value) as TSBZipPrivateKeyNeededEvent; }
            remove { FOnPrivateKeyNeeded = Delegate.Remove(FOnPrivateKeyNeeded, value) as TSBZipPrivateKeyNeededEvent; }
        }

        public event TSBZipArchiveErrorEvent OnArchiveError
        {
            add { FOnArchiveError = Delegate.Combine(FOnArchiveError, value) as TSBZipArchiveErrorEvent; }
            remove { FOnArchiveError = Delegate.Remove(FOnArchiveError, value) as TSBZipArchiveErrorEvent; }
        }

        #endregion

        /// <summary>
        /// Searches the children of Entry for the smallest LocalHeaderOffset among entries with a
        /// central header, starting from CurVal and returning early at 0. Example: CurVal
        /// ulong.MaxValue with offsets 300 and 120 gives 120; an entry without children returns
        /// CurVal unchanged.
        /// </summary>
        internal ulong FindLowestLocalHeaderOffset(TElZipArchiveDirectoryEntry Entry, ulong CurVal)
        {
            int _I;
            ulong Result;
            if (Entry.EntriesCount > 0)
            {
                Result = CurVal;
                for (_I = 0; _I <= Entry.EntriesCount - 1; _I++)
                {
                    if (Entry[_I].CentralHeaderLoaded && Result > Entry[_I].LocalHeaderOffset)
                    {
                        Result = Entry[_I].LocalHeaderOffset;
                    }

                    if (Result == 0)
                    {
                        return Result;
                    }

                    if (Entry[_I].IsDirectory)
                    {
                        Result = FindLowestLocalHeaderOffset(Entry[_I], Result);
                    }

                    if (Result == 0)
                    {
                        return Result;
                    }
                }
            }
            else
            {
                Result = CurVal;
            }

            return Result;
        }

        /// <summary>
        /// Positions FWorkStream at the entry's compressed data. An entry known only from the
        /// central directory has its local header read first, which sets DataOffset;
        /// OrigLocalHeaderOffset is used unless it holds ulong.MaxValue. Offsets at or past the
        /// stream's end are refused before the final seek.
        /// </summary>
        internal void SeekToEntryData(TElZipArchiveDirectoryEntry Entry)
        {
            ulong Ofs1;

            if (Entry.LocalHeaderLoaded)
            {
                // it is already loaded - move read stream position
                Ofs1 = Entry.DataOffset;
            }
            else if (Entry.CentralHeaderLoaded)
            {
                // local header is not loaded - go to the position in archive
                if (Entry.OrigLocalHeaderOffset == ulong.MaxValue)
                    Ofs1 = Entry.LocalHeaderOffset;
                else
                    Ofs1 = Entry.OrigLocalHeaderOffset;

                FWorkStream.Seek((long)Ofs1, SeekOrigin.Begin);

                // read local file header and compute real data offset
                TElZipLocalFileHeader Hdr1 = new TElZipLocalFileHeader();
                try
                {
                    // False means no valid local header was found at that offset.
                    if (!FZipProcessor.ProcessLocalHeader(FWorkStream, ref Hdr1))
                    {
                        throw new EElZipFatalError(124934, "Invalid local file header");
                    }

                    Entry.LoadFromLocalFileHeader(Hdr1);
                }
                finally
                {
                    object _ = Hdr1;
                    FreeAndNil(ref _);
                    Hdr1 = (TElZipLocalFileHeader)_;
                }

                Ofs1 = Entry.DataOffset;
            }
            else
            {
                // nothing to work with
                throw new EElZipFatalError(124929, "Internal error");
            }

            // Check if offset is correct
            if (Ofs1 < 0 || Ofs1 >= (ulong)FWorkStream.Length)
                throw new EElZipFatalError(124934, "Invalid file data offset");

            // Seek to local offset
            FWorkStream.Seek((long)Ofs1, SeekOrigin.Begin);
        }

        /// <summary>
        /// Picks the output in priority order: the entry's own ExtractionStream, its
        /// ExtractionPath, a path under FExtractionPath built from Entry.Path, then
        /// OnExtractionStreamNeeded. If none applies, Stream stays null and InternalBeginExtraction
        /// reports "No output stream".
        /// </summary>
        internal void PrepareExtractionStream(TElZipArchiveDirectoryEntry Entry, ref Stream Stream)
        {
            Stream = null;

            // If we're discarding output, we won't need a stream
            if (FDiscardOutput)
                return;

            // If entry extraction stream is assigned, we're using it
            if (Entry.ExtractionStream != null)
            {
                FOwnExtractionStream = false;

                Stream = Entry.ExtractionStream;
            }

            // If we have extraction path - we need to create extraction file
            else if (Entry.ExtractionPath?.Length > 0)
            {
                // The path check runs only while extracting to a folder; an ExtractionPath the
                // caller set for extraction without OutputPath is used as given.
                if (FExtractingToPath)
                    CheckExtractionTarget(Entry.ExtractionPath);

                FExtractionStream = CreateExtractionFile(Entry, Entry.ExtractionPath);
                if (FSkipCurrentEntry)
                    return;

                // File streams created here are owned and closed after the entry.
                FOwnExtractionStream = true;
            }
            // No assigned extraction stream, extract path, we might just create a file name
            // as specified by inheritors (i.e. control)
            else if (FExtractingToPath)
            {
                string TargetPath = PathConcatenate(FExtractionPath, Entry.Path);
                CheckExtractionTarget(TargetPath);

                FExtractionStream = CreateExtractionFile(Entry, TargetPath);
                if (FSkipCurrentEntry)
                    return;

                FOwnExtractionStream = true;
            }
            // Ok, last chance - just call event asking for extraction stream
            else if (FOnExtractionStreamNeeded != null)
            {
                FOwnExtractionStream = false;
                // The handler's stream is kept on the entry and is not owned, so the caller closes
                // it.
                FOnExtractionStreamNeeded(this, Entry, ref Stream);
                // save stream reference as user might fill-in entry buffers
                Entry.ExtractionStream = Stream;
            }
        }

        /// <summary>
        /// Refuses a target that resolves outside FExtractionPath. Both paths are made absolute and
        /// the base gets a trailing separator: with base "/out", the target "/out/a/../../etc"
        /// resolves to "/etc" and is refused, "/outside/x" is refused because it lacks the "/out/"
        /// prefix, and "/out" itself passes the equality test.
        /// </summary>
        private void CheckExtractionTarget(string TargetPath)
        {
            string BaseDir = System.IO.Path.GetFullPath(FExtractionPath);
            string FullTarget = System.IO.Path.GetFullPath(TargetPath);

            if (BaseDir.Length > 0
                && BaseDir[BaseDir.Length - 1] != System.IO.Path.DirectorySeparatorChar
                && BaseDir[BaseDir.Length - 1] != System.IO.Path.AltDirectorySeparatorChar)
            {
                BaseDir += System.IO.Path.DirectorySeparatorChar;
            }

            // Ordinal comparison means case differences count even on case-insensitive file
            // systems.
            if (!FullTarget.StartsWith(BaseDir, StringComparison.Ordinal)
                && !string.Equals(FullTarget + System.IO.Path.DirectorySeparatorChar, BaseDir, StringComparison.Ordinal))
            {
                throw new EElZipFatalError(124934, "Invalid entry path");
            }
        }

        /// <summary>
        /// Creates a folder entry's directory when extracting to a path, or only fires
        /// OnExtractionMakeDirectory otherwise. An existing directory asks the user: 4097
        /// continues, 4100 skips, and any other answer, including the default 4098, throws.
        /// </summary>
        internal void PrepareExtractionDirectory(TElZipArchiveDirectoryEntry Entry)
        {
            string Dir;
            int Action = 0;

            if (FDiscardOutput)
                return;

            // If we're extracting to path, we might create directory for extraction
            if (FExtractingToPath)
            {
                Dir = Entry.ExtractionPath;

                CheckExtractionTarget(Dir);

                var _isDir = CurrentFSAdapter().DirectoryExists(Dir);

                // A directory that already exists keeps its attributes; only a newly made one gets
                // them restored below.
                if (_isDir)
                {
                    DoUserActionNeeded(4102, "Directory already exists", Entry, Dir, ref Action);

                    if (Action == 4100)
                    {
                        FSkipCurrentEntry = true;
                        return;
                    }

                    if (Action != 4097)
                    {
                        throw new EElZipFatalError(124951, "Directory already exists");
                    }
                }
                else
                {
                    // The directory is made through the current adapter, and attributes are
                    // applied right after creation when RestoreAttributes is set.
                    CurrentFSAdapter().DirectoryMake(Dir);

                    if (FRestoreAttributes)
                        DoSetEntryAttributes(Entry, "");
                }
            }
            // otherwise just call the event
            else if (FOnExtractionMakeDirectory != null)
            {
                FOnExtractionMakeDirectory(this, Entry);
            }
        }

        /// <summary>
        /// DoExtract starts as true, so without a handler every entry is extracted.
        /// </summary>
        internal void NotifyExtractionStart(TElZipArchiveDirectoryEntry Entry, ref bool DoExtract)
        {
            DoExtract = true;
            if (FOnExtractionStart != null)
                FOnExtractionStart(this, Entry, ref DoExtract);
        }

        internal void NotifyExtractionFinished(TElZipArchiveDirectoryEntry Entry)
        {
            if (FOnExtractionFinished != null)
                FOnExtractionFinished(this, Entry);
        }

        /// <summary>
        /// Builds the decoding chain for a compressed or encrypted central directory from the Zip64
        /// end-of-central-directory record, shaped like the entry chain but ending in
        /// ZipCentralDirectoryOutput instead of a stream. Only methods 8, 9, 12 and 14 are
        /// accepted; any other value throws before decryption is set up.
        /// </summary>
        internal void InitializeCentralDirectoryUnits()
        {
            ClearProcessingUnits();

            // First unit is the visible one - the one that filters data uploaded by zip_extract_stream

            if (FZipProcessor.Zip64EndOfCentralDir.CompressionMethod == 8 
                || FZipProcessor.Zip64EndOfCentralDir.CompressionMethod == 9)
            {
                FProcessingUnits.Add(null);
                FProcessingUnits[0] = new TElZipDeflateDecompressingUnit();
                ((TElZipDeflateDecompressingUnit)FProcessingUnits[0]).OutputEvent = ZipCentralDirectoryOutput;
                ((TElZipDeflateDecompressingUnit)FProcessingUnits[0]).ProcessingEntry = null;
                ((TElZipDeflateDecompressingUnit)FProcessingUnits[0]).Deflate64 =
                    FZipProcessor.Zip64EndOfCentralDir.CompressionMethod == 9;
            }
            else if (FZipProcessor.Zip64EndOfCentralDir.CompressionMethod == 12) // bzip2
            {
                FProcessingUnits.Add(null);
                FProcessingUnits[0] = new TElZipBZip2DecompressingUnit();
                ((TElZipBZip2DecompressingUnit)FProcessingUnits[0]).OutputEvent = ZipCentralDirectoryOutput;
                ((TElZipBZip2DecompressingUnit)FProcessingUnits[0]).ProcessingEntry = null;
            }
            else if (FZipProcessor.Zip64EndOfCentralDir.CompressionMethod == 14) // LZMA
            {
                FProcessingUnits.Add(null);
                FProcessingUnits[0] = new TElZipLzmaDecompressingUnit();

                ((TElZipLzmaDecompressingUnit)FProcessingUnits[0]).OutputEvent = ZipCentralDirectoryOutput;
                ((TElZipLzmaDecompressingUnit)FProcessingUnits[0]).ProcessingEntry = null;
            }
            else
            {
                throw new EElZipFatalError(124933, "Compression algorithm is not supported");
            }

            // Set up decryption, if any

            if (FZipProcessor.Zip64EndOfCentralDir.EncryptionAlgorithm != 0)
            {
                // The compression branch always adds exactly one unit, so Add returns 1 here and
                // the decompressor moves behind the new decryptor in slot 0.
                int _I = FProcessingUnits.Add(null);
                if (_I > 0)
                {
                    FProcessingUnits[_I] = FProcessingUnits[_I - 1];
                }

                FProcessingUnits[0] = new TElZipStrongEncryptionDecryptingUnit();

                if (_I > 0)
                {
                    ((TElZipStrongEncryptionDecryptingUnit)FProcessingUnits[0]).OutputProcessingUnit =
                        (TElZipProcessingUnit)FProcessingUnits[_I];
                }
                else
                {
                    ((TElZipStrongEncryptionDecryptingUnit)FProcessingUnits[0]).OutputEvent = ZipCentralDirectoryOutput;
                }

                ((TElZipStrongEncryptionDecryptingUnit)FProcessingUnits[0]).ProcessingEntry = null;
                ((TElZipStrongEncryptionDecryptingUnit)FProcessingUnits[0]).Password = FPassword;
                ((TElZipStrongEncryptionDecryptingUnit)FProcessingUnits[0]).OnPasswordNeeded =
                    ProcessingUnitPasswordNeeded;
                ((TElZipStrongEncryptionDecryptingUnit)FProcessingUnits[0]).OnPrivateKeyNeeded =
                    ProcessingUnitPrivateKeyNeeded;

            }

            // Set up hashing/signing, if any

            if (FZipProcessor.Zip64EndOfCentralDir.HashAlgortihm != 0)
            {
                // As for entries, a hashing unit is appended last and the previous tail forwards
                // to it; the hasher's output goes to the spool.
                var _obj = new TElZipStrongEncryptionHashingUnit();
                int _ = FProcessingUnits.Add(_obj);

                ((TElZipStrongEncryptionHashingUnit)FProcessingUnits[_]).ProcessingEntry = null;

                ((TElZipProcessingUnit)FProcessingUnits[_ - 1]).OutputEvent = null;
                ((TElZipProcessingUnit)FProcessingUnits[_ - 1]).OutputProcessingUnit =
                    (TElZipProcessingUnit)FProcessingUnits[_];
                ((TElZipStrongEncryptionHashingUnit)FProcessingUnits[_]).OutputEvent = ZipCentralDirectoryOutput;
            }

            // Units are initialized only once the chain is complete.
            for (int _I = 0; _I <= FProcessingUnits.Count - 1; _I++)
            {
                ((TElZipProcessingUnit)FProcessingUnits[_I]).CryptoProviderManager = FCryptoProviderManager;
                ((TElZipProcessingUnit)FProcessingUnits[_I]).InitializeProcessing();
            }
        }
    }
}
