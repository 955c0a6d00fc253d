namespace ibe160C {
    // Forms of an OFTP command for the PITrail event: with the SSID password masked, and without
    // the 4-byte stream transmission header; and the server side whose errors an S/MIME error
    // handler (SmimeErrorHandler) passes on.
    internal abstract class IlK {
        /// <summary>Reports an error.</summary>
        public abstract void FireError(int code, string description);

        /// <summary>An SSID command (after its header) with its 8-byte password masked.</summary>
        public static byte[] HU(byte[] packet) {
            byte[] masked = Pb.G(packet);
            for (int i = 4 + 27; i < 4 + 35 && i < masked.Length; i++) masked[i] = (byte)'*';
            return masked;
        }

        /// <summary>The command without its stream transmission header.</summary>
        public static byte[] Hg(byte[] packet) {
            return packet.Length <= 4 ? um.X : Pb.o(packet, 4, packet.Length - 4);
        }
    }
}
