/*
 * Invokes the stored callback once with a new ipw50by built from the socket and two true flags,
 * then sleeps in one-second steps until field c becomes true.
 */
namespace nsoftware.core
{
    using nsoftware.core.j2cs;
    using System;
    using System.Net.Sockets;
    using System.Threading;

    internal class ipw50p
    {
        private AsyncCallback callback;
        private Socket socket;
        internal bool c;

        internal void a()
        {
            this.callback(new ipw50by(this.socket, true, true));
            while (!this.c)
            {
                Thread.Sleep(0x3e8);
            }
        }
    }
}
