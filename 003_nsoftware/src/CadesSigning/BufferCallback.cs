/*
 * Callback taking a byte array and returning an int; nothing here fixes what the int means.
 */
namespace CadesSigning
{
public delegate int BufferCallback(byte[] Buf);
}
