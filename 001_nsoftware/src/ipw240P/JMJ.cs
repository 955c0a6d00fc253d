/*
 * Builds and parses Protocol Buffers messages for gRPC calls. The Write methods append tagged
 * fields to one shared buffer, messageData, and the Read methods walk that same buffer with a
 * cursor, position. Each side keeps a stack of frames for nested messages and packed runs, and
 * each frame holds a small state number that enforces the call order: a field number, then its
 * value, or Begin/End pairs around nested content. Closing the outer write frame wraps the bytes
 * in the five-byte gRPC frame header, while JC unwraps incoming frames into messageData and resets
 * the reader. A slash-separated path syntax moves the reader to a field by number, occurrence and
 * packed element.
 */
namespace ipw240p {
   using System;
   using System.Collections;
   using System.Text;
   using System.Xml;
   
   /// <summary>
   /// fieldNumber is used both by the writer (D, WriteTag) and by the reader (ReadTag,
   /// CountMatches), so a write call between reads changes the field number CountMatches later
   /// compares against.
   /// </summary>
   sealed class JMJ : JMx {
      /// <summary>
      /// Set through the CompressData setting; when true, uZ writes 1 as the first frame byte and
      /// calls CompressMessage.
      /// </summary>
      private bool compressData = false;
      /// <summary>
      /// Holds the message being built by the Write methods and, after JC, the received message
      /// that the Read methods parse.
      /// </summary>
      private dqC messageData = new dqC();
      /// <summary>
      /// Reused temporary buffer for varint length prefixes, the gRPC frame header and values
      /// copied out by the Read methods.
      /// </summary>
      private dqC scratch = new dqC();
      /// <summary>
      /// Seconds sent in the grpc-timeout header; zero leaves that header out.
      /// </summary>
      private int timeout = 0;
      /// <summary>
      /// Set by JC when a message arrives, so that the next top-level uK clears messageData instead
      /// of appending to the received bytes.
      /// </summary>
      private bool messageReceived = false;
      /// <summary>
      /// Holds two entries per open write frame: the frame state (0 waiting for a field number, 1
      /// field number set, 2 inside a packed run), then the value of messageData.t() at push time.
      /// </summary>
      private dqi writeStack = new dqi();
      /// <summary>
      /// Holds three entries per open read frame: the position where the frame's content starts,
      /// its state (0 expecting a tag, 1 tag read with the value pending, 2 inside a packed run),
      /// and the frame's end offset.
      /// </summary>
      private dqi readStack = new dqi();
      /// <summary>
      /// Receives the log, status, error and message events; it stays null when the parent is not a
      /// Jws, and those events are then dropped.
      /// </summary>
      private Jws owner = null;
      public JMJ
      (object parent,object context)
      : base(parent,context) {
         if (parent is Jws) {
            owner = (Jws)parent;
         }
         // KW runs before the calls that follow, so its reset cannot undo the values they set.
         KW();
         ov("2.0");
         AB("application/grpc+proto");
         this.oh("grpc-net/24.0");
         AR(true);
      }
      /// <summary>
      /// Clears the write stack, both buffers, the timeout, the received flag and, through
      /// ResetParser, the whole reader, after base.KW has run.
      /// </summary>
      protected internal override void KW() {
         base.KW();
         KJ(60);
         compressData = false;
         writeStack.Clear();
         messageData.l();
         scratch.l();
         this.timeout = 0;
         messageReceived = false;
         ResetParser();
      }
      public override void YL() {
         KW();
         base.YL();
      }
      /// <summary>
      /// Handles CompressData, MessageDataHex, ContentType and UserAgent, and passes every other
      /// setting to the base class. In each branch a true setting.l() returns the current value;
      /// otherwise the setting's value is applied and an empty string is returned.
      /// </summary>
      protected internal override string KX(doT setting) {
         if (setting.GN("CompressData")) {
            if (setting.l()) {
               return compressData.ToString();
            }
            compressData = setting.c();
         }
         else if (setting.GN("MessageDataHex")) {
            dor hex = new dor();
            if (setting.l()) {
               hex.mo(messageData.s(),0,messageData.t());
               return hex.dX();
            }
            messageData.l();
            messageData.w(dqp.D(8,dqp.Cy(setting.v())));
            // The reader must restart after the bytes are replaced; otherwise position and the
            // read stack would still point into the old data.
            ResetParser();
         }
         else if (setting.GN("ContentType")) {
            if (setting.l()) {
               return Pi();
            }
            AB(setting.v());
         }
         else if (setting.GN("UserAgent")) {
            if (setting.l()) {
               return bP();
            }
            this.oh(setting.v());
         }
         else {
            return base.KX(setting);
         }
         return "";
      }
      // Write Message Stack.
      private int WriteState() {
         return (int)writeStack[writeStack.Count-2];
      }
      private int WriteStart() {
         return (int)dqf.k(writeStack);
      }
      private void SetWriteState(int state) {
         writeStack.y(state,writeStack.Count-2);
      }
      private void PushWrite(int state) {
         writeStack.Add(state);
         writeStack.Add(messageData.t());
      }
      private void PopWrite() {
         writeStack.RemoveAt(writeStack.Count-1);
         writeStack.RemoveAt(writeStack.Count-1);
      }
      /// <summary>
      /// Zero means no outer message is open, which uK and uZ use to tell the outer frame from
      /// nested ones.
      /// </summary>
      private int WriteDepth() {
         return writeStack.Count/2;
      }
      
