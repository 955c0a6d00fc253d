/*
 * Runs an FTP server on top of rt. It keeps a list of registered users in fdg, builds an mv object
 * for each accepted socket that carries the server-wide settings, checks logins against the user
 * list, sends the 220 welcome banner, disconnects idle connections and exposes named settings
 * through Y. Logins flow from a connection into e(mv, ...), which copies or creates an mh user and
 * lets the object in fdl approve or change the result before the user is attached to the
 * connection. Most of the remaining methods only forward their arguments to fdl and do nothing
 * while fdl is null.
 */
using nsoftware.IPWorks;
using System;

namespace zalveZo
{
    /// <summary>
    /// The short accessors below read and write plain fields. The only exception is T(), which
    /// recomputes its value each time it is called.
    /// </summary>
    internal sealed class jm : rt
    {
        public string Q()
        {
            return this.I;
        }
        public string F()
        {
            return this.S;
        }
        public bool c()
        {
            return this.f;
        }
        public bool B()
        {
            return this.fdc;
        }
        public bool X()
        {
            return this.fdd;
        }
        public string K()
        {
            return this.q;
        }
        public int T()
        {
            // Each call passes the range string q and the previous v to nX.s and stores the result
            // back in v. The value is refreshed on every read rather than computed once.
            this.v = nX.s(this.q, this.v);
            return this.v;
        }
        public string D()
        {
            return this.fdh;
        }
        public void e(string value)
        {
            this.I = value;
        }
        public void R(bool value)
        {
            this.f = value;
        }
        public void u(bool value)
        {
            this.fdc = value;
        }
        public void l(bool value)
        {
            this.fdd = value;
        }
        public void B(string value)
        {
            this.q = value;
        }
        public void w(string value)
        {
            this.fdh = value;
        }
        public string w()
        {
            return this.m;
        }

        public int g()
        {
            return this.fdi;
        }
        public void o(int value)
        {
            this.fdi = value;
        }

        public override void Sz(int timeout)
        {
            // Only negative values are rejected here. Zero passes through to base.Sz, even though
            // the message says the value must be positive.
            if (timeout < 0) {
                throw new CpJ(202, "DefaultTimeout must be a positive value.");
            }
            base.Sz(timeout);
        }

        public async System.Threading.Tasks.Task H(string userName, string password, string homeDir, string rootDir, int permissions) {
            // Names are matched by g, which compares them with exact, case-sensitive equality. So
            // "Bob" and "bob" can both be registered.
            mh user = this.g(userName);
            if (user != null) {
                throw new CpJ(200, "The user \"" + userName + "\" already exists.");
            }

            user = new mh(userName, password, homeDir, rootDir, permissions);
            // The new user is linked to this server through M before it is added to fdg.
            user.M(this);
            this.fdg.Add(user);
        }
        public async System.Threading.Tasks.Task y(string userName) {
            mh user = this.g(userName);
            if (user == null) {
                throw new CpJ(201, "The user \"" + userName + "\" does not exist.");
            }

            // The user is removed from fdg first and then unlinked with M(null). This mirrors the
            // order used when a user is added.
            this.fdg.Remove(user);
            user.M((jm) null);
        }
        public async System.Threading.Tasks.Task X(string connectionId, string name, long size, string path, bool flag, int code, string text) {
            mv connection = this.GetConnection(connectionId);
            // This method and the next three share the same lookup. An unknown connection id
            // throws error 202; otherwise the call is handed to the mv object.
            if (connection == null) {
                throw new CpJ(202, "The FTP connection \"" + connectionId + "\" does not exist.");
            }

            connection.e(name, size, path, flag, code, text);
        }
        public async System.Threading.Tasks.Task e(string connectionId, COS value) {
            mv connection = this.GetConnection(connectionId);
            if (connection == null) {
                throw new CpJ(202, "The FTP connection \"" + connectionId + "\" does not exist.");
            }

            connection.y(value);
        }
        public async System.Threading.Tasks.Task R(string connectionId, COS value) {
            mv connection = this.GetConnection(connectionId);
            if (connection == null) {
                throw new CpJ(202, "The FTP connection \"" + connectionId + "\" does not exist.");
            }

            connection.i(value);
        }
        public async System.Threading.Tasks.Task p(string connectionId) {
            mv connection = this.GetConnection(connectionId);
            if (connection == null) {
                throw new CpJ(202, "The FTP connection \"" + connectionId + "\" does not exist.");
            }

            await connection.xL();
        }
        public override async System.Threading.Tasks.Task Ir()
        {
            // Idle checking runs only when fdj is positive. A value of 0 or less turns it off, but
            // base.Ir still runs.
            if (this.fdj > 0) {
                var connectionIds = this.gcr;
                var enumerator = JK.g(connectionIds);
                var now = CpF.e();
                // fdj is in seconds and the timestamps are compared in milliseconds. For example,
                // fdj = 60 gives 60000, so a connection whose xp() is 61000 ms older than now is
                // collected.
                int maxIdle = this.fdj * 1000;
                Cpm idleConnections = new Cpm();

                while (enumerator.MoveNext()) {
                    string id = enumerator.Current.ToString();
                    mv connection = this.GetConnection(id);
                    if (connection != null && now - connection.xp() > maxIdle) {
                        idleConnections.Add(id);
                    }
                }

                // Ids are gathered first and disconnected in this second pass. This keeps the
                // awaited disconnect calls out of the enumeration over gcr.
                for (int i = 0; i < idleConnections.Count; i++) {
                    string id = (string) idleConnections[i];
                    this.LogInfo(id, "The FTP connection '" + id + "' has been idle for '" + this.fdj + "' seconds and will be disconnected.");
                    await this.p(id);
                }
            }

            await base.Ir();
        }

