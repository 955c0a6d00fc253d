/*
 * Runs the session logic of an FTP server on top of Lj. Registered users live in eyu. Each
 * accepted socket gets a js object that carries the server-wide settings, and per-connection calls
 * are routed by connection id through FindConnection. Logon goes through F(js, string, string): it
 * matches a registered user, lets the eyx handler grant or deny access and change directories,
 * then attaches the user to the connection or clears it. Rf drops idle connections and then runs
 * the base housekeeping. L reads or writes named settings and passes unknown names to the base.
 */
using System;
using System.Threading.Tasks;

#pragma warning disable 1591

namespace ipw240T
{
    internal sealed partial class jj : Lj
    {
      #region Properties

      public string w() { return this.D; }

      public string i() { return this.I; }

      public bool N() { return eyo; }

      public bool A() { return eyp; }

      public bool l() { return this.R; }

      public string m() { return eys; }

      /// <summary>
      /// Recomputes eyt from the eys string through qR.i on every read, so a range set later
      /// through h(string) is reflected on the next call.
      /// </summary>
      public int V() { eyt = qR.i(eys, eyt); return eyt; }

      public string h() { return O; }

      public void b(string value) { this.D = value; }

      public void g(bool value) { eyo = value; }

      public void F(bool value) { eyp = value; }

      public void S(bool value) { this.R = value; }

      public void h(string value) { eys = value; }

      public void r(string value) { O = value; }

      public string S() { return k; }

      public int U() { return eyv; }

      public void x(int value) { eyv = value; }

      public override void sX(int timeout)
      {
        // Only negative values are rejected here, before base.sX stores anything.
        if (timeout < 0)
          throw new IKZ(202, "DefaultTimeout must be a positive value.");
        base.sX(timeout);
      }

      #endregion

      #region Methods

      public async Task d(string userName, string password, string rootRelativity, string rootDirectory, int accessLevel)
      {
        // Rejects duplicate names with code 200, so K can keep returning the first match as the
        // only one.
        jL user = K(userName);
        if (user != null)
          throw new IKZ(200, "The user \"" + userName + "\" already exists.");

        user = new jL(userName, password, rootRelativity, rootDirectory, accessLevel);
        // Attaches the user to this server before it joins eyu; C reverses both steps in the
        // opposite order.
        user.U(this);
        eyu.Add(user);
      }

      public async Task C(string userName)
      {
        jL user = K(userName);
        if (user == null)
          throw new IKZ(201, "The user \"" + userName + "\" does not exist.");

        eyu.Remove(user);
        user.U(null);
      }

      public async Task o(string connectionId, string name, long length, string value, bool flag, int code, string text)
      {
        // Like E and i below, this resolves the id and throws code 202 for an unknown connection
        // instead of forwarding to null.
        js connection = FindConnection(connectionId);
        if (connection == null)
          throw new IKZ(202, "The FTP connection \"" + connectionId + "\" does not exist.");

        connection.a(name, length, value, flag, code, text);
      }

      public async Task F(string connectionId, IoY reply)
      {
        js connection = FindConnection(connectionId);
        if (connection == null)
          throw new IKZ(202, "The FTP connection \"" + connectionId + "\" does not exist.");

        connection.w(reply);
      }

      public async Task E(string connectionId, IoY data)
      {
        js connection = FindConnection(connectionId);
        if (connection == null)
          throw new IKZ(202, "The FTP connection \"" + connectionId + "\" does not exist.");

        connection.p(data);
      }

      public async Task i(string connectionId)
      {
        js connection = FindConnection(connectionId);
        if (connection == null)
          throw new IKZ(202, "The FTP connection \"" + connectionId + "\" does not exist.");

        // Rf uses this method to drop connections that have been idle too long.
        await connection.kX();
      }

