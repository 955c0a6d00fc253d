/*
 * Runs an FTP server on top of the cF base class. It holds server-wide settings, keeps a user list
 * with add, remove and lookup, and wraps each accepted socket in an SJ connection configured from
 * those settings. It drives the per-connection lifecycle: a greeting on connect, a login check
 * that lets the fse handler override acceptance and directories, a log on disconnect, and an idle
 * sweep before shutdown. Named settings are read and written through H. The remaining public
 * methods forward events to fse when one is attached.
 */
using System;
using System.Threading.Tasks;

namespace ipw240P {
internal sealed partial class SV : cF {
    /// <summary>The welcome message sent to the user when they connect.</summary>
    public string g() => frw;

    /// <summary>The default remote root directory for users.</summary>
    public string X() => frx;

    /// <summary>True to allow a client to overwrite existing files, or false to reject the transfer.</summary>
    public bool Y() => fry;

    /// <summary>True to allow file compression, and false to force uncompressed file transfers.</summary>
    public bool m() => frz;

    /// <summary>True to allow FTP control connections to use active-mode for data transfers, or false to force all control connections to use only passive mode data transfers.</summary>
    public bool V() => fsa;

    /// <summary>The port range used locally to create new passive-mode DI sockets.</summary>
    public string s() => fsb;

    /// <summary>
    /// Passes the port-range string fsb and the current M to LL.o, stores the result back in M and
    /// returns it, so each call can update M.
    /// </summary>
    public int t() => M = ipw240P.LL.o(fsb, M);

    /// <summary>Specifies the IP address for passive-mode data locations.</summary>
    public string o() => fsc;

    /// <summary>The welcome message sent to the user when they connect.</summary>
    public void R(string value) { frw = value; }

    /// <summary>True to allow a client to overwrite existing files, or false to reject the transfer.</summary>
    public void m(bool value) { fry = value; }

    /// <summary>True to allow file compression, and false to force uncompressed file transfers.</summary>
    public void V(bool value) { frz = value; }

    /// <summary>True to allow FTP control connections to use active-mode for data transfers, or false to force all control connections to use only passive mode data transfers.</summary>
    public void s(bool value) { fsa = value; }

    /// <summary>The port range used locally to create new passive-mode DI sockets.</summary>
    public void i(string value) { fsb = value; }

    /// <summary>Specifies the IP address for passive-mode data locations.</summary>
    public void n(string value) { fsc = value; }

    public string A() => frv;

    /// <summary>The IncludeFiletimeAge setting.</summary>
    public int z() => this.N;
    /// <summary>
    /// Stores the value as given, with no range check.
    /// </summary>
    public void c(int value) => this.N = value;

    /// <summary>
    /// Zero passes this check. Only values below zero throw error 202, so the base class never
    /// receives a negative timeout.
    /// </summary>
    public override void Bj(int value) {
      if (value < 0) {
        throw new dxQ(202, "DefaultTimeout must be a positive value.");
      }
      base.Bj(value);
    }

    /// <summary>Adds the specified user to the UserList.</summary>
    public async Task V(string userId, string password, string rootDir, string remoteRootDir, int permissions) {
      // Duplicate ids are rejected with error 200. The lookup in z is an exact string comparison,
      // so ids that differ only in case count as different users.
      Sa user = z(userId);
      if (user != null) throw new dxQ(200, "The user \"" + userId + "\" already exists.");
      user = new Sa(userId, password, rootDir, remoteRootDir, permissions);
      // The user is linked to this server before it is added to O.
      user.q(this);
      O.Add((object)user);
    }

    /// <summary>Removes a user from the UserList.</summary>
    public async Task o(string userId) {
      // Removing an unknown id throws error 201 rather than doing nothing.
      Sa user = z(userId);
      if (user == null) throw new dxQ(201, "The user \"" + userId + "\" does not exist.");
      O.Remove((object)user);
      // The server link is cleared only after the user has left O, reversing the order used when
      // adding.
      user.q(null);
    }

    public async Task b(string connectionId, string name, long size, string text, bool flag, int code, string detail) {
      SJ connection = GetConnection(connectionId);
      // Every connection-scoped method throws the same error 202 when the id matches no live SJ.
      if (connection == null) throw new dxQ(202, "The FTP connection \"" + connectionId + "\" does not exist.");
      connection.V(name, size, text, flag, code, detail);
    }

    public async Task F(string connectionId, dSy value) {
      SJ connection = GetConnection(connectionId);
      if (connection == null) throw new dxQ(202, "The FTP connection \"" + connectionId + "\" does not exist.");
      connection.z(value);
    }

    public async Task u(string connectionId, dSy value) {
      SJ connection = GetConnection(connectionId);
      if (connection == null) throw new dxQ(202, "The FTP connection \"" + connectionId + "\" does not exist.");
      connection.gf(value);
    }