      // Read Message Stack
      private int ReadState() {
         return (int)readStack[readStack.Count-2];
      }
      private int ReadEnd() {
         return (int)dqf.k(readStack);
      }
      /// <summary>
      /// For a nested message this is the first content byte past the length prefix; "./", SeekStep
      /// and CountMatches rewind to it.
      /// </summary>
      private int ReadStart() {
         return (int)readStack[readStack.Count-3];
      }
      private void SetReadState(int state) {
         readStack.y(state,readStack.Count-2);
      }
      /// <summary>
      /// Records the current position as the frame start, so callers push only after ReadLength has
      /// consumed any length prefix.
      /// </summary>
      private void PushRead(int state,int end) {
         readStack.Add(position);
         readStack.Add(state);
         readStack.Add(end);
      }
      private void PopRead() {
         readStack.RemoveAt(readStack.Count-1);
         readStack.RemoveAt(readStack.Count-1);
         readStack.RemoveAt(readStack.Count-1);
      }
      private int ReadDepth() {
         return readStack.Count/3;
      }
      /// <summary>
      /// Puts the reader back at offset 0 with no open frames and a pending recount (xpathCount
      /// -1), and clears the stored grpc-status and grpc-message values.
      /// </summary>
      private void ResetParser() {
         fieldNumber = 0;
         this.wireType = 0;
         position = 0;
         packedCount = 0;
         xpathCount = -1;
         xpath = "";
         readStack.Clear();
         grpcStatus = "";
         grpcMessage = "";
      }
      /// <summary>
      /// Writer order errors use code 1000 and reader order errors use code 1001, with the
      /// operation name as the message.
      /// </summary>
      private void CheckWriteState(int state,string operation) {
         if (this.WriteState() != state)
            throw new dqJ(1000,operation);
      }
      private void CheckReadState(int state,string operation) {
         if (this.ReadState() != state)
            throw new dqJ(1001,operation);
      }
      /// <summary>
      /// Field 2 with wire type 2 gives (2 &lt;&lt; 3) | 2 = 18, which is written as the single
      /// byte 0x12.
      /// </summary>
      private void WriteTag(dqC buffer,int type) {
         WriteVarint(buffer,(long)(fieldNumber << 3 | type));
      }
      private static byte[] FloatToBytes(float value) {
         return BitConverter.GetBytes(value);
      }
      public static float U(byte[] data) {
         return BitConverter.ToSingle(data,0);
      }
      public static double j(byte[] data) {
         return BitConverter.ToDouble(data,0);
      }
      private static byte[] DoubleToBytes(double value) {
         return BitConverter.GetBytes(value);
      }
      /// <summary>
      /// float.Parse follows the current culture, so the decimal separator in text must match it;
      /// any parse failure becomes error 1000 that quotes the text.
      /// </summary>
      private void WriteFloatValue(dqC buffer,string text) {
         float value = 0f;
         try {
            value = float.Parse(text);
         }
         catch (Exception) {
            throw new dqJ(1000,"Failed to Write float value '" + text + "'.");
         }
         buffer.w(FloatToBytes(value));
      }
      private void WriteDoubleValue(dqC buffer,string text) {
         double value = 0d;
         try {
            value = double.Parse(text);
         }
         catch (Exception) {
            throw new dqJ(1000,"Failed to Write double value '" + text + "'.");
         }
         buffer.w(DoubleToBytes(value));
      }
      // Writes the value as a varint; negative values take ten bytes.
      private void WriteVarint(dqC buffer,long value) {
         ulong rest = (ulong)value;
         // The unsigned copy makes >>= shift in zeros, so the loop ends for negative input too.
         // For example, 300 becomes 0xAC (low seven bits 0x2C plus the continuation bit) followed
         // by 0x02.
         while (rest >= 0x80) {
            buffer.g((byte)((rest & 0x7F) | 0x80));
            rest >>= 7;
         }
         buffer.g((byte)rest);
      }
   
