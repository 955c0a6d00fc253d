/*
 * A gRPC client call built on the HTTP connection base class: it writes protobuf messages field by
 * field into one byte buffer, optionally gzips them and frames them as the request body, and
 * parses framed responses back into that same buffer so they can be read field by field. Writing
 * is tracked by a stack of (level type, start offset) pairs and reading by a stack of (start,
 * state, end) triples. Both sides share the cursor fields for field number, wire type and read
 * position. Calls must come in order: BeginWriteMessage, then WriteFieldNumber plus one Write call
 * per field, then EndWriteMessage; reading is BeginReadMessage, then ReadFieldNumber plus one Read
 * or SkipField call per field, then EndReadMessage. XPath strings can place the read cursor on a
 * field directly, and the base class's header, log and error hooks are overridden to add gRPC
 * headers and pass events to a listener.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;
using Common;

namespace TlsHandshake {
    /**********GrpcWireCall class****************/
    internal class GrpcWireCall : HttpConnection {

    /******************************Constants**********************************/
    const int
        EM_NOTSUPPORTED = 1000,
        EM_BADDATA      = 1001,
        EM_BADPATH      = 1002,
        EM_TRUNCATED    = 1003;
    const int
        FT_UNDEFINED  = 0,
        FT_VARINT     = 1,
        FT_FIXED      = 2;
    /// <summary>
    /// Level types for the write stack: 0 is an open message between fields, 1 is a field whose
    /// number is set but whose value is not yet written, and 2 is an open packed field. The write
    /// methods pass these as the literals 0, 1 and 2. The read stack's state slot uses the same
    /// three values: 0 expects a key, 1 means a key has been read, and 2 is inside a packed run.
    /// </summary>
    const int
        LT_MESSAGE    = 0,
        LT_FIELD      = 1,
        LT_PACKED     = 2;

    /// <summary>
    /// Protobuf wire types, carried in the low three bits of every field key. SkipField handles all
    /// of them except the group types 3 and 4, which it rejects as unknown.
    /// </summary>
    const int
        WT_VARINT                   = 0,
        WT_FIXED64                  = 1,
        WT_LENGTHDELIMITED          = 2,
        WT_GROUPSTART               = 3,
        WT_GROUPEND                 = 4,
        WT_FIXED32                  = 5;

    /******************************Local Variables**********************************/
    bool m_bCompress;
    /// <summary>
    /// Seconds sent in the grpc-timeout header. The value 0, set by ResetForReuse, leaves the
    /// header out. This is separate from the connection timeout set through SetTimeout.
    /// </summary>
    int m_iTimeout;
    /// <summary>
    /// Filled from the grpc-status header by ApplyCredentialsAsync and cleared by setLevel, so
    /// loading a new message also empties it.
    /// </summary>
    string m_sStatus;
    string m_sStatusMessage;

    /// <summary>
    /// Set once WriteBlockAsync has loaded a received message into m_msg. The next top-level
    /// BeginWriteMessage then empties the buffer before building a request.
    /// </summary>
    bool m_bDataInMsg;
    /// <summary>
    /// Used by both directions: WriteFieldNumber stores the number that writeKey encodes, and
    /// ReadKey stores the number of the field just read, with its wire type in m_iWireType.
    /// </summary>
    int m_iFieldNumber;
    int m_iWireType;
    /// <summary>
    /// Read position in m_msg. Read calls, SkipField and XPath moves advance or rewind it.
    /// </summary>
    int m_iCurrentIndex;
    /// <summary>
    /// Count of values left in the current packed run. Packed reads decrement it, and most of them
    /// fail once it drops below zero.
    /// </summary>
    int m_iPackedCount;
    /// <summary>
    /// Last path accepted by parsePath, trimmed; empty when no path is set.
    /// </summary>
    string m_sXPath;
    /// <summary>
    /// Cached instance count returned by GetCurrentCount; -1 means it has not yet been computed for
    /// the current path.
    /// </summary>
    int m_iXPathRepeatCount;

    /// <summary>
    /// Listener taken from the constructor's first argument. When it is null, log, status, error
    /// and message-in events are dropped.
    /// </summary>
    CallListener m_sOtherOpps;

    /// <summary>
    /// m_msg holds the one message being built or parsed. m_tw is scratch space for length prefixes
    /// during writes and for value bytes during reads.
    /// </summary>
    ByteBuffer m_msg = new ByteBuffer(),
        m_tw = new ByteBuffer();
    /// <summary>
    /// m_LevelTypes is the write stack of (type, start offset) pairs, and m_Levels is the read
    /// stack of (start index, state, end index) triples. The top entry is always the last two or
    /// three items.
    /// </summary>
    ObjectList m_LevelTypes = new ObjectList(),
        m_Levels = new ObjectList();

    /********************************************************************************/

    public GrpcWireCall(object eOpp, object oOpp) : base(eOpp, oOpp) {
        // Only a CallListener is kept; any other object leaves m_sOtherOpps null, so events are
        // not forwarded.
        if(eOpp is CallListener)
        {
            m_sOtherOpps = (CallListener)eOpp;
        }
        // Applies the gRPC defaults (HTTP/2, content and client strings, empty buffers and
        // stacks), so a new instance starts in the same state as a reused one.
        ResetForReuse();
    }

    /// <summary>
    /// Restores a fresh call: the base state first, then the compression flag, both buffers, both
    /// stacks and the read cursor. The HTTP/2 version and the header strings are applied again on
    /// every reset.
    /// </summary>
    protected internal override void ResetForReuse() {
        base.ResetForReuse();
        // Base connection timeout; the grpc-timeout value m_iTimeout is reset to 0 separately
        // below.
        SetTimeout(60);
        m_bCompress = false;
        // The write stack is cleared here, and setLevel below clears the read stack, so no level
        // survives a reset.
        m_LevelTypes.Clear();
        m_msg.ResetBuffer();
        m_tw.ResetBuffer();
        m_iTimeout = 0;
        m_bDataInMsg = false;
        setLevel();
        SetHttpVersion(Http20Version);
        SetUserAgent("application/grpc+proto");
        // Built from the public static ClientName and ClientVersion joined by "/". Changing those
        // fields affects only later resets.
        SetAcceptCharset(GrpcWireCall.ClientName + "/" + ClientVersion);
        SetAllowPipelining(true);
    }

    /// <summary>
    /// The reset runs after the base interrupt completes, so any half-built or half-read message is
    /// discarded.
    /// </summary>
    public override async Task InterruptAsync() {
        await base.InterruptAsync().ConfigureAwait(false);
        ResetForReuse();
    }

    /// <summary>
    /// Handles this class's configuration keys and passes every other key to the base. For each
    /// key, an entry whose IsFlag() is true returns the current value as a string; otherwise the
    /// entry's value is stored and an empty string is returned.
    /// </summary>
    protected internal override async Task<string> HandleRequestAsync(ConfigEntry entry) {
        if(entry.KeyEquals("CompressData")) {
            if(entry.IsFlag()) {
                return m_bCompress.ToString();
            }else {
                m_bCompress = entry.GetBool();
                return "";
            }
        }else if(entry.KeyEquals("MessageDataHex")) {
            // MessageDataHex shows the whole m_msg buffer as hex text. Setting it replaces the
            // buffer and, through setLevel, resets the read cursor and the gRPC status, so reading
            // must start again with BeginReadMessage.
            TextBuffer aMessage = new TextBuffer();

            if(entry.IsFlag()) {
                aMessage.Append(m_msg.ToArray(), 0, m_msg.GetLength());
                return aMessage.ToHexString();
            }else {
                m_msg.ResetBuffer();
                m_msg.AppendBytes(StringUtil.DecodeHex(8, StringUtil.EncodeLabel(entry.GetValue())));
                setLevel();
                return "";
            }
        }else if(entry.KeyEquals("ContentType")) {
            if(entry.IsFlag()) {
                return GetUserAgent2();
            }else {
                SetUserAgent(entry.GetValue());
                return "";
            }
        }else if(entry.KeyEquals("UserAgent")) {
            if(entry.IsFlag()) {
                return GetAcceptCharset();
            }else {
                SetAcceptCharset(entry.GetValue());
                return "";
            }
        }

        return await base.HandleRequestAsync(entry).ConfigureAwait(false);
    }

    /// <summary>
    /// Builds the gRPC request headers, each ending in CRLF. Example: iTimeout 30 with bCompress
    /// true gives the lines "grpc-timeout: 30S", "grpc-encoding: gzip", "grpc-accept-encoding:
    /// gzip" and "te: trailers", in that order. With iTimeout 0 and no compression, only the last
    /// two lines appear.
    /// </summary>
    protected internal string BuildHeaderPrefix(int iTimeout, bool bCompress) {
        string sHeaders = "";

        // A zero or negative timeout sends no grpc-timeout header.
        if(iTimeout > 0) {
            //S suffix represents seconds
            sHeaders = sHeaders + "grpc-timeout: " + iTimeout.ToString() + "S\r\n";
        }

        if(bCompress) {
            sHeaders = sHeaders + "grpc-encoding: gzip\r\n";
        }
        //advertise that we accept gzip encoded responses in any case
        sHeaders = sHeaders + "grpc-accept-encoding: gzip\r\n";
        //te: trailers means the service can expect grpc-status and grpc-message as HTTP trailers
        sHeaders = sHeaders + "te: trailers\r\n";

        return sHeaders;
    }

    /// <summary>
    /// Public and mutable. ResetForReuse joins ClientName and ClientVersion with "/", giving
    /// "grpc-net/26.0" with the values shown, and stores the result through SetAcceptCharset.
    /// </summary>
    public static string ClientVersion = "26.0";
    public static string ClientName = "grpc-net";

    /// <summary>
    /// Sees every header passed in and records the grpc-status and grpc-message values before
    /// passing the header on to the base unchanged. A later header with the same name overwrites
    /// the earlier value.
    /// </summary>
    public override async Task ApplyCredentialsAsync(string sName, string sValue, CancellationToken cancellationToken) {
        if(StringUtil.strEqual(sName, "grpc-status")) {
            m_sStatus = sValue;
        }else if(StringUtil.strEqual(sName, "grpc-message")) {
            m_sStatusMessage = sValue;
        }

        await base.ApplyCredentialsAsync(sName, sValue, cancellationToken).ConfigureAwait(false);
    }

    /******************************Local Methods**********************************/

    /************************Protobuf Message Construction Helpers************/
    private int LevelType(){
        // Type of the innermost write level, which is the second-to-last item of the pair stack.
        // Write methods need a level opened by BeginWriteMessage.
        return (int)m_LevelTypes[m_LevelTypes.Count-2];
    }
    private int GetLevel(){
        // Start offset in m_msg of the innermost write level, where its length prefix will be
        // inserted.
        return (int)ArrayHelper.GetLastObject(m_LevelTypes);
    }
    private void SetLevel(int iL){
        // Overwrites the type of the innermost write level in place; the offset is kept.
        m_LevelTypes.SetAt(iL, m_LevelTypes.Count-2);
    }
    private void SaveLevel(int iLT) {
        // Records the type together with the current end of m_msg. That offset is where the nested
        // content begins, and where EndWriteMessage or EndPackedMessage later inserts the length.
        m_LevelTypes.Add(iLT);
        m_LevelTypes.Add(m_msg.GetLength());
    }
    private void DropLevel() {
        // Pops the pair pushed by SaveLevel.
        m_LevelTypes.RemoveAt(m_LevelTypes.Count - 1);
        m_LevelTypes.RemoveAt(m_LevelTypes.Count - 1);
    }
    private int getLevelDepth() {
        // Two items per write level.
        return m_LevelTypes.Count/2;
    }
    private int getMsgLen() {
        // State of the innermost read level: 0 expects a field key, 1 means a key has been read
        // and its value is pending, 2 means inside a packed run.
        return (int)m_Levels[m_Levels.Count-2];
    }
    private int getMsgEnd() {
        // Exclusive end index of the innermost read level. ReadFieldNumber returns 0 when the
        // cursor reaches it.
        return (int)ArrayHelper.GetLastObject(m_Levels);
    }
    private int getMsgStart() {
        // Start index of the innermost read level, used to rewind for XPath searches and instance
        // counts.
        return (int)m_Levels[m_Levels.Count-2-1];
    }
    private void SetMsgLen(int iL){
        // Updates only the state slot of the innermost read level.
        m_Levels.SetAt(iL, m_Levels.Count-2);
    }
    private void SaveMsgLen(int iType, int iEnd){
        // Pushes a level that starts at the current read position, so callers read any length
        // prefix first. It stores the given state and end index.
        m_Levels.Add(m_iCurrentIndex);
        m_Levels.Add(iType);
        m_Levels.Add(iEnd);
    }
    private void DropMsgLen() {
        // Pops the three items pushed by SaveMsgLen.
        m_Levels.RemoveAt(m_Levels.Count-1);
        m_Levels.RemoveAt(m_Levels.Count-1);
        m_Levels.RemoveAt(m_Levels.Count-1);
    }
    private int getMsgDepth() {
        // Three items per read level; 0 means no message has been opened for reading.
        return m_Levels.Count/3;
    }
    /**
     * Incoming:
     * Ensures the given number of bytes is available at the current position
     * @param lLen the number of bytes
     * @return the number of bytes
     */
    private int checkLength(long lLen) {
        // The length must be non-negative and fit in the bytes after the cursor. Example: in a
        // 10-byte buffer with the cursor at 7, a length of 3 passes and a length of 4 throws
        // "Message truncated.".
        if(lLen < 0 || lLen > m_msg.GetLength() - m_iCurrentIndex) {
            throw new MailException(EM_BADDATA, "Message truncated.");
        }
        // The check bounds the value by the int buffer length, so the cast to int keeps it
        // unchanged.
        return (int)lLen;
    }
    /**
     * Reset local incoming/outgoing read/write status
     */
    private void setLevel() {
        // Clears only read-side state; the write stack and the bytes in m_msg are left alone, so a
        // message can be read again from offset 0. The -1 marks the repeat count as not computed.
        m_iFieldNumber = 0;
        m_iWireType = 0;
        m_iCurrentIndex = 0;
        m_iPackedCount = 0;
        m_iXPathRepeatCount = -1;
        m_sXPath = "";
        m_Levels.Clear();
        // The status fields are cleared here as well, so every new message load starts with empty
        // gRPC status values.
        m_sStatus = "";
        m_sStatusMessage = "";
    }

    /// <summary>
    /// Write-side guard: the innermost write level must have the expected type, or EM_NOTSUPPORTED
    /// is thrown with the calling method's name as the message.
    /// </summary>
    private void mustBeLevel(int iTest, string sIn) {
        if(LevelType() != iTest) {
            throw new MailException(EM_NOTSUPPORTED, sIn);
        }
    }

    /// <summary>
    /// Read-side guard on the innermost level's state. A mismatch, such as ReadString called before
    /// ReadFieldNumber, throws EM_BADDATA naming the caller.
    /// </summary>
    private void mustBeMsg(int iTest, string sIn)
    {
        if (getMsgLen() != iTest)
        {
            throw new MailException(EM_BADDATA, sIn);
        }
    }

    /**
     * Outgoing:
     * Write the key of the current field with the given wire type
     */
    private void writeKey(ByteBuffer tw, int iWireType) {
        // The key is the field number shifted left three bits, with the wire type in the low bits.
        // Example: field 1 with WT_LENGTHDELIMITED gives 10, written as the single byte 0x0A. The
        // long cast keeps the shift from losing the high bits of large field numbers.
        WriteVarint(tw, ((long)m_iFieldNumber << 3) | (long)iWireType);
    }

    /// <summary>
    /// Protobuf fixed-width values are little-endian, so the BitConverter bytes are reversed only
    /// on big-endian hosts. BytesToFloat and BytesToDouble apply the same rule when reading.
    /// </summary>
    private static byte[] fToBytes(float f) {
        byte[] bytes = BitConverter.GetBytes(f);
        if (!BitConverter.IsLittleEndian)
            Array.Reverse(bytes);
        return bytes;
    }

    /// <summary>
    /// Decodes the first four bytes as a little-endian float; ReadFloatText passes exactly four.
    /// </summary>
    public static float BytesToFloat(byte[] bytes) {
        byte[] fixedBytes = StringUtil.CopyBytes(bytes);
        if (!BitConverter.IsLittleEndian)
        {
            Array.Reverse(fixedBytes);
        }
        return BitConverter.ToSingle(fixedBytes, 0);
    }

    /// <summary>
    /// Decodes the first eight bytes as a little-endian double; ReadDoubleText passes exactly
    /// eight.
    /// </summary>
    public static double BytesToDouble(byte[] bytes) {
        byte[] fixedBytes = StringUtil.CopyBytes(bytes);
        if (!BitConverter.IsLittleEndian)
        {
            Array.Reverse(fixedBytes);
        }
        return BitConverter.ToDouble(fixedBytes, 0);
    }
    private static byte[] dToBytes(double d) {
        byte[] bytes = BitConverter.GetBytes(d);
        if (!BitConverter.IsLittleEndian)
            Array.Reverse(bytes);
        return bytes;
    }

    /**
     * Outgoing:
     * Write a float value
     * @param sVal the literal value
     */
    private void WriteFloat(ByteBuffer tw, string sVal) {
        // float.Parse uses the current culture's number format. Any parse exception becomes
        // EM_NOTSUPPORTED with the offending text in the message.
        float fVal = 0.0f;
        try
        {
            fVal = float.Parse(sVal);
        }
        catch (Exception)
        {
            throw new MailException(EM_NOTSUPPORTED, "Failed to Write float value '"+sVal+"'.");
        }
        // Appends the four little-endian bytes with no key; callers write the key when one is
        // needed.
        tw.AppendBytes(GrpcWireCall.fToBytes(fVal));
    }

    /**
     * Outgoing:
     * Write a double value
     * @param sVal the literal value
     */
    private void WriteDouble(ByteBuffer tw, string sVal) {
        double dVal = 0.0;
        try
        {
            // Parsed the same way as WriteFloat, with the culture-dependent format and
            // EM_NOTSUPPORTED on failure; the result is eight little-endian bytes.
            dVal = double.Parse(sVal);
        }
        catch (Exception)
        {
            throw new MailException(EM_NOTSUPPORTED, "Failed to Write double value '" + sVal + "'.");
        }
        tw.AppendBytes(GrpcWireCall.dToBytes(dVal));
    }

    /// <summary>
    /// Writes a base-128 varint: seven value bits per byte, lowest group first, with the high bit
    /// set on every byte but the last. Example: 300 is binary 1_0010_1100, written as 0xAC (0x2C
    /// plus the high bit) and then 0x02. The unsigned comparison picks the byte count, so every
    /// negative number falls through to the last branch and takes ten bytes.
    /// </summary>
    private void WriteVarint(ByteBuffer tw, long iVal) {
        long val = iVal;
        ulong uVal = (ulong)iVal;
        // Each threshold is 2 raised to 7, 14, 21 and so on: the first value that no longer fits
        // in one, two, three bytes.
        if (uVal < 128UL)
        {
            tw.AppendByte((byte)val);
        }
        else if (uVal < 16384UL)
        {
            tw.AppendByte((byte)((val & 0x7F) | 128));
            tw.AppendByte((byte)((val >> 7)));
        }
        else if (uVal < 2097152UL)
        {
            tw.AppendByte((byte)((val & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 7) & 0x7F) | 128));
            tw.AppendByte((byte)(val >> 14));
        }
        else if (uVal < 268435456UL)
        {
            tw.AppendByte((byte)((val & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 7) & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 14) & 0x7F) | 128));
            tw.AppendByte((byte)(val >> 21));
        }
        else if (uVal < (1UL<<35))
        {
            tw.AppendByte((byte)((val & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 7) & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 14) & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 21) & 0x7F) | 128));
            tw.AppendByte((byte)(val >> 28));
        }
        else if (uVal < (1UL << 42))
        {
            tw.AppendByte((byte)((val & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 7) & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 14) & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 21) & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 28) & 0x7F) | 128));
            tw.AppendByte((byte)(val >> 35));
        }
        else if (uVal < (1UL << 49))
        {
            tw.AppendByte((byte)((val & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 7) & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 14) & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 21) & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 28) & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 35) & 0x7F) | 128));
            tw.AppendByte((byte)(val >> 42));
        }
        else if (uVal < (1UL << 56))
        {
            tw.AppendByte((byte)((val & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 7) & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 14) & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 21) & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 28) & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 35) & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 42) & 0x7F) | 128));
            tw.AppendByte((byte)(val >> 49));
        }
        else if (uVal < (1UL << 63))
        {
            tw.AppendByte((byte)((val & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 7) & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 14) & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 21) & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 28) & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 35) & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 42) & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 49) & 0x7F) | 128));
            tw.AppendByte((byte)(val >> 56));
        }
        else
        {
            // Only values with bit 63 set reach this branch. Nine bytes carry bits 0 to 62 and the
            // tenth byte holds bit 63 alone, so -1 becomes nine 0xFF bytes followed by 0x01.
            tw.AppendByte((byte)((val & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 7) & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 14) & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 21) & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 28) & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 35) & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 42) & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 49) & 0x7F) | 128));
            tw.AppendByte((byte)(((val >> 56) & 0x7F) | 128));
            tw.AppendByte(0x1);
        }
    }

    /**
     * Outgoing:
     * Writes the length of a nested message at its start position
     * @param iPos the start position of the nested message
     * @param iLen the length of the nested message
     */
    private void WriteLengthDelimited(int iPos, int iLen) {
        // Encodes the length into the scratch buffer m_tw and puts it in front of the nested
        // content that starts at iPos. Example: a 3-byte nested message starting at offset 10 gets
        // 0x03 inserted at 10, which moves its content to offsets 11 to 13. Empty content leaves
        // iPos equal to the buffer end, so the prefix is appended.
        m_tw.ResetBuffer();
        WriteVarint(m_tw, iLen);
        if (iPos == m_msg.GetLength()) {
            m_msg.AppendBuffer(m_tw);
            return;
        }
        m_msg.InsertBytes(m_tw.ToArray(), iPos);
    }

    /**
     * Incoming:
     * Read the key of a field into the current field number and wire type
     */
    private void ReadKey() {
        // Splits the key varint into the field number (the bits above the low three) and the wire
        // type (the low three bits). Example: 0x0A gives field 1 with wire type 2.
        long lVal = ReadVarint();
        m_iFieldNumber = (int)(lVal >> 3);
        m_iWireType = (int)(lVal & 7);
    }

    /**
     * Incoming:
     * Read a varint at the current position
     * @return the value
     */
    private long ReadVarint() {
        // Unrolled varint decoder over m_msg. The cursor stays put until the value is complete,
        // then advances by the number of bytes used. Each step adds the next byte shifted into
        // place and subtracts the continuation bit the previous step had added. Example: 0xAC 0x02
        // gives 172, minus 128 is 44, plus 2<<7 is 300; 0x02 is below 128, so the cursor moves by
        // two and 300 is returned.
        ByteBuffer tw = m_msg;
        int iIndex = m_iCurrentIndex;
        long lRet = 0, lTest = 0;
        // Every step checks that its byte exists before reading it, and throws "Message
        // truncated." when the buffer ends in the middle of a varint.
        if(tw.GetLength() <= iIndex) {
            throw new MailException(EM_BADDATA, "Message truncated.");
        }
        lTest = tw.ByteAt(iIndex) & 0xFF;

        if(lTest < 128) {
            m_iCurrentIndex++;
            return lTest;
        }
        lTest -= 128;

        if(tw.GetLength() <= iIndex + 1) {
            throw new MailException(EM_BADDATA, "Message truncated.");
        }
        lRet = tw.ByteAt(iIndex + 1) & 0xFF;
        lTest += lRet << 7;
        if(lRet < 128) {
            m_iCurrentIndex += 2;
            return lTest;
        }
        // Removes bit 14, which the second byte's continuation bit contributed in the addition
        // above.
        lTest -= (1<<14);

        if(tw.GetLength() <= iIndex + 2) {
            throw new MailException(EM_BADDATA, "Message truncated.");
        }
        lRet = tw.ByteAt(iIndex + 2) & 0xFF;
        lTest += lRet << 14;
        if(lRet < 128) {
            m_iCurrentIndex += 3;
            return lTest;
        }
        lTest -= (1<<21);

        if(tw.GetLength() <= iIndex + 3) {
            throw new MailException(EM_BADDATA, "Message truncated.");
        }
        lRet = tw.ByteAt(iIndex + 3) & 0xFF;
        lTest += lRet << 21;
        if(lRet < 128) {
            m_iCurrentIndex += 4;
            return lTest;
        }
        lTest -= (1<<28);

        if(tw.GetLength() <= iIndex + 4) {
            throw new MailException(EM_BADDATA, "Message truncated.");
        }
        lRet = tw.ByteAt(iIndex + 4) & 0xFF;
        lTest += lRet << 28;
        if(lRet < 128) {
            m_iCurrentIndex += 5;
            return lTest;
        }
        lTest -= (1L<<35);

        if(tw.GetLength() <= iIndex + 5) {
            throw new MailException(EM_BADDATA, "Message truncated.");
        }
        lRet = tw.ByteAt(iIndex + 5) & 0xFF;
        lTest += lRet << 35;
        if(lRet < 128) {
            m_iCurrentIndex += 6;
            return lTest;
        }
        lTest -= (1L<<42);

        if(tw.GetLength() <= iIndex + 6) {
            throw new MailException(EM_BADDATA, "Message truncated.");
        }
        lRet = tw.ByteAt(iIndex + 6) & 0xFF;
        lTest += lRet << 42;
        if(lRet < 128) {
            m_iCurrentIndex += 7;
            return lTest;
        }
        lTest -= (1L<<49);

        if(tw.GetLength() <= iIndex + 7) {
            throw new MailException(EM_BADDATA, "Message truncated.");
        }
        lRet = tw.ByteAt(iIndex + 7) & 0xFF;
        lTest += lRet << 49;
        if(lRet < 128) {
            m_iCurrentIndex += 8;
            return lTest;
        }
        lTest -= (1L<<56);

        if(tw.GetLength() <= iIndex + 8) {
            throw new MailException(EM_BADDATA, "Message truncated.");
        }
        lRet = tw.ByteAt(iIndex + 8) & 0xFF;
        lTest += lRet << 56;
        if(lRet < 128) {
            m_iCurrentIndex += 9;
            return lTest;
        }
        // The ninth byte's continuation bit lands on bit 63. Subtracting Int64.MinValue flips only
        // that bit, which clears it.
        lTest -= (Int64.MinValue);

        if(tw.GetLength() <= iIndex + 9) {
            throw new MailException(EM_BADDATA, "Message truncated.");
        }
        lRet = tw.ByteAt(iIndex + 9) & 0xFF;
        lTest += lRet << 63;
        // A tenth byte may only supply bit 63, so any value above 1 cannot fit in 64 bits and is
        // rejected as overflow.
        if(lRet < 2) {
            m_iCurrentIndex += 10;
            return lTest;
        }
        throw new MailException(EM_BADDATA, "Message varint length overflow.");
    }

    /**
     * Number of bytes needed to encode the value as a varint
     * @param lVal the value
     * @return the encoded length
     */
    private long VarintLength(long lVal) {
        if (lVal == 0) {
            return 1;
        }
        int n = 1;
        long lTmp = lVal;
        int x = (int)(lTmp >> 32);
        if (x == 0) {
            n += 32;
            x = (int)lTmp;
        }
        if (x >> 16 == 0) {
            n += 16;
            x <<= 16;
        }
        if (x >> 24 == 0) {
            n += 8;
            x <<= 8;
        }
        if (x >> 28 == 0) {
            n += 4;
            x <<= 4;
        }
        if (x >> 30 == 0) {
            n += 2;
            x <<= 2;
        }
        n -= x >> 31;
        n = 64 - n;
        return (9 * n + 64) / 64;
    }

    /**
     * Gzip compress buffer
     *
     * @param bData the buffer
     * @return the compressed buffer
     */
    internal byte[] CompressMessage(byte[] bData) {
        // Gzips the whole array. Any failure is rethrown as EM_NOTSUPPORTED, with the inner
        // message appended and the inner exception attached.
        try {
            return doCompress(bData, bData.Length);
        }catch(Exception e) {
            throw new MailException(e, EM_NOTSUPPORTED, "Failed to compress message data: "+MailException.GetMessage(e));
        }
    }

    /**
     * Gzip uncompress buffer
     *
     * @param bData the buffer
     * @return the uncompressed buffer
     */
    private byte[] uncompress(byte[] bData) {
        // Gunzips the whole array. A failure such as a corrupt stream becomes EM_BADDATA, with the
        // inner exception attached.
        try {
            return doUncompress(bData, bData.Length);
        }catch(Exception e) {
            throw new MailException(e, EM_BADDATA, "Failed to decompress message data: "+MailException.GetMessage(e));
        }
    }

    /**
     * Performs the compression
     *
     * @param bData the buffer
     * @return the compressed buffer
     */
    private static byte[] doCompress(byte[] bData, int length) {
        // Writes through a GZipStream into a ResettableStream. The gzip stream is closed before
        // GetData because closing writes the final compressed block and the gzip trailer.
        ResettableStream outBuffer = new ResettableStream();
        GZipStream compBuffer = new GZipStream(StreamAdapter.GetStream(outBuffer), CompressionMode.Compress);
        compBuffer.Write(bData, 0, length);
        compBuffer.Close();
        return outBuffer.GetData();
    }

    /**
     * Performs the uncompression
     *
     * @param bData the buffer
     * @return the uncompressed buffer
     */
    private static byte[] doUncompress(byte[] bData, int length) {
        ResettableStream outBuffer = new ResettableStream();
        // Reads the decompressed stream in 4096-byte chunks until Read returns 0, appending each
        // chunk, so the output size need not be known in advance.
        Stream compBuffer = new GZipStream(new MemoryStream(bData, 0, length), CompressionMode.Decompress);
        byte[] bBuffer = new byte[4096];
        int i;
        while((i = compBuffer.Read(bBuffer, 0, bBuffer.Length)) > 0)
        {
            outBuffer.WriteBytes(bBuffer, 0, i);
        }
        compBuffer.Close();
        return outBuffer.GetData();
    }

    /**
     * Prefixes a message with the gRPC compressed flag and its length.
     *
     * @param bData the message
     * @param bEnd the compressed flag
     * @return the framed message
     */
    internal byte[] FrameMessage(byte[] bData, bool bEnd) {
        // Adds the 5-byte gRPC frame header: a flag byte that is 1 when the payload is compressed
        // (EndWriteMessage passes m_bCompress), followed by the payload length as a 32-bit
        // big-endian number. Example: 3 uncompressed bytes get 00 00 00 00 03 in front.
        byte[] bRet = new byte[bData.Length + 5];
        bRet[0] = (byte)((bEnd)?0x01:0x00);
        bRet[1] = (byte)(bData.Length>>24);
        bRet[2] = (byte)(bData.Length>>16);
        bRet[3] = (byte)(bData.Length>>8);
        bRet[4] = (byte)bData.Length;
        for(int i=0;i<bData.Length;i++){
            bRet[i+5] = bData[i];
        }
        return bRet;
    }

    /**
     * Reads a message in, returns a uncompressed message by calling uncompress if need be
     * @param data the data
     * @return uncompressed data
     */
    internal byte[] UnframeMessage(byte[] data) {
        // Reverses FrameMessage for exactly one frame: any non-zero first byte means compressed.
        // The big-endian length must equal the number of bytes after the header, so input holding
        // more or less than one frame is rejected with code 151.
        bool bCompressed = (data[0]!=0);
        long length = ((long)(data[1] & 0xFF) << 24) |
                   ((long)(data[2] & 0xFF) << 16) |
                   ((long)(data[3] & 0xFF) << 8)  |
                   (long)(data[4] & 0xFF);
        if(length != data.Length-5) {
            throw new MailException(151, "The gRPC response message length is invalid.");
        }
        byte[] msg = new byte[(int)length];

        // Copies out the payload; a compressed payload then goes through uncompress.
        for(int i = 0; i< msg.Length; i++) {
            msg[i] = data[i+5];
        }
        if(!bCompressed) {
            return msg;
        }
        return uncompress(msg);
    }

    /**
     * Parses the first segment of an xpath
     * @param sData the path, on return the remainder after the segment
     * @param asData the field number
     * @param aiData the field index
     * @param aiSlot the packed value type
     * @param aiRepeat the packed value index
     */
    private void parseXPath(string[] sData, int[] asData, int[] aiData, int[] aiSlot, int[] aiRepeat) {
        // Parses one path segment, from the start of sData[0] up to the next "/" or the end. The
        // form is an optional field number, an optional [index], and an optional #type with an
        // optional [repeat], with spaces or tabs allowed between parts. Example: "2[3]#v[4]/5"
        // gives field 2, index 3, slot 0, repeat 4, and leaves "/5" in sData[0]. Parts that are
        // absent stay -1, and every number given must be positive.
        int i, j;
        char[] ar;

        i = sData[0].IndexOf("/", StringComparison.Ordinal);
        if(i < 0) {
            i = sData[0].Length;
        }
        ar = sData[0].ToCharArray();
        j = 0;
        asData[0] = -1;
        aiData[0] = -1;
        aiSlot[0] = -1;
        aiRepeat[0] = -1;

        // Skips leading blanks. A segment that is empty or blank, such as the middle of "1//2", is
        // invalid.
        while(j < i && (ar[j] == ' ' || ar[j] == '\t')) {
            ++j;
        }
        if(j == i) {
            throw new MailException(EM_BADPATH, "xpath invalid");
        }

        // The field number is accumulated one decimal digit at a time; 0 is refused.
        if(ar[j]>= '0' && ar[j] <= '9') {
            asData[0] = 0;
            for(;j < i && (ar[j]>= '0' && ar[j] <= '9'); ++j) {
                asData[0] = (asData[0] * 10) + (ar[j]-48);
            }
            if(asData[0] <= 0) {
                throw new MailException(EM_BADPATH, "xpath invalid");
            }
            while(j < i && (ar[j] == ' ' || ar[j] == '\t')) {
                ++j;
            }
        }
        // A segment made only of a field number ends here, with the rest of the path left in
        // sData[0].
        if(j == i) {
            sData[0] = StringUtil.Mid(sData[0], i);
            return;
        }

        // A bracketed 1-based occurrence index, so "[2]" means the second instance of the field.
        // It may also appear without a field number.
        if(ar[j] == '[') {
            ++j;
            while(j < i && (ar[j] == ' ' || ar[j] == '\t')) {
                ++j;
            }
            if(j == i || ar[j] < '0' || ar[j] > '9') {
                throw new MailException(EM_BADPATH, "xpath invalid");
            }
            aiData[0] = 0;
            for(; j < i && (ar[j]>= '0' && ar[j] <= '9'); ++j) {
                aiData[0] = aiData[0] * 10 + (ar[j]-48);
            }

            if(aiData[0] <= 0) {
                throw new MailException(EM_BADPATH, "xpath invalid");
            }
            while(j < i && (ar[j] == ' ' || ar[j] == '\t')) {
                ++j;
            }
            if(j == i || ar[j] != ']') {
                throw new MailException(EM_BADPATH, "xpath invalid");
            }
            ++j;
            while(j < i && (ar[j] == ' ' || ar[j] == '\t')) {
                ++j;
            }
        }
        if(j == i) {
            sData[0] = StringUtil.Mid(sData[0], i);
            return;
        }

        // The packed value type. The full names are tried before the one-letter forms v, i and l,
        // so "varint" consumes all six letters. Each name maps to its wire type: 0 for varint, 5
        // for fixed32, 1 for fixed64.
        if(ar[j] == '#') {
            ++j;
            string sRecord = StringUtil.Mid(sData[0], j);
            if(strCompare(sRecord, "varint", 6) == 0) {
                aiSlot[0] = 0;
                j += 6;
            }else if(strCompare(sRecord, "fixed32", 7) == 0) {
                aiSlot[0] = 5;
                j += 7;
            }else if(strCompare(sRecord, "fixed64", 7) == 0) {
                aiSlot[0] = 1;
                j += 7;
            }else if(strCompare(sRecord, "v", 1) == 0) {
                aiSlot[0] = 0;
                j++;
            }else if(strCompare(sRecord, "i", 1) == 0) {
                aiSlot[0] = 5;
                j++;
            }else if(strCompare(sRecord, "l", 1) == 0) {
                aiSlot[0] = 1;
                j++;
            }else{
                throw new MailException(EM_BADPATH, "xpath invalid");
            }
            while(j < i) {
                if(ar[j] != ' ' && ar[j] != '\t') {
                    break;
                }
                ++j;
            }
            if(j == i) {
                sData[0] = StringUtil.Mid(sData[0], i);
                return;
            }
            // After a type, the only thing allowed besides the end of the segment is a bracketed
            // 1-based repeat that picks one packed value.
            if(ar[j] != '[') {
                throw new MailException(EM_BADPATH, "xpath invalid");
            }
            ++j;
            while(j < i) {
                if(ar[j] != ' ' && ar[j] != '\t') {
                    break;
                }
                ++j;
            }
            if(j == i || ar[j] < '0' || ar[j] > '9') {
                throw new MailException(EM_BADPATH, "xpath invalid");
            }
            aiRepeat[0] = 0;
            for(; j < i && (ar[j]>= '0' && ar[j] <= '9'); ++j) {
                aiRepeat[0] = (aiRepeat[0] * 10) + (ar[j]-48);
            }
            if(aiRepeat[0] <= 0) {
                throw new MailException(EM_BADPATH, "xpath invalid");
            }
            while(j < i) {
                if(ar[j] != ' ' && ar[j] != '\t') {
                    break;
                }
                ++j;
            }
            if(j == i || ar[j] != ']') {
                throw new MailException(EM_BADPATH, "xpath invalid");
            }
            ++j;
            while(j < i) {
                if(ar[j] != ' ' && ar[j] != '\t') {
                    break;
                }
                ++j;
            }
            if(j == i) {
                sData[0] = StringUtil.Mid(sData[0], i);
                return;
            }
        }
        // Any other character left before the "/" makes the segment invalid.
        if(j != i) {
            throw new MailException(EM_BADPATH, "xpath invalid");
        }
    }

    /**
     * Moves to the field described by a parsed xpath segment
     * @param iFN the field number
     * @param iWT the field index
     * @param iSlot the packed value type
     * @param iRepeat the packed value index
     */
    private void testXPath(int iFN, int iWT, int iSlot, int iRepeat) {
        // Moves the read cursor to the field a parsed segment names. Given a field number or an
        // index, it rewinds to the innermost message start and reads keys, counting matches, until
        // the count reaches the index (default 1). A field number of -1 matches every field, and
        // passed fields are skipped with SkipField. It stops right after the chosen key, ready for
        // a Read call. Reaching the message end, where ReadFieldNumber returns 0, means the path
        // is invalid.
        int iCount;
        if(iFN > 0 || iWT > 0) {
            if(iWT < 0) {
                iWT = 1;
            }
            m_iCurrentIndex = getMsgStart();
            int iFT = 0;
            int iRepCount = 0;
            for(;;) {
                iFT = ReadFieldNumber();
                if(iFT == 0) {
                    throw new MailException(EM_BADPATH, "xpath invalid");
                }
                if(iFN == -1 || iFN == iFT) {
                    ++iRepCount;
                }
                if(iRepCount == iWT) {
                    break;
                }
                SkipField();
            }
        }
        // A #type suffix needs a length-delimited field. ReadPackedCount pushes a packed level,
        // and the loop reads and discards repeat-1 values so the next Read returns the chosen one.
        // Example: "#i[3]" on a 16-byte packed field counts four values and discards the first
        // two.
        if(iSlot >= 0) {
            if(m_iWireType != WT_LENGTHDELIMITED) {
                throw new MailException(EM_BADPATH, "xpath invalid");
            }
            iCount = ReadPackedCount(iSlot);
            // A repeat larger than the number of packed values is invalid. A missing repeat (-1)
            // skips nothing.
            if(iRepeat > m_iPackedCount) {
                throw new MailException(EM_BADPATH, "xpath invalid");
            }
            for(;iRepeat > 1;--iRepeat) {
                if(iSlot == 0) {
                    ReadInt64();
                }
                if(iSlot == 5) {
                    ReadFixed32();
                }
                if(iSlot == 1) {
                    ReadFixed64();
                }
            }
            // Sets the count back to the full total that ReadPackedCount reported, since the
            // discarding reads above reduced it.
            m_iPackedCount = iCount;
        }
    }

    /**
     * Counts the instances of the field the current xpath points to
     */
    private void getTargetKeyID() {
        // Fills m_iXPathRepeatCount for GetCurrentCount. A path ending in "]" names exactly one
        // instance, so the count is 1. A #type path without a repeat reports the packed count. Any
        // other path rescans the innermost message and counts fields that have the current field
        // number.
        if(m_sXPath.Length == 0) {
            return;
        }

        if(m_sXPath.Contains("#")) {
            if(m_sXPath.EndsWith("]", StringComparison.Ordinal)) {
                m_iXPathRepeatCount = 1;
                return;
            }
            m_iXPathRepeatCount = m_iPackedCount;
            return;
        }
        if(m_sXPath.EndsWith("]", StringComparison.Ordinal)) {
            m_iXPathRepeatCount = 1;
            return;
        }

        // The rescan uses the normal read calls, so the field number, wire type, cursor and level
        // state are saved here and restored after the loop.
        int iFN = m_iFieldNumber, iWT = m_iWireType;
        int iRW = m_iCurrentIndex, iML = getMsgLen();
        m_iCurrentIndex = getMsgStart();
        SetMsgLen(0);

        int loop = 0;
        // A read error ends the scan, and the count reached so far is kept.
        try {
            while(true) {
                int iFT;
                iFT = ReadFieldNumber();
                if(iFT == iFN) {
                    ++loop;
                }
                if(iFT == 0) {
                    break;
                }
                SkipField();
            }
        }catch(Exception) {
        }

        m_iXPathRepeatCount = loop;

        m_iFieldNumber = iFN;
        m_iWireType = iWT;
        m_iCurrentIndex = iRW;
        SetMsgLen(iML);
    }
    /**
     * @param v the xpath
     * @param b true to only validate the path and restore the previous position
     * @return boolean
     */
    private bool parsePath(string v, bool b) {
        // Single-element arrays act as output parameters for parseXPath.
        int[] asData = new int[]{-1};
        int[] aiData = new int[]{-1};
        int[] aiSlot = new int[]{-1};
        int[] aiRepeat = new int[]{-1};

        // Snapshot of everything the walk can change. The finally block restores it when the path
        // fails, or when b asks for validation only.
        int iRead = m_iCurrentIndex;
        int iFldNum = m_iFieldNumber;
        int iWire = m_iWireType;
        int iPacked = m_iPackedCount;
        int iRepeatCount = m_iXPathRepeatCount;
        ObjectList aLevels = new ObjectList();
        aLevels.AddRange(m_Levels);
        string sOldPath = m_sXPath;

        string sPath = v;
        sPath = sPath.Trim();
        // A leading "/" restarts at a top-level message that covers the whole buffer. Otherwise,
        // when the cursor is inside a packed run left by an earlier "#" path, that level is
        // dropped so the relative path starts from the enclosing message.
        if(sPath.StartsWith("/", StringComparison.Ordinal)) {
            m_iCurrentIndex = 0;
            m_Levels.Clear();
            sPath = StringUtil.Mid(sPath, 1);
            SaveMsgLen(0, m_msg.GetLength());
        }else if(getMsgLen() == 2) {
            DropMsgLen();
            m_iCurrentIndex = getMsgStart();
            SetMsgLen(0);
        }

        Exception exThrow = null;
        try {
            // "./" rewinds to the start of the current message, "../" goes up to the parent and
            // needs at least two levels, and anything else is a field segment. Example: "/1/2[2]"
            // selects field 1 of the top message, enters it as a nested message, then selects the
            // second field 2 inside it.
            while(sPath.Length > 0) {
                sPath = sPath.Trim();
                if(sPath.StartsWith("./", StringComparison.Ordinal)) {
                    m_iCurrentIndex = getMsgStart();
                    SetMsgLen(0);
                    sPath = StringUtil.Mid(sPath, 2);
                }else if(sPath.StartsWith("../", StringComparison.Ordinal)) {
                    if(getMsgDepth() <= 1) {
                        throw new MailException(EM_BADPATH, "xpath invalid");
                    }
                    DropMsgLen();
                    m_iCurrentIndex = getMsgStart();
                    SetMsgLen(0);
                    sPath = StringUtil.Mid(sPath, 3);
                }else {
                    string[] sData = {sPath};
                    parseXPath(sData, asData, aiData, aiSlot, aiRepeat);
                    sPath = sData[0];
                    testXPath(asData[0], aiData[0], aiSlot[0], aiRepeat[0]);
                    // A parsed segment must be followed either by nothing or by "/"; the slash is
                    // consumed before descending.
                    if(sPath.Length > 0 && !sPath.StartsWith("/", StringComparison.Ordinal)) {
                        throw new MailException(EM_BADPATH, "xpath invalid");
                    }
                    if(sPath.Length == 0) {
                        break;
                    }
                    sPath = StringUtil.Mid(sPath, 1);
                    // A #type segment may only come last; descending past it is refused.
                    if(aiSlot[0] != -1) {
                        throw new MailException(EM_BADPATH, "xpath invalid");
                    }
                    // BeginReadMessage needs state 1, which testXPath leaves after reading the
                    // chosen key. The next segment then searches inside that nested message.
                    BeginReadMessage();
                }
            }
        } catch (Exception exit) {
            exThrow = exit;
        } finally {
            // On success with b false, the new position stays, the trimmed path is recorded, and
            // the count is marked for recomputation.
            if (exThrow == null && !b) {
                m_iXPathRepeatCount = -1;
                m_sXPath = v;
                m_sXPath = m_sXPath.Trim();
            }else {
                m_iCurrentIndex = iRead;
                m_iFieldNumber = iFldNum;
                m_iWireType = iWire;
                m_iPackedCount = iPacked;
                m_iXPathRepeatCount = iRepeatCount;
                m_Levels.Clear();
                m_Levels.AddRange(aLevels);
                m_sXPath = sOldPath;
            }
        }
        // Any failure surfaces as EM_BADPATH carrying the inner message, after the saved state has
        // been restored.
        if(exThrow != null) {
            throw new MailException(EM_BADPATH, MailException.GetMessage(exThrow));
        }
        return true;
    }
    /************************public methods**************/
    /**
     * Returns the underlying message bytes.
     * @return the message.
     */
    public byte[] GetMessageBytes() {
        // The bytes of the built request or of the last received message, since both share this
        // buffer. With compression on, a finished request holds the gzipped bytes.
        return m_msg.ToArray();
    }
    /**
     * This method sets the message the component will process.
     * @param aMsg the message.
     */
    public void SetMessageBytes(byte[] aMsg) {
        // Replaces the buffer and resets the read cursor and status. The write stack is not
        // touched.
        m_msg.SetAllContent(aMsg);
        setLevel();
    }
    /**
     * Retrieves the Grpc message status.
     * @return the message status.
     */
    public string GetGrpcStatus() {
        return m_sStatus;
    }
    /**
     * Retrieves the Grpc status message.
     * @return the status message.
     */
    public string GetGrpcMessage() {
        return m_sStatusMessage;
    }
    /**
     * The timeout sent to the server as grpc-timeout, in seconds.
     */
    public int GetTimeout7()
    {
        // Read by ReadBodyAsync through BuildHeaderPrefix; 0 means no grpc-timeout header is sent.
        return m_iTimeout;
    }
    public void SetTimeout9(int value) {
        m_iTimeout = value;
    }

    /**
     * Gets the current XPath expression.
     * @return the xpath.
     */
    public string GetXPath() {
        return m_sXPath;
    }
    /**
     * Set an XPath expression, used before reading data.
     * @param sPath the path expression.
     */
    public void SetXPath(string sPath) {
        // A null path is rejected. A path equal to the current one returns early without moving
        // the cursor, so setting the same path again does not rewind.
        if(sPath == null) {
            throw new MailException(EM_BADPATH, "XPath can not be NULL.");
        }
        if(StringUtil.strEqual(m_sXPath, sPath)) {
            return;
        }
        // An invalid path throws EM_BADPATH and leaves the previous position and path in place.
        parsePath(sPath, false);
    }
    /**
     * Determines the number of instances of the field the xpath points to
     * @return the count
     */
    public int GetCurrentCount() {
        // Computed lazily after each path change. When no path is set, getTargetKeyID leaves -1
        // and 0 is returned.
        if(m_iXPathRepeatCount < 0) {
            getTargetKeyID();
        }
        if(m_iXPathRepeatCount >= 0) {
            return m_iXPathRepeatCount;
        }
        return 0;
    }

    /// <summary>
    /// Runs synchronously; each async wrapper in this class only calls its synchronous counterpart.
    /// </summary>
    public async Task BeginReadMessageAsync() {
        BeginReadMessage();
    }
    /**
     * Start reading a message, or the nested message in the current field.
     */
    public void BeginReadMessage() {
        // With no read level open, the whole buffer becomes the top-level message, starting at
        // offset 0.
        if(getMsgDepth() == 0) {
            m_iCurrentIndex = 0;
            SaveMsgLen(0, m_msg.GetLength());
            return;
        }
        // Inside a field whose key has just been read, the value starts with a length prefix. The
        // new level ends at the position after the prefix plus that length, checked against the
        // buffer. Example: prefix 0x05 at offset 7 gives a level from 8 to 13.
        if(getMsgLen() == 1) {
            long lMsgLen = ReadVarint();
            SaveMsgLen(0, m_iCurrentIndex + checkLength(lMsgLen));
            return;
        }
        throw new MailException(EM_BADDATA, "BeginReadMessage");
    }

    public async Task EndReadMessageAsync() {
        EndReadMessage();
    }
    /**
     * Ends reading a (nested) message.
     */
    public void EndReadMessage() {
        // The message must be between fields (state 0) and fully consumed, so every field has to
        // be read or skipped before the call. After the pop, the parent field that held this
        // message is complete, and its level returns to state 0.
        mustBeMsg(0, "EndReadMessage");
        int iMsgEnd = getMsgEnd();
        DropMsgLen();
        if(m_iCurrentIndex != iMsgEnd) {
            throw new MailException(EM_BADDATA, "EndReadMessage has left bytes.");
        }
        if(getMsgDepth() > 0) {
            SetMsgLen(0);
        }
    }

    public async Task<int> ReadPackedCountAsync(int iFT) {
        return ReadPackedCount(iFT);
    }
    /**
     * Start reading a packed field
     * @param iFT the wire type of the packed values
     * @return the number of packed values
     */
    public int ReadPackedCount(int iFT) {
        // Reads the length prefix and pushes a state-2 level spanning the packed bytes. Varint
        // values are counted by their final bytes, the ones with the high bit clear: 0xAC 0x02
        // 0x05 holds two values. Fixed32 and fixed64 lengths must divide evenly by 4 or 8. Any
        // other type code leaves the count at 0.
        long lMsgLen = ReadVarint();

        SaveMsgLen(2, m_iCurrentIndex + checkLength(lMsgLen));
        m_iPackedCount = 0;
        try {
            if (iFT == 0) {
                for (int loop = 0; loop < lMsgLen; loop++) {
                    if ((m_msg.ByteAt(m_iCurrentIndex + loop) & 128) == 0) {
                        m_iPackedCount++;
                    }
                }
            }
            else if (iFT == 5) {
                if((lMsgLen%4)!=0) {
                    throw new MailException(EM_BADDATA, "Parse packed value length failed.");
                }
                m_iPackedCount = (int)(lMsgLen/4);
            }
            else if(iFT == 1) {
                if((lMsgLen%8)!=0) {
                    throw new MailException(EM_BADDATA, "Parse packed value length failed.");
                }
                m_iPackedCount = (int)(lMsgLen/8);
            }
        } catch(MailException err) {
            // A bad length sets the count to -1, so later packed reads that check the count fail.
            m_iPackedCount = -1;
            throw err;
        }finally{
            SetMsgLen(2);
        }
        return m_iPackedCount;
    }

    public async Task EndReadPackedAsync() {
        EndReadPacked();
    }
    /**
     * Ends reading a packed field.
     */
    public void EndReadPacked() {
        // All packed bytes must have been read before the level is popped. The enclosing field is
        // then complete, and its message returns to state 0.
        if(m_iCurrentIndex != getMsgEnd()) {
            throw new MailException(EM_BADDATA, "EndReadPacked has left bytes");
        }
        DropMsgLen();
        if(getMsgDepth() > 0) {
            SetMsgLen(0);
        }
    }

    public async Task<int> ReadFieldNumberAsync() {
        return ReadFieldNumber();
    }
    /**
     * Start reading a field - after this, call Read?? methods
     * @return the field number, 0 at the end of the message
     */
    public int ReadFieldNumber() {
        // Requires state 0. At the end of the innermost level it returns 0 without reading.
        // Otherwise it reads the key, sets state 1 and returns the field number; m_iWireType then
        // holds the wire type, which tells which Read call fits.
        mustBeMsg(0, "ReadFieldNumber");
        if(getMsgDepth() > 0 && getMsgEnd() == m_iCurrentIndex) {
            return 0;
        }
        ReadKey();
        SetMsgLen(1);

        return m_iFieldNumber;
    }

    public async Task<bool> ReadBoolAsync() {
        return ReadBool();
    }
    /**
     * Read a boolean field
     * @return boolean the value
     */
    public bool ReadBool() {
        // Works both on a field value (state 1) and inside a packed run (state 2), where it only
        // decrements the count. Any non-zero varint is true. Only the field case returns to state
        // 0; a packed run stays open until EndReadPacked.
        int iLevel = getMsgLen();
        if(iLevel == 2) {
            m_iPackedCount--;
        }else{
            mustBeMsg(1, "ReadBool");
        }
        long iValue = ReadVarint();
        if (iLevel == 1) {
            SetMsgLen(0);
        }
        return (iValue!=0);
    }

    public async Task<byte[]> ReadBytesAsync() {
        return ReadBytes();
    }
    /**
     * Read a byte array field
     * @return The bytes
     */
    public byte[] ReadBytes() {
        mustBeMsg(1, "ReadBytes");
        // The length prefix is checked against the remaining buffer before slicing, so a prefix
        // that claims more bytes than exist throws as truncated.
        long len = checkLength(ReadVarint());
        m_tw.SetAllContent(m_msg.GetRange(m_iCurrentIndex, (int)(m_iCurrentIndex + len)));
        m_iCurrentIndex = m_iCurrentIndex + (int)len;
        SetMsgLen(0);
        return m_tw.ToArray();
    }

    public async Task<string> ReadDoubleTextAsync() {
        return ReadDoubleText();
    }
    /**
     * Read a double field
     * @return String literal string representation of the double
     */
    public string ReadDoubleText() {
        // Packed reads first decrement the count and fail once more values are read than
        // ReadPackedCount reported; field reads need state 1.
        int iLevel = getMsgLen();
        if(iLevel == 2) {
            m_iPackedCount--;
            if(m_iPackedCount < 0) {
                throw new MailException(EM_BADDATA, "Packed value overflow.");
            }
        }else{
            mustBeMsg(1, "ReadDouble");
        }
        // Eight bytes must remain. They are decoded little-endian, and the result is returned as
        // text in the current culture's format.
        checkLength(8);
        m_tw.SetAllContent(m_msg.GetRange(m_iCurrentIndex, m_iCurrentIndex + 8));
        m_iCurrentIndex += 8;
        double dRet = BytesToDouble(m_tw.ToArray());
        if (iLevel == 1)
        {
            SetMsgLen(0);
        }
        return dRet.ToString();
    }

    public async Task<string> ReadFloatTextAsync() {
        return ReadFloatText();
    }
    /**
     * Read a 32-bit float field
     * @return String literal string representation of the float
     */
    public string ReadFloatText() {
        int iLevel = getMsgLen();
        if(iLevel == 2) {
            m_iPackedCount--;
            if(m_iPackedCount < 0) {
                throw new MailException(EM_BADDATA, "Packed value overflow.");
            }
        }else{
            mustBeMsg(1, "ReadFloat");
        }
        // Four bytes must remain; otherwise this works like ReadDoubleText.
        checkLength(4);
        m_tw.SetAllContent(m_msg.GetRange(m_iCurrentIndex, m_iCurrentIndex + 4));
        m_iCurrentIndex += 4;
        float fRet = BytesToFloat(m_tw.ToArray());
        if (iLevel == 1)
        {
            SetMsgLen(0);
        }
        return fRet.ToString();
    }

    public async Task<string> ReadStringAsync() {
        return ReadString();
    }
    /**
     * Read a string field
     * @return the string
     */
    public string ReadString() {
        // Length-prefixed like ReadBytes; the bytes are turned into text by
        // m_tw.ToStringWithEncoding.
        mustBeMsg(1, "ReadString");
        long len = checkLength(ReadVarint());
        m_tw.SetAllContent(m_msg.GetRange(m_iCurrentIndex, (int)(m_iCurrentIndex + len)));
        m_iCurrentIndex += (int)len;
        SetMsgLen(0);
        return m_tw.ToStringWithEncoding();
    }

    public async Task<int> ReadInt32Async() {
        return ReadInt32();
    }
    /**
     * Read a signed 32-bit integer field
     * @return the value
     */
    public int ReadInt32() {
        int iLevel = getMsgLen();
        if(iLevel == 2) {
            m_iPackedCount--;
            if(m_iPackedCount < 0) {
                throw new MailException(EM_BADDATA, "Packed value overflow.");
            }
        }else{
            mustBeMsg(1, "ReadInt32");
        }
        // Reads the full varint and keeps its low 32 bits, so a negative int32 written as a
        // ten-byte varint comes back unchanged, e.g. -5.
        long iRet = ReadVarint();
        if(iLevel == 1) {
            SetMsgLen(0);
        }
        return (int)iRet;
    }

    public async Task<long> ReadInt64Async() {
        return ReadInt64();
    }
    /**
     * Read a signed 64-bit integer field
     * @return the value
     */
    public long ReadInt64() {
        int iLevel = getMsgLen();
        if(iLevel == 2) {
            m_iPackedCount--;
            if(m_iPackedCount < 0) {
                throw new MailException(EM_BADDATA, "Packed value overflow.");
            }
        }else{
            mustBeMsg(1, "ReadInt64");
        }
        // Returns the varint as is, so the ten-byte form of a negative number reads back as that
        // negative long.
        long iRet = ReadVarint();
        if(iLevel == 1) {
            SetMsgLen(0);
        }
        return iRet;
    }

    public async Task<int> ReadSint32Async() {
        return ReadSint32();
    }
    /**
     * Read a zigzag-encoded signed 32-bit integer field
     * @return the value
     */
    public int ReadSint32() {
        int iLevel = getMsgLen();
        if(iLevel == 2) {
            m_iPackedCount--;
            if(m_iPackedCount < 0) {
                throw new MailException(EM_BADDATA, "Packed value overflow.");
            }
        }else{
            mustBeMsg(1, "ReadSint32");
        }
        long i64 = ReadVarint();
        // Zigzag decoding, where the low bit carries the sign. Example: 3 gives (3>>1) ^ -1, which
        // is 1 ^ -1 = -2; 4 gives 2 ^ 0 = 2.
        int rval = (int)((i64 >> 1) ^ -(i64 & 1));
        if(iLevel == 1) {
            SetMsgLen(0);
        }
        return rval;
    }

    public async Task<long> ReadSint64Async() {
        return ReadSint64();
    }
    /**
     * Read a zigzag-encoded signed 64-bit integer field
     * @return the value
     */
    public long ReadSint64() {
        int iLevel = getMsgLen();
        if(iLevel == 2) {
            m_iPackedCount--;
            if(m_iPackedCount < 0) {
                throw new MailException(EM_BADDATA, "Packed value overflow.");
            }
        }else{
            mustBeMsg(1, "ReadSint64");
        }
        long i64 = ReadVarint();
        // Same zigzag rule at 64 bits: 1 gives 0 ^ -1 = -1.
        long rval = ((i64 >> 1) ^ -(i64 & 1));
        if(iLevel == 1) {
            SetMsgLen(0);
        }
        return rval;
    }

    public async Task<int> ReadFixed32Async() {
        return ReadFixed32();
    }
    /**
     * Read a fixed 32-bit field
     * @return the value
     */
    public int ReadFixed32() {
        int iLevel = getMsgLen();
        if(iLevel == 2) {
            m_iPackedCount--;
            if(m_iPackedCount < 0) {
                throw new MailException(EM_BADDATA, "Packed value overflow.");
            }
        }else{
            mustBeMsg(1, "ReadFixed32");
        }
        // Four bytes, least significant first: 01 00 00 00 gives 1. The int result is negative
        // when the last byte is 0x80 or higher.
        checkLength(4);
        int val = ((m_msg.ByteAt(m_iCurrentIndex + 3) & 0xFF) << 24) |
                   ((m_msg.ByteAt(m_iCurrentIndex + 2) & 0xFF) << 16) |
                   ((m_msg.ByteAt(m_iCurrentIndex + 1) & 0xFF) << 8)  |
                   (m_msg.ByteAt(m_iCurrentIndex) & 0xFF);
        m_iCurrentIndex += 4;
        if (iLevel == 1)
        {
            SetMsgLen(0);
        }
        return val;
    }

    public async Task<long> ReadFixed64Async() {
        return ReadFixed64();
    }
    /**
     * Read a fixed 64-bit field
     * @return the value
     */
    public long ReadFixed64() {
        int iLevel = getMsgLen();
        if(iLevel == 2) {
            m_iPackedCount--;
            if(m_iPackedCount < 0) {
                throw new MailException(EM_BADDATA, "Packed value overflow.");
            }
        }else{
            mustBeMsg(1, "ReadFixed64");
        }
        // Eight bytes, least significant first, as in ReadFixed32.
        checkLength(8);
        long val = ((long)(m_msg.ByteAt(m_iCurrentIndex + 7) & 0xFF) << 56) |
                   ((long)(m_msg.ByteAt(m_iCurrentIndex + 6) & 0xFF) << 48) |
                   ((long)(m_msg.ByteAt(m_iCurrentIndex + 5) & 0xFF) << 40) |
                   ((long)(m_msg.ByteAt(m_iCurrentIndex + 4) & 0xFF) << 32) |
                   ((long)(m_msg.ByteAt(m_iCurrentIndex + 3) & 0xFF) << 24) |
                   ((long)(m_msg.ByteAt(m_iCurrentIndex + 2) & 0xFF) << 16) |
                   ((long)(m_msg.ByteAt(m_iCurrentIndex + 1) & 0xFF) << 8)  |
                   (long)(m_msg.ByteAt(m_iCurrentIndex) & 0xFF);
        m_iCurrentIndex += 8;
        if (iLevel == 1)
        {
            SetMsgLen(0);
        }
        return val;
    }

    public async Task SkipFieldAsync() {
        SkipField();
    }
    /**
     * Skip the current field, shifting to the next one to process.
     */
    public void SkipField() {
        // Moves past the value of the field whose key was just read, then sets state 0 so
        // ReadFieldNumber can continue.
        mustBeMsg(1, "Skip");
        long len = 0;
        switch (m_iWireType) {
          case WT_VARINT:
            // Varint: steps over bytes with the high bit set, then over the final byte.
            while ((m_msg.ByteAt(m_iCurrentIndex) & 0x80) > 0) {
              m_iCurrentIndex++;
            }
            m_iCurrentIndex++;
            break;
          case WT_FIXED64:
            m_iCurrentIndex += checkLength(8);
            break;
          case WT_LENGTHDELIMITED:
            // Length-delimited: reads the prefix and jumps over that many bytes, so nested
            // messages are passed over whole without parsing them.
            len = ReadVarint();
            m_iCurrentIndex += checkLength(len);
            break;
          case WT_FIXED32:
            m_iCurrentIndex += checkLength(4);
            break;
          // The group wire types 3 and 4, and any value above 5, end up here.
          default:
            throw new MailException(EM_BADDATA, "Unknown wire type '" + m_iWireType.ToString() + "'.");
        }
        SetMsgLen(0);
    }

    public async Task BeginWriteMessageAsync() {
        BeginWriteMessage();
    }
    /**
     * Start writing a message, or a nested message in the current field.
     */
    public void BeginWriteMessage() {
        // With no write level open, a new outgoing message starts. A buffer still holding a
        // received message, as flagged by m_bDataInMsg, is emptied first.
        if (getLevelDepth() == 0) {
            if (m_bDataInMsg) {
                m_bDataInMsg = false;
                m_msg.ResetBuffer();
            }
            SaveLevel(0);
            return;
        }
        // A nested message needs its field number set first. Its key is written with wire type 2,
        // and the new level starts right after the key, where EndWriteMessage later inserts the
        // length.
        if (LevelType() == 1)
        {
            writeKey(m_msg, WT_LENGTHDELIMITED);
            SaveLevel(0);
            return;
        }
        throw new MailException(EM_NOTSUPPORTED, "BeginWriteMessage");
    }

    public async Task EndWriteMessageAsync() {
        EndWriteMessage();
    }
    /**
     * Ends writing a (nested) message. The outermost message is framed
     * and set as the request body.
     */
    public void EndWriteMessage() {
        // Pops the message level. For the outermost message, the buffer is gzipped in place when
        // compression is on, then framed with the 5-byte header and passed to SetBody as the
        // request body.
        mustBeLevel(0, "EndWriteMessage");
        int iStart = GetLevel();
        DropLevel();
        if (getLevelDepth() == 0) {
            if (m_bCompress) {
                m_msg.SetAllContent(CompressMessage(m_msg.ToArray()));
            }
            SetBody(FrameMessage(m_msg.ToArray(), m_bCompress));
            return;
        }
        // A nested message gets its length inserted and its parent level returns to type 0.
        // Example: WriteFieldNumber(2), BeginWriteMessage, WriteFieldNumber(1), WriteInt32(150),
        // EndWriteMessage gives 0x12, the inserted length 0x03, then 0x08 0x96 0x01.
        WriteLengthDelimited(iStart, m_msg.GetLength() - iStart);
        SetLevel(0);
    }

    public async Task BeginPackedMessageAsync() {
        BeginPackedMessage();
    }
    /**
     * Start writing a packed field in the current field.
     */
    public void BeginPackedMessage() {
        // Needs a field number set. It writes the key with wire type 2 and opens a type-2 level,
        // in which numeric writes append bare values without keys.
        if(LevelType() == 1) {
            writeKey(m_msg, WT_LENGTHDELIMITED);
            SaveLevel(2);
            return;
        }
        throw new MailException(EM_NOTSUPPORTED, "BeginPackedMessage");
    }

    public async Task EndPackedMessageAsync() {
        EndPackedMessage();
    }
    /**
     * Ends writing a packed field.
     */
    public void EndPackedMessage() {
        // Closes the packed run by inserting its byte length at the recorded start, which
        // completes the field. Example: field 4 with WriteInt32 values 3 and 270 gives key 0x22,
        // length 0x03, then 0x03 0x8E 0x02.
        mustBeLevel(2, "EndPackedMessage");
        int iStart = GetLevel();
        DropLevel();
        WriteLengthDelimited(iStart, m_msg.GetLength() - iStart);
        SetLevel(0);
    }

    public async Task WriteFieldNumberAsync(int iFieldNumber) {
        WriteFieldNumber(iFieldNumber);
    }
    /**
     * Start writing a field - after this, call Write?? methods
     * @param iFieldNumber the field number
     */
    public void WriteFieldNumber(int iFieldNumber) {
        // Only valid between fields (type 0). It stores the number for writeKey and marks the
        // level as type 1; the following Write call then writes the key and value together. Field
        // numbers are not range-checked.
        mustBeLevel(0, "WriteFieldNumber");
        m_iFieldNumber = iFieldNumber;
        SetLevel(1);
    }

    public async Task WriteBoolAsync(bool b) {
        WriteBool(b);
    }
    /**
     * Write a boolean field
     * @param b the value
     */
    public void WriteBool(bool b) {
        // In a packed run only the 0 or 1 varint is appended. Otherwise the key with wire type 0
        // comes first, and the level returns to type 0 afterwards.
        int i = b?1:0;
        if (LevelType() == 2) {
            WriteVarint(m_msg, i);
        } else {
            mustBeLevel(1, "WriteBool");
            writeKey(m_msg, WT_VARINT);
            WriteVarint(m_msg, i);
            SetLevel(0);
        }
    }

    public async Task WriteBytesAsync(byte[] bV) {
        WriteBytes(bV);
    }
    /**
     * Write a byte array field
     * @param bV the value
     */
    public void WriteBytes(byte[] bV) {
        // No packed branch here, so a packed level fails the type-1 check. The length prefix is
        // the array length, followed by the bytes.
        mustBeLevel(1, "WriteBytes");
        writeKey(m_msg, WT_LENGTHDELIMITED);
        WriteVarint(m_msg, bV.Length);
        m_msg.AppendBytes(bV);
        SetLevel(0);
    }

    public async Task WriteDoubleAsync(string sVal) {
        WriteDouble(sVal);
    }
    /**
     * Write a double field
     * @param sVal the literal value
     */
    public void WriteDouble(string sVal) {
        // Packed runs get eight bare bytes. A field gets a WT_FIXED64 key first. The value is
        // parsed from text by the private overload.
        if(LevelType() == 2) {
            WriteDouble(m_msg, sVal);
            return;
        }
        mustBeLevel(1, "WriteDouble");
        writeKey(m_msg, WT_FIXED64);
        WriteDouble(m_msg, sVal);
        SetLevel(0);
    }

    public async Task WriteFloatAsync(string sVal) {
        WriteFloat(sVal);
    }
    /**
     * Write a 32 bit floating point field
     * @param sVal the literal value
     */
    public void WriteFloat(string sVal) {
        // Same as WriteDouble, but with four bytes and a WT_FIXED32 key.
        if(LevelType() == 2) {
            WriteFloat(m_msg, sVal);
            return;
        }
        mustBeLevel(1, "WriteFloat");
        writeKey(m_msg, WT_FIXED32);
        WriteFloat(m_msg, sVal);
        SetLevel(0);
    }

    public async Task WriteInt32Async(int iVal) {
        WriteInt32(iVal);
    }
    /**
     * Write a int32 field
     * @param iVal the value
     */
    public void WriteInt32(int iVal) {
        // The int is widened to long, so negative values are written as ten-byte varints.
        if(LevelType() == 2) {
            WriteVarint(m_msg, iVal);
            return;
        }
        mustBeLevel(1, "WriteInt32");
        writeKey(m_msg, WT_VARINT);
        WriteVarint(m_msg, iVal);
        SetLevel(0);
    }

    public async Task WriteInt64Async(long lVal) {
        WriteInt64(lVal);
    }
    /**
     * Write a int64 field
     * @param lVal the value
     */
    public void WriteInt64(long lVal) {
        if(LevelType() == 2) {
            WriteVarint(m_msg, lVal);
            return;
        }
        mustBeLevel(1, "WriteInt64");
        writeKey(m_msg, WT_VARINT);
        WriteVarint(m_msg, lVal);
        SetLevel(0);
    }

    public async Task WriteSint32Async(int iVal) {
        WriteSint32(iVal);
    }
    /**
     * Write a zigzag-encoded sint32 field
     * @param iVal the value
     */
    public void WriteSint32(int iVal) {
        int n;
        if(LevelType() == 2) {
            n = iVal;
            // Zigzag encoding, where n >> 31 is all ones for negatives and zero otherwise.
            // Example: -2 gives -1 ^ -4 = 3, and 2 gives 0 ^ 4 = 4.
            WriteVarint(m_msg, ((n >> 31) ^ (n << 1)));
            return;
        }
        mustBeLevel(1, "WriteSint32");
        writeKey(m_msg, WT_VARINT);
        int iTmp = iVal;
        WriteVarint(m_msg, ((iTmp >> 31) ^ (iTmp << 1)));
        SetLevel(0);
    }

    public async Task WriteSint64Async(long lVal) {
        WriteSint64(lVal);
    }
    /**
     * Write a zigzag-encoded sint64 field
     * @param lVal the value
     */
    public void WriteSint64(long lVal) {
        long n;
        if(LevelType() == 2) {
            n = lVal;
            // The 64-bit form of the same rule: -1 gives -1 ^ -2 = 1.
            WriteVarint(m_msg, ((n >> 63) ^ (n << 1)));
            return;
        }
        mustBeLevel(1, "WriteSint64");
        writeKey(m_msg, WT_VARINT);
        long lTmp = lVal;
        WriteVarint(m_msg, ((lTmp >> 63) ^ (lTmp << 1)));
        SetLevel(0);
    }

    public async Task WriteFixed32Async(int iVal) {
        WriteFixed32(iVal);
    }
    /**
     * Writes a fixed 32-bit field
     * @param iVal the value
     */
    public void WriteFixed32(int iVal) {
        int n;
        if(LevelType() == 2) {
            n = iVal;
            // Bytes least significant first, to match ReadFixed32.
            m_msg.AppendByte((byte)((n) & 0xFF));
            m_msg.AppendByte((byte)((n >> 8) & 0xFF));
            m_msg.AppendByte((byte)((n >> 16) & 0xFF));
            m_msg.AppendByte((byte)((n >> 24) & 0xFF));
            return;
        }
        mustBeLevel(1, "WriteFixed32");
        writeKey(m_msg, WT_FIXED32);
        int iTmp = iVal;
        m_msg.AppendByte((byte)((iTmp) & 0xFF));
        m_msg.AppendByte((byte)((iTmp >> 8) & 0xFF));
        m_msg.AppendByte((byte)((iTmp >> 16) & 0xFF));
        m_msg.AppendByte((byte)((iTmp >> 24) & 0xFF));
        SetLevel(0);
    }

    public async Task WriteFixed64Async(long lVal) {
        WriteFixed64(lVal);
    }
    /**
     * Writes a fixed 64-bit field
     * @param lVal the value
     */
    public void WriteFixed64(long lVal) {
        long n;
        if(LevelType() == 2) {
            n = lVal;
            // Eight bytes least significant first, to match ReadFixed64.
            m_msg.AppendByte((byte)(n & 0xFF));
            m_msg.AppendByte((byte)((n >> 8) & 0xFF));
            m_msg.AppendByte((byte)((n >> 16) & 0xFF));
            m_msg.AppendByte((byte)((n >> 24) & 0xFF));
            m_msg.AppendByte((byte)((n >> 32) & 0xFF));
            m_msg.AppendByte((byte)((n >> 40) & 0xFF));
            m_msg.AppendByte((byte)((n >> 48) & 0xFF));
            m_msg.AppendByte((byte)((n >> 56) & 0xFF));
            return;
        }
        mustBeLevel(1, "WriteFixed64");
        writeKey(m_msg, WT_FIXED64);
        long lTmp = lVal;
        m_msg.AppendByte((byte)(lTmp & 0xFF));
        m_msg.AppendByte((byte)((lTmp >> 8) & 0xFF));
        m_msg.AppendByte((byte)((lTmp >> 16) & 0xFF));
        m_msg.AppendByte((byte)((lTmp >> 24) & 0xFF));
        m_msg.AppendByte((byte)((lTmp >> 32) & 0xFF));
        m_msg.AppendByte((byte)((lTmp >> 40) & 0xFF));
        m_msg.AppendByte((byte)((lTmp >> 48) & 0xFF));
        m_msg.AppendByte((byte)((lTmp >> 56) & 0xFF));
        SetLevel(0);
    }

    public async Task WriteStringAsync(string sVal) {
        WriteString(sVal);
    }
    /**
     * Write a string field
     * @param sVal the value
     */
    public void WriteString(string sVal) {
        if(LevelType() == 2) {
            // Strings cannot be packed, so a packed level is refused before anything is written.
            throw new MailException(EM_NOTSUPPORTED, "Only repeated fields of primitive numeric types can be declared \"packed\". String can not be \"packed\"");
        }
        mustBeLevel(1, "WriteString");
        writeKey(m_msg, WT_LENGTHDELIMITED);
        // The prefix comes from getLenEncodeUTF8, and it has to equal the number of bytes
        // AppendText then adds, or readers mis-split the fields that follow.
        WriteVarint(m_msg, getLenEncodeUTF8(sVal));
        m_msg.AppendText(sVal);
        SetLevel(0);
    }

    public async Task<bool> TryValidateXPathAsync(string sValue) {
        return TryValidateXPath(sValue);
    }
    /**
     * Checks an xpath expression without moving to it.
     * @param sValue the xpath expression
     * @return true if the path is valid, false otherwise.
     */
    public bool TryValidateXPath(string sValue) {
        // Validation only: with b true, parsePath restores the previous position even when the
        // path is valid. Any exception becomes false.
        try {
            return parsePath(sValue, true);
        }catch(Exception) {
            return false;
        }
    }

    public async Task<bool> TryApplyXPathAsync(string sValue) {
        return TryApplyXPath(sValue);
    }
    /**
     * Sets the xpath expression without throwing when it fails.
     * @param sValue the xpath expression
     * @return true if the path was set correctly, false otherwise.
     */
    public bool TryApplyXPath(string sValue) {
        // Unlike SetXPath, there is no null check and no same-path shortcut. A null path makes
        // Trim throw, which returns false here; an unchanged path is walked again from its start.
        try {
            return parsePath(sValue, false);
        }catch(Exception) {
            return false;
        }
    }

    /// <summary>
    /// Adds the gRPC headers to the header text returned by the base. With bInsert they go after
    /// the first CRLF-terminated line, so "A\r\nB\r\n" becomes "A\r\n", then the gRPC headers, then
    /// "B\r\n"; text with no CRLF past position 0 is left unchanged. Without bInsert they are
    /// placed in front.
    /// </summary>
    public override async Task<string> ReadBodyAsync(string sHeaders, bool bInsert) {
        string sRet = await base.ReadBodyAsync(sHeaders, bInsert).ConfigureAwait(false);
        if(bInsert) {
            int iIndex = sRet.IndexOf("\r\n", StringComparison.Ordinal);
            if(iIndex > 0) {
                sRet = StringUtil.Mid(sRet, 0, iIndex + 2) + BuildHeaderPrefix(m_iTimeout, m_bCompress) + StringUtil.Mid(sRet, iIndex + 2);
            }
        }else{
            sRet = BuildHeaderPrefix(m_iTimeout, m_bCompress) + sRet;
        }
        return sRet;
    }

    /// <summary>
    /// Forwards log events to the listener and waits for its handler.
    /// </summary>
    public override async Task ExchangeAsync(int iLogLevel, string sMessage, string sLogType, CancellationToken cancellationToken) {
        if(m_sOtherOpps != null) {
            await m_sOtherOpps.FireLog(iLogLevel, sMessage, sLogType, cancellationToken).ConfigureAwait(false);
        }
    }

    public override void RaiseLog(int iLogLevel, string sMessage, string sLogType) {
        if(m_sOtherOpps != null) {
            // The synchronous variant blocks on the listener's task and uses the connection's
            // cancellation token.
            SyncExtensions.WaitSync(m_sOtherOpps.FireLog(iLogLevel, sMessage, sLogType, GetCancellationToken()));
        }
    }

    public override async Task SendRequestAsync(string sConnEvent, int iStatusCode, string sDescription, string sExtra, CancellationToken cancellationToken) {
        if(m_sOtherOpps != null) {
            // Forwards connection status to the listener; sExtra is not passed on.
            await m_sOtherOpps.FireConnectionStatus(sConnEvent, iStatusCode, sDescription, cancellationToken).ConfigureAwait(false);
        }
    }

    public override async Task OnErrorAsync(int iRetCode, string sDescription, CancellationToken cancellationToken) {
        if(m_sOtherOpps != null) {
            // Forwards errors to the listener; with no listener the error is not reported here.
            await m_sOtherOpps.FireError(iRetCode, sDescription, cancellationToken).ConfigureAwait(false);
        }
    }

    public override void RaiseError(int iRetCode, string sDescription) {
        if(m_sOtherOpps != null) {
            SyncExtensions.WaitSync(m_sOtherOpps.FireError(iRetCode, sDescription, GetCancellationToken()));
        }
    }

    /// <summary>
    /// After the base stores a received block, checks whether the buffered body now holds a
    /// complete gRPC frame: five header bytes plus the big-endian length they announce. A partial
    /// frame waits for more blocks.
    /// </summary>
    public override async Task WriteBlockAsync(int iIndex, long lPosition, int iLength, byte[] bData, CancellationToken cancellationToken) {
        await base.WriteBlockAsync(iIndex, lPosition, iLength, bData, cancellationToken).ConfigureAwait(false);
        if(GetRequestBody().Length < 5) {
            return;
        }
        // The same header layout FrameMessage writes: flag byte first, then the length in four
        // bytes.
        bool bCompressed = GetRequestBody()[0] != 0;
        int iLen = ((GetRequestBody()[1] & 0xFF) << 24) |
                   ((GetRequestBody()[2] & 0xFF) << 16) |
                   ((GetRequestBody()[3] & 0xFF) << 8)  |
                   (GetRequestBody()[4] & 0xFF);
        if(GetRequestBody().Length < 5 + iLen) {
            return;
        }
        // Decodes the complete frame, gunzipping it if flagged, into m_msg, replacing any message
        // already there.
        m_msg.SetAllContent(UnframeMessage(StringUtil.SubArray(GetRequestBody(), 0, 5 + iLen)));
        SetRequestBody(StringUtil.SubArray(GetRequestBody(), 5 + iLen, GetResponseCode() - 5 - iLen));
        // Marks m_msg as received data and resets the read cursor, so the caller starts with
        // BeginReadMessage. The listener is then told the compressed flag and the payload length.
        m_bDataInMsg = true;
        setLevel();
        if(m_sOtherOpps != null) {
            await m_sOtherOpps.FireMessageIn(bCompressed, iLen, cancellationToken).ConfigureAwait(false);
        }
    }
    }
}
