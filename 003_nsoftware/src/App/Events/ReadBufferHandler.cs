/*
 * Gives a buffer and a ToRead count; the handler reports back through the ref Read.
 */
namespace App.Events
{
    public delegate void ReadBufferHandler(object Sender, byte[] Buffer, int ToRead, ref int Read);
}