      // Protobuf Message Parser variants and methods.
      private int fieldNumber = 0;
      /// <summary>
      /// Low three bits of the last tag read; ul and SeekStep branch on it.
      /// </summary>
      private int wireType = 0;
      /// <summary>
      /// Offset in messageData of the next byte to read.
      /// </summary>
      private int position = 0;
      /// <summary>
      /// Values left unread in the open packed run. O sets it, packed reads decrement it, and -1
      /// marks a failed count.
      /// </summary>
      private int packedCount = 0; // packed col.
      /// <summary>
      /// Cached match count for xpath; -1 means it has not been counted yet, and uC fills it on
      /// demand.
      /// </summary>
      private int xpathCount = -1;
      /// <summary>
      /// The trimmed path of the last successful non-test Seek.
      /// </summary>
      private string xpath = "";
      /// <summary>
      /// Captured in WC from the response headers and cleared by ResetParser.
      /// </summary>
      private string grpcStatus = "";
      private string grpcMessage = "";
      public byte[] uR() {
         return messageData.s();
      }
      public string uw() {
         return grpcStatus;
      }
      public string uS() {
         return grpcMessage;
      }
      public int uX() {
         return this.timeout;
      }
      /// <summary>
      /// The value is emitted by ExtraHeaders in seconds on later requests.
      /// </summary>
      public void A(int seconds) {
         this.timeout = seconds;
      }
      public string ud() {
         return xpath;
      }
      /// <summary>
      /// A path equal to the current one by dqp.qi returns early, so the reader keeps its position
      /// instead of seeking again.
      /// </summary>
      public void t(string path) {
         if (path == null) 
            throw new dqJ(1002,"XPath can not be NULL.");
         if (dqp.qi(xpath,path)) 
            return;
         this.Seek(path,false);
      }
      /// <summary>
      /// Counts on the first call after a successful Seek and caches the result; with an empty
      /// xpath nothing is counted and 0 is reported.
      /// </summary>
      public int uC() {
         if (xpathCount < 0) 
            this.CountMatches();
         return xpathCount < 0 ? 0 : xpathCount;
      }
      /// <summary>
      /// At depth 0 the new frame covers messageData from offset 0. Inside a frame it requires a
      /// tag already read (state 1) and reads that field's length prefix, so the new frame spans
      /// exactly the nested bytes.
      /// </summary>
      public void ua() {
         if (this.ReadDepth() == 0) {
            position = 0;
            this.PushRead(0,messageData.t());
         }
         else if (this.ReadState() == 1) {
            // ReadLength has already advanced past the prefix, so PushRead records the first
            // content byte as the frame start.
            long length = ReadLength();
            this.PushRead(0,(int)(position+length));
         }
         else {
            throw new dqJ(1001,"BeginReadMessage");
         }
      }
      /// <summary>
      /// Closes the top frame only when every byte in it was consumed, then returns the parent to
      /// state 0, because the nested message was the value of its pending field.
      /// </summary>
      public void uV() {
         CheckReadState(0,"EndReadMessage");
         int end = this.ReadEnd();
         PopRead();
         if (position != end)
            throw new dqJ(1001,"EndReadMessage has left bytes.");
         if (this.ReadDepth() > 0) {
            SetReadState(0);
         }
      }
      /// <summary>
      /// Opens a frame over a packed run and returns how many values it holds, given the element
      /// wire type (0 varint, 5 fixed32, 1 fixed64); the parent frame stays in state 1 until uH.
      /// </summary>
      public int O(int packedType) {
         long length = ReadLength();
         this.PushRead(2,(int)(position+length));
         packedCount = 0;
         // Any packedType other than 0, 5 or 1 leaves the count at 0.
         try {
            // Count the packed values
            if (packedType == 0) {
               // Each varint ends with exactly one byte whose top bit is clear, so counting those
               // bytes counts the values; bytes 96 01 05 give 2.
               for (int i = 0; i < length; i++) {
                  if ((messageData.pl(position+i)&0x80) == 0)
                     packedCount ++;
               }
            }
            else if (packedType == 5) {
               // Fixed-width runs must divide evenly: 12 bytes of fixed32 give 3 values, while 10
               // bytes throw.
               if (length%4 != 0) {
                  throw new dqJ(1001,"Parse packed value length failed.");
               }
               packedCount = (int)(length/4);
            }
            else if (packedType == 1) {
               if (length%8 != 0) {
                  throw new dqJ(1001,"Parse packed value length failed.");
               }
               packedCount = (int)(length/8);
            }
         }
         catch (dqJ e) {
            // The frame stays pushed in state 2 even on failure, because the finally block still
            // runs.
            packedCount = -1;
            throw e;
         }
         finally {
            SetReadState(2);
         }
         return packedCount;
      }
      /// <summary>
      /// Succeeds only when position sits exactly at the run's end, then returns the field's frame
      /// to state 0.
      /// </summary>
      public void uH() {
         if (position != this.ReadEnd()) {
            throw new dqJ(1001,"EndReadPacked has left bytes" );
         }
         PopRead();
         if (this.ReadDepth() > 0) {
            SetReadState(0);
         }
      }
      /// <summary>
      /// Returns 0 at the end of the current frame, which SeekStep and CountMatches treat as the
      /// end of fields. Otherwise it reads the tag and moves the frame to state 1.
      /// </summary>
      public int ut() {
         CheckReadState(0,"ReadFieldNumber");
         if (this.ReadDepth() > 0 && this.ReadEnd() == position) {
            return 0;
         }
         ReadTag();
         SetReadState(1);
         
         return fieldNumber;
      }
      /// <summary>
      /// The numeric reads share one pattern: in a packed run (state 2) the frame stays in state 2
      /// for the next element, while a pending field (state 1) returns to state 0 after its value
      /// is read.
      /// </summary>
      public bool uj() {
         int state = this.ReadState();
         if (state == 2) {
            packedCount --;
         }
         else {
            CheckReadState(1,"ReadBool");
         }
         long value = ReadVarint();
         if (state == 1)
            SetReadState(0);
         return (value != 0);
      }
      /// <summary>
      /// The length prefix is checked against the frame end by ReadLength, then that many bytes are
      /// copied through scratch and position steps past them.
      /// </summary>
      public byte[] uG() {
         CheckReadState(1,"ReadBytes");
         long length = ReadLength();
         scratch.l(messageData.v(position,(int)(position+length)));
         position += (int)length;
         SetReadState(0);
         return scratch.s();
      }
      /// <summary>
      /// Decodes eight bytes at position with BitConverter and returns the number as text formatted
      /// by the current culture.
      /// </summary>
      public string ub() {
         int state = this.ReadState();
         if (state == 2) {
            packedCount --;
            // Going below zero means more values were read than O counted in the run.
            if (packedCount < 0) 
               throw new dqJ(1001,"Packed value overflow.");
         }
         else {
            CheckReadState(1,"ReadDouble");
         }
         scratch.l(messageData.v(position,position+8));
         position += 8;
         double value = j(scratch.s());
         if (state == 1)
            SetReadState(0);
         return value.ToString();
      }
      /// <summary>
      /// Same as ub, but it decodes four bytes as a float.
      /// </summary>
      public string uM() {
         int state = this.ReadState();
         if (state == 2) {
            packedCount --;
            if (packedCount < 0) 
               throw new dqJ(1001,"Packed value overflow.");
         }
         else {
            CheckReadState(1,"ReadFloat");
         }
         scratch.l(messageData.v(position,position+4));
         position += 4;
         float value = U(scratch.s());
         if (state == 1)
            SetReadState(0);
         return value.ToString();
      }
      /// <summary>
      /// Works like uG but returns scratch.Q() of the bytes; strings are never packed, so only
      /// state 1 is accepted.
      /// </summary>
      public string uN() {
         CheckReadState(1,"ReadString");
         long length = ReadLength();
         scratch.l(messageData.v(position,(int)(position+length)));
         position += (int)length;
         SetReadState(0);
         return scratch.Q();
      }
      /// <summary>
      /// Only the low 32 bits of the decoded varint are kept, so a negative int32 written in ten
      /// bytes comes back as the same value, for example -1.
      /// </summary>
      public int uy() {
         int state = this.ReadState();
         if (state == 2) {
            packedCount --;
            if (packedCount < 0) 
               throw new dqJ(1001,"Packed value overflow.");
         }
         else {
            CheckReadState(1,"ReadInt32");
         }
         long value = ReadVarint();
         if (state == 1)
            SetReadState(0);
         return (int)value;
      }
      public long uQ() {
         int state = this.ReadState();
         if (state == 2) {
            packedCount --;
            if (packedCount < 0) 
               throw new dqJ(1001,"Packed value overflow.");
         }
         else {
            CheckReadState(1,"ReadInt64");
         }
         long value = ReadVarint();
         if (state == 1)
            SetReadState(0);
         return value;
      }
      public int uf() {
         int state = this.ReadState();
         if (state == 2) {
            packedCount --;
            if (packedCount < 0) 
               throw new dqJ(1001,"Packed value overflow.");
         }
         else {
            CheckReadState(1,"ReadSint32");
         }
         long value = ReadVarint();
         // ZigZag decoding: 1 becomes 0 ^ -1 = -1, 3 becomes 1 ^ -1 = -2, and 4 becomes 2 ^ 0 = 2.
         int decoded = (int)((long)(value>>1) ^ -(value&1));
         if (state == 1)
            SetReadState(0);
         return decoded;
      }
      public long uE() {
         int state = this.ReadState();
         if (state == 2) {
            packedCount --;
            if (packedCount < 0) 
               throw new dqJ(1001,"Packed value overflow.");
         }
         else {
            CheckReadState(1,"ReadSint64");
         }
         long value = ReadVarint();
         // The same ZigZag decoding as uf, kept in 64 bits.
         long decoded = (long)(value>>1) ^ (-(value&1));
         if (state == 1)
            SetReadState(0);
         return decoded;
      }
      /// <summary>
      /// Bytes are assembled low first, so 01 02 00 00 gives 0x0201 = 513.
      /// </summary>
      public int uI() {
         int state = this.ReadState();
         if (state == 2) {
            packedCount --;
            if (packedCount < 0) 
               throw new dqJ(1001,"Packed value overflow.");
         }
         else {
            CheckReadState(1,"ReadFixed32");
         }
         int value = ((messageData.pl(position+3)&0xFF) << 24) |
                 ((messageData.pl(position+2)&0xFF) << 16) |
                 ((messageData.pl(position+1)&0xFF) << 8) |
                 (messageData.pl(position)&0xFF);
         position += 4;
         if (state == 1)
            SetReadState(0);
         return value;
      }
      /// <summary>
      /// Each byte is cast to long before shifting, because the shift count of an int is taken
      /// modulo 32 and the high bytes would otherwise land in the wrong place.
      /// </summary>
      public long uO() {
         int state = this.ReadState();
         if (state == 2) {
            packedCount --;
            if (packedCount < 0) 
               throw new dqJ(1001,"Packed value overflow.");
         }
         else {
            CheckReadState(1,"ReadFixed64");
         }
         long value = ((long)(messageData.pl(position+7)&0xFF) << 56) |
                  ((long)(messageData.pl(position+6 )&0xFF) << 48) |
                  ((long)(messageData.pl(position+5 )&0xFF) << 40) |
                  ((long)(messageData.pl(position+4 )&0xFF) << 32) |
                  ((long)(messageData.pl(position+3 )&0xFF) << 24) |
                  ((long)(messageData.pl(position+2 )&0xFF) << 16) |
                  ((long)(messageData.pl(position+1 )&0xFF) << 8) |
                   (long)(messageData.pl(position )&0xFF);
         position += 8;
         if (state == 1)
            SetReadState(0);
         return value;
      }
      /// <summary>
      /// Steps over the pending field's value by its wire type without decoding it. Varints are
      /// walked to the first byte with the top bit clear, and length-delimited values use the
      /// checked prefix; any other wire type, including the group types 3 and 4, throws.
      /// </summary>
      public void ul() {
         CheckReadState(1,"Skip");
         long length = 0;
         switch (this.wireType) {
            case 0:
               while ((messageData.pl(position) & 0x80) > 0) position++;
               position++;
               break;
            case 1:
               position += 8;
               break;
            case 2:
               length = ReadLength();
               position += (int)length;
               break;
            case 5:
               position += 4;
               break;
            default:
               throw new dqJ(1001,"Unknown wire type \'" + this.wireType.ToString() + "\'.");
         }
         SetReadState(0);
      }
      // Reads a length prefix and checks that it stays inside the current message.
      private long ReadLength() {
         long length = ReadVarint();
         int end = this.ReadDepth() > 0 ? this.ReadEnd() : messageData.t();
         // With position 10 and a frame end of 15, a length of 6 throws because only 5 bytes
         // remain; outside any frame the bound is messageData.t().
         if (length < 0 || length > end - position)
            throw new dqJ(1001,"Message truncated.");
         return length;
      }
      /// <summary>
      /// Tag 0x12 = 18 splits into field 18 &gt;&gt; 3 = 2 and wire type 18 &amp; 7 = 2.
      /// </summary>
      private void ReadTag() {
            long tag = ReadVarint();
            fieldNumber = (int)(tag>>3);
            this.wireType = (int)(tag & 7);
      }
      
