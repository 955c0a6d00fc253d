/*
 * Declares plain data structs that fix the memory layout of native records (raw pointers, counts,
 * length-plus-pointer blobs), along with callback interfaces that report events, chiefly through
 * ips61n values. No member has a body, so there is no control flow here. The structs define only
 * field order, sizes and alignment. The interfaces define only call shapes, and many of them share
 * identical method signatures.
 */
namespace nsoftware.core
{
    using System;
    using System.Runtime.InteropServices;

    using nsoftware.core.j2cs;

    /// <summary>
    /// Pack=1 removes alignment padding, so each field starts right after the previous one. On
    /// 64-bit the offsets are FirstText 0, SecondText 8, FirstValue 16, SecondValue 20, ThirdValue
    /// 24, Data 28 (unaligned) and FourthValue 36, ending at 40. On 32-bit the fields end at 28.
    /// Size=512 pads the struct to 512 bytes either way, so reordering or retyping a field shifts
    /// every later offset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=1, Size=512)] internal struct NativeTextRecord
    {
        /// <summary>
        /// These are unmanaged addresses, so the garbage collector neither tracks nor frees the
        /// text they point to, and the struct can only be used in unsafe code.
        /// </summary>
        internal unsafe char* FirstText;
        internal unsafe char* SecondText;
        internal uint FirstValue;
        internal uint SecondValue;
        internal uint ThirdValue;
        internal unsafe void* Data;
        internal uint FourthValue;
    }
}
namespace nsoftware.core
{
    using System;
    using System.Runtime.InteropServices;

    using nsoftware.core.j2cs;

    /// <summary>
    /// Without a StructLayout attribute, a C# struct still gets sequential layout but with natural
    /// alignment. On 64-bit, AnsiText therefore lands at offset 8 after four padding bytes
    /// following Kind.
    /// </summary>
    internal struct NativeStringEntry
    {
        internal int Kind;
        internal unsafe sbyte* AnsiText;
        internal unsafe char* WideText;
        internal int Length;
        internal int Capacity;
        /// <summary>
        /// The blob is embedded by value, so its Length and Data sit inline in this struct rather
        /// than behind a pointer.
        /// </summary>
        internal NativeBlob Value;
    }
}
namespace nsoftware.core
{
    using System;
    using System.Security;
    using System.Runtime.InteropServices;

    using nsoftware.core.j2cs;

    /// <summary>
    /// On 64-bit, Text is aligned to offset 16 after three 4-byte fields plus padding, giving a
    /// 24-byte struct.
    /// </summary>
    internal struct NativeWideEntry
    {
        internal int Kind;
        internal uint First;
        internal uint Second;
        internal unsafe char* Text;
    }
    internal struct NativeInfoItem
    {
        internal int Kind;
        internal uint Length;
        internal unsafe byte* Data;
    }
    internal struct NativeInfoList
    {
        internal uint Count;
        internal uint Capacity;
        /// <summary>
        /// Items is a typed pointer, so Items[i] advances by sizeof(NativeInfoItem) per step.
        /// </summary>
        internal unsafe NativeInfoItem* Items;
    }
    internal struct NativeCallbackBlock
    {
        internal uint Size;
        internal uint Flags;
        /// <summary>
        /// This is a double indirection: it points to a location holding ips61b3 pointers, not to
        /// ips61b3 values directly.
        /// </summary>
        internal unsafe ips61b3** Callbacks;
        internal unsafe void* Context;
        internal uint ContextLength;
        internal unsafe void** Handles;
        internal uint HandleCount;
        internal unsafe uint* Values;
        internal int FirstOption;
        internal int SecondOption;
        internal int ThirdOption;
        internal uint FirstSetting;
        internal uint SecondSetting;
        internal uint ThirdSetting;
    }
    /// <summary>
    /// Every nested struct here is stored inline, so this type's size and field offsets depend on
    /// the layouts of NativeBlob, NativeAlgorithmId, NativeFileTime, ips61bh and NativeBitString.
    /// </summary>
    internal struct NativeCertificateInfo
    {
        internal uint Version;
        internal NativeBlob SerialNumber;
        internal NativeAlgorithmId SignatureAlgorithm;
        internal NativeBlob Issuer;
        internal NativeFileTime NotBefore;
        internal NativeFileTime NotAfter;
        internal NativeBlob Subject;
        internal ips61bh PublicKeyInfo;
        internal NativeBitString IssuerUniqueId;
        internal NativeBitString SubjectUniqueId;
        internal uint ExtensionCount;
        internal unsafe ips61az* Extensions;
    }
    internal struct NativePointerListEntry
    {
        internal int Kind;
        internal NativePointerList List;
    }
    internal struct NativeIntPair
    {
        internal int First;
        internal int Second;
    }
    /// <summary>
    /// All eight fields are 16-bit, so the struct is exactly 16 bytes with no padding. Only the
    /// declared order determines which offset each value occupies.
    /// </summary>
    internal struct NativeSystemTime
    {
        internal short Year;
        internal short Month;
        internal short DayOfWeek;
        internal short Day;
        internal short Hour;
        internal short Minute;
        internal short Second;
        internal short Milliseconds;
    }
    internal struct NativeAlgorithmId
    {
        internal unsafe byte* ObjectId;
        internal NativeBlob Parameters;
    }
    internal struct NativePointerList
    {
        internal uint Flags;
        internal NativePointerArray Array;
    }
    internal struct NativeNameEntry
    {
        internal int Kind;
        internal NativeBlob Data;
        internal ips61bh Info;
        internal int NameCount;
        internal unsafe ips61al* Names;
    }
    internal struct NativeResultSet
    {
        internal int Kind;
        internal NativeIntPair Range;
        internal int Count;
        /// <summary>
        /// Pointer to pointers: each element is itself an address of a NativeResult, not an inline
        /// NativeResult.
        /// </summary>
        internal unsafe NativeResult** Results;
    }
    internal struct NativeIntValues
    {
        internal int Kind;
        internal int First;
        internal int Second;
        internal int Third;
        internal int Fourth;
    }
    internal struct NativeResult
    {
        internal int Kind;
        internal NativeIntPair Range;
        internal int Count;
        internal unsafe ips61ad** Items;
        internal unsafe void* Context;
    }
    /// <summary>
    /// nint matches the process pointer size. On 64-bit, Length sits at 0, four padding bytes
    /// follow, and Data sits at 8, for 16 bytes. On 32-bit the struct is 8 bytes.
    /// </summary>
    internal struct NativeBlob
    {
        internal int Length;
        internal nint Data;
    }
    internal struct NativeBitString
    {
        internal int Length;
        internal unsafe byte* Data;
        internal int UnusedBits;
    }
    /// <summary>
    /// Storing two uint halves instead of a long keeps this struct 4-byte aligned, so embedding it
    /// does not force 8-byte alignment on the containing struct.
    /// </summary>
    internal struct NativeFileTime
    {
        private uint lowPart;
        private uint highPart;
    }
    internal struct NativePointerArray
    {
        internal uint Count;
        /// <summary>
        /// Each element is an untyped address, and its meaning is not fixed by this struct.
        /// </summary>
        internal unsafe void** Items;
    }

