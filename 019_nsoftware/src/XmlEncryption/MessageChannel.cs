/*
 * Sends length-prefixed packets to the host and port the session reports, and reassembles incoming
 * bytes into whole frames for the session. Feed reconnects when the target has changed, and keeps
 * data in pending while the channel is not up, for OnFlush to pass on. Incoming data is buffered
 * per "host:port" key until a full frame has arrived, then each frame goes to session.BM.
 */
using System;
using System.Collections;

namespace XmlEncryption {
    internal sealed class MessageChannel : ChannelBase {
        #region PrivateMethods...
        private bool active = false;

        /// <summary>
        /// Partial incoming data for each "host:port". SetActive replaces this table on every call,
        /// which drops any incomplete frames.
        /// </summary>
        private System.Collections.Hashtable buffers =
            new System.Collections.Hashtable();

        private IMailSession session = null;
        private IErrorListener errorListener = null;
        private ByteBuffer pending = new ByteBuffer();

        /// <summary>
        /// The Constructor.
        /// </summary>
        public MessageChannel(object owner, object context, IMailSession mailSession) : base(null, context) {
            session = mailSession;
            errorListener = owner as IErrorListener;
        }

        public bool IsActive() {
            return active;
        }

        public void SetActive(bool value) {
            // Activating an active channel throws 104. Deactivating is always allowed and also
            // calls Disconnect.
            if (IsActive() && value) {
                throw new EngineException(104, "Control is already Active.");
            }

            active = value;
            buffers = new Hashtable();

            if (!value) {
                Disconnect(false);
            }
        }

        public void Feed(byte[] packet, int length) {
            if (packet == null || length == 0) {
                return;
            }

            byte[] lengthPrefix = ByteArrayHelper.kn(length);
            packet = ByteArrayHelper.AD(lengthPrefix, packet);
            // AppendPacket reads a 4-byte size ahead of each frame's bytes, so length grows by 4
            // here to cover that prefix.
            length += 4;

            string host = ((ConnectionBase2) session).nj();
            int port = ((ConnectionBase2) session).nA();

            CO(0);

            // If ON() holds but the stored host or port differs from the session's, the channel is
            // disconnected and reconnected to the new target. Otherwise the session's settings and
            // target are applied before the first Connect.
            if (ON()) {
                if (!BW().Equals(host) || BZ() != port) {
                    Disconnect(false);
                    Yn(host);
                    YS(port);
                    Connect();
                }
            } else {
                si(((ConnectionBase2) session).nO());
                sR(((ConnectionBase2) session).nP());
                Yn(host);
                YS(port);
                Connect();
            }

            // If the channel is still not up, the bytes wait in pending for OnFlush.
            if (ON()) {
                k(packet, 0, length);
            } else {
                pending.Y(packet, 0, length);
            }
        }

        private void Disconnect(bool value) {
            Cs(60);
            CM(value);
            Cs(session.U());
        }

        private void Connect() {
            l(0);
            Cs(0);
            CM(true);
        }

        private void AppendPacket(byte[] packet, string host, int port) {
            string key = host + ":" + port;
            ByteBuffer buffer = null;

            if (!buffers.ContainsKey(key)) {
                buffer = new ByteBuffer();
                ThreadWaiter.Q(buffers, key, buffer);
            } else {
                buffer = (ByteBuffer)ThreadWaiter.Y(buffers, key);
            }

            buffer.J(packet);

            // Frames are taken from the front one at a time. A frame of size 10 needs 14 buffered
            // bytes; with fewer, the loop stops and waits for the next OnData.
            while (buffer.l() >= 4) {
                byte[] data = buffer.p();
                int size = ByteArrayHelper.G(data, 0, 4);

                if (buffer.l() < size + 4) {
                    break;
                }

                byte[] frame = new byte[size];
                Array.Copy(data, 4, frame, 0, size);
                session.BM(frame, host, port);
                buffer.Y(0, size + 4);
            }
        }
        #endregion

        #region Events...
        #region Error...
        public override void OnReply(int code, string message) {
            if (code == 0) {
                Cs(session.U());
            }
        }

        #endregion

        #region Packet...
        public override void OnData(byte[] packet, bool last) {
            // Incoming data is keyed by the current host and port, so bytes from different targets
            // are never joined into one frame.
            AppendPacket(packet, BW(), BZ());
        }

        #endregion
        #endregion

        public override void FireError(int code, string message) {
            // Errors are passed on only if the owner given to the constructor implements
            // IErrorListener.
            if (errorListener != null) {
                errorListener.S(code, message);
            }
        }

        public override void OnFlush() {
            if (pending != null && pending.l() > 0) {
                YJ(pending.p());
                pending.b();
            }
        }
    }
}