      /// <summary>
      /// Decodes up to ten bytes of seven bits each, low group first. Each continuation bit is
      /// added with its byte and subtracted again once the next byte proves it was not the last.
      /// For bytes AC 02: 0xAC - 0x80 = 44, then 44 + (2 &lt;&lt; 7) = 300, and position advances
      /// by 2.
      /// </summary>
      private long ReadVarint() {
         dqC buffer = messageData;
         int start = position;

         long result;

         // Every byte is checked against messageData.t() before it is read, not against the frame
         // end.
         if (!(buffer.t() > start)) throw new dqJ(1001,"Message truncated.");
         result = (buffer.pl(start) & 0xFF);
         if (result < 0x80) {
            position += 1;
            return result;
         }
         result -= 0x80;

         if (!(buffer.t() > (start + 1))) throw new dqJ(1001,"Message truncated.");
         long outInt32 = (buffer.pl(start + 1) & 0xFF);
         result += (outInt32 << 7);
         if (outInt32 < 0x80) {
            position += 2;
            return result;
         }
         result -= (0x80 << 7);

         if (!(buffer.t() > (start + 2))) throw new dqJ(1001,"Message truncated.");
         outInt32 = (buffer.pl(start + 2) & 0xFF);
         result += (outInt32 << 14);
         if (outInt32 < 0x80) {
            position += 3;
            return result;
         }
         result -= (0x80 << 14);

         if (!(buffer.t() > (start + 3))) throw new dqJ(1001,"Message truncated.");
         outInt32 = (buffer.pl(start + 3) & 0xFF);
         result += (outInt32 << 21);
         if (outInt32 < 0x80) {
            position += 4;
            return result;
         }
         result -= (0x80 << 21);

         if (!(buffer.t() > (start + 4))) throw new dqJ(1001,"Message truncated.");
         outInt32 = (buffer.pl(start + 4) & 0xFF);
         result += (outInt32 << 28);
         if (outInt32 < 0x80) {
            position += 5;
            return result;
         }
         result -= ((long)0x80 << 28);

         if (!(buffer.t() > (start + 5))) throw new dqJ(1001,"Message truncated.");
         outInt32 = (buffer.pl(start + 5) & 0xFF);
         result += (outInt32 << 35);
         if (outInt32 < 0x80) {
            position += 6;
            return result;
         }
         result -= ((long)0x80 << 35);

         if (!(buffer.t() > (start + 6))) throw new dqJ(1001,"Message truncated.");
         outInt32 = (buffer.pl(start + 6) & 0xFF);
         result += (outInt32 << 42);
         if (outInt32 < 0x80) {
            position += 7;
            return result;
         }
         result -= ((long)0x80 << 42);

         if (!(buffer.t() > (start + 7))) throw new dqJ(1001,"Message truncated.");
         outInt32 = (buffer.pl(start + 7) & 0xFF);
         result += (outInt32 << 49);
         if (outInt32 < 0x80) {
            position += 8;
            return result;
         }
         result -= ((long)0x80 << 49);

         if (!(buffer.t() > (start + 8))) throw new dqJ(1001,"Message truncated.");
         outInt32 = (buffer.pl(start + 8) & 0xFF);
         result += (outInt32 << 56);
         if (outInt32 < 0x80) {
            position += 9;
            return result;
         }
         result -= ((long)0x80 << 56);

         if (!(buffer.t() > (start + 9))) throw new dqJ(1001,"Message truncated.");
         outInt32 = (buffer.pl(start + 9) & 0xFF);
         // The tenth byte can carry only bit 63, so a value above 1 means the varint is longer
         // than 64 bits.
         result += (outInt32 << 63);
         if (outInt32 < 2) {
            position += 10;
            return result;
         }

         throw new dqJ(1001,"Message varint length overflow.");
      }
      /// <summary>
      /// Puts the varint of length at start, ahead of content bytes that were already written. For
      /// a nested message whose content 08 96 01 follows the tag 12, length 3 gives 12 03 08 96 01.
      /// </summary>
      private void InsertLength(int start,int length) {
         // Encode the length as a varint.
         scratch.l();
         WriteVarint(scratch,(long)length);
         int lengthSize = scratch.t();
         if (start == messageData.t()) {
            messageData.r(scratch);
            return;
         }
         // Replace the first content byte by the length bytes followed by that byte.
         byte[] first = messageData.v(start,start+1);
         // When content exists, the byte at start is handed to messageData.H along with a
         // replacement made of the length bytes followed by that same byte, so the content keeps
         // its order behind the prefix.
         byte[] replacement = new byte[lengthSize+1];
         dqG.p(scratch.s(),0,replacement,0,lengthSize);
         replacement[lengthSize] = first[0];
         messageData.H(first,replacement,start);
      }
      