    /// <summary>This method may be called to disconnect an FTP client connection.</summary>
    public async Task q(string connectionId) {
      SJ connection = GetConnection(connectionId);
      if (connection == null) throw new dxQ(202, "The FTP connection \"" + connectionId + "\" does not exist.");
      // Disconnects the connection and waits for that to finish, so callers such as MI handle one
      // connection at a time.
      await connection.t();
    }

    /// <summary>Disconnects idle connections and shuts the server down.</summary>
    public override async Task MI() {
      // The idle sweep runs only when y is positive. With y equal to 0, shutdown goes straight to
      // the base class.
      if (y > 0) {
        var connections = ((cF)this).Q;
        var enumerator = MM.R((System.Collections.IDictionary)connections);
        var now = dxS.V();
        // y is in seconds and is multiplied by 1000 to match the units of dxS.V() and u(). For
        // example, with y = 30 the limit is 30000, so a connection whose u() is 31000 below now is
        // collected.
        var idleLimit = y * 1000;
        // Ids are gathered in a first pass and disconnected in a second, so no awaited disconnect
        // runs while Q is being enumerated.
        var idleIds = new dSJ();
        while (enumerator.MoveNext()) {
          string id = enumerator.Current.ToString();
          SJ connection = GetConnection(id);
          if (connection != null && now - connection.u() > idleLimit) {
            idleIds.Add((object)id);
          }
        }
        for (int index = 0; index < idleIds.Count; index++) {
          string id = (string)idleIds[index];
          LogInfo(id, "The FTP connection '" + id + "' has been idle for '" + y.ToString() + "' seconds and will be disconnected.");
          await q(id);
        }
      }
      // The base shutdown runs after all idle connections have been disconnected, whether or not
      // any were found.
      await BaseShutdownAsync();
    }

    /// <summary>
    /// Authenticates a login and returns whether it is accepted. accept[0] starts false. A known
    /// user is accepted only if J() equals the password exactly. An unknown user gets a temporary
    /// Sa with root I, an empty remote root and permissions 65535, and stays rejected unless the
    /// fse handler sets accept[0] to true.
    /// </summary>
    public bool s(SJ connection, string userId, string password) {
      var accept = new bool[1];
      Sa user = null;
      Sa existing = this.z(userId);

      if (existing != null) {
        // Later changes act on the object returned by k(), not directly on the entry stored in O.
        user = existing.k();
        accept[0] = existing.J().Equals(password);
      } else {
        user = new Sa(userId, password, I, "", 65535);
      }

      // fill in default directories
      if (dxa.RR(user.w())) user.V(I);
      if (dxa.RR(user.X())) user.k(frx);

      // The user is attached to the connection before the event fires, so the handler can see it,
      // and is detached again at the end if the login is rejected.
      user.q(this);
      connection.A(user);

      // Single-element arrays let the handler replace the directories and the accept flag in
      // place.
      string[] rootDir = new string[] { user.w() };
      string[] userDir = new string[] { user.V() };

      s(connection.s(), connection.F(), connection.m(), userId, password, rootDir, userDir, accept);

      if (accept[0]) {
        // Directories the handler left empty keep their earlier values.
        if (!dxa.RR(rootDir[0])) user.V(rootDir[0]);
        if (!dxa.RR(userDir[0])) user.X(userDir[0]);
        LogInfo(connection.s(), "Set the root directory to \"" + user.w() + "\".");
        LogInfo(connection.s(), "User " + user.b() + " logged on from IP address " + connection.TE() + ".");
      } else {
        connection.A(null);
      }

      return accept[0];
    }
    /// <summary>
    /// Builds the SJ for a newly accepted socket and copies the server's current settings onto it.
    /// These include fru, which is also the separator for multi-line greetings, the buffer sizes U
    /// and j, the default timeout and the fsd flag. Later changes to those settings do not reach
    /// connections that already exist.
    /// </summary>
    protected internal override od jQ(System.Net.Sockets.Socket socket, string connectionId) {
      SJ connection = new SJ(this, socket, bgm, connectionId);
      connection.jf(this.b());
      connection.O = fru;
      connection.Y(MM.k(socket));
      connection.m(MM.s(socket));
      connection.MS(this.NQ());
      connection.s(U);
      connection.t(j);
      connection.NO(((od)this).n());
      connection.yD(pk());
      connection.g(connectionId);
      connection.pK(base.f);
      connection.V(fsd);
      return connection;
    }
    #region Events

    protected internal override void jy(string connectionId, int code, bool[] flags) 
    {
      l(connectionId, code, flags);
    }

