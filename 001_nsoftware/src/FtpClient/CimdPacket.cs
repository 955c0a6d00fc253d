/*
 * A binary packet buffer that reserves header space with four zero writes when built and reads
 * past four values when parsed; _FiG reports the size minus those 16 bytes. Byte strings carry a
 * one-byte length prefix, and tagged values are written as tag, length, then bytes.
 */
namespace FtpClient
{
    internal class CimdPacket : ByteBuffer2
    {
        public const int MessagePayloadTag = 1060;
        public const int OperationTimerTag = 30;
        public const int SegmentCountTag = 524;
        public const int ReplyPathTag = 526;
        public const int MessageTypeTag = 527;

        public CimdPacket()
            : base()
        {
            _Oub(0);
            _Oub(0);
            _Oub(0);
            _Oub(0);
        }

        public CimdPacket(byte[] data)
            : base(data)
        {
            _ZGd();
            _ZGd();
            _ZGd();
            _ZGd();
        }

        public override int _FiG()
        {
            return _2VF - 16;
        }
        public bool HasUnreadData()
        {
            return _LsC < _2VF;
        }

        public override void WriteBytes(byte[] data)
        {
            // Only the low 8 bits of the length are written: a 300-byte array gets the prefix 44,
            // but all 300 bytes follow.
            _Std(data.Length & 0xff);
            _b9A(data, 0, data.Length);
        }

        public override byte[] ReadBytes()
        {
            return _8Oc(_J4F() & 0xff);
        }

        public void WriteTlv(int tag, byte[] value)
        {
            _pxG(tag);
            _pxG(value.Length);
            _b9A(value, 0, value.Length);
        }

        public void SkipBytes(int count)
        {
            _9vg(count);
            _LsC += count;
        }
    }
}