      private static bool IsDigit(char value) {
         return value >= '0' && value <= '9';
      }
      private static int SkipBlanks(char[] chars,int pos,int end) {
         while (pos < end && (chars[pos] == ' ' || chars[pos] == '\t'))
            pos++;
         return pos;
      }
      /// <summary>
      /// Accumulates decimal digits; a result of zero throws, so field numbers and indexes are
      /// 1-based and "0" is rejected.
      /// </summary>
      private static int ReadNumber(char[] chars,ref int pos,int end) {
         int value = 0;
         while (pos < end && IsDigit(chars[pos])) {
            value = value * 10 + (chars[pos] - '0');
            pos++;
         }
         if (value <= 0)
            throw new dqJ(1002,"xpath invalid");
         return value;
      }
      // Reads "[n]" starting at the opening bracket and skips the blanks after it.
      private static int ReadIndex(char[] chars,ref int pos,int end) {
         pos = SkipBlanks(chars,pos+1,end);
         if (pos == end || !IsDigit(chars[pos]))
            throw new dqJ(1002,"xpath invalid");
         int value = ReadNumber(chars,ref pos,end);
         pos = SkipBlanks(chars,pos,end);
         if (pos == end || chars[pos] != ']')
            throw new dqJ(1002,"xpath invalid");
         pos = SkipBlanks(chars,pos+1,end);
         return value;
      }
      // Parses one step "field[index]#type[packedIndex]" and leaves the rest of the path.
      private void ParseStep(string[] path,int[] field,int[] index,int[] packedType,int[] packedIndex) {
         // Only the text before the first '/' belongs to this step. The one-element arrays act as
         // output slots, and each starts at -1 to mean absent.
         int end = path[0].IndexOf("/",StringComparison.Ordinal);
         if (end < 0)
            end = path[0].Length;
         char[] chars = path[0].ToCharArray();
         field[0] = -1;
         index[0] = -1;
         packedType[0] = -1;
         packedIndex[0] = -1;
         // "2[3]" gives field 2 and index 3, while "[3]" leaves field at -1 so any field number
         // counts. After '#', a name matched by this.x against varint, fixed32, fixed64, v, i or l
         // sets packedType to 0, 5, 1, 0, 5 or 1, and an optional [n] after it must end the step.
         int pos = SkipBlanks(chars,0,end);
         if (pos == end)
            throw new dqJ(1002,"xpath invalid");
         if (IsDigit(chars[pos])) {
            field[0] = ReadNumber(chars,ref pos,end);
            pos = SkipBlanks(chars,pos,end);
         }
         if (pos < end && chars[pos] == '[') {
            index[0] = ReadIndex(chars,ref pos,end);
         }
         if (pos < end) {
            if (chars[pos] != '#')
               throw new dqJ(1002,"xpath invalid");
            pos++;
            string type = dqp.qL(path[0],pos);
            if (this.x(type,"varint",6) == 0) {
               packedType[0] = 0;
               pos += 6;
            }
            else if (this.x(type,"fixed32",7) == 0) {
               packedType[0] = 5;
               pos += 7;
            }
            else if (this.x(type,"fixed64",7) == 0) {
               packedType[0] = 1;
               pos += 7;
            }
            else if (this.x(type,"v",1) == 0) {
               packedType[0] = 0;
               pos++;
            }
            else if (this.x(type,"i",1) == 0) {
               packedType[0] = 5;
               pos++;
            }
            else if (this.x(type,"l",1) == 0) {
               packedType[0] = 1;
               pos++;
            }
            else {
               throw new dqJ(1002,"xpath invalid");
            }
            pos = SkipBlanks(chars,pos,end);
            if (pos < end) {
               if (chars[pos] != '[')
                  throw new dqJ(1002,"xpath invalid");
               packedIndex[0] = ReadIndex(chars,ref pos,end);
               if (pos < end)
                  throw new dqJ(1002,"xpath invalid");
            }
         }
         path[0] = dqp.qL(path[0],end);
      }
      
