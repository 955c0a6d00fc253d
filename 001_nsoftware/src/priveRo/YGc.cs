/*
 * Builds and parses Protocol Buffers wire-format messages and carries them in gRPC length-prefixed
 * frames. Writing is a call sequence checked by a stack of (state, start offset) pairs: a field
 * number moves the top level to state 1, a value writer emits tag and value and returns it to
 * state 0, and nested messages or packed runs push a new level whose length prefix is inserted in
 * front of the body when that level ends. Ending the outermost message wraps the body in a flag
 * byte and a 4-byte big-endian length and hands the frame to s. Reading walks the same messageData
 * buffer with a cursor and a stack of (start, state, end) triples, driven either by explicit calls
 * or by slash-separated paths of field numbers, indexes and packed types. Received frames are
 * loaded into messageData by xS, grpc-status and grpc-message headers are recorded, and log, error
 * and connection events are forwarded to the owner when one exists.
 */
namespace priveRo {
    internal sealed class YGc : YGd {
        /// <summary>
        /// Single buffer shared by writing and reading: the writers append the outgoing body here,
        /// and xS or the MessageDataHex setting load an incoming body here for the readers.
        /// </summary>
        private jRc messageData = new jRc();
        /// <summary>
        /// Reused by InsertLength, Tb and several readers, so its content only lasts until the next
        /// of those calls.
        /// </summary>
        private jRc scratch = new jRc();
        /// <summary>
        /// Timeout in seconds. ExtraHeaders adds a grpc-timeout header only when this is greater
        /// than zero.
        /// </summary>
        private int timeout = 0;
        private string xpath;
        /// <summary>
        /// -1 means the count for the current path has not been computed yet. Wp fills it in lazily
        /// through CountXPath.
        /// </summary>
        private int xpathCount;
        /// <summary>
        /// When set, Tb raises error 1003 through nd and writes flag byte 1 in the frame prefix.
        /// </summary>
        private bool compressData = false;
        private string grpcStatus;
        private string grpcMessage;
        /// <summary>
        /// Shared by both directions: the writers read it in WriteTag after s(int) sets it, and
        /// ReadTag overwrites it with the number of the last tag read.
        /// </summary>
        private int fieldNumber;
        /// <summary>
        /// Wire type of the last tag read: 0 varint, 1 fixed64, 2 length-delimited, 5 fixed32. TW
        /// and SelectStep branch on it.
        /// </summary>
        private int wireType;
        /// <summary>
        /// Pairs of entries per nesting level: the state (0 expects a field number, 1 expects a
        /// value, 2 inside a packed run), then the offset where that level's body starts.
        /// </summary>
        private jRA writeStack = new jRA();
        /// <summary>
        /// Read cursor into messageData. It is not bounded by readStack on every read; ReadLength
        /// and Wk are the methods that compare it with the level's end.
        /// </summary>
        private int readPos;
        /// <summary>
        /// Triples of entries per nesting level: the cursor at the level's start, its state (0, 1
        /// or 2 as for writing), and the offset where the level ends.
        /// </summary>
        private jRA readStack = new jRA();
        /// <summary>
        /// Values left in the open packed run. D sets it from the run's length, each read in state
        /// 2 decrements it, and -1 marks a failed count.
        /// </summary>
        private int packedCount;
        private jXQ owner = null;
        /// <summary>
        /// The owner is set only when parent is a jXQ; otherwise Ir, xg and nd drop their events.
        /// </summary>
        public YGc(object parent, object context) : base(parent, context) {
            if (parent is jXQ) {
                this.owner = (jXQ)parent;
            }
            // Resets writer and reader state before the base settings are applied.
            Ba();
            cg("2.0");
            mF("application/grpc+proto");
            cr("grpc-net/20.0");
            TV(true);
        }
        /// <summary>
        /// Clears both directions: with writeStack empty WriteDepth is 0, so the next TT starts a
        /// top-level message, and ResetRead drops any path position.
        /// </summary>
        protected internal override void Ba() {
            base.Ba();
            compressData = false;
            writeStack.Clear();
            messageData.v();
            this.scratch.v();
            timeout = 0;
            ResetRead();
        }
        /// <summary>
        /// Handles the configuration names of this class. In each branch the case where config.H()
        /// is true returns the current value, and the other case stores the new one and returns an
        /// empty string. Names not listed here fall through to the base class.
        /// </summary>
        protected internal override string gP(jRT config) {
            if (config.M("CompressData")) {
                if (config.H()) {
                    return compressData.ToString() ?? "";
                }
                compressData = config.k();
            } else if (config.M("MessageDataHex")) {
                jRw hex = new jRw();
                if (config.H()) {
                    hex.H(messageData.D(), 0, messageData.X());
                    return hex.u();
                }
                // Replacing the body invalidates any read position, so the read state is reset and
                // the next read starts at offset 0.
                messageData.t(jRj.X(8, jRj.LK(config.b())));
                ResetRead();
            } else if (config.M("ContentType")) {
                if (config.H()) {
                    return this.SK();
                }
                mF(config.b());
            } else if (config.M("UserAgent")) {
                if (config.H()) {
                    return fu();
                }
                cr(config.b());
            } else {
                return base.gP(config);
            }
            return "";
        }
        /// <summary>
        /// State slot of the top write level, one below the offset slot.
        /// </summary>
        private int WriteState() {
            return (int)writeStack[writeStack.Count - 2];
        }
        private int WriteStart() {
            return (int)writeStack.M();
        }
        private void SetWriteState(int state) {
            writeStack.G((object)state, writeStack.Count - 2);
        }
        /// <summary>
        /// The second entry records where the new level's body begins, which Tb and Tp later
        /// subtract from messageData.X() to get the body length.
        /// </summary>
        private void PushWrite(int state) {
            writeStack.Add((object)state);
            writeStack.Add((object)messageData.X());
        }
        /// <summary>
        /// Removes both entries of the top pair, leaving the parent level on top.
        /// </summary>
        private void PopWrite() {
            writeStack.mQ(writeStack.Count - 1);
            writeStack.mQ(writeStack.Count - 1);
        }
        /// <summary>
        /// Each level takes two entries, so four entries mean depth 2.
        /// </summary>
        private int WriteDepth() {
            return writeStack.Count / 2;
        }
        /// <summary>
        /// State slot of the top read level, the middle entry of its triple.
        /// </summary>
        private int ReadState() {
            return (int)readStack[readStack.Count - 2];
        }
        private int ReadEnd() {
            return (int)readStack.M();
        }
        private int ReadStart() {
            // Cursor value saved when the top level was pushed. SelectStep, CountXPath and the
            // "./" path step jump back here to rescan the level.
            return (int)readStack[readStack.Count - 3];
        }
        private void SetReadState(int state) {
            readStack.G((object)state, readStack.Count - 2);
        }
        /// <summary>
        /// The current cursor is stored as the level's start, so callers must position readPos
        /// before pushing.
        /// </summary>
        private void PushRead(int state, int end) {
            readStack.Add((object)readPos);
            readStack.Add((object)state);
            readStack.Add((object)end);
        }
        private void PopRead() {
            readStack.mQ(readStack.Count - 1);
            readStack.mQ(readStack.Count - 1);
            readStack.mQ(readStack.Count - 1);
        }
        /// <summary>
        /// Each level takes three entries, so six entries mean depth 2.
        /// </summary>
        private int ReadDepth() {
            return readStack.Count / 3;
        }
        /// <summary>
        /// Resets the cursor, the path and the grpc-status and grpc-message values. xS calls this
        /// for every complete frame, so values recorded by Km before that frame are cleared.
        /// </summary>
        private void ResetRead() {
            fieldNumber = 0;
            wireType = 0;
            readPos = 0;
            packedCount = 0;
            xpathCount = -1;
            xpath = "";
            readStack.Clear();
            grpcStatus = "";
            grpcMessage = "";
        }
        /// <summary>
        /// Write-order errors use code 1000, read errors 1001 and path errors 1002.
        /// </summary>
        private void CheckWriteState(int state, string operation) {
            if (!(this.WriteState() == state)) throw new jRH(1000, operation);
        }
        private void CheckReadState(int state, string operation) {
            if (!(this.ReadState() == state)) throw new jRH(1001, operation);
        }
        /// <summary>
        /// Tag layout is field number shifted left 3 bits, or-ed with the wire type. For example,
        /// field 2 with wire type 2 gives 18 (0x12), which fits in one varint byte.
        /// </summary>
        private void WriteTag(jRc buffer, int type) {
            this.WriteVarint(buffer, (long)(fieldNumber << 3 | type));
        }
        /// <summary>
        /// BitConverter follows the host byte order, so the bytes are little-endian only on
        /// little-endian hosts.
        /// </summary>
        private static byte[] FloatToBytes(float value) {
            return System.BitConverter.GetBytes(value);
        }
        public static float q(byte[] aa) {
            return System.BitConverter.ToSingle(aa, 0);
        }
        public static double A(byte[] aa) {
            return System.BitConverter.ToDouble(aa, 0);
        }
        private static byte[] DoubleToBytes(double value) {
            return System.BitConverter.GetBytes(value);
        }
        /// <summary>
        /// float.Parse without a culture argument uses the current culture, so the decimal
        /// separator expected in text depends on it. Parse failures are rethrown as error 1000
        /// carrying the text.
        /// </summary>
        private void WriteFloatValue(jRc buffer, string text) {
            float value = 0f;
            try {
                value = float.Parse(text);
            } catch (System.Exception) {
                throw new jRH(1000, "Failed to Write float value '" + text + "'.");
            }
            buffer.v(FloatToBytes(value));
        }
        /// <summary>
        /// Same parsing rules as WriteFloatValue, for an 8-byte value.
        /// </summary>
        private void WriteDoubleValue(jRc buffer, string text) {
            double value = 0d;
            try {
                value = double.Parse(text);
            } catch (System.Exception) {
                throw new jRH(1000, "Failed to Write double value '" + text + "'.");
            }
            buffer.v(DoubleToBytes(value));
        }
        /// <summary>
        /// Each output byte carries 7 bits, lowest group first, with the high bit set on every byte
        /// but the last. The branch is chosen by the value read as unsigned, so any negative value
        /// takes the final branch and uses 10 bytes. For example, 300 is below 16384, giving 0xAC
        /// (44 with the high bit) and then 0x02.
        /// </summary>
        private void WriteVarint(jRc buffer, long value) {
            long bits = value;
            ulong magnitude = (ulong)value;
            if (magnitude < 128UL) {
                buffer.o((byte)bits);
            } else if (magnitude < 16384UL) {
                buffer.o((byte)(bits & 127L | 128L));
                buffer.o((byte)(bits >> 7));
            } else if (magnitude < 2097152UL) {
                buffer.o((byte)(bits & 127L | 128L));
                buffer.o((byte)(bits >> 7 & 127L | 128L));
                buffer.o((byte)(bits >> 14));
            } else if (magnitude < 268435456UL) {
                buffer.o((byte)(bits & 127L | 128L));
                buffer.o((byte)(bits >> 7 & 127L | 128L));
                buffer.o((byte)(bits >> 14 & 127L | 128L));
                buffer.o((byte)(bits >> 21));
            } else if (magnitude < 34359738368UL) {
                buffer.o((byte)(bits & 127L | 128L));
                buffer.o((byte)(bits >> 7 & 127L | 128L));
                buffer.o((byte)(bits >> 14 & 127L | 128L));
                buffer.o((byte)(bits >> 21 & 127L | 128L));
                buffer.o((byte)(bits >> 28));
            } else if (magnitude < 4398046511104UL) {
                buffer.o((byte)(bits & 127L | 128L));
                buffer.o((byte)(bits >> 7 & 127L | 128L));
                buffer.o((byte)(bits >> 14 & 127L | 128L));
                buffer.o((byte)(bits >> 21 & 127L | 128L));
                buffer.o((byte)(bits >> 28 & 127L | 128L));
                buffer.o((byte)(bits >> 35));
            } else if (magnitude < 562949953421312UL) {
                buffer.o((byte)(bits & 127L | 128L));
                buffer.o((byte)(bits >> 7 & 127L | 128L));
                buffer.o((byte)(bits >> 14 & 127L | 128L));
                buffer.o((byte)(bits >> 21 & 127L | 128L));
                buffer.o((byte)(bits >> 28 & 127L | 128L));
                buffer.o((byte)(bits >> 35 & 127L | 128L));
                buffer.o((byte)(bits >> 42));
            } else if (magnitude < 72057594037927936UL) {
                buffer.o((byte)(bits & 127L | 128L));
                buffer.o((byte)(bits >> 7 & 127L | 128L));
                buffer.o((byte)(bits >> 14 & 127L | 128L));
                buffer.o((byte)(bits >> 21 & 127L | 128L));
                buffer.o((byte)(bits >> 28 & 127L | 128L));
                buffer.o((byte)(bits >> 35 & 127L | 128L));
                buffer.o((byte)(bits >> 42 & 127L | 128L));
                buffer.o((byte)(bits >> 49));
            } else if (magnitude < 9223372036854775808UL) {
                buffer.o((byte)(bits & 127L | 128L));
                buffer.o((byte)(bits >> 7 & 127L | 128L));
                buffer.o((byte)(bits >> 14 & 127L | 128L));
                buffer.o((byte)(bits >> 21 & 127L | 128L));
                buffer.o((byte)(bits >> 28 & 127L | 128L));
                buffer.o((byte)(bits >> 35 & 127L | 128L));
                buffer.o((byte)(bits >> 42 & 127L | 128L));
                buffer.o((byte)(bits >> 49 & 127L | 128L));
                buffer.o((byte)(bits >> 56));
            } else {
                buffer.o((byte)(bits & 127L | 128L));
                buffer.o((byte)(bits >> 7 & 127L | 128L));
                buffer.o((byte)(bits >> 14 & 127L | 128L));
                buffer.o((byte)(bits >> 21 & 127L | 128L));
                buffer.o((byte)(bits >> 28 & 127L | 128L));
                buffer.o((byte)(bits >> 35 & 127L | 128L));
                buffer.o((byte)(bits >> 42 & 127L | 128L));
                buffer.o((byte)(bits >> 49 & 127L | 128L));
                buffer.o((byte)(bits >> 56 & 127L | 128L));
                // In this branch bit 63 is set, and it is the only bit left for the tenth byte, so
                // that byte is 1.
                buffer.o((byte)1);
            }
        }
        /// <summary>
        /// Adds a varint length prefix in front of a nested body that has already been written,
        /// starting at offset start. The byte at start is replaced by the prefix followed by that
        /// same byte. An empty body has no byte at start, so the prefix is appended. For example, a
        /// 3-byte body gets prefix 03 and grows to 4 bytes.
        /// </summary>
        private void InsertLength(int start, int length) {
            // The prefix is encoded into scratch first, so its length in bytes is known before
            // splicing.
            this.scratch.v();
            this.WriteVarint(this.scratch, (long)length);
            int prefixLength = this.scratch.X();
            if (start == messageData.X()) {
                messageData.i(this.scratch);
                return;
            }
            byte[] first = messageData.Y(start, start + 1);
            byte[] replacement = new byte[prefixLength + 1];
            jRf.k(this.scratch.D(), 0, replacement, 0, prefixLength);
            replacement[prefixLength] = first[0];
            messageData.C(first, replacement, start);
        }
        /// <summary>
        /// Reads a varint length and checks it against the space left before the limit of the
        /// current level, clamped to the end of messageData. For example, with readPos 10 and a
        /// limit of 20, a length of 15 fails as truncated. Negative lengths from 10-byte varints
        /// fail the same way.
        /// </summary>
        private int ReadLength() {
            long length = ReadVarint();
            int end = this.ReadDepth() > 0 ? this.ReadEnd() : messageData.X();
            if (end > messageData.X()) end = messageData.X();
            if (length < 0L || length > (long)end - readPos) throw new jRH(1001, "Message truncated.");
            return (int)length;
        }
        /// <summary>
        /// For example, tag 0x12 (18) gives field number 2 and wire type 2.
        /// </summary>
        private void ReadTag() {
            long tag = ReadVarint();
            fieldNumber = (int)(tag >> 3);
            wireType = (int)(tag & 7L);
        }
        /// <summary>
        /// Decodes one varint at readPos without a loop. Each step first subtracts the continuation
        /// bit added by the previous step and then adds the next byte shifted into place. For
        /// example, bytes AC 02 give 172, then 44 after subtracting 128, then 44 + (2 &lt;&lt; 7) =
        /// 300, and readPos advances by 2. Every step checks the end of messageData before reading,
        /// and it does not compare against the current level's end.
        /// </summary>
        private long ReadVarint() {
            jRc data = messageData;
            int start = readPos;
            long next = 0L;
            long result = 0L;
            if (!(data.X() > start)) throw new jRH(1001, "Message truncated.");
            result = data.q(start) & 255;
            if (result < 128L) {
                readPos++;
                return result;
            } else {
                result -= 128L;
                if (!(data.X() > start + 1)) throw new jRH(1001, "Message truncated.");
                next = data.q(start + 1) & 255;
                result += next << 7;
                if (next < 128L) {
                    readPos += 2;
                    return result;
                } else {
                    result -= 16384L;
                    if (!(data.X() > start + 2)) throw new jRH(1001, "Message truncated.");
                    next = data.q(start + 2) & 255;
                    result += next << 14;
                    if (next < 128L) {
                        readPos += 3;
                        return result;
                    } else {
                        result -= 2097152L;
                        if (!(data.X() > start + 3)) throw new jRH(1001, "Message truncated.");
                        next = data.q(start + 3) & 255;
                        result += next << 21;
                        if (next < 128L) {
                            readPos += 4;
                            return result;
                        } else {
                            result -= 268435456L;
                            if (!(data.X() > start + 4)) throw new jRH(1001, "Message truncated.");
                            next = data.q(start + 4) & 255;
                            result += next << 28;
                            if (next < 128L) {
                                readPos += 5;
                                return result;
                            } else {
                                result -= 34359738368L;
                                if (!(data.X() > start + 5)) throw new jRH(1001, "Message truncated.");
                                next = data.q(start + 5) & 255;
                                result += next << 35;
                                if (next < 128L) {
                                    readPos += 6;
                                    return result;
                                } else {
                                    result -= 4398046511104L;
                                    if (!(data.X() > start + 6)) throw new jRH(1001, "Message truncated.");
                                    next = data.q(start + 6) & 255;
                                    result += next << 42;
                                    if (next < 128L) {
                                        readPos += 7;
                                        return result;
                                    } else {
                                        result -= 562949953421312L;
                                        if (!(data.X() > start + 7)) throw new jRH(1001, "Message truncated.");
                                        next = data.q(start + 7) & 255;
                                        result += next << 49;
                                        if (next < 128L) {
                                            readPos += 8;
                                            return result;
                                        } else {
                                            result -= 72057594037927936L;
                                            if (!(data.X() > start + 8)) throw new jRH(1001, "Message truncated.");
                                            next = data.q(start + 8) & 255;
                                            result += next << 56;
                                            if (next < 128L) {
                                                readPos += 9;
                                                return result;
                                            } else {
                                                // The continuation bit of the ninth byte landed on
                                                // bit 63, which is long.MinValue, so subtracting it
                                                // removes it just as the earlier steps do.
                                                result -= long.MinValue;
                                                if (!(data.X() > start + 9)) throw new jRH(1001, "Message truncated.");
                                                next = data.q(start + 9) & 255;
                                                result += next << 63;
                                                // The tenth byte can only supply bit 63, so any
                                                // value above 1 is an overflow.
                                                if (next < 2L) {
                                                    readPos += 10;
                                                    return result;
                                                } else throw new jRH(1001, "Message varint length overflow.");
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Error 1003 is forwarded to the owner through nd.
        /// </summary>
        private void ReportCompressUnsupported() {
            nd(1003, "Compress data is not supported now.");
        }
        /// <summary>
        /// Parses the step at the front of path[0], up to the first '/', as [field][ '[' index ']'
        /// ][ '#' type [ '[' packedIndex ']' ] ], with spaces or tabs allowed between parts. Each
        /// result comes back through a one-element array, where -1 means that part was absent.
        /// Given numbers must be above zero. For example, "2[3]#v[1]" gives field 2, index 3,
        /// packed type 0 and packed index 1, while "[2]" gives field -1 and index 2. path[0] is
        /// left with the remainder after the step, which SetXPath requires to be empty or to start
        /// with '/'.
        /// </summary>
        private void ParseXPathStep(string[] path, int[] fieldOut, int[] indexOut, int[] packedTypeOut, int[] packedIndexOut) {
            int end = path[0].IndexOf("/", System.StringComparison.Ordinal);
            if (end < 0) end = path[0].Length;
            char[] chars = path[0].ToCharArray();
            int pos = 0;
            fieldOut[0] = -1;
            indexOut[0] = -1;
            packedTypeOut[0] = -1;
            packedIndexOut[0] = -1;
            while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t')) pos++;
            if (pos == end) throw new jRH(1002, "xpath invalid");
            // A leading digit run is the field number. Without one the field stays -1, so
            // SelectStep then matches any field.
            if (chars[pos] >= '0' && !(chars[pos] > '9')) {
                fieldOut[0] = 0;
                while (pos < end && chars[pos] >= '0' && !(chars[pos] > '9')) {
                    // Subtracting 48, the code of '0', turns a digit character into its value.
                    fieldOut[0] = fieldOut[0] * 10 + (chars[pos] - 48);
                    pos++;
                }
                if (!(fieldOut[0] > 0)) throw new jRH(1002, "xpath invalid");
                while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t')) pos++;
            }
            if (pos == end) {
                path[0] = jRj.Sy(path[0], end);
            } else {
                if (chars[pos] == '[') {
                    pos++;
                    while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t')) pos++;
                    if (pos == end || (chars[pos] < '0' || chars[pos] > '9')) throw new jRH(1002, "xpath invalid");
                    indexOut[0] = 0;
                    while (pos < end && chars[pos] >= '0' && !(chars[pos] > '9')) {
                        indexOut[0] = indexOut[0] * 10 + (chars[pos] - 48);
                        pos++;
                    }
                    if (!(indexOut[0] > 0)) throw new jRH(1002, "xpath invalid");
                    while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t')) pos++;
                    if (pos == end || !(chars[pos] == ']')) throw new jRH(1002, "xpath invalid");
                    pos++;
                    while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t')) pos++;
                }
                if (pos == end) {
                    path[0] = jRj.Sy(path[0], end);
                } else {
                    // Type names map to wire types: varint or v to 0, fixed32 or i to 5, fixed64
                    // or l to 1.
                    if (chars[pos] == '#') {
                        pos++;
                        string rest = jRj.Sy(path[0], pos);
                        if (o(rest, "varint", 6) == 0) {
                            packedTypeOut[0] = 0;
                            pos += 6;
                        } else if (o(rest, "fixed32", 7) == 0) {
                            packedTypeOut[0] = 5;
                            pos += 7;
                        } else if (o(rest, "fixed64", 7) == 0) {
                            packedTypeOut[0] = 1;
                            pos += 7;
                        } else if (o(rest, "v", 1) == 0) {
                            packedTypeOut[0] = 0;
                            pos++;
                        } else if (o(rest, "i", 1) == 0) {
                            packedTypeOut[0] = 5;
                            pos++;
                        } else if (o(rest, "l", 1) == 0) {
                            packedTypeOut[0] = 1;
                            pos++;
                        } else throw new jRH(1002, "xpath invalid");
                        while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t')) pos++;
                        if (pos == end) {
                            path[0] = jRj.Sy(path[0], end);
                            return;
                        }
                        if (!(chars[pos] == '[')) throw new jRH(1002, "xpath invalid");
                        pos++;
                        while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t')) pos++;
                        if (pos == end || (chars[pos] < '0' || chars[pos] > '9')) throw new jRH(1002, "xpath invalid");
                        packedIndexOut[0] = 0;
                        while (pos < end && chars[pos] >= '0' && !(chars[pos] > '9')) {
                            packedIndexOut[0] = packedIndexOut[0] * 10 + (chars[pos] - 48);
                            pos++;
                        }
                        if (!(packedIndexOut[0] > 0)) throw new jRH(1002, "xpath invalid");
                        while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t')) pos++;
                        if (pos == end || !(chars[pos] == ']')) throw new jRH(1002, "xpath invalid");
                        pos++;
                        while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t')) pos++;
                        if (pos == end) {
                            path[0] = jRj.Sy(path[0], end);
                            return;
                        }
                    }
                    // Any text left in the step before the next '/' is rejected.
                    if (!(pos == end)) throw new jRH(1002, "xpath invalid");
                }
            }
        }
        /// <summary>
        /// When a field or an index is given, rescans the current level from its start with Wk and
        /// skips over fields with TW until the index-th field matching the number (field -1 matches
        /// any, and the index defaults to 1). It stops in state 1 on that field's value. For
        /// example, "3[2]" skips the first field 3 and stops on the second. Reaching the level's
        /// end first is a path error.
        /// </summary>
        private void SelectStep(int field, int index, int packedType, int packedIndex) {
            int count;
            if (field > 0 || index > 0) {
                if (index < 0) index = 1;
                readPos = this.ReadStart();
                int found = 0;
                int matches = 0;
                while (true) {
                    found = Wk();
                    if (found == 0) throw new jRH(1002, "xpath invalid");
                    if (field == -1 || field == found) matches++;
                    if (matches == index) {
                        break;
                    }
                    TW();
                }
            }
            // A packed selection needs a length-delimited field. D opens the run, then packedIndex
            // - 1 values are read and discarded so the cursor rests on the chosen one.
            if (!(packedType < 0)) {
                if (!(wireType == 2)) throw new jRH(1002, "xpath invalid");
                count = D(packedType);
                if (packedIndex > packedCount) throw new jRH(1002, "xpath invalid");
                while (packedIndex > 1) {
                    if (packedType == 0) Wu();
                    if (packedType == 5) Wz();
                    if (packedType == 1) TO();
                    packedIndex--;
                }
                // The skipping reads decremented packedCount, so it is set back to the run's full
                // count, which CountXPath reports for an unindexed packed path.
                packedCount = count;
            }
        }
        /// <summary>
        /// Sets xpathCount for the current path. A path ending in ']' names one element and counts
        /// 1. A packed path without an index counts the run's values. Otherwise the current level
        /// is rescanned from its start to count the fields that share the selected field number.
        /// The rescan saves and restores cursor, field number, wire type and state, and an
        /// exception during it ends the count with whatever was counted so far. An empty path
        /// leaves the count at -1, which Wp reports as 0.
        /// </summary>
        private void CountXPath() {
            if (xpath.Length == 0) return;
            if (xpath.Contains("#")) {
                if (xpath.EndsWith("]", System.StringComparison.Ordinal)) {
                    xpathCount = 1;
                } else {
                    xpathCount = packedCount;
                }
            } else if (xpath.EndsWith("]", System.StringComparison.Ordinal)) {
                xpathCount = 1;
            } else {
                int savedField = fieldNumber;
                int savedWireType = wireType;
                int savedPos = readPos;
                int savedState = this.ReadState();
                readPos = this.ReadStart();
                this.SetReadState(0);
                int found = -1;
                int count = 0;
                try {
                    while (true) {
                        found = Wk();
                        if (found == savedField) count++;
                        if (found == 0) {
                            break;
                        }
                        TW();
                    }
                } catch (System.Exception) {
                }
                xpathCount = count;
                fieldNumber = savedField;
                wireType = savedWireType;
                readPos = savedPos;
                this.SetReadState(savedState);
            }
        }
        /// <summary>
        /// Moves the read position to the element named by path. All read state, including a copy
        /// of readStack, is saved first. On success without testOnly, the new path is kept and its
        /// count is marked stale. On failure, or when testOnly is set, everything is restored, so a
        /// test never moves the cursor. Errors are rethrown as code 1002.
        /// </summary>
        private bool SetXPath(string path, bool testOnly) {
            int[] fieldOut = new int[]{-1};
            int[] indexOut = new int[]{-1};
            int[] packedTypeOut = new int[]{-1};
            int[] packedIndexOut = new int[]{-1};
            int savedPos = readPos;
            int savedField = fieldNumber;
            int savedWireType = wireType;
            int savedPackedCount = packedCount;
            int savedCount = xpathCount;
            jRA savedStack = new jRA();
            savedStack.b(readStack);
            string savedXPath = xpath;
            string rest = path;
            rest = rest.Trim();
            // An absolute path clears the stack and restarts at a root level spanning the whole
            // buffer, so the depth becomes 1.
            if (rest.StartsWith("/", System.StringComparison.Ordinal)) {
                readPos = 0;
                readStack.Clear();
                rest = jRj.Sy(rest, 1);
                PushRead(0, messageData.X());
            } else {
                // State 2 means a previous packed selection left a run open. It is closed first so
                // relative steps start from the message that contains it.
                if (this.ReadState() == 2) {
                    PopRead();
                    readPos = this.ReadStart();
                    this.SetReadState(0);
                }
            }
            System.Exception error = null;
            try {
                try {
                    while (rest.Length > 0) {
                        rest = rest.Trim();
                        // "./" rescans the current level from its start.
                        if (rest.StartsWith("./", System.StringComparison.Ordinal)) {
                            readPos = this.ReadStart();
                            this.SetReadState(0);
                            rest = jRj.Sy(rest, 2);
                        } else if (rest.StartsWith("../", System.StringComparison.Ordinal)) {
                            if (!(this.ReadDepth() > 1)) throw new jRH(1002, "xpath invalid");
                            PopRead();
                            readPos = this.ReadStart();
                            this.SetReadState(0);
                            rest = jRj.Sy(rest, 3);
                        } else {
                            // One-element array so ParseXPathStep can hand back the remainder of
                            // the path.
                            string[] step = new string[]{rest};
                            ParseXPathStep(step, fieldOut, indexOut, packedTypeOut, packedIndexOut);
                            rest = step[0];
                            this.SelectStep(fieldOut[0], indexOut[0], packedTypeOut[0], packedIndexOut[0]);
                            if (rest.Length > 0 && !rest.StartsWith("/", System.StringComparison.Ordinal)) throw new jRH(1002, "xpath invalid");
                            if (rest.Length == 0) {
                                break;
                            }
                            rest = jRj.Sy(rest, 1);
                            // A packed value cannot be entered as a message, so a packed step must
                            // be the last one.
                            if (!(packedTypeOut[0] == -1)) throw new jRH(1002, "xpath invalid");
                            // SelectStep left state 1 on the chosen field, which WC needs in order
                            // to descend into it as a nested message.
                            WC();
                        }
                    }
                } catch (System.Exception ex) {
                    error = ex;
                }
            } finally {
                if (error == null && !testOnly) {
                    xpathCount = -1;
                    xpath = path;
                    xpath = xpath.Trim();
                } else {
                    readPos = savedPos;
                    fieldNumber = savedField;
                    wireType = savedWireType;
                    packedCount = savedPackedCount;
                    xpathCount = savedCount;
                    readStack.Clear();
                    readStack.b(savedStack);
                    xpath = savedXPath;
                }
            }
            if (error != null) throw new jRH(1002, jRH.H(error));
            return true;
        }
        /// <summary>
        /// Returns the contents of messageData as they are now; after Tb sends a top-level message
        /// this buffer has been cleared.
        /// </summary>
        public byte[] G() {
            return messageData.D();
        }
        /// <summary>
        /// Value of the last grpc-status header seen by Km, or empty after ResetRead.
        /// </summary>
        public string i() {
            return grpcStatus;
        }
        public string z() {
            return grpcMessage;
        }
        /// <summary>
        /// Seconds, sent as grpc-timeout by ExtraHeaders when above zero.
        /// </summary>
        public int Wb() {
            return timeout;
        }
        public void Y(int aa) {
            timeout = aa;
        }
        public string Wf() {
            return xpath;
        }
        /// <summary>
        /// A null path is rejected and a path matching the current one is ignored. Unlike
        /// Wk(string), errors from SetXPath reach the caller.
        /// </summary>
        public void R(string aa) {
            if ((object)aa == null) throw new jRH(1002, "XPath can not be NULL.");
            if (jRj.SA(xpath, aa)) return;
            this.SetXPath(aa, false);
        }
        /// <summary>
        /// Computes the count only when it is stale (-1) and never returns a negative value.
        /// </summary>
        public int Wp() {
            if (xpathCount < 0) this.CountXPath();
            return xpathCount < 0 ? 0 : xpathCount;
        }
        /// <summary>
        /// Starts reading a message. At depth 0 this opens the root level over the whole buffer
        /// from offset 0. In state 1, after Wk returned a length-delimited field, it reads the
        /// field's length and opens a child level ending at readPos + length, in state 0. Any other
        /// state is an error.
        /// </summary>
        public void WC() {
            if (this.ReadDepth() == 0) {
                readPos = 0;
                PushRead(0, messageData.X());
            } else if (this.ReadState() == 1) {
                long length = ReadLength();
                PushRead(0, (int)(readPos + length));
            } else {
                throw new jRH(1001, "BeginReadMessage");
            }
        }
        /// <summary>
        /// The level must be in state 0 and fully consumed, so readPos must equal its end.
        /// Afterwards the parent returns to state 0, ready for its next field number.
        /// </summary>
        public void Wq() {
            CheckReadState(0, "EndReadMessage");
            int end = this.ReadEnd();
            PopRead();
            if (!(readPos == end)) throw new jRH(1001, "EndReadMessage has left bytes.");
            if (this.ReadDepth() > 0) {
                this.SetReadState(0);
            }
        }
        /// <summary>
        /// Opens a packed run of wire type aa in state 2 and counts its values from the length. For
        /// varints (0) it counts bytes without the high bit, one per value, so bytes 96 01 05 hold
        /// 2 values. For fixed32 (5) and fixed64 (1) the length must be a multiple of 4 or 8. Any
        /// other aa gives a count of 0. If the count fails, packedCount becomes -1, and the level
        /// is still left in state 2.
        /// </summary>
        public int D(int aa) {
            long length = ReadLength();
            PushRead(2, (int)(readPos + length));
            packedCount = 0;
            try {
                try {
                    if (aa == 0) {
                        for (int i = 0; i < length; i++) {
                            if ((messageData.q(readPos + i) & 128) == 0) packedCount++;
                        }
                    } else if (aa == 5) {
                        if (length % 4L != 0L) {
                            throw new jRH(1001, "Parse packed value length failed.");
                        }
                        packedCount = (int)(length / 4L);
                    } else if (aa == 1) {
                        if (length % 8L != 0L) {
                            throw new jRH(1001, "Parse packed value length failed.");
                        }
                        packedCount = (int)(length / 8L);
                    }
                } catch (jRH ex) {
                    packedCount = -1;
                    throw ex;
                }
            } finally {
                this.SetReadState(2);
            }
            return packedCount;
        }
        /// <summary>
        /// The packed level can be closed only once all its bytes are consumed. The parent then
        /// returns to state 0.
        /// </summary>
        public void WA() {
            if (!(readPos == this.ReadEnd())) {
                throw new jRH(1001, "EndReadPacked has left bytes");
            }
            PopRead();
            if (this.ReadDepth() > 0) {
                this.SetReadState(0);
            }
        }
        /// <summary>
        /// Returns 0 at the end of the current level; otherwise reads the next tag, moves to state
        /// 1 and returns its field number. Requires state 0.
        /// </summary>
        public int Wk() {
            CheckReadState(0, "ReadFieldNumber");
            if (this.ReadDepth() > 0 && this.ReadEnd() == readPos) {
                return 0;
            } else {
                ReadTag();
                this.SetReadState(1);
                return fieldNumber;
            }
        }
        /// <summary>
        /// Like the other scalar readers, this works in two modes. In state 2 it takes the next
        /// packed value and stays in state 2. In state 1 it takes the field's value and returns to
        /// state 0. Any nonzero varint reads as true.
        /// </summary>
        public bool WY() {
            int state = this.ReadState();
            if (state == 2) {
                packedCount--;
            } else {
                CheckReadState(1, "ReadBool");
            }
            long value = ReadVarint();
            if (state == 1) this.SetReadState(0);
            return value != 0L;
        }
        /// <summary>
        /// Reads a length-delimited value in state 1. The result is taken from scratch, which later
        /// calls reuse.
        /// </summary>
        public byte[] WR() {
            CheckReadState(1, "ReadBytes");
            long length = ReadLength();
            this.scratch.t(messageData.Y(readPos, (int)(readPos + length)));
            readPos += (int)length;
            this.SetReadState(0);
            return this.scratch.D();
        }
        /// <summary>
        /// Takes 8 bytes and converts them with the host byte order. Reading more packed values
        /// than D counted raises "Packed value overflow". The text form comes from double.ToString,
        /// so it follows the current culture.
        /// </summary>
        public string WD() {
            int state = this.ReadState();
            if (state == 2) {
                packedCount--;
                if (packedCount < 0) throw new jRH(1001, "Packed value overflow.");
            } else {
                CheckReadState(1, "ReadDouble");
            }
            this.scratch.t(messageData.Y(readPos, readPos + 8));
            readPos += 8;
            double value = A(this.scratch.D());
            if (state == 1) this.SetReadState(0);
            return value.ToString() ?? "";
        }
        /// <summary>
        /// Same as WD for a 4-byte float.
        /// </summary>
        public string Ws() {
            int state = this.ReadState();
            if (state == 2) {
                packedCount--;
                if (packedCount < 0) throw new jRH(1001, "Packed value overflow.");
            } else {
                CheckReadState(1, "ReadFloat");
            }
            this.scratch.t(messageData.Y(readPos, readPos + 4));
            readPos += 4;
            float value = q(this.scratch.D());
            if (state == 1) this.SetReadState(0);
            return value.ToString() ?? "";
        }
        /// <summary>
        /// Reads a length-delimited value in state 1, using scratch.
        /// </summary>
        public string WX() {
            CheckReadState(1, "ReadString");
            long length = ReadLength();
            this.scratch.t(messageData.Y(readPos, (int)(readPos + length)));
            readPos += (int)length;
            this.SetReadState(0);
            return this.scratch.l();
        }
        /// <summary>
        /// The 64-bit varint is cut to its low 32 bits. For example, -1 written by i(int) as ten
        /// bytes reads back as -1.
        /// </summary>
        public int WE() {
            int state = this.ReadState();
            if (state == 2) {
                packedCount--;
                if (packedCount < 0) throw new jRH(1001, "Packed value overflow.");
            } else {
                CheckReadState(1, "ReadInt32");
            }
            long value = ReadVarint();
            if (state == 1) this.SetReadState(0);
            return (int)value;
        }
        public long Wu() {
            int state = this.ReadState();
            if (state == 2) {
                packedCount--;
                if (packedCount < 0) throw new jRH(1001, "Packed value overflow.");
            } else {
                CheckReadState(1, "ReadInt64");
            }
            long value = ReadVarint();
            if (state == 1) this.SetReadState(0);
            return value;
        }
        /// <summary>
        /// Zigzag decoding: raw 3 gives (3 &gt;&gt; 1) ^ -1 = -2, and raw 4 gives 2.
        /// </summary>
        public int WG() {
            int state = this.ReadState();
            if (state == 2) {
                packedCount--;
                if (packedCount < 0) throw new jRH(1001, "Packed value overflow.");
            } else {
                CheckReadState(1, "ReadSint32");
            }
            long raw = ReadVarint();
            int value = (int)(raw >> 1 ^ -(raw & 1L));
            if (state == 1) this.SetReadState(0);
            return value;
        }
        /// <summary>
        /// 64-bit form of the zigzag decoding in WG.
        /// </summary>
        public long Wi() {
            int state = this.ReadState();
            if (state == 2) {
                packedCount--;
                if (packedCount < 0) throw new jRH(1001, "Packed value overflow.");
            } else {
                CheckReadState(1, "ReadSint64");
            }
            long raw = ReadVarint();
            long value = raw >> 1 ^ -(raw & 1L);
            if (state == 1) this.SetReadState(0);
            return value;
        }
        /// <summary>
        /// Assembles 4 little-endian bytes, lowest byte first.
        /// </summary>
        public int Wz() {
            int state = this.ReadState();
            if (state == 2) {
                packedCount--;
                if (packedCount < 0) throw new jRH(1001, "Packed value overflow.");
            } else {
                CheckReadState(1, "ReadFixed32");
            }
            int value = (messageData.q(readPos + 3) & 255) << 24 | (messageData.q(readPos + 2) & 255) << 16 | (messageData.q(readPos + 1) & 255) << 8 | messageData.q(readPos) & 255;
            readPos += 4;
            if (state == 1) this.SetReadState(0);
            return value;
        }
        /// <summary>
        /// Assembles 8 little-endian bytes, lowest byte first.
        /// </summary>
        public long TO() {
            int state = this.ReadState();
            if (state == 2) {
                packedCount--;
                if (packedCount < 0) throw new jRH(1001, "Packed value overflow.");
            } else {
                CheckReadState(1, "ReadFixed64");
            }
            long value = (long)(messageData.q(readPos + 7) & 255) << 56 | (long)(messageData.q(readPos + 6) & 255) << 48 | (long)(messageData.q(readPos + 5) & 255) << 40 | (long)(messageData.q(readPos + 4) & 255) << 32 | (long)(messageData.q(readPos + 3) & 255) << 24 | (long)(messageData.q(readPos + 2) & 255) << 16 | (long)(messageData.q(readPos + 1) & 255) << 8 | messageData.q(readPos) & 255;
            readPos += 8;
            if (state == 1) this.SetReadState(0);
            return value;
        }
        /// <summary>
        /// Skips the value of the field whose tag Wk just read. Requires state 1 and returns the
        /// level to state 0. A varint is skipped up to the first byte without the high bit, fixed
        /// types by 8 or 4 bytes, and length-delimited data by its length. Any other wire type is
        /// an error.
        /// </summary>
        public void TW() {
            CheckReadState(1, "Skip");
            long length = 0L;
            switch (wireType) {
            case 0:
                while ((messageData.q(readPos) & 128) > 0) readPos++;
                readPos++;
                break;
            case 1:
                readPos += 8;
                break;
            case 2:
                length = ReadLength();
                readPos += (int)length;
                break;
            case 5:
                readPos += 4;
                break;
            default:
                throw new jRH(1001, "Unknown wire type '" + wireType.ToString() + "'.");
            }
            this.SetReadState(0);
        }
        /// <summary>
        /// Starts writing a message. At depth 0 it opens the top-level message. In state 1 it
        /// writes the tag with wire type 2 and opens a child level starting right after that tag,
        /// so the length later lands between tag and body.
        /// </summary>
        public void TT() {
            if (this.WriteDepth() == 0) {
                this.PushWrite(0);
            } else if (this.WriteState() == 1) {
                this.WriteTag(messageData, 2);
                this.PushWrite(0);
            } else {
                throw new jRH(1000, "BeginWriteMessage");
            }
        }
        /// <summary>
        /// Ends the current message level, which must be in state 0.
        /// </summary>
        public void Tb() {
            CheckWriteState(0, "EndWriteMessage");
            int start = this.WriteStart();
            this.PopWrite();
            // For a top-level message, scratch receives the gRPC prefix and then the body: for a
            // 7-byte uncompressed body that is 00 00 00 00 07 followed by the 7 bytes. The frame
            // is handed to s and messageData is cleared for the next message.
            if (this.WriteDepth() == 0) {
                if (compressData) this.ReportCompressUnsupported();
                this.scratch.v();
                this.scratch.o((byte)(compressData ? 1 : 0));
                int length = messageData.X();
                this.scratch.o((byte)(length >> 24 & 255));
                this.scratch.o((byte)(length >> 16 & 255));
                this.scratch.o((byte)(length >> 8 & 255));
                this.scratch.o((byte)(length & 255));
                this.scratch.i(messageData);
                s(this.scratch.q(), 0, this.scratch.X());
                messageData.v();
            } else {
                // PopWrite already removed the child, so the state set here belongs to the parent,
                // which can then take its next field number.
                InsertLength(start, messageData.X() - start);
                this.SetWriteState(0);
            }
        }
        /// <summary>
        /// Only valid in state 1. It writes a wire type 2 tag and opens a level in state 2, where
        /// the scalar writers emit bare values without tags.
        /// </summary>
        public void Tf() {
            if (this.WriteState() == 1) {
                this.WriteTag(messageData, 2);
                this.PushWrite(2);
            } else {
                throw new jRH(1000, "BeginPackedMessage");
            }
        }
        /// <summary>
        /// Inserts the run's byte length in front of its values and returns the parent to state 0.
        /// </summary>
        public void Tp() {
            CheckWriteState(2, "EndPackedMessage");
            int start = this.WriteStart();
            this.PopWrite();
            InsertLength(start, messageData.X() - start);
            this.SetWriteState(0);
        }
        /// <summary>
        /// The field number is stored for WriteTag and is not range-checked here.
        /// </summary>
        public void s(int aa) {
            CheckWriteState(0, "WriteFieldNumber");
            fieldNumber = aa;
            this.SetWriteState(1);
        }
        /// <summary>
        /// Like every scalar writer here, it has two modes. In state 2 it appends a bare value
        /// inside a packed run. Otherwise it needs state 1, writes the tag and value, and returns
        /// to state 0.
        /// </summary>
        public void X(bool aa) {
            int value = aa ? 1 : 0;
            if (this.WriteState() == 2) {
                this.WriteVarint(messageData, (long)value);
            } else {
                CheckWriteState(1, "WriteBool");
                this.WriteTag(messageData, 0);
                this.WriteVarint(messageData, (long)value);
                this.SetWriteState(0);
            }
        }
        /// <summary>
        /// Bytes have no packed form, so state 1 is required. The output is the tag, the varint
        /// length and the raw bytes.
        /// </summary>
        public void E(byte[] aa) {
            CheckWriteState(1, "WriteBytes");
            this.WriteTag(messageData, 2);
            this.WriteVarint(messageData, (long)aa.Length);
            messageData.v(aa);
            this.SetWriteState(0);
        }
        /// <summary>
        /// The value arrives as text and is parsed by WriteDoubleValue. It uses wire type 1 when
        /// not packed.
        /// </summary>
        public void u(string aa) {
            if (this.WriteState() == 2) {
                this.WriteDoubleValue(messageData, aa);
            } else {
                CheckWriteState(1, "WriteDouble");
                this.WriteTag(messageData, 1);
                this.WriteDoubleValue(messageData, aa);
                this.SetWriteState(0);
            }
        }
        /// <summary>
        /// The value arrives as text and is parsed by WriteFloatValue. It uses wire type 5 when not
        /// packed.
        /// </summary>
        public void G(string aa) {
            if (this.WriteState() == 2) {
                WriteFloatValue(messageData, aa);
            } else {
                CheckWriteState(1, "WriteFloat");
                this.WriteTag(messageData, 5);
                WriteFloatValue(messageData, aa);
                this.SetWriteState(0);
            }
        }
        /// <summary>
        /// The int is sign-extended to long, so a negative value is written as a 10-byte varint.
        /// </summary>
        public void i(int aa) {
            if (this.WriteState() == 2) {
                this.WriteVarint(messageData, (long)aa);
            } else {
                CheckWriteState(1, "WriteInt32");
                this.WriteTag(messageData, 0);
                this.WriteVarint(messageData, (long)aa);
                this.SetWriteState(0);
            }
        }
        public void z(long aa) {
            if (this.WriteState() == 2) {
                this.WriteVarint(messageData, aa);
            } else {
                CheckWriteState(1, "WriteInt64");
                this.WriteTag(messageData, 0);
                this.WriteVarint(messageData, aa);
                this.SetWriteState(0);
            }
        }
        /// <summary>
        /// Zigzag encoding maps small magnitudes to small codes: 1 becomes 2, -1 becomes 1, and -2
        /// becomes 3.
        /// </summary>
        public void Wb(int aa) {
            if (this.WriteState() == 2) {
                int value = aa;
                this.WriteVarint(messageData, (long)(value >> 31 ^ value << 1));
            } else {
                CheckWriteState(1, "WriteSint32");
                this.WriteTag(messageData, 0);
                int value = aa;
                this.WriteVarint(messageData, (long)(value >> 31 ^ value << 1));
                this.SetWriteState(0);
            }
        }
        /// <summary>
        /// 64-bit form of the zigzag encoding in Wb(int).
        /// </summary>
        public void Wf(long aa) {
            if (this.WriteState() == 2) {
                long value = aa;
                this.WriteVarint(messageData, value >> 63 ^ value << 1);
            } else {
                CheckWriteState(1, "WriteSint64");
                this.WriteTag(messageData, 0);
                long value = aa;
                this.WriteVarint(messageData, value >> 63 ^ value << 1);
                this.SetWriteState(0);
            }
        }
        /// <summary>
        /// Little-endian, lowest byte first: 0x01020304 is written as 04 03 02 01.
        /// </summary>
        public void Wp(int aa) {
            if (this.WriteState() == 2) {
                int value = aa;
                messageData.o((byte)(value & 255));
                messageData.o((byte)(value >> 8 & 255));
                messageData.o((byte)(value >> 16 & 255));
                messageData.o((byte)(value >> 24 & 255));
            } else {
                CheckWriteState(1, "WriteFixed32");
                this.WriteTag(messageData, 5);
                int value = aa;
                messageData.o((byte)(value & 255));
                messageData.o((byte)(value >> 8 & 255));
                messageData.o((byte)(value >> 16 & 255));
                messageData.o((byte)(value >> 24 & 255));
                this.SetWriteState(0);
            }
        }
        /// <summary>
        /// Little-endian over 8 bytes, lowest byte first.
        /// </summary>
        public void WC(long aa) {
            if (this.WriteState() == 2) {
                long value = aa;
                messageData.o((byte)(value & 255L));
                messageData.o((byte)(value >> 8 & 255L));
                messageData.o((byte)(value >> 16 & 255L));
                messageData.o((byte)(value >> 24 & 255L));
                messageData.o((byte)(value >> 32 & 255L));
                messageData.o((byte)(value >> 40 & 255L));
                messageData.o((byte)(value >> 48 & 255L));
                messageData.o((byte)(value >> 56 & 255L));
            } else {
                CheckWriteState(1, "WriteFixed64");
                this.WriteTag(messageData, 1);
                long value = aa;
                messageData.o((byte)(value & 255L));
                messageData.o((byte)(value >> 8 & 255L));
                messageData.o((byte)(value >> 16 & 255L));
                messageData.o((byte)(value >> 24 & 255L));
                messageData.o((byte)(value >> 32 & 255L));
                messageData.o((byte)(value >> 40 & 255L));
                messageData.o((byte)(value >> 48 & 255L));
                messageData.o((byte)(value >> 56 & 255L));
                this.SetWriteState(0);
            }
        }
        /// <summary>
        /// Strings have no packed form, so state 1 is required. The length prefix comes from
        /// this.f(aa) and the content is appended after it.
        /// </summary>
        public void Wq(string aa) {
            CheckWriteState(1, "WriteString");
            this.WriteTag(messageData, 2);
            this.WriteVarint(messageData, (long)this.f(aa));
            messageData.G(aa);
            this.SetWriteState(0);
        }
        /// <summary>
        /// Checks whether a path resolves without moving the read position; any error yields false.
        /// </summary>
        public bool WA(string aa) {
            try {
                return this.SetXPath(aa, true);
            } catch (System.Exception) {
                return false;
            }
        }
        /// <summary>
        /// Like R but reports failure as false. SetXPath has already restored the previous position
        /// when that happens.
        /// </summary>
        public bool Wk(string aa) {
            try {
                return this.SetXPath(aa, false);
            } catch (System.Exception) {
                return false;
            }
        }
        /// <summary>
        /// grpc-status and grpc-message values are kept for i() and z(), and every header is still
        /// passed to the base class.
        /// </summary>
        public override void Km(string name, string value) {
            if (jRj.SA(name, "grpc-status")) {
                grpcStatus = value;
            } else if (jRj.SA(name, "grpc-message")) {
                grpcMessage = value;
            }
            base.Km(name, value);
        }
        /// <summary>
        /// With a status line, the extra headers go right after its first CRLF. If no CRLF is found
        /// past position 0, the headers are returned unchanged. Without a status line, they are
        /// prepended.
        /// </summary>
        public override string KL(string request, bool hasStatusLine) {
            string headers = base.KL(request, hasStatusLine);
            if (hasStatusLine) {
                int lineEnd = headers.IndexOf("\r\n", System.StringComparison.Ordinal);
                if (lineEnd > 0) {
                    headers = jRj.FS(headers, 0, lineEnd + 2) + ExtraHeaders() + jRj.Sy(headers, lineEnd + 2);
                }
            } else {
                headers = ExtraHeaders() + headers;
            }
            return headers;
        }
        /// <summary>
        /// Log events are forwarded to the owner, if any.
        /// </summary>
        public override void Ir(int level, string message, string logType) {
            if (this.owner != null) {
                this.owner.FireLog(level, message, logType);
            }
        }
        /// <summary>
        /// The extra argument is not forwarded.
        /// </summary>
        public override void xg(string connectionEvent, int statusCode, string description, string extra) {
            if (this.owner != null) {
                this.owner.FireConnectionStatus(connectionEvent, statusCode, description);
            }
        }
        /// <summary>
        /// Used for error 1003 and any other base-class errors, reaching the owner as FireError.
        /// </summary>
        public override void nd(int code, string description) {
            if (this.owner != null) {
                this.owner.FireError(code, description);
            }
        }
        /// <summary>
        /// Takes one received gRPC frame: a flag byte, a 4-byte big-endian length, then the body.
        /// The frame is handled only when at least 5 bytes are present and the full body has
        /// arrived. Otherwise the data is left untouched.
        /// </summary>
        public override void xS(int id, long position, int count, byte[] buffer) {
            base.xS(id, position, count, buffer);
            if (ts().Length >= 5) {
                bool compressed = ts()[0] != 0;
                // The length is big-endian. A first length byte of 0x80 or more makes it negative,
                // and such a frame is not handled.
                int length = (ts()[1] & 255) << 24 | (ts()[2] & 255) << 16 | (ts()[3] & 255) << 8 | ts()[4] & 255;
                if (length >= 0 && !(ts().Length - 5 < length)) {
                    // The body is loaded even when the compressed flag is set. Bytes after this
                    // frame are passed to cT, and at most one frame is taken per call.
                    messageData.u(ts(), 5, length);
                    this.cT(jRj.IZ(ts(), 5 + length, base.G() - 5 - length));
                    if (compressed) {
                        nd(1003, "Compressed message is not supported now.");
                    }
                    // Reading restarts at offset 0 of the new body, with any previous path
                    // cleared.
                    ResetRead();
                    if (this.owner != null) {
                        this.owner.FireMessageIn(compressed, length);
                    }
                }
            }
        }
        /// <summary>
        /// For example, a timeout of 30 gives "grpc-timeout: 30S\r\nte: trailers\r\n". The te
        /// header is added in every case.
        /// </summary>
        private string ExtraHeaders() {
            string headers = "";
            if (timeout > 0) {
                headers = headers + "grpc-timeout: " + Wb().ToString() + "S\r\n";
            }
            headers += "te: trailers\r\n";
            return headers;
        }
    }
}