        public void T(string[] values)
        {
        }

        public bool e(mv connection, string userName, string password)
        {
            // A one-element array lets the s callback change the decision. It starts false, so an
            // unknown user is rejected unless the callback sets it to true.
            bool[] accept = new bool[1];
            mh user = null;
            mh existing = this.g(userName);

            // Determine whether the user exists. 
            if (existing != null) {
                // A known user is copied with s() before being changed, so the defaults filled in
                // below do not alter the stored user. The password must match exactly.
                user = existing.s();
                accept[0] = existing.i().Equals(password);
            } else {
                // An unknown name gets a temporary user built from k, an empty string and
                // permissions 65535. It is never added to fdg.
                user = new mh(userName, password, this.k, "", 65535);
            }

            // Set the user properties.
            if (CpX.kB(user.y())) user.w(this.k);
            // A blank y() value is filled from k and a blank n() value from S, so the callback
            // always sees both populated.
            if (CpX.kB(user.n())) user.y(this.S);
            user.M(this);

            // The user is attached to the connection before the callback runs, so the callback can
            // see it through the connection.
            connection.p(user);
            string[] homeDir = new string[]{user.y()};
            string[] userData = new string[]{user.p()};
            // homeDir and userData are one-element arrays so the callback can replace them. After
            // acceptance, only non-blank replacements are written back to the user.
            this.s(connection.p(), connection.K(), connection.D(), userName, password, homeDir, userData, accept);
            if (accept[0]) {
                if (!CpX.kB(homeDir[0])) user.w(homeDir[0]);
                if (!CpX.kB(userData[0])) user.Q(userData[0]);
                this.LogInfo(connection.p(), "Set the root directory to \"" + user.y() + "\".");
                this.LogInfo(connection.p(), "User " + user.l() + " logged on from IP address " + connection.BN() + ".");
            } else {
                // On rejection the connection is left with no user, and the same false is returned
                // to the caller.
                connection.p((mh) null); // Clear the user login information.
            }
            return accept[0];
        }

        protected internal override Ig mt(System.Net.Sockets.Socket socket, string connectionId)
        {
            // The new connection copies the server's current settings at accept time: E as its
            // line ending, the fde/fdf buffer sizes, the timeout, the port range from sO() and
            // fdk. Later setting changes do not reach connections that already exist.
            mv connection = new mv(this, socket, this.bjo, connectionId);

            connection.mW(base.F());
            connection.eye = this.E;
            connection.X(JK.u(socket));
            connection.V(JK.r(socket));
            connection.IL(this.kf());
            connection.n(this.fde);
            connection.B(this.fdf);
            connection.g(((Ig) this).F());
            connection.ox(this.sO());
            connection.s(connectionId);
            connection.vg(base.W);
            connection.Q(this.fdk);

            return connection;
        }

        protected internal override void mS(string connectionId, int connectionKind, bool[] cancel)
        {
            this.u(connectionId, connectionKind, cancel);
        }

        protected internal override async System.Threading.Tasks.Task mq(string connectionId, int connectionKind, string description)
        {
            zalveZo.mv client = this.GetConnection(connectionId);
            // fdl is notified through i before any banner is sent.
            this.i(client.p());

            // The banner goes out only for connectionKind 0, and only when client.u() is false.
            if (connectionKind == 0 && !client.u()) {
                // Send the welcome message.
                if (this.I.Contains("\r") || this.I.Contains("\n")) {
                    // CRLF and bare CR are both turned into LF, so the text splits on a single
                    // separator.
                    string text = this.I.Replace("\r\n", "\n").Replace('\r', '\n');
                    string[] lines = CpX.o(text, "\n", false, true);
                    string msg = "";
                    // Every line except the last gets "220-" and E, and the last gets "220 ". For
                    // example, "Hi\nThere" becomes "220-Hi", E, "220 There". It is sent with code
                    // -1 because the text already holds the codes.
                    for (int i = 0; i < lines.Length - 1; i++)
                        msg += "220-" + lines[i] + this.E;
                    msg += "220 " + lines[lines.Length - 1];
                    await client.o(-1, msg);
                } else
                    await client.o(220, this.I);
            }
        }