      /// <summary>
      /// Disconnects any idle (connected and receiving no activity) client connections.
      /// </summary>
      public override async Task Rf()
      {
        // A zero or negative eyw turns off idle checks, but base.Rf still runs below.
        if (eyw > 0)
        {
          var connectionIds = Ig.X(fzj);
          var now = IEw.x();
          // eyw is in seconds and is compared against millisecond differences, so eyw = 30 gives
          // maxIdle = 30000.
          int maxIdle = this.eyw * 1000;
          IEE idleIds = new IEE();

          // Ids are collected first and disconnected in a second pass, so no disconnect runs while
          // this enumeration is still open.
          while (connectionIds.MoveNext())
          {
            string connectionId = connectionIds.Current.ToString();
            js connection = FindConnection(connectionId);

            if (connection != null && (now - connection.kQ()) > maxIdle)
              idleIds.Add(connectionId);
          }

          for (int index = 0; index < idleIds.Count; index++)
          {
            string connectionId = (string)idleIds[index];

            LogInfo(connectionId, "The FTP connection '" + connectionId + "' has been idle for '" + this.eyw.ToString() + "' seconds and will be disconnected.");
            await i(connectionId);
          }
        }

        await base.Rf();
      }

      public bool F(js connection, string userName, string password)
      {
        // A one-element array lets the h event handler overwrite the decision, since the handler
        // receives the array itself.
        bool[] granted = new bool[1];

        jL user = null;
        jL existing = K(userName);
        if (existing != null)
        {
          user = existing.r();
          // A registered user starts as granted only when the stored password matches exactly; an
          // unknown name starts as denied with access level 65535 and the eyn setting.
          granted[0] = existing.E().Equals(password);
        }
        else
          user = new jL(userName, password, eyn, "", 65535);
        if (IKq.CV(user.V())) user.d(eyn);
        if (IKq.CV(user.m())) user.J(I);
        user.U(this);

        // The user is attached before the event fires, and it is detached again below if access
        // ends up denied.
        connection.q(user);

        string[] rootDirs = new string[] {user.V()};
        string[] homeDirs = new string[] {user.b()};

        // The handler can change granted[0], rootDirs[0] and homeDirs[0]; any directory it returns
        // that IKq.CV does not flag replaces the user's value.
        h(connection.kc(), connection.kH(), connection.ku(), userName, password, rootDirs, homeDirs, granted);

        if (granted[0])
        {
          if (!IKq.CV(rootDirs[0])) user.d(rootDirs[0]);
          if (!IKq.CV(homeDirs[0])) user.V(homeDirs[0]);

          LogInfo(connection.kc(), "Set the root directory to \"" + user.V() + "\".");
          LogInfo(connection.kc(), "User " + user.F() + " logged on from IP address " + connection.vD() + ".");
        }
        else
          connection.q(null);

        return granted[0];
      }

      protected internal override wD te(System.Net.Sockets.Socket socket, string connectionId)
      {
        // Copies the server-wide settings (line terminator eym, buffer sizes eyq and eyr,
        // connection timeout, j flag and others) onto each new connection, so later changes on the
        // server only affect connections created afterwards.
        js connection = new js(this, socket, ber, connectionId);

        connection.tf(z());
        connection.etv = eym;
        connection.V(Ig.tI(socket));
        connection.b(Ig.ts(socket));
        connection.Rj(this.Iv());
        connection.T(eyq);
        connection.r(eyr);
        connection.w(In());
        connection.kq(this.sL());
        connection.F(connectionId);
        connection.Du(base.N);
        connection.m(this.j);

        return connection;
      }

      protected internal override void ts(string connectionId, int reply, bool[] holdData)
      {
        V(connectionId, reply, holdData);
      }

      protected internal override async Task tk(string connectionId, int responseCode, string description)
      {
        js connection = FindConnection(connectionId);

        // Raises the connect event before any welcome text is sent.
        V(connection.kc());

        // The welcome is sent only for response code 0 and only when connection.kL() is false.
        if (responseCode == 0 && !connection.kL())
        {
          if ((D.Contains("\r") || D.Contains("\n")))
          {
            string welcome = D.Replace("\r\n", "\n").Replace('\r', '\n');
            string[] lines = IKq.l(welcome, "\n", false, true);
            string reply = "";
            // Every piece except the last gets a "220-" prefix and ends with eym, and the last
            // gets "220 ". For example, if IKq.l returns ["Hi", "There"], the reply is "220-Hi" +
            // eym + "220 There". It is sent with code -1 because the code is already part of the
            // text.
            for (int index = 0; index < lines.Length - 1 ; index++)
              reply = reply + "220-" + lines[index] + eym;
            reply = reply + "220 " + lines[lines.Length - 1];

            await connection.te(-1, reply);
          }
          else
            await connection.te(220, D);
        }
      }

