/*
 * Holds input bytes in a fixed 65536-byte array and hands them out as codes of a chosen width,
 * least significant bit first, tracking a bit read position; Compact slides unread bytes forward
 * before each refill, and AlignTo skips the padding at the end of a group of codes.
 */
namespace XmlEncryption {
using System;
using System.Threading.Tasks;

// This class provides a container class for bit inputs.
internal sealed class BitBuffer {
    internal byte[] buffer = new byte[65536];
    // how many bits have been read
    internal int bitPosition = 0;
    // the number of bytes of actual data
    internal int byteCount = 0;

    /// <summary>
    /// Removes all bits that have already been read.  After calling this, all of those bits are effectively gone.
    /// </summary>
    public void Compact() {
        // complete bytes that we can drop
        int bytes_read = bitPosition / 8;
        byteCount -= bytes_read;
        // Only whole bytes are dropped: bitPosition 21 drops two bytes and keeps 5, the offset
        // into the partly read third byte.
        System.Array.Copy(buffer, bytes_read, buffer, 0, byteCount);
        // clear bits that we can drop
        bitPosition %= 8;
    }

    /// <summary>
    /// Returns true when the read position has reached the last complete group of codes of the given width, so the buffer should be refilled
    /// </summary>
    /// <param name="a"></param>
    /// <returns></returns>
    public bool CanReadCode(int a) {
        // Shift binds looser than subtraction, so this counts the bits in the largest multiple of
        // a bytes held; byteCount 20 with a 9 gives 18 bytes, 144 bits.
        int aligned_bits = byteCount - byteCount % a << 3;
        return bitPosition >= aligned_bits;
    }

    /// <summary>
    /// This method reads everything we can into our storage
    /// </summary>
    /// <param name="a"></param>
    public int ReadFrom(ByteStream a) {
        Compact();
        // read everything
        int b = a.L(buffer, byteCount, buffer.Length - byteCount - 1);
        if (!(b > 0)) {
            return b;
        }
        byteCount += b;
        return b;
    }

    /// <summary>
    /// This method reads everything we can into our storage without blocking
    /// </summary>
    /// <param name="a"></param>
    public async Task<int> FillAsync(ByteStream a) {
        Compact();
        // read everything
        int b = await a.S(buffer, byteCount, buffer.Length - byteCount - 1);
        if (!(b > 0)) {
            return b;
        }
        byteCount += b;
        return b;
    }

    /// <summary>
    /// Returns number of bits left that can be read.
    /// </summary>
    public int AvailableBits() {
        int bytes_left = byteCount - bitPosition / 8;
        return bytes_left * 8 - bitPosition % 8;
    }

    /// <summary>
    /// Grab bits bits from our buffer, LSBFirst
    /// </summary>
    /// <param name="a"></param>
    public int ReadBits(int a) {
        int byte_pos = bitPosition / 8;
        // Joins three bytes into 24 bits, shifts out the bits already read in the first and keeps
        // the low a bits, so a must stay at most 16; 9 bits at bitPosition 10 start at bit 2 of
        // byte 1.
        int val = ((buffer[byte_pos] & 0xFF | (buffer[byte_pos + 1] & 0xFF) << 8 | (buffer[byte_pos + 2] & 0xFF) << 16) >> bitPosition % 8) & ~(-1 << a);
        bitPosition += a;
        return val;
    }

    /// <summary>
    /// Move the bit position up to the next boundary of a group of codes of the given width
    /// </summary>
    /// <param name="a"></param>
    public void AlignTo(int a) {
        int bits_to_move = a * 8;
        // Rounds up to a multiple of a*8 bits and leaves an exact multiple alone: with a 9 and
        // bitPosition 100, 171 - 171 % 72 gives 144.
        bitPosition = bitPosition - 1 + bits_to_move - (bitPosition - 1 + bits_to_move) % bits_to_move;
    }
}
}
