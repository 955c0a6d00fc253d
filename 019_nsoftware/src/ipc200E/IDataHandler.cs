/*
 * Receives byte data in four separate streams (input, output, header and trailer), plus a name set
 * through SetName.
 */
using System;

namespace ipc200E
{
    internal interface IDataHandler
    {
        /// <summary>
        /// Each method takes a range of data given by offset and count, and a flag named last.
        /// </summary>
        void ProcessInput(byte[] data, int offset, int count, bool last);
        void ProcessOutput(byte[] data, int offset, int count, bool last);
        void ProcessHeader(byte[] data, int offset, int count, bool last);
        void ProcessTrailer(byte[] data, int offset, int count, bool last);
        void SetName(String name);
    }
}