      protected internal override async Task tB(string connectionId, int responseCode, string description)
      {
        js connection = FindConnection(connectionId);
        // Names the user in the log when kf() returns one, otherwise logs a plain TCP disconnect.
        LogInfo(connection.kc(), (connection.kf() == null ? "TCP client disconnected. IP address " : "User " + connection.kf().F() + " logged off. IP address ") + connection.vD() + ".");
        U(connection.kc());
      }

      protected internal override async Task<string> L(IKL config)
      {
        // Each branch works as a get when config.F() is true and returns the current value as
        // text. Otherwise it stores the new value and the method returns "".
        if (config.y("DefaultDIInBufferSize"))
        {
          if (config.F()) return eyq.ToString();
          eyq = config.C();
        }
        else if (config.y("DefaultDIOutBufferSize"))
        {
          if (config.F()) return eyr.ToString();
          eyr = config.C();
        }
        else if (config.y("DefaultRemoteRootDir"))
        {
          if (config.F()) return i();
          I = config.h();
        }
        else if (config.y("RemoteRootDir"))
        {
          // Works per connection and only when that connection has a user attached; otherwise
          // neither the get nor the set happens and "" is returned.
          string connectionId = config.g();
          js connection = FindConnection(connectionId);
          if (connection != null && connection.kf() != null)
          {
            if (config.F()) return connection.kf().m();
            connection.kf().J(config.h());
          }
        }
        else if (config.y("AllowActiveMode"))
        {
          if (config.F()) return l() ? "True" : "False";
          S(config.x());
        }
        else if (config.y("AllowOverwrite"))
        {
          if (config.F()) return N() ? "True" : "False";
          g(config.x());
        }
        else if (config.y("AllowCompression"))
        {
          if (config.F()) return A() ? "True" : "False";
          F(config.x());
        }
        else if (config.y("WelcomeMessage"))
        {
          if (config.F()) return w();
          b(config.h());
        }
        else if (config.y("ConnectionBacklog"))
        {
          if (config.F()) return ((qR)this).g().ToString();
          ((qR)this).F(config.C());
        }
        else if (config.y("DefaultConnectionTimeout"))
        {
          if (config.F()) return In().ToString();
          w(config.C());
        }
        else if (config.y("IncludeFiletimeAge"))
        {
          if (config.F()) return U().ToString();
          x(config.C());
        }
        else if (config.y("DIPortRange") || config.y("PassiveModePortRange"))
        {
          // Both names read and write the same eys string, which V() later reads.
          if (config.F()) return m();
          h(config.h());
        }
        else if (config.y("PassiveModeAddress"))
        {
          if (config.F()) return h();
          r(config.h());
        }
        else if (config.y("RequireReusePISSLSessionInDI"))
        {
          if (config.F()) return j.ToString();
          j = config.x();
        }
        else
        {
          // Names not handled here are left to the base class.
          string result = await base.L(config);
          return result;
        }
        return "";
      }

      private js FindConnection(string connectionId)
      {
        return (js)kU(connectionId);
      }

      public jL K(string userName)
      {
        // Linear scan over eyu that returns the first user whose F() equals userName, or null when
        // none does.
        for (int index = 0; index < eyu.Count; index++)
        {
          jL user = (jL)eyu[index];
          if (user.F().Equals(userName)) return user;
        }
        return null;
      }

      private void LogInfo(string connectionId, string message)
      {
        // Messages are dropped unless ta() is at least 1, and they are logged at level 1 with type
        // "Info".
        if (this.ta() >= 1) F(connectionId, 1, message, "Info");
      }