      /// <summary>
      /// With a field or an index, it rescans the current frame from its start and stops on the
      /// index-th tag whose number matches (any number when field is -1). That tag is left read
      /// with its value pending in state 1, the index defaults to 1, and running out of fields
      /// throws.
      /// </summary>
      private void SeekStep(int field,int index,int packedType,int packedIndex) {
         int count;
         if (field > 0 || index > 0) {
            if (index < 0) 
               index = 1;
            // 1. go to 'FIELD BODY' to get the Read Messages, here new filter will apply
            position = ReadStart();
            SetReadState(0);
            int found = 0;
            int matches = 0;
            // Step Filter
            while (true) {
               found = ut();
               if (found == 0) 
                  throw new dqJ(1002,"xpath invalid");
               // For "3[2]", the first field 3 counts but does not break, so ul skips it like
               // every non-matching field, and the loop stops on the second field 3.
               if (field == -1 || field == found) 
                  matches ++;
               if (matches == index) {
                  break;
               }
               ul();
            }
         }
         // A packed step needs a length-delimited field. O opens the run, packedIndex - 1 elements
         // are read and dropped so position rests on the requested one, and packedCount is then
         // set back to the full count for CountMatches.
         if (packedType >= 0) {
            // 'PACKED' can only be used in 'Repeated field'
            if (wireType != 2) {
               throw new dqJ(1002,"xpath invalid");
            }
            count = O(packedType);
            if (packedIndex > packedCount) {
               throw new dqJ(1002,"xpath invalid");
            }
            // Skip to dedicated 'Packed element'
            while (packedIndex > 1) {
               if (packedType == 0) 
                  uQ();
               if (packedType == 5) 
                  uI();
               if (packedType == 1) 
                  uO();
               packedIndex --;
            }
            packedCount = count;
         }
         return;
      }
      /// <summary>
      /// A path ending in an index names one element, so the count is 1, and a packed step without
      /// an index counts the whole run. Otherwise it counts the fields in the current frame whose
      /// number equals the last matched one, then restores cursor, tag and state.
      /// </summary>
      private void CountMatches() {
         if (xpath.Length == 0) return;
         if (xpath.Contains("#")) {
            // Can only be 1 or length of packed.
            if (xpath.EndsWith("]",System.StringComparison.Ordinal)) {
               xpathCount = 1;
            }
            else {
               xpathCount = packedCount;
            }
         }
         else if (xpath.EndsWith("]",System.StringComparison.Ordinal)) {
            xpathCount = 1;
         }
         else {
            int savedField = fieldNumber;
            int savedWireType = wireType;
            int savedPosition = position;
            int savedState = this.ReadState();

            position = ReadStart();
            SetReadState(0);
            int found = -1;
            int count = 0;
            // An exception while scanning ends the count with what was found so far.
            try {
               while (true) {
                  // found is compared before the end check, and the matched field number is at
                  // least 1, so the terminating 0 never counts.
                  found = ut();
                  if (found == savedField) 
                     count ++;
                  if (found == 0) {
                     break;
                  }
                  ul();
               }
            }
            catch (System.Exception) {
            }

            xpathCount = count;
            
            fieldNumber = savedField;
            wireType = savedWireType;
            position = savedPosition;
            SetReadState(savedState);
         }
      }
      /// <summary>
      /// Saves the cursor, tag, counts, path and a copy of readStack, so a failed or test-only seek
      /// leaves the reader exactly as it was.
      /// </summary>
      private bool Seek(string path,bool testOnly) {
         int[] field = new int[]{-1};
         int[] index = new int[]{-1};
         int[] packedType = new int[]{-1};
         int[] packedIndex = new int[]{-1};
         int savedPosition = position;
         int savedField = fieldNumber;
         int savedWireType = wireType;
         int savedPacked = packedCount;
         int savedCount = xpathCount;
         dqi savedStack = new dqi();
         savedStack.AddRange(readStack);
         string savedPath = xpath;
         string rest = path;
         rest = rest.Trim();
         
         // The Absolute Path will set the state to '0'
         if (rest.StartsWith("/",System.StringComparison.Ordinal)) {
            position = 0;
            readStack.Clear();
            rest = dqp.qL(rest,1);
            this.PushRead(0,messageData.t());
         }
         else {
            // Leave an open packed field before seeking.
            if (this.ReadState() == 2) {
                  PopRead();
                  // Popping the packed frame returns to the enclosing message's frame, and
                  // rewinding puts it in state 0 at that frame's first field.
                  position = ReadStart();
                  SetReadState(0);
            }
         }
         
         Exception failure = null;
         try {
            while (rest.Length > 0) {
               rest = rest.Trim();
               // "./" rewinds to the start of the current frame, and "../" leaves it for the
               // enclosing one, which needs at least one frame above the root.
               if (rest.StartsWith("./",System.StringComparison.Ordinal)) {
                  position = ReadStart();
                  SetReadState(0);
                  rest = dqp.qL(rest,2);
               }
               else if (rest.StartsWith("../",System.StringComparison.Ordinal)) {
                  if (!(ReadDepth() > 1)) 
                     throw new dqJ(1002,"xpath invalid");
                  PopRead();
                  position = ReadStart();
                  SetReadState(0);
                  rest = dqp.qL(rest,3);
               }
               else {
                  string[] step = new string[]{rest};
                  ParseStep(step,field,index,packedType,packedIndex);
                  rest = step[0];
                  
                  // For "/1/2[2]", the root frame is pushed, step 1 stops on the first field 1, ua
                  // enters its nested message, and step 2[2] stops on the second field 2 inside
                  // it.
                  this.SeekStep(field[0],index[0],packedType[0],packedIndex[0]);
                  if (rest.Length > 0 && !rest.StartsWith("/",System.StringComparison.Ordinal)) 
                     throw new dqJ(1002,"xpath invalid");
                  if (rest.Length == 0) {
                     break;
                  }
                  rest = dqp.qL(rest,1);
                  rest.Trim();
                  // For special type on Packed Field
                  if (packedType[0] != -1) 
                     throw new dqJ(1002,"xpath invalid");
                  // ua reads the matched field's length prefix and opens its frame for the next
                  // step.
                  ua();
               }
            }
         }
         catch (Exception e) {
            failure = e;
         }
         finally {
            // On success the trimmed path is kept and the cached count is dropped so uC recounts;
            // a test-only call restores the saved state even when it succeeds.
            if (failure == null && !testOnly) {
               // When 'Seek' successfully, remember what we are finding for.
               xpathCount = -1;
               xpath = path;
               xpath = xpath.Trim();
            }
            else {
               // If failed to 'Seeking', reset each variants.
               position = savedPosition;
               fieldNumber = savedField;
               wireType = savedWireType;
               packedCount = savedPacked;
               xpathCount = savedCount;
               readStack.Clear();
               readStack.AddRange(savedStack);
               xpath = savedPath;
            }
         }
         // The original exception is wrapped as error 1002 only after the state has been restored.
         if (failure != null) 
            throw new dqJ(1002,dqJ.l(failure));
         return true;
      }
      
