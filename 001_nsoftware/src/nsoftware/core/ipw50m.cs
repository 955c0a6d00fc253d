/*
 * Sends one ICMP echo request and blocks until the matching reply or destination-unreachable
 * report arrives through the overridden message handler. The payload begins with a 4-byte tag
 * taken from Environment.TickCount. The handler compares incoming data with that tag, records the
 * responding host and the elapsed time, and sets pendingTag to 0, which ends the wait in a(host).
 * An unreachable report then becomes an ipw50ax carrying a text for the ICMP code.
 */
namespace nsoftware.core
{
    using nsoftware.core.j2cs;
    using System;
    using System.Net.Sockets;

    internal class ipw50m : ipw50ae
    {
        private ipw50cc listener;
        private string remoteHost;
        private int packetSize;
        private int responseTime;
        private int unreachableCode;
        /// <summary>
        /// Tag of the outstanding request; 0 means none is waiting.
        /// </summary>
        private long pendingTag;
        /// <summary>
        /// Value of ipw50s.a() when the request was sent; the response time is the difference from
        /// it.
        /// </summary>
        private long startTime;

        internal ipw50m(object owner, object syncRoot) : base(null, syncRoot)
        {
            if (owner is ipw50cc)
            {
                this.listener = (ipw50cc) owner;
            }
            this.packetSize = 0x40;
            this.pendingTag = 0L;
            this.remoteHost = "";
            // -1 means no unreachable report was received.
            this.unreachableCode = -1;
            this.b(8);
            this.e(true);
        }

        internal void a(string host)
        {
            try
            {
                this.d(false);
                // A null or empty host sends nothing and returns normally.
                if ((host != null) && (host.Length != 0))
                {
                    this.responseTime = 0;
                    this.unreachableCode = -1;
                    long num = Environment.TickCount;
                    this.startTime = ipw50s.a();
                    // The payload is the 4 tag bytes followed by packetSize - 4 asterisks; with
                    // the default of 64 that is 4 + 60.
                    byte[] buf = new ipw50g().b(BitConverter.GetBytes((int) num)).a(new string('*', this.packetSize - 4)).a();
                    this.pendingTag = num;
                    base.a(host);
                    this.d(true);
                    base.a(buf);
                    object obj2 = this.ho;
                    lock (obj2)
                    {
                        // Loops while the handler has not yet matched this request; the handler
                        // clears pendingTag.
                        while (this.pendingTag == num)
                        {
                            base.b(this.startTime);
                        }
                    }
                    // Codes 0 to 12 follow the ICMP destination-unreachable codes; any other value
                    // is shown as a number.
                    if (this.unreachableCode != -1)
                    {
                        string str;
                        switch (this.unreachableCode)
                        {
                            case 0:
                                str = "Network unreachable.";
                                break;

                            case 1:
                                str = "Host unreachable.";
                                break;

                            case 2:
                                str = "Protocol unreachable.";
                                break;

                            case 3:
                                str = "Port unreachable.";
                                break;

                            case 4:
                                str = "Fragmentation needed and DF is set.";
                                break;

                            case 5:
                                str = "Source route failed.";
                                break;

                            case 6:
                                str = "Destination network down.";
                                break;

                            case 7:
                                str = "Destination host unknown.";
                                break;

                            case 8:
                                str = "Source host isolated.";
                                break;

                            case 9:
                                str = "Communication with destination network administratively prohibited.";
                                break;

                            case 10:
                                str = "Communication with destination host administratively prohibited.";
                                break;

                            case 11:
                                str = "Network unreachable for this type of service.";
                                break;

                            case 12:
                                str = "Host unreachable for this type of service.";
                                break;

                            default:
                                str = $"Destination unreachable: {this.unreachableCode}.";
                                break;
                        }
                        throw new ipw50ax(0x3e81, j2cs.ipw50v.a(str));
                    }
                }
            }
            finally
            {
                // Runs on success, on the unreachable error and on any exception from sending.
                this.d(false);
            }
        }

        internal int b()
        {
            return this.packetSize;
        }

        internal void a(int size)
        {
            // The minimum of 8 keeps at least 4 asterisks after the 4-byte tag; for example, a
            // request for 5 becomes 8.
            this.packetSize = (size < 8) ? 8 : size;
        }

        internal void b(int value)
        {
            base.j(value);
        }

        internal int a()
        {
            return this.o();
        }

        internal string c()
        {
            return this.remoteHost;
        }

        internal int e()
        {
            return this.responseTime;
        }

        internal void b(string host)
        {
            this.a(host);
        }

        /// <summary>
        /// Type 0 is an echo reply, matched when its first 4 bytes equal the tag. Type 3 is
        /// destination unreachable, matched on the 4 bytes at offset 0x1c (28), where the quoted
        /// request's tag sits behind a 20-byte IP header and an 8-byte ICMP header. Any other type,
        /// or a tag mismatch, is ignored and the wait goes on.
        /// </summary>
        public override void a(int type, int code, byte[] data, bool truncated, string source)
        {
            switch (type)
            {
                case 0:
                    if ((data.Length >= 4) && (BitConverter.ToInt32(data, 0) == this.pendingTag))
                    {
                        break;
                    }
                    return;

                case 3:
                    if ((data.Length >= 0x20) && (BitConverter.ToInt32(data, 0x1c) == this.pendingTag))
                    {
                        this.unreachableCode = code;
                        break;
                    }
                    return;

                default:
                    return;
            }
            // remoteHost becomes the sender of the matching message, which for an unreachable
            // report is the host that sent the report.
            this.remoteHost = source;
            this.responseTime = (int) (ipw50s.a() - this.startTime);
            // Clearing the tag ends the loop in a(host).
            this.pendingTag = 0L;
            j2cs.ipw50b.a(this.ho);
        }

        public override void d()
        {
        }

        /// <summary>
        /// Forwards the error, or 0 and "OK" when there is none, to the optional listener.
        /// </summary>
        public override void a(ipw50ax error)
        {
            if (this.listener != null)
            {
                if (error != null)
                {
                    this.listener.a(error.b(), j2cs.ipw50v.a(error.Message));
                }
                else
                {
                    this.listener.a(0, j2cs.ipw50v.a("OK"));
                }
            }
        }
    }
}
