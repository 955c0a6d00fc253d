/*
 * Declares the abstract device base: subclasses implement closing, key-handle recognition,
 * registration and authentication, each taking the retry count and interval, and the class
 * inherits disposal from TSBDisposableBase.
 */
using SBTypes;

namespace SBU2FClient
{
    public abstract class TElU2FDevice : SBBaseClasses.TSBDisposableBase
    {
        protected internal abstract void Close();
        protected internal abstract bool RecognizesKey(byte[] KeyHandle, string ApplicationID);
        protected internal abstract byte[] RegisterUser(string JSONClientData, string ApplicationID, int RetryIterations, int RetryInterval);
        protected internal abstract byte[] AuthenticateUser(string JSONClientData, string ApplicationID, byte[] KeyHandle, int RetryIterations, int RetryInterval);

        /// <summary>
        /// Reachable only from subclasses or code in the same assembly.
        /// </summary>
        protected internal TElU2FDevice()
        {
        }
    }

}
