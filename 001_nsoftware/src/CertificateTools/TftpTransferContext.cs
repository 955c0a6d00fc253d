/*
 * Holds the parameters and progress of one TFTP transfer. File names, host, streams, block size
 * and retry settings sit in fields filled by the twelve-argument constructor and a few setters.
 * Public counters, buffers and handles are updated directly by other code. The parameterless
 * constructor leaves every field at its default.
 */
using System;

namespace CertificateTools
{
    internal class TftpTransferContext : ByteConstants
    {
        public const int StateIdle = 0;
        public const int StateActive = 1;

        private int port;
        private Asn1Support.ByteStream outputStream, inputStream;
        private String remoteHost = "";
        private String remoteFileName = "";
        private String transferOptions = "";
        private String transferTag = "";
        private bool closeAfterTransfer;
        private int blockSize = 512;
        private byte[] dataBlock = ByteConstants.Empty;
        public String localFileName = "";
        public int retryLimit = -1;
        public int retries;
        public int pendingCount;
        public long totalBytes;
        public long transferredBytes;
        public int lastBlock;
        public int counter;
        public int errorNumber;
        public byte[] dataBuffer;
	    public Asn1Support.ByteStream fileHandle, streamHandle;
        public String note = "";

        public TftpTransferContext():base(new object())
        {
            
        }

        /// <summary>
        /// Arguments map to fields by position, not by name. _user is stored as the remote file
        /// name, _password as transferOptions, _account as transferTag, _passive as
        /// closeAfterTransfer, _p as blockSize, _logLevel as retries and _tls as retryLimit. _port
        /// is kept and returned by GetTransferKind.
        /// </summary>
        public TftpTransferContext(String _local, String _host, int _port, String _user, Asn1Support.ByteStream _is, Asn1Support.ByteStream _os, String _password, String _account, bool _passive, int _p, int _logLevel, int _tls)
            : base(new object())
        {
            remoteHost = _host;
            port = _port;
            remoteFileName = _user;
            transferOptions = _password;
            transferTag = _account;
            inputStream = _is;
            outputStream = _os;
            closeAfterTransfer = _passive;
            blockSize = _p;
            localFileName = _local;
            retries = _logLevel;
	        retryLimit = _tls;
        }

        public String GetLocalFileName()
        {
            return localFileName;
        }

        public String GetRemoteFileName()
        {
            return remoteFileName;
        }

        public String GetTransferTag()
        {
            return transferTag;
        }

        public String GetTransferOptions()
        {
            return transferOptions;
        }

        public String GetRemoteHost()
        {
            return remoteHost;
        }

        /// <summary>
        /// Returns the value passed as _port.
        /// </summary>
        public int GetTransferKind()
        {
            return port;
        }

        public Asn1Support.ByteStream GetInputStream()
        {
            return inputStream;
        }

        public Asn1Support.ByteStream GetOutputStream()
        {
            return outputStream;
        }

        public bool IsCloseAfterTransfer()
        {
            return closeAfterTransfer;
        }

        public int GetBlockSizeValue()
        {
            return blockSize;
        }

        public byte[] GetDataBlock()
        {
            return dataBlock;
        }

        public void SetInputStream(Asn1Support.ByteStream _iS)
        {
            inputStream = _iS;
        }

        public void SetOutputStream(Asn1Support.ByteStream _oS)
        {
            outputStream = _oS;
        }

        public void SetRemoteFileName(String _data)
        {
            remoteFileName = _data;
        }

        /// <summary>
        /// Stores the array reference as given. SetDataBlockRange instead stores the result of
        /// StringUtil.CopyRange over the range.
        /// </summary>
        public void SetDataBlock(byte[] _b)
        {
            dataBlock = _b;
        }

        public void SetDataBlockRange(byte[] _b, int _off, int _len)
        {
            dataBlock = StringUtil.CopyRange(_b, _off, _len);
        }

        public Object Clone()
        {
            // Passes the fields back in the constructor's argument order, so each lands in the
            // same field of the copy, including retries and retryLimit. The copy refers to the
            // same stream objects. Its other public counters, buffers, handles, note and data
            // block start at their defaults.
            return new TftpTransferContext(localFileName, remoteHost, port, remoteFileName, inputStream, outputStream, transferOptions, transferTag, closeAfterTransfer, blockSize, retries, retryLimit);
        }
    }
}
