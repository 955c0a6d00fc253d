/*
 * Callback contract for reporting errors and progress as a byte count and a percentage.
 */
using System;

namespace ipc200E
{
    internal interface IProgressEvents
    {
        void FireError(int errorCode, String description);
        void FireProgress(long bytesProcessed, int percentProcessed);
    }
}
