/*
 * A delegate that takes one byte array and returns a transformed byte array.
 */
namespace CadesSigning
{
    public delegate byte[] BufferTransformHandler(byte[] Buf);
}
