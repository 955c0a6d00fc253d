/*
 * Holds mutable working state for a digest or cipher computation: byte buffers, a counter, block
 * and byte counts, 64-bit and 32-bit word arrays and a position. IsLastBlock starts true and Round
 * starts at -1.
 */
namespace TlsHandshake {
    internal class DigestState {
        public byte[] InputBuffer;
        public byte[] OutputBuffer;
        public byte[] TagBuffer;
        public byte[] NonceBuffer;
        public uint CounterValue;
        public int BlockCount;
        public ulong TotalLength;
        public ulong ByteCount;
        public ulong[] StateWords;
        public ulong[] WorkWords;
        public byte[] ResultBytes;
        public uint[] WordBuffer;
        public int Position;
        public bool IsLastBlock = true;
        public int Round = -1;
    }
}
