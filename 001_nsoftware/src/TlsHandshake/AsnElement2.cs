/*
 * Holds the tag, length, byte count and position of one open ASN.1 element, linked to its
 * neighbours to track nesting.
 */
namespace TlsHandshake
{
internal class AsnElement2 : CancellableBase
{
    public int Tag;
    public int Spare;
    public long Length;
    public long Consumed;
    public int Offset;
    public AsnElement2 Previous;
    public AsnElement2 Next;

    public bool IsConstructed()
    {
        return (Tag & 0x20) != 0;
    }

    public bool IsIndefinite()
    {
        return (Length == -1);
    }
}
}