      #endregion

      #region Events

      protected internal override void tv(string connectionId, int code, string text)
      {
        // Like every event method below, this forwards to eyx only when it is set; otherwise the
        // call does nothing and any array arguments keep the values the caller put in them.
        if (eyx != null)
          eyx.F(connectionId, code, text);
      }

      public void F(string connectionId, int logLevel, string message, string logType)
      {
        if (eyx != null)
          eyx.a(connectionId, logLevel, message, logType);
      }

      public void E(string connectionId, int code, string text)
      {
        if (eyx != null)
          eyx.k(connectionId, code, text);
      }

      public void E(string connectionId, string name, string text, string[] values)
      {
        if (eyx != null)
          eyx.y(connectionId, name, text, values);
      }

      public void d(string connectionId, string name, string value, bool flag, int[] codes, string[] texts)
      {
        if (eyx != null)
          eyx.F(connectionId, name, value, flag, codes, texts);
      }

      public void V(string connectionId, string name, bool flag, int[] codes, string[] texts)
      {
        if (eyx != null)
          eyx.F(connectionId, name, flag, codes, texts);
      }

      public void N(string connectionId, string name, string value, bool flag, string[] values, string[] results, int[] codes, string[] texts)
      {
        if (eyx != null)
          eyx.F(connectionId, name, value, flag, values, results, codes, texts);
      }

      public void J(string connectionId, string name, bool flag, int[] codes, string[] texts)
      {
        if (eyx != null)
          eyx.k(connectionId, name, flag, codes, texts);
      }

      public void U(string connectionId, string name, bool flag, int[] codes, string[] texts)
      {
        if (eyx != null)
          eyx.D(connectionId, name, flag, codes, texts);
      }

      public void V(string connectionId, string name, long length, bool flag, string[] values, int[] codes, string[] texts)
      {
        if (eyx != null)
          eyx.d(connectionId, name, length, flag, values, codes, texts);
      }

      public void V(string connectionId, string name, bool flag, string[] values, int[] codes, string[] texts)
      {
        if (eyx != null)
          eyx.k(connectionId, name, flag, values, codes, texts);
      }

      public void J(string connectionId, string name, bool flag, string[] values, int[] codes, string[] texts)
      {
        if (eyx != null)
          eyx.D(connectionId, name, flag, values, codes, texts);
      }

      public void U(string connectionId, string name, string value, bool flag, int[] codes, string[] texts)
      {
        if (eyx != null)
          eyx.E(connectionId, name, value, flag, codes, texts);
      }

      public void N(string connectionId, string name, long length, bool first, bool second, bool third, string[] values, int[] codes, string[] texts)
      {
        if (eyx != null)
          eyx.w(connectionId, name, length, first, second, third, values, codes, texts);
      }

      public void h(string connectionId, string remoteHost, int remotePort, string userName, string password, string[] rootDirs, string[] homeDirs, bool[] granted)
      {
        if (eyx != null)
          eyx.k(connectionId, remoteHost, remotePort, userName, password, rootDirs, homeDirs, granted);
      }

      public void V(string connectionId)
      {
        if (eyx != null)
          eyx.F(connectionId);
      }

      public void U(string connectionId)
      {
        if (eyx != null)
          eyx.k(connectionId);
      }

      public void V(string connectionId, int reply, bool[] holdData)
      {
        if (eyx != null)
          eyx.D(connectionId, reply, holdData);
      }

      public void b(string connectionId, string name, int code)
      {
        if (eyx != null)
          eyx.E(connectionId, name, code);
      }

      public void g(string connectionId, string name, int code, long length, byte[] data)
      {
        if (eyx != null)
          eyx.E(connectionId, name, code, length, data);
      }

      public void y(string connectionId, string name, int code, int value, string text)
      {
        if (eyx != null)
          eyx.I(connectionId, name, code, value, text);
      }

      public void bn(string[] values)
      {
      }

      #endregion
    }
}

#pragma warning restore 1591
