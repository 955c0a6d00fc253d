/*
 * Implements Kt by forwarding FireError to whichever IlK or OftpConnectionEngine it was built
 * with, with 'SMIME: ' put in front of the message. Each constructor sets one target and leaves
 * the other null. ch and cY do nothing.
 */
using ibe160C;

namespace ibe160C
{
    internal sealed class SmimeErrorHandler : Kt
    {
        private IlK server = null;
        private OftpConnectionEngine client = null;

        public SmimeErrorHandler(IlK s)
        {
            server = s;
            client = null;
        }

        public SmimeErrorHandler(OftpConnectionEngine c)
        {
            server = null;
            client = c;
        }

        public void FireError(int errorCode, string message)
        {
            if (server != null) server.FireError(errorCode, "SMIME: " + message);
            if (client != null) client.FireError(errorCode, "SMIME: " + message);
        }

        public void ch(string arg1, string arg2, string arg3)
        {
        }

        public void cY(string arg1, string arg2)
        {
        }
    }
}
