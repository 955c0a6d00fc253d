/*
 * Runs host-name lookups through the asynchronous Dns.BeginResolve API and keeps the latest
 * results in shared fields guarded by the lock object kk. Resolve claims one of 1000 slots in
 * requestKinds, records whether the lookup is a single-address (kind 1) or all-address (kind 2)
 * request, and passes the slot index as async state. OnResolved reads that kind, fills kl, km and,
 * for kind 2, kn, then frees the slot and reports to the optional ipw50k listener. The trim method
 * can abandon pending slots, and their later callbacks are then dropped. Several members are fixed
 * stubs that return empty values or always throw.
 */
namespace nsoftware.core
{
    using nsoftware.core.j2cs;
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Windows.Forms;

    internal class ipw50bp : ipw50q
    {
        private const int MaxRequests = 0x3e8;
        private const int ResolveHostKind = 1;
        private const int ResolveAllKind = 2;
        /// <summary>
        /// Lock object supplied by the constructor's caller and used around the result fields and
        /// the slot counters.
        /// </summary>
        protected object kk;
        private int currentSlot = 0;
        private int pendingCount = 0;
        /// <summary>
        /// kl, km and kn hold the host name, first address and remaining addresses from the most
        /// recent successful lookup; a failed lookup leaves them unchanged.
        /// </summary>
        protected string kl = "";
        protected string km = "";
        protected string kn = "";
        /// <summary>
        /// Receives completion notices; stays null when the owner is not an ipw50k, and results are
        /// then only stored.
        /// </summary>
        private ipw50k listener;
        /// <summary>
        /// Per-slot request kind: 0 means free, and 1 or 2 means a lookup is pending in that slot.
        /// </summary>
        private int[] requestKinds = new int[0x3e8];

        internal ipw50bp(object owner, object syncRoot)
        {
            this.kk = syncRoot;
            if (owner is ipw50k)
            {
                this.listener = (ipw50k) owner;
            }
        }

        /// <summary>
        /// Queues a kind 1 lookup and returns at once, so the value returned is whatever kl held at
        /// that moment from an earlier completed lookup, not the result for host.
        /// </summary>
        internal string c(string host)
        {
            this.b(host);
            return this.kl;
        }

        /// <summary>
        /// Works like c(host) but queues an all-address lookup and returns the current km.
        /// </summary>
        internal string f(string host)
        {
            this.e(host);
            return this.km;
        }

        /// <summary>
        /// Processes pending Windows Forms messages on the calling thread.
        /// </summary>
        internal void d()
        {
            Application.DoEvents();
        }

        private void Resolve(string host, int kind)
        {
            lock (this.kk)
            {
                // At 1000 pending lookups every slot is taken and the scan below would never end,
                // so the call fails first.
                if (this.pendingCount == 0x3e8)
                {
                    throw new ipw50ax(0x83);
                }
                int i = this.currentSlot;
                // The scan starts at the slot taken last, so with no free slots elsewhere it
                // reuses the same index. A slot is cleared by the trim method or when its lookup
                // completes.
                while (this.requestKinds[i] != 0)
                {
                    i++;
                    if (i == 0x3e8)
                    {
                        i = 0;
                    }
                }
                this.currentSlot = i;
                this.requestKinds[this.currentSlot] = kind;
                this.pendingCount++;
                // The slot index travels as the async state so that OnResolved can find the kind
                // it was started with.
                int asyncState = this.currentSlot;
                Dns.BeginResolve(host, new AsyncCallback(this.OnResolved), asyncState);
            }
        }

        private void OnResolved(IAsyncResult result)
        {
            // The callback can run on a different thread from the one that called Resolve.
            int asyncState = (int) result.AsyncState;
            int kind = this.requestKinds[asyncState];
            IPHostEntry entry = null;
            ipw50ax error = null;
            try
            {
                // EndResolve rethrows a lookup failure; a SocketException becomes an error while
                // entry stays null, so the result fields are left alone below.
                entry = Dns.EndResolve(result);
            }
            catch (SocketException exception0)
            {
                error = new ipw50ax(new IOException(exception0.Message, exception0));
            }
            string aliases = "";
            string address = "";
            string hostName = "";
            switch (kind)
            {
                case 1:
                    if (entry == null)
                    {
                        break;
                    }
                    try
                    {
                        hostName = entry.HostName;
                        // A host with no addresses gives an empty address rather than a failure.
                        address = (entry.AddressList.Length > 0) ? entry.AddressList[0].ToString() : "";
                    }
                    catch (IOException exception)
                    {
                        error = new ipw50ax(exception);
                    }
                    break;

                case 2:
                    if (entry == null)
                    {
                        break;
                    }
                    try
                    {
                        hostName = entry.HostName;
                        IPAddress[] addressList = entry.AddressList;
                        int length = addressList.Length;
                        StringBuilder builder = new StringBuilder();
                        // Index 0 goes to km and the rest are joined with single spaces into kn;
                        // with addresses A, B, C, kn becomes "B C", and with a single address kn
                        // becomes empty.
                        int index = 1;
                        while (index < length)
                        {
                            builder.Append(addressList[index].ToString());
                            if (index < (length - 1))
                            {
                                builder.Append(" ");
                            }
                            index++;
                        }
                        aliases = builder.ToString();
                        address = (length > 0) ? addressList[0].ToString() : "";
                    }
                    catch (IOException exception2)
                    {
                        error = new ipw50ax(exception2);
                    }
                    break;

                default:
                    // Kind 0 means the trim method cleared the slot before this callback ran, so
                    // the result is dropped and pendingCount is not decremented a second time.
                    return;
            }
            lock (this.kk)
            {
                if (entry != null)
                {
                    this.kl = hostName;
                    this.km = address;
                    if (kind == 2)
                    {
                        this.kn = aliases;
                    }
                }
                this.requestKinds[asyncState] = 0;
                if (this.pendingCount > 0)
                {
                    this.pendingCount--;
                }
                // On failure the listener is told twice: first through the general error notice,
                // then through the per-request notice, which also fires on success.
                if (error != null)
                {
                    this.a(error);
                }
                this.a(asyncState, error);
            }
        }

