/*
 * Holds the metadata of one tar archive entry as plain fields with getters and setters, and turns
 * a three-digit octal permission string into the eight-byte mode field. The constructor sets a
 * default mode through SetMode, which validates the digits and hands them to FormatMode, which
 * uses CopyModeDigits. Some setters apply rules instead of storing the value as given:
 * SetFormatVersion also changes the directory flag, and SetMagic and SetChecksumBytes filter null.
 * GetReadStream chooses between in-memory content bytes and the input stream.
 */
using System;


namespace XmlEncryption
{
    internal class TarEntryHeader : KeyContainerBase
    {

        /// <summary>
        /// Builds the eight byte mode field from three octal digits.
        /// </summary>
        /// <param name="octalBytes">The three octal digit bytes.</param>
        /// <returns>The eight byte mode field.</returns>
        public static byte[] FormatMode(byte[] octalBytes)
        {
            // The digits go into a fresh eight-byte array, so the caller's three-byte input is
            // left unchanged.
            var newOctalBytes = new byte[8];
            CopyModeDigits(octalBytes, newOctalBytes);
            return newOctalBytes;
        }

        /// <summary>
        /// Writes the prefix "0100", the three octal digits and a terminating zero.
        /// </summary>
        /// <param name="src">The three byte source.</param>
        /// <param name="dst">The eight byte destination.</param>
        public static void CopyModeDigits(byte[] src, byte[] dst)
        {
            // Example: src holding '6','4','4' yields the ASCII characters 0,1,0,0,6,4,4 followed
            // by a zero byte. src needs at least three bytes and dst at least eight, or the
            // indexing throws IndexOutOfRangeException.
            dst[0] = 0x30;
            dst[1] = 0x31;
            dst[2] = 0x30;
            dst[3] = 0x30;
            dst[4] = src[0]; // first octal char
            dst[5] = src[1]; // second octal char
            dst[6] = src[2]; // third octal char
            dst[7] = 0x00;   // null ends
        }

        private bool _isDirectory = false;
        private bool _sparse = false;
        private int _userId = 0;
        /// <summary>
        /// The file type starts at -1 until SetFileType is called.
        /// </summary>
        private int _fileType = -1;
        private int _formatVersion = 0;
        private string _userName = "";
        private string _groupName = "";
        private string _linkName = "";
        private string _prefix = "";
        private string _magic = "";
        private string _sourceName = "";
        private long _fileSize = 0;
        /// <summary>
        /// Both sizes start at -1, and GetRealSize uses a stored size of -1 to decide where its
        /// answer comes from.
        /// </summary>
        private long _storedSize = -1;
        private long _modTime = 0;
        private long _realSize = -1;
        private byte[] _modeBytes = null;
        private byte[] _extendedHeader = null;
        private ByteStream _inputStream = null;
        private byte[] _contentBytes = EmptyBytes.S;
        private ByteStream _contentStream = null;
        private bool _finished = false;
        /// <summary>
        /// Checksums are enabled by default until SetChecksumEnabled(false) is called.
        /// </summary>
        private bool _checksumEnabled = true;
        private byte[] _checksumBytes = EmptyBytes.S;
        private ByteStream _outputStream = null;

        public TarEntryHeader()
        {
            // Every new header starts with mode 644, so GetModeBytes returns the ASCII field
            // 0100644 plus a zero byte, not null, until SetMode or SetModeBytes replaces it.
            SetMode("644");
        }

        public bool IsChecksumEnabled()
        {
            return _checksumEnabled;
        }

        public bool IsFinished()
        {
            return _finished;
        }

        public bool IsDirectory()
        {
            return _isDirectory;
        }

        public int GetUserId()
        {
            return _userId;
        }

        public string GetUserName()
        {
            return _userName;
        }

        public long GetFileSize()
        {
            return _fileSize;
        }

        public string GetGroupName()
        {
            return _groupName;
        }

        public long GetStoredSize()
        {
            return _storedSize;
        }

        public int GetFileType()
        {
            return _fileType;
        }

        public long GetModTime()
        {
            return _modTime;
        }

        public string GetLinkName()
        {
            return _linkName;
        }

        /// <summary>
        /// Once a stored size other than -1 has been set, the value from SetRealSize is returned.
        /// Otherwise an ArchiveFile is built from the link name, and -1 is returned when its check
        /// fails.
        /// </summary>
        public long GetRealSize()
        {
            if (_storedSize != -1)
            {
                return _realSize;
            }
            else if (new ArchiveFile(_linkName).o())
            {
                return new ArchiveFile(_linkName).b();
            }
            else
            {
                return -1;
            }
        }

