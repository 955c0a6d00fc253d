/*
 * Holds one archive entry's name, size, offset, checksum, attributes, text fields and flags,
 * keeping permissions as an eight-byte array of ASCII digits that the constructor fills from a
 * default three-digit mode.
 */
namespace XmlEncryption {
internal sealed class ArchiveEntry {
    public string FileName;
    public long UncompressedSize;
    public long Offset;
    public long Checksum;
    public long Attributes;
    public string Comment;
    public string Label;
    public byte[] Permissions;
    public bool IsDirectory;
    public bool IsEncrypted;

    public ArchiveEntry() {
        Permissions = new byte[8];
        byte[] mode = new byte[3];
        mode[0] = 54;
        mode[1] = 52;
        mode[2] = 52;
        SetPermissions(mode);
        Comment = "";
        Label = "";
        IsDirectory = false;
        IsEncrypted = false;
    }

    /// <summary>
    /// This method sets the permission digits from an octal mode such as 644
    /// </summary>
    /// <param name="a"></param>
    internal void SetPermissions(byte[] a) {
        TarEntryHeader.CopyModeDigits(a, Permissions);
    }

    /// <summary>
    /// This method sets the execute bit in each non-zero permission digit
    /// </summary>
    internal void NormalizePermissions() {
        // Set the execute bit
        if (Permissions[4] - 48 > 0)
            Permissions[4] = (byte)((Permissions[4] - 48 | 1) + 48);
        // Digits are ASCII, so subtracting 48 gives the value: 6 ORed with 1 becomes 7, 4 becomes
        // 5, and a 0 digit is left unset, the same rule applied to index 4.
        if (Permissions[5] - 48 > 0)
            Permissions[5] = (byte)((Permissions[5] - 48 | 1) + 48);
        if (Permissions[6] - 48 > 0)
            Permissions[6] = (byte)((Permissions[6] - 48 | 1) + 48);
    }
}
}
