/*
 * Answers per-connection queries and actions by looking up a connection object by its id, casting
 * it to rd and returning or awaiting that object's result. Event overrides and the public notify
 * methods pass their arguments on to q, and only when q is set; with q null they do nothing. The
 * SSL callbacks take the id as an object and cast it to string before forwarding.
 */
namespace zalveZo
{
    using System.Net.Sockets;
    using System.Threading.Tasks;

    internal sealed class rY : rt
    {
        /// <summary>
        /// Async methods with no await run synchronously and return a completed task, so an
        /// exception from the lookup or the call surfaces when the task is awaited, not at the call
        /// site.
        /// </summary>
        public async Task<string> X(string connectionId, string name)
        { return FindConnection(connectionId).R(name); }

        public async Task<string> J(string connectionId, int index)
        { return FindConnection(connectionId).o(index); }

        public async Task<string> K(string connectionId, int index)
        { return FindConnection(connectionId).D(index); }

        public async Task<int> y(string connectionId)
        { return FindConnection(connectionId).y(); }

        public async Task<string> Q(string connectionId, string name)
        { return FindConnection(connectionId).e(name); }

        public async Task<string> g(string connectionId, int index)
        { return FindConnection(connectionId).a(index); }

        public async Task<string> F(string connectionId, int index)
        { return FindConnection(connectionId).H(index); }

        public async Task<int> M(string connectionId)
        { return FindConnection(connectionId).M(); }

        public async Task s(string connectionId, string name, string value)
        { FindConnection(connectionId).c(name, value); }

        /// <summary>
        /// Unlike the getters, this awaits the connection's task, so the returned task completes
        /// only when that call does.
        /// </summary>
        public async Task X(string connectionId, int code, string text, byte[] data)
        { await FindConnection(connectionId).y(code, text, data); }

        /// <summary>
        /// Awaits the base result unchanged.
        /// </summary>
        protected internal override async Task<string> Y(Chn channel)
        { return await base.Y(channel); }

        /// <summary>
        /// The new rd is built from this instance, the socket, the bjo field and the remote host.
        /// </summary>
        protected internal override Ig mt(Socket socket, string remoteHost)
        { return new rd(this, socket, bjo, remoteHost); }

        /// <summary>
        /// state must be an rd, or the cast throws InvalidCastException; Q runs through the JJ view
        /// before y(true, false) is awaited.
        /// </summary>
        protected internal override async Task qb(object state)
        {
            rd connection = ((rd)(state));
            ((JJ)connection).Q();
            await connection.y(true, false);
        }

        /// <summary>
        /// The base work finishes first; then each non-null entry found in gcr through JK has K
        /// awaited one at a time, in enumerator order.
        /// </summary>
        internal override async Task mG(int index)
        {
            await base.mG(index);
            var connections = this.gcr;
            var enumerator = JK.g(connections);
            while (enumerator.MoveNext())
            {
                rd connection = ((rd)(JK.L<object, object>(connections, enumerator.Current)));
                if (connection != null)
                    await connection.K();
            }
        }

        /// <summary>
        /// A null result from Z stays null, so the caller's member call throws
        /// NullReferenceException; a non-null object that is not an rd throws InvalidCastException.
        /// </summary>
        private rd FindConnection(object connectionId)
        { return ((rd)(Z(connectionId))); }

        /// <summary>
        /// Each callback below follows the same rule: forward to q if set, else drop the event.
        /// </summary>
        protected internal override async Task mq(string connectionId, int code, string description)
        { if (this.q != null) this.q.W(connectionId, code, description); }

        protected internal override void mS(string connectionId, int code, bool[] accept)
        { if (this.q != null) this.q.s(connectionId, code, accept); }

        protected internal override async Task mx(string connectionId, byte[] data, bool endOfLine)
        { if (this.q != null) this.q.B(connectionId, data, endOfLine); }

        protected internal override async Task mv(string connectionId, int code, string description)
        { if (this.q != null) this.q.i(connectionId, code, description); }

        protected internal override void mf(string connectionId, int code, string description)
        { if (this.q != null) this.q.c(connectionId, code, description); }

        public void D(string connectionId, string first, string second)
        {
            if (this.q != null)
                this.q.g(connectionId, first, second);
        }

        public void J(string connectionId, string first, string second, string third)
        {
            if (this.q != null)
                this.q.s(connectionId, first, second, third);
        }

        public void l(string connectionId, string first, string second, string third, bool[] accept)
        {
            if (this.q != null)
                this.q.W(connectionId, first, second, third, accept);
        }

        public void K(string connectionId, int code, string first, string second)
        {
            if (this.q != null)
                this.q.W(connectionId, code, first, second);
        }

        /// <summary>
        /// The cast to string happens only when q is set, so a non-string id throws only then.
        /// </summary>
        public override void mG(object connectionId, string message)
        {
            if (this.q != null)
            {
                this.q.FireSSLStatus((string)connectionId, message);
            }
        }

        /// <summary>
        /// Arrays are references, so values q writes into cancel are seen by the caller.
        /// </summary>
        public override void f(object connectionId, byte[] issuers, string first, string second, string third, bool[] cancel)
        {
            if (this.q != null)
            {
                this.q.FireSSLClientAuthentication((string)connectionId, issuers, first, second, third, cancel);
            }
        }

        public override void S(object connectionId, string first, string second, int[] numbers, string[] firstValues, string[] secondValues, string[] thirdValues)
        {
            if (this.q != null)
            {
                this.q.FireSSLConnectionRequest((string)connectionId, first, second, numbers, firstValues, secondValues, thirdValues);
            }
        }
    }
}