        internal void b(string host)
        {
            // Kind 1 fills only the host name and the first address.
            this.Resolve(host, 1);
        }

        internal string l()
        {
            lock (this.kk)
            {
                return this.km;
            }
        }

        /// <summary>
        /// Fixed stub that always returns an empty string, as do g(), k() and a().
        /// </summary>
        internal string c()
        {
            return "";
        }

        internal void e(string host)
        {
            this.Resolve(host, 2);
        }

        internal string e()
        {
            lock (this.kk)
            {
                return this.kl;
            }
        }

        /// <summary>
        /// Returns the local machine's name, or an empty string if the call throws an IOException.
        /// </summary>
        internal string b()
        {
            try
            {
                return Dns.GetHostName();
            }
            catch (IOException)
            {
                return "";
            }
        }

        internal string i()
        {
            lock (this.kk)
            {
                return this.kn;
            }
        }

        /// <summary>
        /// Abandons pending lookups until at most maxPending remain. It clears occupied slots found
        /// by walking forward from the slot after currentSlot and wraps at 1000. For example, with
        /// pendingCount 5 and maxPending 2, the first three occupied slots found are cleared and
        /// pendingCount ends at 2. A negative limit is treated as 0, which abandons all pending
        /// lookups.
        /// </summary>
        internal void b(int maxPending)
        {
            if (maxPending < 0)
            {
                maxPending = 0;
            }
            lock (this.kk)
            {
                int index = this.currentSlot;
                while (this.pendingCount > maxPending)
                {
                    index++;
                    if (index == 0x3e8)
                    {
                        index = 0;
                    }
                    if (this.requestKinds[index] != 0)
                    {
                        this.requestKinds[index] = 0;
                        if (this.pendingCount > 0)
                        {
                            this.pendingCount--;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Number of lookups started and neither completed nor abandoned.
        /// </summary>
        internal int j()
        {
            lock (this.kk)
            {
                return this.pendingCount;
            }
        }

        /// <summary>
        /// Index of the slot most recently claimed by Resolve.
        /// </summary>
        internal int f()
        {
            lock (this.kk)
            {
                return this.currentSlot;
            }
        }

        internal string g()
        {
            return "";
        }

        internal string k()
        {
            return "";
        }

        /// <summary>
        /// Setter stub that always throws ipw50ax with code 0x2be; a(int) and d(string) behave the
        /// same way.
        /// </summary>
        internal void a(string value)
        {
            throw new ipw50ax(0x2be);
        }

        internal int h()
        {
            return 0;
        }

        internal void a(int value)
        {
            throw new ipw50ax(0x2be);
        }

        internal string a()
        {
            return "";
        }

        internal void d(string value)
        {
            throw new ipw50ax(0x2be);
        }

        /// <summary>
        /// Per-request notice carrying the slot index plus values taken from the error, or 0 and
        /// "OK" when there is no error. It does nothing without a listener.
        /// </summary>
        internal void a(int requestId, ipw50ax error)
        {
            if (this.listener != null)
            {
                if (error != null)
                {
                    this.listener.a(requestId, error.b(), error.c());
                }
                else
                {
                    this.listener.a(requestId, 0, j2cs.ipw50v.a("OK"));
                }
            }
        }

        /// <summary>
        /// General notice with no slot index, otherwise built in the same way as the per-request
        /// one.
        /// </summary>
        internal void a(ipw50ax error)
        {
            if (this.listener != null)
            {
                if (error != null)
                {
                    this.listener.a(error.b(), error.c());
                }
                else
                {
                    this.listener.a(0, j2cs.ipw50v.a("OK"));
                }
            }
        }
    }
}
