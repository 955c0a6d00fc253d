/*
 * Declares internal contracts for archive storage, streams, event listeners and cryptography; only
 * signatures appear here, with no implementations. Stores have a name-keyed byte base (IStoreBase,
 * IByteStore) that index-addressed writable and readable interfaces extend, and each shape appears
 * twice with slightly different member names and return types. Stream interfaces pair synchronous
 * methods with Task-returning versions of the same read, write, reset and skip operations.
 * Listener interfaces expose Fire* callbacks, and their array parameters let a listener write
 * values back that the caller can read. Crypto interfaces take and return
 * System.Security.Cryptography parameter types or strings that name algorithms and paddings.
 */
namespace Archiving
{
    internal interface ISizeProvider
    {
        long GetSize();
    }
    /// <summary>
    /// Extends IByteWriter and takes another IByteWriter in SetSource, so one instance can be
    /// linked to another of the same kind.
    /// </summary>
    internal interface IStreamSource : IByteWriter
    {
        void SetSource(IByteWriter writer);
    }
    /// <summary>
    /// Write side of a store: every member is addressed by an entry index, while the name-keyed
    /// members come from IStoreBase.
    /// </summary>
    internal interface IWritableStore : IStoreBase
    {
        ArchiveStream2 OpenEntry(int index, bool create);
        /// <summary>
        /// Takes the target entry index as well as the buffer, offset and count slice, unlike
        /// IByteSink.WriteBytes, which has no index.
        /// </summary>
        void WriteBlock(int index, byte[] buffer, int offset, int count);
        void SetPosition(int index, int position);
        void SetFlag(int index, bool value);
        bool HasEntry(int index);
    }
    /// <summary>
    /// Read side of a store: ReadBlock and ReadChunk take no entry index, unlike the entry queries
    /// around them.
    /// </summary>
    internal interface IReadableStore : IStoreBase
    {
        int GetEntryPosition(int index);
        bool CanRead();
        bool CanSeek();
        bool IsOpen();
        void ReadBlock(byte[] buffer, int offset, int count);
        void ReadChunk(byte[] buffer, int offset, int count);
        ArchiveStream2 GetEntry(int index);
        bool IsValidEntry(int index);
        int GetEntryLength(int index);
    }
    /// <summary>
    /// GetName is the only member that maps an index to a name; SetData and GetData are keyed by
    /// name alone.
    /// </summary>
    internal interface IStoreBase
    {
        string GetName(int index);
        void SetData(string name, byte[] data);
        byte[] GetData(string name);
    }
    /// <summary>
    /// Errors carry the entry name and index, and the skip array lets the listener hand a decision
    /// back to the caller.
    /// </summary>
    internal interface IProgressErrorListener
    {
        void FireError(string name, int code, int index, string description, bool[] skip);
        void FireProgress(string name, long bytesProcessed, int percentDone);
    }
    /// <summary>
    /// Receives data as whole byte arrays after compression or decompression, with no offset or
    /// count.
    /// </summary>
    internal interface ICompressionListener
    {
        void FireCompressedData(byte[] data);
        void FireDecompressedData(byte[] data);
        void FireError(int code, string description);
    }
    /// <summary>
    /// Has the same sixteen members as IArchiveListener: file progress and boundary events
    /// alongside SAX-style XML parse events such as start and end element, characters and prefix
    /// mappings.
    /// </summary>
    internal interface IFullArchiveListener
    {
        void FireProgress(byte[] data, string name, long bytesProcessed, int percentDone);
        /// <summary>
        /// Both arrays can be changed by the listener, so the caller can read back a changed file
        /// name and the overwrite choice.
        /// </summary>
        void FireOverwrite(string[] fileName, bool[] overwrite);
        void FireBeginFile(int index, bool[] skip);
        void FireEndFile(int index);
        void FireError(int code, string description);
        void FireCharacters(string text);
        void FireComment(string text);
        void FireEndElement(string namespaceUri, string element, string qualifiedName, bool isEmpty);
        void FireEndPrefixMapping(string prefix);
        /// <summary>
        /// The value array lets the listener supply the text for the named entity.
        /// </summary>
        void FireEvalEntity(string entity, string[] value);
        void FireIgnorableWhitespace(string text);
        void FireMeta(string text);
        void FirePI(string text);
        void FireSpecialSection(string sectionId, string text);
        void FireStartElement(string namespaceUri, string element, string qualifiedName, bool isEmpty);
        void FireStartPrefixMapping(string prefix, string uri);
    }
    /// <summary>
    /// Adds a password request to IArchiveEvents; the listener can fill the string array for the
    /// entry at the given index.
    /// </summary>
    internal interface IPasswordListener : IArchiveEvents
    {
        void FirePassword(int index, string[] password);
    }
    /// <summary>
    /// Writer for archive entries; compression, level, entry names and close state are set through
    /// separate calls.
    /// </summary>
    internal interface IArchiveWriter2
    {
        void SetCompressed(bool value);
        void WriteBytes(byte[] buffer, int offset, int count);
        void SetLevel(int level);
        void Begin();
        void Finish();
        void AddEntry(string name);
        bool HasEntry(string name);
        void Close();
        bool IsClosed();
    }
    internal interface IBlockStream
    {
        void Reset();
        /// <summary>
        /// Unlike Stream.Read, takes no offset and adds a final flag.
        /// </summary>
        int Read(byte[] buffer, int length, bool final);
        byte[] GetBuffer();
        void Write(byte[] data);
    }
    /// <summary>
    /// Mirrors IWritableStore, but OpenEntry returns a StreamWrapper, positioning is named Seek and
    /// the index check is named IsEnabled.
    /// </summary>
    internal interface IEntryStore : IByteStore
    {
        StreamWrapper OpenEntry(int index, bool create);
        void WriteBlock(int index, byte[] buffer, int offset, int count);
        void Seek(int index, int position);
        void SetFlag(int index, bool value);
        bool IsEnabled(int index);
    }
    /// <summary>
    /// Has the same three members as IStoreBase.
    /// </summary>
    internal interface IByteStore
    {
        string GetName(int index);
        void SetData(string name, byte[] data);
        byte[] GetData(string name);
    }
    /// <summary>
    /// Compared with IReadableStore, it has WriteChunk where that has ReadChunk, OpenEntry where
    /// that has GetEntry, and GetIndex where that has GetEntryPosition.
    /// </summary>
    internal interface IDataStore : IByteStore
    {
        int GetIndex(int index);
        bool CanRead();
        bool CanSeek();
        bool IsOpen();
        void ReadBlock(byte[] buffer, int offset, int count);
        void WriteChunk(byte[] buffer, int offset, int count);
        StreamWrapper OpenEntry(int index);
        bool IsValidEntry(int index);
        int GetEntryLength(int index);
    }
    /// <summary>
    /// Initialize, WriteBytes and Reset each have a Task-returning counterpart, while ProcessAsync
    /// has no synchronous version here.
    /// </summary>
    internal interface IAsyncStream
    {
        void SetBufferSize(int size);
        void SetAsync(bool value);
        void SetOptions(EntryHeader header);
        System.Threading.Tasks.Task ProcessAsync(EntryHeader header);
        void Initialize();
        System.Threading.Tasks.Task InitializeAsync();
        void SetFlushing(bool value);
        void WriteBytes(byte[] buffer, int offset, int count);
        System.Threading.Tasks.Task WriteBytesAsync(byte[] buffer, int offset, int count);
        void SetMode(int mode);
        void Reset();
        System.Threading.Tasks.Task ResetAsync();
        void Finish();
        void SetName(string name);
        void SetPosition(long position);
    }
    /// <summary>
    /// ReadBytes and Skip have Task-returning counterparts; TryOpen reports success as a bool
    /// instead of throwing.
    /// </summary>
    internal interface IAsyncReadable
    {
        void SetAutoFlush(bool value);
        void ReadBytes(byte[] buffer, int offset, int count);
        System.Threading.Tasks.Task ReadBytesAsync(byte[] buffer, int offset, int count);
        void SetTimeout(int timeout);
        void Skip();
        System.Threading.Tasks.Task SkipAsync();
        void Rewind();
        void SetPassword(string password);
        bool TryOpen(string name);
        void ResetState();
        bool IsEndOfStream();
    }
    /// <summary>
    /// Output side with length control; GetStream exposes the StreamWrapper behind it.
    /// </summary>
    internal interface IOutputStream2
    {
        void Write(byte[] buffer, int offset, int count);
        System.Threading.Tasks.Task WriteBytesAsync(byte[] buffer, int offset, int count);
        void Close();
        long GetPosition();
        void SetLength(long length);
        StreamWrapper GetStream();
        int GetStatus();
        long GetLength();
        void Flush();
    }
    internal interface IOffsetReader
    {
        long GetOffset(int index);
    }
    /// <summary>
    /// Read and ReadAsync return an int, as Stream.Read does, rather than void.
    /// </summary>
    internal interface IInputStream2
    {
        int Read(byte[] buffer, int offset, int count);
        System.Threading.Tasks.Task<int> ReadAsync(byte[] buffer, int offset, int count);
        long GetLength();
        void Close();
        long GetPosition();
        StreamWrapper GetStream();
    }
    internal interface IBlockWriter
    {
        void WriteBuffer(byte[] buffer);
    }
    /// <summary>
    /// Copies the range given by offset and count between two System.IO streams and reports ranges
    /// through IRangeCallback.
    /// </summary>
    internal interface IStreamCopier
    {
        void CopyStream(System.IO.Stream source, System.IO.Stream destination, long offset, long count, IRangeCallback callback);
    }
    internal interface IEntryProcessor
    {
        void ProcessEntries(IArchiveItem[] items, object[] args);
    }
    internal interface IStreamWriter
    {
        void WriteStream(System.IO.Stream stream);
    }
    internal interface IRangeCallback
    {
        void ReportRange(long start, long end);
    }
    internal interface IByteSink
    {
        void WriteBytes(byte[] buffer, int offset, int count);
    }
    /// <summary>
    /// Takes the seek origin as a plain int rather than System.IO.SeekOrigin.
    /// </summary>
    internal interface ISeekable2
    {
        void Seek(long offset, int origin);
    }
    /// <summary>
    /// Unlike IArchiveListener, its FireError carries the entry name, index and a writable skip
    /// array.
    /// </summary>
    internal interface IProgressListener
    {
        void FireProgress(byte[] data, string name, long bytesProcessed, int percentDone);
        void FireOverwrite(string[] fileName, bool[] overwrite);
        void FireError(string name, int code, int index, string description, bool[] skip);
        void FireBeginFile(int index, bool[] skip);
        void FireEndFile(int index);
    }
    internal interface IArchiveListener
    {
        void FireProgress(byte[] data, string name, long bytesProcessed, int percentDone);
        void FireOverwrite(string[] fileName, bool[] overwrite);
        void FireBeginFile(int index, bool[] skip);
        void FireEndFile(int index);
        void FireError(int code, string description);
        void FireCharacters(string text);
        void FireComment(string text);
        void FireEndElement(string namespaceUri, string element, string qualifiedName, bool isEmpty);
        void FireEndPrefixMapping(string prefix);
        void FireEvalEntity(string entity, string[] value);
        void FireIgnorableWhitespace(string text);
        void FireMeta(string text);
        void FirePI(string text);
        void FireSpecialSection(string sectionId, string text);
        void FireStartElement(string namespaceUri, string element, string qualifiedName, bool isEmpty);
        void FireStartPrefixMapping(string prefix, string uri);
    }
    internal interface IPositionWriter
    {
        void WriteAt(long position, int value);
    }
    /// <summary>
    /// A byte sink that can be given the next sink through Attach.
    /// </summary>
    internal interface IChainedSink : IByteSink
    {
        void Attach(IByteSink next);
    }
    internal interface ILengthProvider
    {
        long GetLength();
    }
    /// <summary>
    /// Hash algorithm and padding are passed as strings, and the key is moved in and out as
    /// RSAParameters.
    /// </summary>
    internal interface IRsaCipher
    {
        void ImportKey(System.Security.Cryptography.RSAParameters key);
        void Clear();
        System.Security.Cryptography.RSAParameters ExportKey();
        System.Security.Cryptography.RSAParameters GenerateKey(int keySize);
        byte[] Encrypt(byte[] data, bool flag, byte[] label, string hashAlgorithm, string padding);
        byte[] Decrypt(byte[] data, bool flag, byte[] label, string hashAlgorithm, string padding);
        byte[] Sign(byte[] data, string hashAlgorithm, bool flag, string padding, int saltLength, bool option);
        bool Verify(byte[] data, byte[] signature, string hashAlgorithm, bool flag, string padding, int saltLength, bool option);
    }
    /// <summary>
    /// Update takes a final flag, and Clone returns another IHashAlgorithm.
    /// </summary>
    internal interface IHashAlgorithm
    {
        void Initialize(string algorithm);
        void Update(byte[] buffer, int offset, int count, bool final);
        void Reset();
        byte[] ComputeHash();
        IHashAlgorithm Clone();
    }
    internal interface IDsaCipher
    {
        void ImportKey(System.Security.Cryptography.DSAParameters key);
        void Clear();
        System.Security.Cryptography.DSAParameters ExportKey();
        System.Security.Cryptography.DSAParameters GenerateKey(int keySize);
        byte[] Sign(byte[] data, string hashAlgorithm, int option);
        bool Verify(byte[] data, byte[] signature, string hashAlgorithm);
    }
    /// <summary>
    /// Keyed by the byte array passed to Initialize; GetHash returns the result.
    /// </summary>
    internal interface IHmac
    {
        void Initialize(string algorithm, byte[] key);
        void Update(byte[] buffer, int offset, int count, bool final);
        void Reset();
        byte[] GetHash();
    }
    /// <summary>
    /// Keys pass through IAsymmetricKey rather than framework parameter types; Wrap and Unwrap take
    /// salt and info byte arrays.
    /// </summary>
    internal interface IPrivateKeyCipher
    {
        void ImportKey(IAsymmetricKey key);
        void Clear();
        IAsymmetricKey ExportKey();
        IAsymmetricKey GenerateKey(int keySize);
        void SetKeySize(int keySize);
        byte[] Encrypt(byte[] data);
        bool VerifySignature(byte[] data, byte[] signature);
        byte[] Sign(byte[] data, bool flag, byte[] context);
        bool Verify(byte[] data, byte[] signature, bool flag, byte[] context);
        byte[] Wrap(IAsymmetricKey key, int option, byte[] data, byte[] salt, byte[] info);
        byte[] Unwrap(IAsymmetricKey key, string algorithm, byte[] data, byte[] salt, byte[] info, byte[] tag, byte[] extra);
    }
    /// <summary>
    /// Combines ICryptoTransform and IDisposable with SetInput and GetOutput, which move whole byte
    /// arrays.
    /// </summary>
    internal interface IBufferedTransform : System.Security.Cryptography.ICryptoTransform, System.IDisposable
    {
        byte[] GetOutput();
        void SetInput(byte[] data);
    }
    /// <summary>
    /// Configure fixes the algorithm, key, IV, direction, CipherMode and PaddingMode in one call.
    /// </summary>
    internal interface ISymmetricCipher
    {
        void Configure(string algorithm, byte[] key, byte[] iv, bool encrypt, System.Security.Cryptography.CipherMode mode, System.Security.Cryptography.PaddingMode padding, string option);
        byte[] Encrypt(byte[] buffer, int offset, int count, bool final);
        byte[] Decrypt(byte[] buffer, int offset, int count, bool final);
        void ProcessBlock(byte[] input, int offset, byte[] output, bool encrypt);
        byte[] EncryptStream(byte[] buffer, int offset, int count, bool final);
        byte[] DecryptStream(byte[] buffer, int offset, int count, bool final);
    }
    /// <summary>
    /// Takes an object and returns an object.
    /// </summary>
    internal delegate object ObjectFilter(object value);
}