        protected internal override async System.Threading.Tasks.Task mv(string connectionId, int connectionKind, string description)
        {
            // Clean up.
            zalveZo.mv client = this.GetConnection(connectionId);
            // The message depends on whether a user is attached: a connection that never logged in
            // is reported as a TCP client disconnect.
            this.LogInfo(client.p(), (client.xx() == null ? "TCP client disconnected. IP address " : "User " + client.xx().l() + " logged off. IP address ")
                         + client.BN() + ".");
            // fdl is notified through D after the log line is written.
            this.D(client.p());
        }

        protected internal override async System.Threading.Tasks.Task<string> Y(Chn setting)
        {
            // get any custom settings
            if (setting.Uj("DefaultDIInBufferSize")) {
                // For each name, setting.y() true means the value is read and returned. Otherwise
                // the new value is stored and the method falls through to return "".
                if (setting.y())
                    return (this.fde.ToString() ?? "");
                else
                    this.fde = setting.o();
            } else if (setting.Uj("DefaultDIOutBufferSize")) {
                if (setting.y())
                    return (this.fdf.ToString() ?? "");
                else
                    this.fdf = setting.o();
            } else if (setting.Uj("DefaultRemoteRootDir")) {
                if (setting.y())
                    return (this.F());
                else
                    this.S = setting.n();
            } else if (setting.Uj("RemoteRootDir")) {
                // The connection id is taken from the setting itself. An unknown connection, or
                // one with no logged-in user, silently gets "".
                string connectionId = setting.i();
                zalveZo.mv connection = this.GetConnection(connectionId);
                if (connection != null && connection.xx() != null) {
                    if (setting.y())
                        return (connection.xx().n());
                    else
                        connection.xx().y(setting.n());
                }
            } else if (setting.Uj("AllowActiveMode")) {
                if (setting.y())
                    return (this.X() ? "True" : "False");
                else
                    this.l(setting.s());
            } else if (setting.Uj("AllowOverwrite")) {
                if (setting.y())
                    return (this.c() ? "True" : "False");
                else
                    this.R(setting.s());
            } else if (setting.Uj("AllowCompression")) {
                if (setting.y())
                    return (this.B() ? "True" : "False");
                else
                    this.u(setting.s());
            } else if (setting.Uj("WelcomeMessage")) {
                if (setting.y())
                    return (this.Q());
                else
                    this.e(setting.n());
            } else if (setting.Uj("ConnectionBacklog")) {
                if (setting.y())
                    return (this.H().ToString() ?? "");
                else
                    this.vv(setting.o());
            } else if (setting.Uj("DefaultConnectionTimeout")) {
                if (setting.y())
                    return (((Ig) this).F().ToString() ?? "");
                else
                    ((Ig) this).g(setting.o());
            } else if (setting.Uj("IncludeFiletimeAge")) {
                if (setting.y())
                    return (this.g().ToString() ?? "");
                else
                    this.o(setting.o());
            } else if (setting.Uj("DIPortRange") || setting.Uj("PassiveModePortRange")) {
                // Both names read and write the same q field that T() parses.
                if (setting.y())
                    return (this.K());
                else
                    this.B(setting.n());
            } else if (setting.Uj("PassiveModeAddress")) {
                if (setting.y())
                    return (this.D());
                else
                    this.w(setting.n());
            } else if (setting.Uj("RequireReusePISSLSessionInDI")) {
                if (setting.y())
                    return (this.fdk.ToString() ?? "");
                else
                    this.fdk = setting.s();
            } else {
                // Names not matched above are passed to the base class, and its answer is returned
                // unchanged.
                return await base.Y(setting);
            }

            return "";
        }

        private mv GetConnection(string connectionId) {
            // Z's result is cast to mv. Every connection this server creates in mt is an mv.
            return (mv) Z(connectionId);
        }

        public mh g(string userName) {
            // This is a linear scan that returns the first exact match, or null when no name
            // matches.
            for (int i = 0; i < this.fdg.Count; i++) {
                mh user = (mh) this.fdg[i];
                if (user.l().Equals(userName))
                    return user;
            }
            return null;
        }
        
        private void LogInfo(string connectionId, string message) {
            // Info messages are sent only when mG() is at least 1, and they go out at level 1 with
            // type "Info".
            if (this.mG() >= 1) {
                this.l(connectionId, 1, message, "Info");
            }
        }

        protected internal override void mf(string connectionId, int connectionKind, string description)
        {
            // From here to the end, each method only forwards its arguments to the matching method
            // on fdl. While fdl is null, the call is dropped without error.
            if (this.fdl != null) {
                this.fdl.G(connectionId, connectionKind, description);
            }
        }

