/*
 * Describes a readable byte source that reports its total length and current position, and fills a
 * buffer through Read.
 */
namespace ipc200E
{
    internal interface IByteSource
    {
        int GetLength();
        int GetPosition();
        /// <summary>
        /// The return value is an int, so a caller can compare it with count after each call.
        /// </summary>
        int Read(byte[] buffer, int count);
    }
}
