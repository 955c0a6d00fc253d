/*
 * Defines two int-backed enums and five plain data structs. Only FixedString16 carries a
 * marshaling attribute, which gives CertificateRecord's two string fields an inline fixed size
 * when marshaled.
 */
using System;
using System.Runtime.InteropServices;

namespace TlsHandshake
{
    public enum DialogButtons : int
    {
        OK = 0,
        OKCancel = 1,
        AbortRetryIgnore = 2,
        YesNoCancel = 3,
        YesNo = 4,
        RetryCancel = 5,
    }

    /// <summary>
    /// Values start at 1, so default(BlockCipherMode) is 0, which names no member.
    /// </summary>
    public enum BlockCipherMode : int
    {
        CBC = 1,
        ECB = 2,
        OFB = 3,
        CFB = 4,
        CTS = 5,
        CTR = 6,
        XTS = 7,
    }

    public struct FixedString16
    {
        /// <summary>
        /// ByValTStr with SizeConst 16 marshals the string as an inline 16-character buffer rather
        /// than a pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 16)]
        public string Value;
    }

    public struct CertificateRecord
    {
        public nint Handle;
        public FixedString16 SubjectInfo;
        public FixedString16 IssuerInfo;
        public int Flags;
    }

    internal struct BufferState
    {
        public bool IsFinal;
        public int BytesRead;
        public int BytesWritten;
        public byte[] PendingData;
        public byte[] OutputData;
    }

    internal struct NativeHandles
    {
        public nint SocketHandle;
        public nint ReadHandle;
        public nint WriteHandle;
        public nint EventHandle;
        public nint TimerHandle;
    }

    internal struct IntPair
    {
        public int Major;
        public int Minor;
    }
}