    /// <summary>
    /// Raises the LR event first. The greeting is sent only when the status code is 0 and
    /// connection.h() is false.
    /// </summary>
    protected internal override async Task jB(string connectionId, int statusCode, string description) {
      SJ connection = GetConnection(connectionId);
      LR(connection.s());
      if (statusCode == 0 && !connection.h()) {
        if (frw.Contains("\r") || frw.Contains("\n")) {
          // Line endings are normalised to LF so CRLF, CR and LF all split the same way.
          string message = frw.Replace("\r\n", "\n").Replace('\r', '\n');
          string[] lines = dxa.P(message, "\n", false, true);
          string reply = "";
          // Every line but the last gets a 220- prefix followed by fru, and the last gets "220 ".
          // For example, "Hi\nWelcome" becomes "220-Hi", fru, "220 Welcome". The reply is sent
          // with code -1 because the codes are already in the text.
          for (int index = 0; index < lines.Length - 1; index++) reply = reply + "220-" + lines[index] + fru;
          reply = reply + "220 " + lines[lines.Length - 1];
          await connection.b(-1, reply);
        } else {
          await connection.b(220, frw);
        }
      }
    }

    protected internal override async Task jp(string connectionId, int statusCode, string description) {
      SJ connection = GetConnection(connectionId);
      // The log names the user only when a login had succeeded, since a rejected login clears the
      // user to null.
      LogInfo(connection.s(), (connection.V() == null ? "TCP client disconnected. IP address " : "User " + connection.V().b() + " logged off. IP address ") + connection.TE() + ".");
      LL(connection.s());
    }

    /// <summary>
    /// Handles named settings. When Dj() is true, the current value is returned as text. Otherwise
    /// the new value is stored and an empty string returned. Names not matched here go to the base
    /// class.
    /// </summary>
    protected internal override async Task<string> H(dxV setting) {
      if (setting.u("DefaultDIInBufferSize")) {
        if (setting.Dj()) return U.ToString() ?? "";
        U = setting.Dp();
        return "";
      }
      if (setting.u("DefaultDIOutBufferSize")) {
        if (setting.Dj()) return j.ToString() ?? "";
        j = setting.Dp();
        return "";
      }
      if (setting.u("DefaultRemoteRootDir")) {
        if (setting.Dj()) return X();
        frx = setting.DN();
        return "";
      }
      if (setting.u("RemoteRootDir")) {
        // This setting is per connection: DU() supplies the connection id. If there is no such
        // connection, or no user has logged in on it, both reading and writing return an empty
        // string and change nothing.
        string connectionId = setting.DU();
        SJ connection = GetConnection(connectionId);
        if (connection != null && connection.V() != null) {
          if (setting.Dj()) return connection.V().X();
          connection.V().k(setting.DN());
        }
        return "";
      }
      if (setting.u("AllowActiveMode")) {
        if (setting.Dj()) return V() ? "True" : "False";
        s(setting.DB());
        return "";
      }
      if (setting.u("AllowOverwrite")) {
        if (setting.Dj()) return Y() ? "True" : "False";
        m(setting.DB());
        return "";
      }
      if (setting.u("AllowCompression")) {
        if (setting.Dj()) return m() ? "True" : "False";
        V(setting.DB());
        return "";
      }
      if (setting.u("WelcomeMessage")) {
        if (setting.Dj()) return g();
        R(setting.DN());
        return "";
      }
      if (setting.u("ConnectionBacklog")) {
        if (setting.Dj()) return ((ipw240P.LL)this).m().ToString() ?? "";
        A(setting.Dp());
        return "";
      }
      if (setting.u("DefaultConnectionTimeout")) {
        if (setting.Dj()) return ((od)this).n().ToString() ?? "";
        NO(setting.Dp());
        return "";
      }
      if (setting.u("IncludeFiletimeAge")) {
        if (setting.Dj()) return z().ToString() ?? "";
        c(setting.Dp());
        return "";
      }
      // Both names refer to the same field, fsb.
      if (setting.u("DIPortRange") || setting.u("PassiveModePortRange")) {
        if (setting.Dj()) return s();
        i(setting.DN());
        return "";
      }
      if (setting.u("PassiveModeAddress")) {
        if (setting.Dj()) return o();
        n(setting.DN());
        return "";
      }
      if (setting.u("RequireReusePISSLSessionInDI")) {
        if (setting.Dj()) return fsd.ToString() ?? "";
        // The new value affects only connections created afterward, because jQ copies fsd when
        // each connection is built.
        fsd = setting.DB();
        return "";
      }
      return await BaseConfigAsync(setting);
    }

    #endregion Events

    #region Class Functions
    private SJ GetConnection(string connectionId) {
      return (SJ)(object)this.Sa(connectionId);
    }

