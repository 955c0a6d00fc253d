/*
 * Holds one control channel and separate inbound and outbound text buffers, each created with the
 * hub; ResetChannels calls a method on all three in turn.
 */
namespace XmlEncryption {
    internal sealed class ChannelHub {
        public ControlChannel Control = new ControlChannel();
        public TextBuffer Inbound = new TextBuffer();
        public TextBuffer Outbound = new TextBuffer();

        public void ResetChannels() {
            this.Control.iL();
            Inbound.xF();
            Outbound.xF();
        }

        public ChannelHub() {
        }
    }
}
