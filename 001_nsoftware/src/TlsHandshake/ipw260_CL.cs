/*
 * Defines two frame types built on Http2Frame. Each turns its own field into a payload, stamps a
 * frame type (8 for a count, 9 for a byte block) and passes to the base class to produce the
 * bytes; parsing runs the other way. The base parse must run first, since each subclass reads its
 * field back from the payload that call leaves. The type-9 frame also decodes its bytes as
 * headers, using the options given when it was built.
 */
namespace TlsHandshake {
    #pragma warning disable 1591
    #pragma warning disable 1573
    #pragma warning disable 1572
    #pragma warning disable 1570
    #pragma warning disable 1587
    internal class ByteChannel:Http2Frame {
        private int _count;
        ///<summary>Sets the value of Count</summary>
        public void SetCount(int e){
            _count=e;
        }
        ///<summary>Gets the value of Count</summary>
        public int GetCount(){
            return _count;
        }
        ///<summary>Builds packet from internal fields.</summary>
        public override async System.Threading.Tasks.Task<byte[]>SerializeAsync() {
            ByteBuffer2 writer = new ByteBuffer2();

            writer.WriteInt32(_count);

            // The type and payload are set before the base call, so the frame it serializes
            // carries them.
            SetFrameType(8);
            SetPayload(writer.ToArray());

            byte[] result = await base.SerializeAsync().ConfigureAwait(false);
            return result;
        }
        ///<summary> Processes packet and populates fields.</summary>
        public override async System.Threading.Tasks.Task ParseAsync(byte[] data) {
            await base.ParseAsync(data).ConfigureAwait(false);

            ByteBuffer2 reader = new ByteBuffer2(GetPayload());

            // Reads back the single Int32 that SerializeAsync wrote as the whole payload.
            _count=reader.ReadInt32();
        }
        #pragma warning restore 1591

    }
}
namespace TlsHandshake {
    #pragma warning disable 1591
    internal class BufferedChannel:Http2Frame {
        public const int StatusFlag=4;
        private byte[] _buffer;
        ///<summary>Sets the value of Buffer</summary>
        public void SetBuffer(byte[] e){
            _buffer=e;
        }
        ///<summary>Gets the value of Buffer</summary>
        public byte[] GetBuffer(){
            return _buffer;
        }
        /// <summary>
        /// Starts empty, so GetInfo returns a list before any parse; ParseAsync replaces it.
        /// </summary>
        private Common.ObjectList _info=new Common.ObjectList();
        ///<summary>Gets the value of Info</summary>
        public Common.ObjectList GetInfo(){
            return _info;
        }
        public bool IsStatusFlagSet(){
            // Tests the bit of value 4 in the flags. Flags 5 gives 5&4=4, so true; flags 3 gives
            // 0, so false.
            return (GetFlags()&StatusFlag)==StatusFlag;
        }
        private ChannelOptions _options;
        public BufferedChannel(ChannelOptions options) {
            _options=options;
        }

        ///<summary>Builds packet from internal fields.</summary>
        public override async System.Threading.Tasks.Task<byte[]>SerializeAsync() {
            ByteBuffer2 writer = new ByteBuffer2();

            writer.WriteBytes(_buffer);

            // Type 9 and the buffer as payload are set before base serialization.
            SetFrameType(9);
            SetPayload(writer.ToArray());

            byte[] result = await base.SerializeAsync().ConfigureAwait(false);
            return result;
        }
        ///<summary> Processes packet and populates fields.</summary>
        public override async System.Threading.Tasks.Task ParseAsync(byte[] data) {
            await base.ParseAsync(data).ConfigureAwait(false);

            ByteBuffer2 reader = new ByteBuffer2(GetPayload());

            _buffer=reader.ReadBytes();

            // Decodes headers from offset 0 of the read buffer over GetLength() bytes, using the
            // constructor's options, and replaces the earlier Info list.
            _info=await HeadersFrame2.DecodeHeadersAsync(_buffer, 0, GetLength(), _options).ConfigureAwait(false);
        }

        #pragma warning restore 1591

    }
}
