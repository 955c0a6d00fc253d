/*
 * Takes a byte buffer without any sender and returns an int to the caller.
 */
namespace App.Events
{
    public delegate int BufferReadHandler(byte[] Buf);
}
