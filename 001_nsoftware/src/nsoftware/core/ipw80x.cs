/*
 * Declares callbacks that an event source can invoke on a target, plus a class whose static
 * constructor assigns fixed starting values to three static fields reached through its base class.
 */
using System;

namespace nsoftware.core
{
    interface IEventTarget
    {
        void RaiseError(int code, string description);
        void RaiseLog(string source, int level, string message);
        void RaiseStatus(int code, string message);
        void RaiseConnected(int code);
        void RaiseDisconnected(int code, string description);
        void RaiseHeader(string field, string value);
        void RaiseFlags(string name, bool[] flags);
        /// <summary>
        /// Because accept is passed by value, an implementation that changes it does not change the
        /// caller's variable.
        /// </summary>
        void RaiseServerAuthentication(string certificate, string subject, string issuer, string status, string details, bool accept);
        void RaiseReadyToSend(int code);
        void RaiseTrace(string direction, int code, string text);
        void RaiseTransfer(int direction, Int64 bytesTransferred, int percentDone, byte[] text);
    };

    class ComponentDefaults : ipw80a5
    {
        /// <summary>
        /// Runs once, before the class is first used, so these values are set before any
        /// ComponentDefaults member is accessed.
        /// </summary>
        static ComponentDefaults()
        {
            a = 0;
            b = 1;
            c = 2;
        }
    }
};