      /// <summary>
      /// Reports whether path can be reached without moving the reader, since testOnly restores
      /// every saved value.
      /// </summary>
      public bool pI(string path) {
         try {
            return this.Seek(path,true);
         }
         catch (Exception) {
            return false;
         }
      }
      /// <summary>
      /// Moves like t but reports failure as false instead of throwing, and it does not skip an
      /// unchanged path.
      /// </summary>
      public bool pA(string path) {
         try {
            return this.Seek(path,false);
         }
         catch (Exception) {
            return false;
         }
      }
      /// <summary>
      /// At depth 0 it starts the outer message, first clearing a received message still held in
      /// messageData. Inside a frame it needs a field number (state 1), writes that field's tag
      /// with wire type 2, and opens a nested frame that starts right after the tag.
      /// </summary>
      public void uK() {
         if (WriteDepth() == 0) {
            if (messageReceived) {
               // the last message's data;
               messageReceived = false;
               messageData.l();
            }
            this.PushWrite(0);
         }
         else if (this.WriteState() == 1) {
            this.WriteTag(messageData,2);
            this.PushWrite(0);
         }
         else {
            throw new dqJ(1000,"BeginWriteMessage");
         }
      }
      /// <summary>
      /// Closing the outer frame builds the gRPC frame in scratch: a compressed-flag byte, then the
      /// message size as four big-endian bytes, then the message, so a 3-byte message gets the
      /// header 00 00 00 00 03. Closing a nested frame inserts its length prefix at the start
      /// recorded by uK and returns the parent to state 0.
      /// </summary>
      public void uZ() {
         this.CheckWriteState(0,"EndWriteMessage");
         int start = this.WriteStart();
         PopWrite();
         
         if (WriteDepth() == 0) {
            if (compressData)
               CompressMessage();
            scratch.l();
            scratch.g((byte)(compressData ? 1 : 0));
            int length = messageData.t();
            scratch.g((byte)((length>>24) & 0xFF));
            scratch.g((byte)((length>>16) & 0xFF));
            scratch.g((byte)((length>>8) & 0xFF));
            scratch.g((byte)((length) & 0xFF));
            scratch.r(messageData);
            // The framed bytes are passed to v, and messageData is cleared for the next message.
            v(scratch.B(),0,scratch.t());
            messageData.l();
         }
         else {
            // Insert the length before the content of the nested message.
            InsertLength(start,(int)(messageData.t()-start));
            SetWriteState(0);
         }
      }
      /// <summary>
      /// Writes the field's tag with wire type 2 and opens a packed frame (state 2), in which the
      /// numeric writes append bare values without tags.
      /// </summary>
      public void RP() {
         if (this.WriteState() == 1) {
            this.WriteTag(messageData,2);
            this.PushWrite(2);
         }
         else {
            throw new dqJ(1000,"BeginPackedMessage");
         }
      }
      /// <summary>
      /// Prefixes the packed values with their length and returns the field's frame to state 0.
      /// Int32 values 3 and 270 give 03 8E 02, so the prefix is 03.
      /// </summary>
      public void Ru() {
         CheckWriteState(2,"EndPackedMessage");
         int start = this.WriteStart();
         PopWrite();
         
         InsertLength(start,(int)(messageData.t()-start));

         SetWriteState(0);
      }
      