        public void l(string connectionId, int logLevel, string message, string logType)
        {
            if (this.fdl != null) {
                this.fdl.n(connectionId, logLevel, message, logType);
            }
        }

        public void R(string connectionId, int errorCode, string errorDescription)
        {
            if (this.fdl != null) {
                this.fdl.x(connectionId, errorCode, errorDescription);
            }
        }

        public void i(string connectionId, string direction, string user, string[] message)
        {
            if (this.fdl != null) {
                this.fdl.b(connectionId, direction, user, message);
            }
        }

        public void w(string connectionId, string command, string cmdarg, bool result, int[] rcode, string[] descr)
        {
            if (this.fdl != null) {
                this.fdl.v(connectionId, command, cmdarg, result, rcode, descr);
            }
        }

        public void R(string connectionId, string passiveModeAddress, bool result, int[] rcode, string[] descr)
        {
            if (this.fdl != null) {
                this.fdl.E(connectionId, passiveModeAddress, result, rcode, descr);
            }
        }

        public void W(string connectionId, string filename, string cmdarg, bool result, string[] rcode, string[] rdescr, int[] reply, string[] rfilename)
        {
            if (this.fdl != null) {
                this.fdl.X(connectionId, filename, cmdarg, result, rcode, rdescr, reply, rfilename);
            }
        }

        public void s(string connectionId, string oldfilename, bool result, int[] rcode, string[] descr)
        {
            if (this.fdl != null) {
                this.fdl.o(connectionId, oldfilename, result, rcode, descr);
            }
        }

        public void j(string connectionId, string filename, bool result, int[] replyReturn, string[] replyMessage)
        {
            if (this.fdl != null) {
                this.fdl.v(connectionId, filename, result, replyReturn, replyMessage);
            }
        }

        public void C(string connectionId, string filename, long size, bool result, string[] rcode, int[] rdescr, string[] descr)
        {
            if (this.fdl != null) {
                this.fdl.V(connectionId, filename, size, result, rcode, rdescr, descr);
            }
        }

        public void Q(string connectionId, string filename, bool resumed, string[] rcode, int[] rdescr, string[] descr)
        {
            if (this.fdl != null) {
                this.fdl.e(connectionId, filename, resumed, rcode, rdescr, descr);
            }
        }

        public void y(string connectionId, string filename, bool result, string[] rcode, int[] rdescr, string[] descr)
        {
            if (this.fdl != null) {
                this.fdl.S(connectionId, filename, result, rcode, rdescr, descr);
            }
        }

        public void C(string connectionId, string filename, string summary, bool result, int[] rcode, string[] descr)
        {
            if (this.fdl != null) {
                this.fdl.R(connectionId, filename, summary, result, rcode, descr);
            }
        }

        public void W(string connectionId, string path, long size, bool isdir, bool readOnly, bool hidden, string[] created, int[] rdescr, string[] descr)
        {
            if (this.fdl != null) {
                this.fdl.v(connectionId, path, size, isdir, readOnly, hidden, created, rdescr, descr);
            }
        }

        /// <summary>
        /// reply, created and cancel are arrays, so the fdl handler can write results back into
        /// them for the caller to read after the call.
        /// </summary>
        public void s(string connectionId, string command, int responseCode, string cmdarg, string responseText, string[] reply, string[] created, bool[] cancel)
        {
            if (this.fdl != null) {
                this.fdl.C(connectionId, command, responseCode, cmdarg, responseText, reply, created, cancel);
            }
        }

        public void i(string connectionId)
        {
            if (this.fdl != null) {
                this.fdl.j(connectionId);
            }
        }

        public void D(string connectionId)
        {
            if (this.fdl != null) {
                this.fdl.C(connectionId);
            }
        }

        public void u(string connectionId, int connectionKind, bool[] cancel)
        {
            if (this.fdl != null) {
                // The cancel array lets fdl refuse the connection. mS reaches this method with the
                // caller's array.
                this.fdl.p(connectionId, connectionKind, cancel);
            }
        }

        public void l(string connectionId, string diName, int direction)
        {
            if (this.fdl != null) {
                this.fdl.L(connectionId, diName, direction);
            }
        }

        public void K(string diName, string connectionId, int bytesTransferred, long bytesTotal, byte[] text)
        {
            if (this.fdl != null) {
                // The byte count and total are forwarded as given; nothing here checks them
                // against the length of text.
                this.fdl.p(diName, connectionId, bytesTransferred, bytesTotal, text);
            }
        }

        public void G(string connectionId, string diName, int direction, int statusCode, string description)
        {
            if (this.fdl != null) {
                this.fdl.s(connectionId, diName, direction, statusCode, description);
            }
        }
    }
}
