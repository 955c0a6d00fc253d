#pragma warning disable

namespace FtpClient {
/// <summary>
/// Holds the three rolling keys of the traditional zip encryption and
/// produces its key stream.
/// </summary>
internal sealed class ZipCryptoKeys {
    private uint key0 = 0x12345678;
    private uint key1 = 0x23456789;
    private uint key2 = 0x34567890;

    public ZipCryptoKeys() {
    }

    /// <summary>
    /// Returns the next byte of the key stream.
    /// </summary>
    public byte GetKeyByte() {
        // Setting bit 1 keeps the product away from zero; only bits 8 to 15 of the product are
        // returned.
        uint a = (key2 & 0xffff) | 2;
        return (byte) ((a * (a ^ 0x1)) >> 8);
    }

    /// <summary>
    /// Updates the keys with the given byte.
    /// </summary>
    ///
    /// <param name="value"> the byte to mix into the keys. </param>
    public void UpdateKeys(byte value) {
        // Key1 depends on the new key0, and key2 on the new key1, so this order must be kept.
        key0 = Crc32Table.q(key0, value);
        key1 += (key0 & 0xff);
        key1 = (key1 * 0x08088405) + 1;
        key2 = Crc32Table.q(key2, (byte) (key1 >> 24));
    }
}
}

#pragma warning restore
