/*
 * Declares an empty sealed subclass of TarEntryHeader that adds no members.
 */
namespace XmlEncryption {
internal sealed class LzwCodec : TarEntryHeader {
}
}
