/*
 * Declares service contracts mostly internal to the assembly, covering certificate storage, byte
 * streams, and key, cipher and entropy providers, plus one public file-operations interface. The
 * types are wired through each other: IAsyncStream.BindReader takes an IAsyncByteStream.
 * IPublicKeyProvider, IAlgorithmProvider and IEntropySource each compose several smaller provider
 * interfaces. Several members come as synchronous and Task-returning pairs.
 */
using System;
using System.Collections;
using System.Threading.Tasks;

namespace TlsHandshake
{
    /// <summary>
    /// Deriving from IDisposable, an instance can be owned by a using block. OpenSessionKeyed takes
    /// the same parameters as OpenSession except the trailing password.
    /// </summary>
    internal interface ICertificateStore : IDisposable
    {
        void OpenSession(string name, int mode, int flags, int timeout, Certificate certificate, KeyMaterial key, Buffers.ObjectList items, string host, int port, string user, string password);
        void ApplyOptions(CertificateProvider provider);
        void RemoveEntry(string name);
        KeyMaterial LoadCertificate(string name);
        KeyMaterial ImportCertificate(string name, byte[] data);
        KeyMaterial FindCertificate(string store, string subject);
        byte[] ReadSecret(string name);
        Certificate[] ListEndpoints(string name);
        /// <summary>
        /// nint is pointer-sized, 4 bytes in a 32-bit process and 8 in a 64-bit one, matching the
        /// parameter ReleaseHandle accepts.
        /// </summary>
        nint GetHandle();
        int GetCount();
        string NormalizeName(string name);
        bool HasEntry(string name);
        string ResolvePath(string path);
        IHashProvider GetHashProvider(string algorithm);
        string ComputeDigest(string algorithm, byte[] data);
        ICipherProvider CreateCipher(string algorithm, byte[] key);
        void WriteSecret(byte[] data, string name, string description, int flags);
        void OpenSessionKeyed(string name, int mode, int flags, int timeout, Certificate certificate, KeyMaterial key, Buffers.ObjectList items, string host, int port, string user);
        void SendBlock(int type, byte[] data, string label);
        void CloseAll();
        void ReleaseHandle(nint handle);
        string EncodeBlock(byte[] data, int offset, int count, int format, string label);
        Hashtable GetProperties();
    }

    internal interface ITimestampSource
    {
        long GetTimestamp();
    }

    /// <summary>
    /// ReadBytes returns a count but ReadBytesAsync returns a plain Task, so an async caller cannot
    /// learn from the return value how many bytes arrived.
    /// </summary>
    internal interface IAsyncStream
    {
        bool IsReadable();
        int ReadBytes(byte[] buffer, int offset, int count);
        Task ReadBytesAsync(byte[] buffer, int offset, int count);
        Task WriteBytesAsync(byte[] buffer, int offset, int count, int flags);
        object GetTag();
        object GetState();
        Hashtable GetHeaders();
        /// <summary>
        /// Links this stream to an IAsyncByteStream, whose ReadChunkAsync does report a byte count
        /// as Task&lt;int&gt;.
        /// </summary>
        Task BindReader(IAsyncByteStream reader);
        void SetName(string name);
        void SetLabel(string label);
        void SetBlocking(bool blocking);
        void SetEndpoint(Certificate endpoint);
        void SetTag(object tag);
        void SetTimeout(int timeout);
        void ApplyConnectionOptions(IConnectionOptions options);
        void SetKeepAlive(bool keepAlive);
        void SetNoDelay(bool noDelay);
        void SetHost(string host);
        void SetState(object state);
        Task CloseAsync();
        void SetVerbose(bool verbose);
    }

    /// <summary>
    /// Combines four base interfaces with six BigNumber2 getters, so an implementer must satisfy
    /// every inherited member too.
    /// </summary>
    internal interface IPublicKeyProvider : IInternalSession, IHashProvider, IBytesProvider, IEnvelopeSource
    {
        BigNumber2 GetEncryptor();
        BigNumber2 GetDecryptor();
        BigNumber2 GetSigner();
        BigNumber2 GetVerifier();
        BigNumber2 GetKeyWrapper();
        BigNumber2 GetKeyUnwrapper();
    }

    internal interface IBufferedSource
    {
        void WriteBuffer(byte[] buffer, int offset, int count);
        byte[] ReadBuffer();
        long GetLength();
    }

    /// <summary>
    /// AddFolder, RemoveFolder and Commit have async twins, while RenameItem, CopyItem and Refresh
    /// exist only in synchronous form.
    /// </summary>
    public interface IAsyncFileOperations
    {
        void AddFolder(string path);
        Task AddFolderAsync(string path);
        void RemoveFolder(string path);
        Task RemoveFolderAsync(string path);
        void RenameItem(string path);
        void CopyItem(string path);
        void Refresh();
        void Commit();
        Task CommitAsync();
    }

    internal interface IAlgorithmProvider : ICipherProvider, IBytesProvider, IEnvelopeSource
    {
        BigNumber2 GetAlgorithm();
    }

    internal interface IKeyProvider
    {
        IEndpointSource GetChannel();
    }

    internal interface IAsyncWriter
    {
        bool IsOpen();
        void SetReady(bool ready);
        void Reset();
        Task StartAsync();
        Task SendAsync(byte[] data);
        Task StopAsync();
    }

    internal interface IAsyncByteStream
    {
        Task<int> ReadChunkAsync(byte[] buffer, int offset, int count);
        Task WriteChunkAsync(byte[] buffer, int offset, int count, int flags, int timeout);
        void WriteAll(byte[] data);
        void AttachFilter(HandshakeException error);
        Task FlushAsync();
        void SetDuplex(bool duplex);
        Task CloseStreamAsync();
    }

    internal interface IEntropySource : IHashProvider, IBytesProvider, IRequestSource
    {
        BigNumber2 GetGenerator();
    }
}