      /// <summary>
      /// Only allowed between fields (state 0); the number is used by the tag of the next value
      /// written.
      /// </summary>
      public void D(int field) {
         CheckWriteState(0,"WriteFieldNumber");
         fieldNumber = field;
         SetWriteState(1);
      }
      /// <summary>
      /// The numeric writes share one pattern: inside a packed frame only the value is appended,
      /// otherwise the tag with the matching wire type comes first and the frame returns to state
      /// 0.
      /// </summary>
      public void n(bool value) {
         int encoded = value ? 1 : 0;
         if (WriteState() == 2) {
            WriteVarint(messageData,encoded);
         }
         else {
            CheckWriteState(1,"WriteBool");
            WriteTag(messageData,(int)0);
            WriteVarint(messageData,encoded);
            SetWriteState(0);
         }
      }
      /// <summary>
      /// Written as wire type 2: the tag, then value.Length as a varint, then the raw bytes.
      /// </summary>
      public void x(byte[] value) {
         CheckWriteState(1,"WriteBytes");
         WriteTag(messageData,(int)2);
         WriteVarint(messageData,value.Length);
         messageData.w(value);
         SetWriteState(0);
      }
      /// <summary>
      /// Wire type 1: text is parsed with double.Parse under the current culture and written as
      /// eight BitConverter bytes.
      /// </summary>
      public void B(string value) {
         if (this.WriteState() == 2) {
            WriteDoubleValue(messageData,value);
         }
         else {
            CheckWriteState(1,"WriteDouble");
            WriteTag(messageData,(int)1);
            WriteDoubleValue(messageData,value);
            SetWriteState(0);
         }
      }
      /// <summary>
      /// Wire type 5: four BitConverter bytes of the parsed float.
      /// </summary>
      public void E(string value) {
         if (WriteState() == 2) {
            WriteFloatValue(messageData,value);
         }
         else {
            CheckWriteState(1,"WriteFloat");
            WriteTag(messageData,(int)5);
            WriteFloatValue(messageData,value);
            SetWriteState(0);
         }
      }
      /// <summary>
      /// The int is widened to long before encoding, so a negative value takes ten bytes.
      /// </summary>
      public void Q(int value) {
         if (WriteState() == 2) {
            WriteVarint(messageData,value);
         }
         else {
            CheckWriteState(1,"WriteInt32");
            WriteTag(messageData,(int)0);
            WriteVarint(messageData,value);
            SetWriteState(0);
         }
      }
      public void pc(long value) {
         if (WriteState() == 2) {
            WriteVarint(messageData,value);
         }
         else {
            CheckWriteState(1,"WriteInt64");
            WriteTag(messageData,(int)0);
            WriteVarint(messageData,value);
            SetWriteState(0);
         }
      }
      /// <summary>
      /// ZigZag encoding: (lt &gt;&gt; 31) ^ (lt &lt;&lt; 1) maps -1 to (-1) ^ (-2) = 1, 1 to 2,
      /// and -2 to (-1) ^ (-4) = 3.
      /// </summary>
      public void pp(int value) {
         int lt = value;
         if (WriteState() == 2) {
            WriteVarint(messageData,(lt >> 31) ^ (lt << 1));
         }
         else {
            CheckWriteState(1,"WriteSint32");
            WriteTag(messageData,(int)0);
            WriteVarint(messageData,(lt >> 31) ^ (lt << 1));
            SetWriteState(0);
         }
      }
      /// <summary>
      /// The same ZigZag encoding as pp, using a 63-bit sign shift.
      /// </summary>
      public void pv(long value) {
         long lt = value;
         if (WriteState() == 2) {
            WriteVarint(messageData,(lt >> 63) ^ (lt << 1));
         }
         else {
            CheckWriteState(1,"WriteSint64");
            WriteTag(messageData,(int)0);
            WriteVarint(messageData,(lt >> 63) ^ (lt << 1));
            SetWriteState(0);
         }
      }
      /// <summary>
      /// The bytes go low first, so 0x12345678 becomes 78 56 34 12, the order uI reads them back
      /// in.
      /// </summary>
      public void pH(int value) {
         int lt = value;
         if (WriteState() == 2) {
            messageData.g((byte)(lt       & 0xFF));
            messageData.g((byte)((lt>>8)  & 0xFF));
            messageData.g((byte)((lt>>16) & 0xFF));
            messageData.g((byte)((lt>>24) & 0xFF));
         }
         else {
            CheckWriteState(1,"WriteFixed32");
            WriteTag(messageData,(int)5);
            messageData.g((byte)(lt       & 0xFF));
            messageData.g((byte)((lt>>8)  & 0xFF));
            messageData.g((byte)((lt>>16) & 0xFF));
            messageData.g((byte)((lt>>24) & 0xFF));
            SetWriteState(0);
         }
      }
      /// <summary>
      /// Eight bytes low first, the order uO reads them back in.
      /// </summary>
      public void pU(long value) {
         long lt = value;
         if (WriteState() == 2) {
            messageData.g((byte)(lt       & 0xFF));
            messageData.g((byte)((lt>>8)  & 0xFF));
            messageData.g((byte)((lt>>16) & 0xFF));
            messageData.g((byte)((lt>>24) & 0xFF));
            messageData.g((byte)((lt>>32) & 0xFF));
            messageData.g((byte)((lt>>40) & 0xFF));
            messageData.g((byte)((lt>>48) & 0xFF));
            messageData.g((byte)((lt>>56) & 0xFF));
         }
         else {
            CheckWriteState(1,"WriteFixed64");
            WriteTag(messageData,(int)1);
            messageData.g((byte)(lt       & 0xFF));
            messageData.g((byte)((lt>>8)  & 0xFF));
            messageData.g((byte)((lt>>16) & 0xFF));
            messageData.g((byte)((lt>>24) & 0xFF));
            messageData.g((byte)((lt>>32) & 0xFF));
            messageData.g((byte)((lt>>40) & 0xFF));
            messageData.g((byte)((lt>>48) & 0xFF));
            messageData.g((byte)((lt>>56) & 0xFF));
            SetWriteState(0);
         }
      }
      /// <summary>
      /// Refused inside a packed frame. Otherwise it writes a tag with wire type 2, the varint of
      /// this.I(value), and then messageData.c(value).
      /// </summary>
      public void pj(string value) {
         if (WriteState() == 2) {
            throw new dqJ(1000,"Only repeated fields of primitive numeric types can be declared \"packed\". String can not be \"packed\"");
         }
         CheckWriteState(1,"WriteString");
         WriteTag(messageData,2);
         WriteVarint(messageData,this.I(value));
         messageData.c(value);
         SetWriteState(0);
      }
      private void CompressMessage() {
         WX(1003,"Compress data is not supported now.");
      }
      /// <summary>
      /// Records the grpc-status and grpc-message values as their headers arrive, matched through
      /// dqp.qi, and passes every header on to the base.
      /// </summary>
      public override void WC(string name,string value) {
         if (dqp.qi(name,"grpc-status")) {
            grpcStatus = value;
         }
         else if (dqp.qi(name,"grpc-message")) {
            grpcMessage = value;
         }
         base.WC(name,value);
      }
      /// <summary>
      /// With a request line, the gRPC headers are spliced in right after its CRLF; otherwise they
      /// go in front. lineEnd &gt; 0 skips the splice when no CRLF is found or when it sits at the
      /// very start.
      /// </summary>
      public override string WS(string request,bool hasRequestLine) {
         string headers = base.WS(request,hasRequestLine);
         if (hasRequestLine) {
            int lineEnd = headers.IndexOf("\r\n",System.StringComparison.Ordinal);
            if (lineEnd > 0) {
               headers = dqp.s(headers,0,lineEnd+2) + ExtraHeaders() + dqp.qL(headers,lineEnd+2);
            }
         }
         else {
            headers = ExtraHeaders() + headers;
         }
         return headers;
      }
      /// <summary>
      /// Forwards to the owner's log event; without an owner the call does nothing.
      /// </summary>
      public override void LP(int level,string message,string logType) {
         if (owner != null) {
            owner.FireLog(level,message,logType);
         }
      }
      /// <summary>
      /// Passes on the event, code and description; detail is not forwarded.
      /// </summary>
      public override void JX(string connectionEvent,int statusCode,string description,string detail) {
         if (owner != null) {
            owner.FireConnectionStatus(connectionEvent,statusCode,description);
         }
      }
      public override void WX(int code,string description) {
         if (owner != null) {
            owner.FireError(code,description);
         }
      }
      /// <summary>
      /// After the base handles the chunk, it looks in bz() for a whole frame: one flag byte, a
      /// four-byte big-endian length and that many message bytes. With bz() = 00 00 00 00 02 08 01
      /// the length is 2 and 7 - 5 &gt;= 2, so messageData.M takes 2 bytes from offset 5, and the
      /// bytes past the frame, counted with KN(), go to oe.
      /// </summary>
      public override void JC(int kind,long total,int count,byte[] data) {
         base.JC(kind,total,count,data);
         // Not support 'Trailer Only' Response
         if (bz().Length >= 5) {
            bool compressed = bz()[0] != 0;
            int length = (int)((int)(bz()[1] & 0xFF) << 24 | (int)(bz()[2] & 0xFF) << 16 | (bz()[3] & 0xFF) << 8 | (bz()[4] & 0xFF));
            // A frame that has not fully arrived is left untouched by this call.
            if (length >= 0 && bz().Length - 5 >= length) {
               messageData.M(bz(),5,length);
               this.oe(
                  dqp.l(bz(),
                        5+length,
                        KN()-5-length));

               if (compressed) {
                  // Should fire Error Event
                  WX(1003,"Compressed message is not supported now.");
               }
               // Error or NOT, the parser state is reset.
               messageReceived = true;
               // The reader restarts at offset 0 of the new message with no open frames, so
               // parsing begins with ua.
               ResetParser();
               // Fire Event.
               if (owner != null) {
                  owner.FireMessageIn(compressed,length);
               }
            }
         }
         return;
      }

      /// <summary>
      /// A timeout of 30 gives the line "grpc-timeout: 30S" (S for seconds), and "te: trailers" is
      /// always added; each line ends with CRLF.
      /// </summary>
      string ExtraHeaders() {
         string result = "";
         if (timeout > 0) {
            result = result + "grpc-timeout: " + uX().ToString() + "S\r\n";
         }
         result += "te: trailers\r\n";

         return result;
      }
      
   }
}
