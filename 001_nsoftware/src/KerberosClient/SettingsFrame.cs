/*
 * Models an HTTP/2 SETTINGS frame as six optional integer settings, each starting at -1 to mean
 * not present. Serialize writes one 6-byte entry, a 2-byte identifier then a 4-byte value, for
 * each setting that has a value, in identifier order. Deserialize walks the payload entry by entry
 * and fills the matching field. Flag 1 marks an acknowledgement.
 */
namespace KerberosClient
{
    internal class SettingsFrame : Http2Frame
    {
        /// <summary>
        /// Identifiers 1 to 6 are the setting codes HTTP/2 defines; they are the keys that
        /// Serialize writes and that Deserialize switches on.
        /// </summary>
        public const int HeaderTableSizeId = 1;

        /// <summary>
        /// AckFlag is a frame flag, not a setting identifier, though it shares the value 1 with
        /// HeaderTableSizeId.
        /// </summary>
        public const int AckFlag = 1;

        public const int EnablePushId = 2;

        public const int MaxConcurrentStreamsId = 3;

        public const int InitialWindowSizeId = 4;

        public const int MaxFrameSizeId = 5;

        public const int MaxHeaderListSizeId = 6;

        /// <summary>
        /// -1 is also the unset marker, so Serialize skips any field set to -1.
        /// </summary>
        public const int UnsetSettingValue = -1;

        private int _headerTableSize = -1;

        private int _enablePush = -1;

        private int _maxConcurrentStreams = -1;

        private int _initialWindowSize = -1;

        private int _maxFrameSize = -1;

        private int _maxHeaderListSize = -1;

        public int GetHeaderTableSize()
        {
            return this._headerTableSize;
        }

        public int GetEnablePush()
        {
            return this._enablePush;
        }

        public int GetMaxConcurrentStreams()
        {
            return this._maxConcurrentStreams;
        }

        public int GetInitialWindowSize()
        {
            return this._initialWindowSize;
        }

        public int GetMaxFrameSize()
        {
            return this._maxFrameSize;
        }

        public int GetMaxHeaderListSize()
        {
            return this._maxHeaderListSize;
        }

        public void SetHeaderTableSize(int value)
        {
            this._headerTableSize = value;
        }

        public void SetEnablePush(int value)
        {
            this._enablePush = value;
        }

        public void SetMaxConcurrentStreams(int value)
        {
            this._maxConcurrentStreams = value;
        }

        public void SetInitialWindowSize(int value)
        {
            this._initialWindowSize = value;
        }

        public void SetMaxFrameSize(int value)
        {
            this._maxFrameSize = value;
        }

        public void SetMaxHeaderListSize(int value)
        {
            this._maxHeaderListSize = value;
        }

        public bool IsAck()
        {
            return (this._KNC() & 1) == 1;
        }

        /// <summary>
        /// ORs in the ACK bit so that other flags stay set.
        /// </summary>
        public void SetAckFlag()
        {
            this._ZnB(this._KNC() | 1);
        }

        public override byte[] Serialize()
        {
            PacketBuffer buffer = new PacketBuffer();
            // Each block writes the identifier as 2 bytes and the value as 4; for example, with
            // only a header table size of 4096 set, the payload is the 6 bytes 00 01 00 00 10 00.
            if (this._headerTableSize != -1)
            {
                buffer.WriteUInt16(1);
                buffer.WriteInt32(this._headerTableSize);
            }
            if (this._enablePush != -1)
            {
                buffer.WriteUInt16(2);
                buffer.WriteInt32(this._enablePush);
            }
            if (this._maxConcurrentStreams != -1)
            {
                buffer.WriteUInt16(3);
                buffer.WriteInt32(this._maxConcurrentStreams);
            }
            if (this._initialWindowSize != -1)
            {
                buffer.WriteUInt16(4);
                buffer.WriteInt32(this._initialWindowSize);
            }
            if (this._maxFrameSize != -1)
            {
                buffer.WriteUInt16(5);
                buffer.WriteInt32(this._maxFrameSize);
            }
            if (this._maxHeaderListSize != -1)
            {
                buffer.WriteUInt16(6);
                buffer.WriteInt32(this._maxHeaderListSize);
            }
            // 4 is the SETTINGS frame type code.
            this._t0E(4);
            this._r9C(buffer.ToArray());
            return base.Serialize();
        }

        public override void Deserialize(byte[] data)
        {
            base.Deserialize(data);
            PacketBuffer buffer = new PacketBuffer(this._mwd());
            // Reads 6-byte entries until no payload is left. A repeated identifier overwrites the
            // earlier value, and settings missing from the frame keep their current value, which
            // is -1 on a new instance.
            while (buffer.GetRemaining() > 0)
            {
                switch (buffer.ReadInt16())
                {
                    case 1:
                        this._headerTableSize = buffer.ReadInt32();
                        break;
                    case 2:
                        this._enablePush = buffer.ReadInt32();
                        break;
                    case 3:
                        this._maxConcurrentStreams = buffer.ReadInt32();
                        break;
                    case 4:
                        this._initialWindowSize = buffer.ReadInt32();
                        break;
                    case 5:
                        this._maxFrameSize = buffer.ReadInt32();
                        break;
                    case 6:
                        this._maxHeaderListSize = buffer.ReadInt32();
                        break;
                    // Unknown identifiers, including any that ReadInt16 returns as negative, still
                    // have their 4-byte value consumed so the next entry stays aligned.
                    default:
                        buffer.ReadInt32();
                        break;
                }
            }
        }
    }
}
