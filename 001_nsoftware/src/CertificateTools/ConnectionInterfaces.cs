/*
 * Declares contracts for a socket connection, a socket channel, a block buffer and a DSA signer,
 * plus one struct for a marshalled string; no behaviour is implemented here.
 */
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace CertificateTools {
    internal interface ISocketConnection : AsymmetricKeyHandle, IByteSource, IEntryProvider {
        BigIntValue GetConnection();
    }

    internal interface ISocketChannel {
        int ReceiveData(byte[] buffer, int offset, int count);
        void SendData(byte[] buffer, int offset, int count, int flags, int timeout);
        void SendBuffer(byte[] data);
        void SetHandler(NativeException handler);
        void Connect();
        void SetBlocking(bool blocking);
        void Disconnect();
    }

    public struct FixedString {
        /// <summary>
        /// When marshalled, Text is copied inline into a fixed 16-character buffer, so a longer
        /// string is cut off to fit.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string Text;
    }

    public interface IBlockBuffer {
        void WriteText(string text);
        void WriteBlock(byte[] data, int offset, int count, bool final);
        void Reset();
        byte[] ReadBlock();
        IBlockBuffer Clone();
    }

    /// <summary>
    /// Import and Export move key material as DSAParameters, while SignHash and VerifySignature
    /// work on an already computed hash named with its algorithm.
    /// </summary>
    public interface IDsaSigner {
        void ImportParameters(DSAParameters parameters);
        void Clear();
        DSAParameters ExportParameters();
        DSAParameters GenerateParameters(int keySize);
        byte[] SignHash(byte[] hash, string hashAlgorithm, int signatureFormat);
        bool VerifySignature(byte[] hash, byte[] signature, string hashAlgorithm);
    }
}