    /// <summary>
    /// RemoveEntry and RemovePair take the same parameter shapes as AddEntry and AddPair, so each
    /// removal mirrors its corresponding addition.
    /// </summary>
    internal interface IElementSink
    {
        void AddBytes(byte[] data);
        void AddValue(ips61n value);
        void AddEntry(ips61n name, ips61n value, ips61n extra, bool flag);
        void AddName(ips61n name);
        void AddField(int index, ips61n value);
        void AddList(ips61n name, ips61n[] values);
        void AddType(ips61n type);
        void AddSource(ips61n source);
        void AddTarget(ips61n target);
        void AddPair(ips61n name, ips61n value);
        void RemoveEntry(ips61n name, ips61n value, ips61n extra, bool flag);
        void RemovePair(ips61n name, ips61n value);
    }
    internal interface IValueProvider
    {
        ips61n GetValue();
    }
    internal interface IStatusListener
    {
        void OnError(int code, ips61n description);
        void OnHeader(ips61n field, int index, ips61n value);
        void OnStatus(int code, ips61n message);
        void OnWarning(int code, ips61n message);
        void OnExchange(int code, ips61n message, int otherCode, ips61n otherMessage);
        void OnReply(int code, ips61n message, int otherCode, ips61n otherMessage);
        /// <summary>
        /// Arrays are reference types, so a value the implementer writes into an element of accept
        /// is visible to the caller after the call returns.
        /// </summary>
        void OnPrompt(int code, ips61n message, int otherCode, ips61n otherMessage, bool[] accept);
        void OnNotice(int code, ips61n message);
        void OnPayload(int code, ips61n message, int otherCode, ips61n otherMessage, ips61n extra, byte[] data);
    }
    /// <summary>
    /// Adds two int getters on top of ips61b6. The interface itself enforces no relation between
    /// the count and the limit.
    /// </summary>
    internal interface ICountedSource : ips61b6
    {
        int GetCount();
        int GetLimit();
    }
    internal interface IStateListener
    {
        void OnStateChanged(int state);
    }
    internal interface ICertificateListener
    {
        /// <summary>
        /// As with the other accept arrays, the listener's answer travels back to the caller
        /// through the array's elements.
        /// </summary>
        void OnCertificate(int kind, byte[] encoded, ips61n subject, ips61n issuer, ips61n status, bool[] accept);
        void OnError(int code, ips61n description);
    }
    /// <summary>
    /// Many listener interfaces share OnError(int, ips61n), OnHeader(ips61n, int, ips61n) and
    /// OnStatus(int, ips61n). One class implementing several of them can satisfy all matching
    /// members with a single public method.
    /// </summary>
    internal interface IDataListener
    {
        void OnHeader(ips61n field, int index, ips61n value);
        void OnStart();
        void OnError(int code, ips61n description);
        void OnProperty(ips61n name, ips61n value);
        void OnStatus(int code, ips61n message);
        void OnEnd();
        /// <summary>
        /// This overload differs from IConnectionListener.OnData, which has no position parameter,
        /// so one method cannot implement both.
        /// </summary>
        void OnData(long position, byte[] data, bool last);
        void OnStatusCode(int code, ips61n message, int detail);
    }
    internal interface IConnectionListener
    {
        void OnError(int code, ips61n description);
        void OnHeader(ips61n field, int index, ips61n value);
        void OnData(byte[] data, bool last);
        void OnStatus(int code, ips61n message);
        void OnNotice(int code, ips61n message);
        void OnEnd();
    }
    /// <summary>
    /// ITransferListener and IStreamListener declare exactly the same members with the same
    /// signatures, so the same method set implements either one.
    /// </summary>
    internal interface ITransferListener
    {
        void OnHeader(ips61n field, int index, ips61n value);
        void OnStart();
        void OnError(int code, ips61n description);
        void OnStatus(int code, ips61n message);
        void OnEnd();
        void OnProgress(long count);
    }
    internal interface ISessionListener
    {
        void OnError(int code, ips61n description);
        void OnHeader(ips61n field, int index, ips61n value);
        void OnStatus(int code, ips61n message);
        void OnStart();
        void OnWarning(int code, ips61n message);
        void OnProperty(ips61n name, ips61n value);
        /// <summary>
        /// The listener answers the query through the accept array's elements.
        /// </summary>
        void OnQuery(ips61n name, bool[] accept);
        void OnVerify(ips61n first, ips61n second, ips61n third, ips61n fourth, ips61n fifth, bool flag);
        void OnEnd();
        void OnField(ips61n field, int index, ips61n value);
        void OnData(long position, byte[] data);
        void OnRedirect(ips61n first, ips61n second, ips61n third, ips61n fourth, ips61n fifth, ips61n sixth);
        void OnAttribute(ips61n name, ips61n value);
    }
    /// <summary>
    /// Its first nine members match ISessionListener's signatures, and OnProgress(long) is the only
    /// addition.
    /// </summary>
    internal interface IRequestListener
    {
        void OnError(int code, ips61n description);
        void OnHeader(ips61n field, int index, ips61n value);
        void OnStatus(int code, ips61n message);
        void OnStart();
        void OnWarning(int code, ips61n message);
        void OnProperty(ips61n name, ips61n value);
        void OnQuery(ips61n name, bool[] accept);
        void OnVerify(ips61n first, ips61n second, ips61n third, ips61n fourth, ips61n fifth, bool flag);
        void OnEnd();
        void OnProgress(long count);
    }
    internal interface IStreamListener
    {
        void OnHeader(ips61n field, int index, ips61n value);
        void OnStart();
        void OnError(int code, ips61n description);
        void OnStatus(int code, ips61n message);
        void OnEnd();
        void OnProgress(long count);
    }
    internal interface IHeaderListener
    {
        void OnHeader(ips61n field, int index, ips61n value);
        void OnError(int code, ips61n description);
        void OnStatus(int code, ips61n message);
    }
    /// <summary>
    /// The channel callbacks carry only an int identifier, while OnData and OnSent pass raw bytes
    /// with no channel number.
    /// </summary>
    internal interface IChannelListener
    {
        void OnOpened(int channel);
        void OnError(int code, ips61n description);
        void OnHeader(ips61n field, int index, ips61n value);
        void OnData(byte[] data);
        void OnStatus(int code, ips61n message);
        void OnClosed(int channel);
        void OnReadable(int channel);
        void OnNotice(int code, ips61n message);
        void OnEnd();
        void OnSent(byte[] data);
        void OnWritable(int channel);
        void OnReset(int channel);
    }
    /// <summary>
    /// Every member here also appears in ISessionListener with an identical signature, including
    /// OnData(long, byte[]), so an ISessionListener implementation already has all the methods this
    /// interface requires.
    /// </summary>
    internal interface IClientListener
    {
        void OnError(int code, ips61n description);
        void OnHeader(ips61n field, int index, ips61n value);
        void OnStatus(int code, ips61n message);
        void OnStart();
        void OnWarning(int code, ips61n message);
        void OnProperty(ips61n name, ips61n value);
        void OnQuery(ips61n name, bool[] accept);
        void OnVerify(ips61n first, ips61n second, ips61n third, ips61n fourth, ips61n fifth, bool flag);
        void OnEnd();
        void OnData(long position, byte[] data);
    }
}