    /// <summary>Find a user based on their id.</summary>
    public Sa z(string userId) {
      // A linear scan that returns the first user whose id matches exactly, or null when none
      // does.
      for (int index = 0; index < O.Count; index++) {
        Sa user = (Sa)O[index];
        if (user.b().Equals(userId)) return user;
      }
      return null;
    }

    private void LogInfo(string connectionId, string message) {
      // Info messages are dropped unless jr() is at least 1, and are raised at level 1.
      if (jr() < 1) return;
      b(connectionId, 1, message, "Info");
    }
    #endregion
    #region Delegates
    /// <summary>
    /// This method and those that follow forward to fse when it is set and do nothing otherwise, so
    /// raising an event with no handler attached is harmless.
    /// </summary>
    protected internal override void jE(string connectionId, int code, string text) {
      if (fse != null) {
        fse.b(connectionId, code, text);
      }
    }
    public void b(string connectionId, int level, string message, string type) {
      if (fse != null) {
        fse.U(connectionId, level, message, type);
      }
    }
    public void R(string connectionId, int code, string text) {
      if (fse != null) {
        fse.C(connectionId, code, text);
      }
    }
    public void J(string connectionId, string command, string path, string[] values) {
      if (fse != null) {
        fse.j(connectionId, command, path, values);
      }
    }
    public void b(string connectionId, string command, string path, bool flag, int[] codes, string[] texts) {
      if (fse != null) {
        fse.h(connectionId, command, path, flag, codes, texts);
      }
    }
    public void X(string connectionId, string path, bool flag, int[] codes, string[] texts) {
      if (fse != null) {
        fse.k(connectionId, path, flag, codes, texts);
      }
    }
    public void Q(string connectionId, string command, string path, bool flag, string[] values, string[] otherValues, int[] codes, string[] texts) {
      if (fse != null) {
        fse.V(connectionId, command, path, flag, values, otherValues, codes, texts);
      }
    }
    public void L(string connectionId, string path, bool flag, int[] codes, string[] texts) {
      if (fse != null) {
        fse.B(connectionId, path, flag, codes, texts);
      }
    }
    public void k(string connectionId, string path, bool flag, int[] codes, string[] texts) {
      if (fse != null) {
        fse.e(connectionId, path, flag, codes, texts);
      }
    }
    public void C(string connectionId, string path, long size, bool flag, string[] values, int[] codes, string[] texts) {
      if (fse != null) {
        fse.V(connectionId, path, size, flag, values, codes, texts);
      }
    }
    public void C(string connectionId, string path, bool flag, string[] values, int[] codes, string[] texts) {
      if (fse != null) {
        fse.t(connectionId, path, flag, values, codes, texts);
      }
    }
    public void J(string connectionId, string path, bool flag, string[] values, int[] codes, string[] texts) {
      if (fse != null) {
        fse.Y(connectionId, path, flag, values, codes, texts);
      }
    }
    public void w(string connectionId, string command, string path, bool flag, int[] codes, string[] texts) {
      if (fse != null) {
        fse.g(connectionId, command, path, flag, codes, texts);
      }
    }
    public void f(string connectionId, string path, long size, bool flag1, bool flag2, bool flag3, string[] values, int[] codes, string[] texts) {
      if (fse != null) {
        fse.O(connectionId, path, size, flag1, flag2, flag3, values, codes, texts);
      }
    }
    /// <summary>
    /// The rootDir, userDir and accept arrays are passed by reference, so the handler's writes
    /// reach the login code in s.
    /// </summary>
    public void s(string connectionId, string remoteHost, int remotePort, string userId, string password, string[] rootDir, string[] userDir, bool[] accept) {
      if (fse != null) {
        fse.S(connectionId, remoteHost, remotePort, userId, password, rootDir, userDir, accept);
      }
    }
    public void LR(string connectionId) {
      if (fse != null) {
        fse.V(connectionId);
      }
    }
    public void LL(string connectionId) {
      if (fse != null) {
        fse.S(connectionId);
      }
    }
    public void l(string connectionId, int code, bool[] flags) {
      if (fse != null) {
        fse.J(connectionId, code, flags);
      }
    }
    public void c(string connectionId, string path, int code) {
      if (fse != null) {
        fse.w(connectionId, path, code);
      }
    }
    public void q(string connectionId, string path, int code, long size, byte[] data) {
      if (fse != null) {
        fse.V(connectionId, path, code, size, data);
      }
    }
    public void r(string connectionId, string command, int code, int subCode, string text) {
      if (fse != null) {
        fse.f(connectionId, command, code, subCode, text);
      }
    }
    public void LW(string[] values) {
    }
    #endregion
    #region Helpers
    /// <summary>
    /// These wrappers give MI and H a way to call the base-class versions they override.
    /// </summary>
    private Task BaseShutdownAsync() => base.MI();
    private Task<string> BaseConfigAsync(dxV setting) => base.H(setting);
    #endregion
}
}