        public int GetFormatVersion()
        {
            return _formatVersion;
        }

        public string GetPrefix()
        {
            return _prefix;
        }

        public ByteStream GetInputStream()
        {
            return _inputStream;
        }

        public string GetMagic()
        {
            return _magic;
        }

        public byte[] GetModeBytes()
        {
            return _modeBytes;
        }

        public byte[] GetExtendedHeader()
        {
            return _extendedHeader;
        }

        public string GetSourceName()
        {
            return _sourceName;
        }

        public void SetChecksumEnabled(bool value)
        {
            _checksumEnabled = value;
        }

        public void SetFinished(bool value)
        {
            _finished = value;
        }

        public void SetDirectory(bool value)
        {
            _isDirectory = value;
        }

        public void SetUserId(int value)
        {
            _userId = value;
        }

        public void SetUserName(string value)
        {
            _userName = value;
        }

        public void SetFileSize(long value)
        {
            _fileSize = value;
        }

        public void SetGroupName(string value)
        {
            _groupName = value;
        }

        public void SetStoredSize(long value)
        {
            _storedSize = value;
        }

        public void SetFileType(int value)
        {
            _fileType = value;
        }

        public void SetModTime(long value)
        {
            _modTime = value;
        }

        public void SetLinkName(string value)
        {
            _linkName = value;
        }

        public void SetRealSize(long value)
        {
            _realSize = value;
        }

        /// <summary>
        /// Versions 2 and 3 mark the entry as a directory and version 1 clears the flag. Any other
        /// value leaves the flag unchanged, so calling SetDirectory before SetFormatVersion can be
        /// overridden.
        /// </summary>
        public void SetFormatVersion(int value)
        {
            _formatVersion = value;
            if (value == 1)
            {
                _isDirectory = false;
            }
            if (value == 2)
            {
                _isDirectory = true;
            }
            if (value == 3)
            {
                _isDirectory = true;
            }
        }

        public void SetPrefix(string value)
        {
            _prefix = value;
        }

        public void SetMagic(string value)
        {
            // A null magic is stored as an empty string, so GetMagic does not return null.
            _magic = (System.Object)value == null ? "" : value;
        }

        public void SetSparse(bool value)
        {
            _sparse = value;
        }

        public void SetModeBytes(byte[] value)
        {
            _modeBytes = value;
        }

        /// <summary>
        /// Rejects anything but exactly three digits from 0 to 7, with error code 129, checked on
        /// the converted bytes. For example "755" is accepted, "0644" fails the length check and
        /// "648" fails the range check. On failure _modeBytes keeps its previous value.
        /// </summary>
        public void SetMode(string value)
        {
            byte[] m = StringUtils.nJ(value);

            if (m.Length != 3)
            {
                throw new ArchiveException(129, "Invalid tar permissions format. Must be three digits from 0 to 7.");
            }

            for (int i = 0; i < 3; i++)
            {
                if (m[i] < '0' || m[i] > '7')
                {
                    throw new ArchiveException(129, "Invalid tar permissions format. Must be three digits from 0 to 7.");
                }
            }

            _modeBytes = FormatMode(m);
        }

        public void SetExtendedHeader(byte[] value)
        {
            _extendedHeader = value;
        }

        public void SetSourceName(string value)
        {
            _sourceName = value;
        }

        /// <summary>
        /// A null argument is ignored, and the previous checksum bytes are kept.
        /// </summary>
        public void SetChecksumBytes(byte[] value)
        {
            if (value != null)
            {
                _checksumBytes = value;
            }
        }

        public string GetChecksumText()
        {
            return StringUtils.nK(StringUtils.X(8, _checksumBytes));
        }

        /// <summary>
        /// MemberwiseClone is shallow: the clone shares the mode, extended header, content and
        /// checksum arrays and the same stream objects as the original, so reading a shared stream
        /// through one moves its position for both.
        /// </summary>
        public override object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// Non-empty content bytes take priority over the input stream. The ByteSource wrapping
        /// them is created once and cached, so repeated calls return the same stream, and reading
        /// continues from where earlier reads stopped.
        /// </summary>
        internal ByteStream GetReadStream()
        {
            if (_contentBytes != null && _contentBytes.Length > 0)
            {
                if (_contentStream == null)
                {
                    _contentStream = new ByteSource(_contentBytes);
                }
                return _contentStream;
            }
            else
            {
                return GetInputStream();
            }
        }

        public ByteStream GetOutputStream()
        {
            return _outputStream;
        }
    }
}
