/*
 * Runs the server side of an FTP service on top of a base connection-handling class. It keeps a
 * list of user accounts and builds a session object for each accepted socket. Protocol events go
 * to an optional event sink held in eql, and each notification is skipped when that sink is null.
 * Logins go through rr, which finds or creates a user, lets the sink accept the login and change
 * its directories, then attaches the user to the connection or detaches it. The periodic task p
 * disconnects connections idle longer than y seconds and then runs the base housekeeping, while B
 * reads or writes settings by name. A second small class is a connection type whose Clone always
 * throws.
 */
using System;
using System.Net.Sockets;
using System.Collections;
using pellelor;

namespace pellelor
{
  /// <exclude/>
  internal sealed class lF : jF
  {
    public String J()
    {
      return eqd;
    }

    public String M()
    {
      return j;
    }

    public Boolean E()
    {
      return eqf;
    }

    public Boolean h()
    {
      return eqg;
    }

    public Boolean I()
    {
      return H;
    }

    /// <summary>
    /// Both the DIPortRange and PassiveModePortRange settings read and write this one field.
    /// </summary>
    public String n()
    {
      return eqh;
    }

    public int x()
    {
      return eqi;
    }

    public String D()
    {
    return Q;
    }

    public void k(String welcomeMessage)
    {
      eqd = welcomeMessage;
    }

    public void R(Boolean allowOverwrite)
    {
      eqf = allowOverwrite;
    }

    public void C(Boolean allowCompression)
    {
      eqg = allowCompression;
    }

    public void n(Boolean allowActiveMode)
    {
      H = allowActiveMode;
    }

    public void v(String portRange)
    {
      eqh = portRange;
    }

    public void G(int value)
    {
      eqi = value;
    }

    public void L(String passiveAddress)
    {
    Q = passiveAddress;
    }

  public String Y()
  {
    return eqc;
  }

    /// <summary>
    /// This is the value exposed through the IncludeFiletimeAge setting in B.
    /// </summary>
    public int L()
    {
      return eqk;
    }

    public void D(int filetimeAge)
    {
      eqk = filetimeAge;
    }

    /// <summary>
    /// Rejects zero and negative values with error 202 before the base class stores anything, so a
    /// timeout of 0 or -5 never reaches base.we.
    /// </summary>
    public override void we(int timeout)
    {
      if (!(timeout > 0))
      {
        throw new rQX(202, "DefaultTimeout must be a positive value.");
      }
      base.we(timeout);
    }

    /// <summary>
    /// User names must be unique under O's case-sensitive match, and a duplicate raises error 200.
    /// Because the method is async with no await, that exception is stored in the returned Task
    /// rather than thrown at the call. The new user gets its back-reference through wU(this) before
    /// it joins eqj.
    /// </summary>
    public async System.Threading.Tasks.Task J(String userName, String password, String rootDirectory, String remoteRootDirectory, int permissions)
    {
      lX user;
      user = O(userName);
      if (user != null)
      {
        throw new rQX(200, "The user \"" + userName + "\" already exists.");
      }
      user = new lX(userName, password, rootDirectory, remoteRootDirectory, permissions);
      user.wU(this);
      eqj.Add(user);
    }

  /// <summary>
  /// Error 201 is raised for an unknown name. The user leaves eqj before its back-reference is
  /// cleared with wU(null).
  /// </summary>
  public async System.Threading.Tasks.Task h(String userName)
  {
    lX user;
    user = O(userName);
    if (user == null)
    {
      throw new rQX(201, "The user \"" + userName + "\" does not exist.");
    }
    eqj.Remove(user);
    user.wU(null);
  }

    /// <summary>
    /// This and the next three methods resolve the id through T, raise error 202 when no connection
    /// matches, and then hand the remaining arguments to that connection unchanged.
    /// </summary>
    public async System.Threading.Tasks.Task c(String connectionId, String text, long length, String name, Boolean flag,
    int code, String description)
    {
      lV connection;
      connection = T(connectionId);
      if (connection == null)
      {
        throw new rQX(202, "The FTP connection \"" + connectionId + "\" does not exist.");
      }
      connection.y(text, length, name, flag, code, description);
    }

  public async System.Threading.Tasks.Task J(String connectionId, rmU data)
  {
    lV connection;
    connection = T(connectionId);
    if (connection == null)
    {
      throw new rQX(202, "The FTP connection \"" + connectionId + "\" does not exist.");
    }
    connection.Y(data);
  }

  public async System.Threading.Tasks.Task M(String connectionId, rmU data)
  {
    lV connection;
    connection = T(connectionId);
    if (connection == null)
    {
      throw new rQX(202, "The FTP connection \"" + connectionId + "\" does not exist.");
    }
    connection.L(data);
  }

    /// <summary>
    /// p calls this for each connection it finds idle, and awaits the disconnect.
    /// </summary>
    public async System.Threading.Tasks.Task u(String connectionId)
    {
      lV connection;
      connection = T(connectionId);
      if (connection == null)
      {
        throw new rQX(202, "The FTP connection \"" + connectionId + "\" does not exist.");
      }
      await connection.M();
    }

    public override async System.Threading.Tasks.Task p()
    {
      // A y of zero or less turns idle checking off, but the base housekeeping at the end still
      // runs.
      if (y > 0)
      {
        String connectionIds = fth;
        System.Collections.IEnumerator connections = pellelor.rg.e(connectionIds);
        long now = rmH.v();
        // y is scaled by 1000 before it is compared with the gap between rmH.v() and
        // connection.J(). For example, y = 30 gives a limit of 30000, so a connection whose gap is
        // 30001 is collected.
        long idleLimit = y * 1000;
        rmp idleConnections = new rmp();
        while (connections.MoveNext())
        {
          String connectionId = connections.Current.ToString();
          lV connection = T(connectionId);
          // An id that no longer resolves to a connection is skipped and never disconnected.
          if (connection != null && now - connection.J() > idleLimit)
          {
            idleConnections.Add(connectionId);
          }
        }
        // Every idle id is gathered before any disconnect starts; each one is then logged and
        // disconnected in turn.
        int index = 0;
        while (index < idleConnections.Count)
        {
          String connectionId = (String)idleConnections[index];
          E(connectionId, "The FTP connection '" + connectionId + "' has been idle for '" + y + "' seconds and will be disconnected.");
          await u(connectionId);
          index = index + 1;
        }
      }
      await W();
    }

    /// <summary>
    /// accepted is a one-element array so the event sink can set the login result through F. A
    /// registered user starts with the result of an exact, case-sensitive password comparison. An
    /// unknown name gets a new user with root eqe, permissions 65535 and a starting result of
    /// false, so only the sink can accept it. The method returns the final value of accepted[0].
    /// </summary>
    public Boolean rr(lV connection, String userName, String password)
    {
      Boolean[] accepted = new Boolean[1];
      lX user = null;
      lX existing = O(userName);
      if (existing != null)
      {
        user = existing.x();
        accepted[0] = existing.M().Equals(password);
      }
      else
      {
        user = new lX(userName, password, eqe, "", 65535);
      }
      // When rQF.Hb holds for the user's root, eqe is used instead; the remote root falls back to
      // j in the same way.
      if (rQF.Hb(user.E()))
        user.wA(eqe);
      if (rQF.Hb(user.I()))
        user.wd(j);
      user.wU(this);
      // The user is attached before the event fires, so the sink sees the connection with its user
      // already set. A rejected login detaches it again.
      connection.D(user);
      // These one-element arrays let the sink replace the root and home directories. A replacement
      // is applied only on acceptance, and only when rQF.Hb does not hold for the returned value.
      String[] rootDirectory = new String[] { user.E() };
      String[] homeDirectory = new String[] { user.h() };
      F(connection.v(), connection.s(), connection.L(), userName, password, rootDirectory, homeDirectory, accepted);
      if (accepted[0])
      {
        if (!rQF.Hb(rootDirectory[0]))
          user.wA(rootDirectory[0]);
        if (!rQF.Hb(homeDirectory[0]))
          user.wS(homeDirectory[0]);
        E(connection.v(), "Set the root directory to \"" + user.E() + "\".");
        E(connection.v(), "User " + user.J() + " logged on from IP address " + connection.eP() + ".");
      }
      else
      {
        connection.D((lX)null);
      }
      return accepted[0];
    }

    /// <summary>
    /// Builds the session object for a newly accepted socket and copies the server-wide values onto
    /// it, such as the line terminator eqb, the buffer sizes i and r, the timeout G() and the id.
    /// </summary>
    protected internal override yj rp(Socket socket, String connectionId)
    {
      lV connection = new lV(this, socket, ((rm)this).k, connectionId);
      connection.y(tU());
      connection.elb = eqb;
      connection.E(pellelor.rg.Z(socket));
      connection.h(pellelor.rg.ri(socket));
      connection.rm(HK());
      connection.I(i);
      connection.n(r);
      ((yj)connection).q(G());
      connection.vS(wR());
      connection.J(connectionId);
      connection.IS(ftg);
      return connection;
    }

    /// <summary>
    /// Passes the call straight to rB, so the sink decides through accept[0].
    /// </summary>
    protected internal override void d(String connectionId, int code, Boolean[] accept)
    {
      rB(connectionId, code, accept);
    }

    /// <summary>
    /// The connection is looked up with no null check. The a notification fires before any welcome
    /// text is sent.
    /// </summary>
    protected internal override async System.Threading.Tasks.Task U(String connectionId, int statusCode, String description)
    {
      lV connection;
      connection = T(connectionId);
      a(connection.v());
      // The welcome is sent only for status 0 and only when connection.n() is false.
      if (statusCode == 0 && !connection.n())
      {
        if (eqd.Contains("\r") || eqd.Contains("\n"))
        {
          // CRLF and bare CR are both turned into LF before splitting, so mixed line endings yield
          // the same lines.
          String message = eqd.Replace("\r\n", "\n").Replace('\r', '\n');
          String[] lines = rQF.D(message, "\n", false, true);
          String reply = "";
          int index = 0;
          // Every line but the last is prefixed with "220-" and ended with eqb, and the last line
          // gets "220 ". For example, "Hi\r\nThere" becomes "220-Hi" + eqb + "220 There", which is
          // sent as prebuilt text with code -1, unlike the single-line case.
          while (index < lines.Length - 1)
          {
            reply += "220-" + lines[index] + eqb;
            index = index + 1;
          }
          reply += "220 " + lines[lines.Length - 1];
          await connection.v(-1, reply);
        }
        else
        {
          await connection.v(220, eqd);
        }
      }
    }

    protected internal override async System.Threading.Tasks.Task Z(String connectionId, int statusCode, String description)
    {
      lV connection;
      connection = T(connectionId);
      E(connection.v(), (connection.f() == null ? "TCP client disconnected. IP address " : "User " + connection.f().J() + " logged off. IP address ") + connection.eP() + ".");
      I(connection.v());
    }

    /// <summary>
    /// For each recognised name, the current value is returned as a string when setting.E() holds;
    /// otherwise the value carried by the setting is stored and an empty string is returned.
    /// Boolean values come back as "True" or "False". Any name not matched here goes to the base
    /// class through Xk.
    /// </summary>
    protected internal override async System.Threading.Tasks.Task<String> B(rQm setting)
    {
      String ac = "";
      if (setting.J("DefaultDIInBufferSize"))
      {
        if (setting.E())
        {
          ac = i.ToString() ?? "";
        }
        else
        {
          i = setting.D();
        }
      }
      else
      {
        if (setting.J("DefaultDIOutBufferSize"))
        {
          if (setting.E())
          {
            ac = r.ToString() ?? "";
          }
          else
          {
            r = setting.D();
          }
        }
        else
        {
          if (setting.J("DefaultRemoteRootDir"))
          {
            if (setting.E())
            {
              ac = M();
            }
            else
            {
              j = setting.I();
            }
          }
          else
          {
            // This setting works on one connection's user, named by setting.M(). If the connection
            // or its user is missing, nothing changes and an empty string is returned.
            if (setting.J("RemoteRootDir"))
            {
              String connectionId = setting.M();
              lV connection = T(connectionId);
              if (connection != null && connection.f() != null)
              {
                if (setting.E())
                {
                  ac = connection.f().I();
                }
                else
                {
                  connection.f().wd(setting.I());
                }
              }
            }
            else
            {
              if (setting.J("AllowActiveMode"))
              {
                if (setting.E())
                {
                  ac = I() ? "True" : "False";
                }
                else
                {
                  n(setting.x());
                }
              }
              else
              {
                if (setting.J("AllowOverwrite"))
                {
                  if (setting.E())
                  {
                    ac = E() ? "True" : "False";
                  }
                  else
                  {
                    R(setting.x());
                  }
                }
                else
                {
                  if (setting.J("AllowCompression"))
                  {
                    if (setting.E())
                    {
                      ac = h() ? "True" : "False";
                    }
                    else
                    {
                      C(setting.x());
                    }
                  }
                  else
                  {
                    if (setting.J("WelcomeMessage"))
                    {
                      if (setting.E())
                      {
                        ac = J();
                      }
                      else
                      {
                        k(setting.I());
                      }
                    }
                    else
                    {
                      if (setting.J("ConnectionBacklog"))
                      {
                        if (setting.E())
                        {
                          ac = ((ol)this).tA().ToString() ?? "";
                        }
                        else
                        {
                          Ki(setting.D());
                        }
                      }
                      else
                      {
                        if (setting.J("DefaultConnectionTimeout"))
                        {
                          if (setting.E())
                          {
                            ac = G().ToString() ?? "";
                          }
                          else
                          {
                            ((yj)this).q(setting.D());
                          }
                        }
                        else
                        {
                          if (setting.J("IncludeFiletimeAge"))
                          {
                            if (setting.E())
                            {
                              ac = L().ToString() ?? "";
                            }
                            else
                            {
                              D(setting.D());
                            }
                          }
                          else
                          {
                            // These two names are aliases for the same stored range.
                            if (setting.J("DIPortRange") || setting.J("PassiveModePortRange"))
                            {
                              if (setting.E())
                              {
                                ac = n();
                              }
                              else
                              {
                                v(setting.I());
                              }
                            }
                            else
                            {
                              if (setting.J("PassiveModeAddress"))
                              {
                                if (setting.E())
                                {
                                  ac = D();
                                }
                                else
                                {
                                  L(setting.I());
                                }
                              }
                              else
                              {
                                String result = await Xk(setting);
                                ac = result;
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
      return ac;
    }

    /// <summary>
    /// Narrows the base lookup to lV. A null result passes through as null, while an entry of
    /// another type would raise InvalidCastException.
    /// </summary>
    private lV T(String connectionId)
    {
      return (lV)base.T(connectionId);
    }

    /// <summary>
    /// Scans eqj in order with ordinal, case-sensitive string equality and returns the first match,
    /// or null when no user matches.
    /// </summary>
    public lX O(String userName)
    {
      int index = 0;
      while (index < eqj.Count)
      {
        lX user = (lX)eqj[index];
        if (user.J().Equals(userName))
          return user;
        index = index + 1;
      }
      return null;
    }

    /// <summary>
    /// Writes an "Info" entry at log level 1 only when H() is at least 1; below that the message is
    /// dropped.
    /// </summary>
    private void E(String connectionId, String message)
    {
      if (!(H() < 1))
        F(connectionId, 1, message, "Info");
    }

    /// <summary>
    /// Each forwarder from here down passes its arguments to eql unchanged and does nothing when no
    /// sink is set. Its array parameters let the sink write results back to the caller.
    /// </summary>
    protected internal override void ri(String connectionId, int errorCode, String description)
    {
      if (eql != null)
      {
        eql.J(connectionId, errorCode, description);
      }
    }

    public void F(String connectionId, int logLevel, String message, String logType)
    {
      if (eql != null)
      {
        eql.J(connectionId, logLevel, message, logType);
      }
    }

    public void rH(String connectionId, int code, String description)
    {
      if (eql != null)
      {
        eql.M(connectionId, code, description);
      }
    }

    public void l(String connectionId, String command, String parameters, String[] result)
    {
      if (eql != null)
      {
        eql.M(connectionId, command, parameters, result);
      }
    }

    public void R(String connectionId, String path, String target, Boolean flag, int[] replyCode, String[] replyText)
    {
      if (eql != null)
      {
        eql.t(connectionId, path, target, flag, replyCode, replyText);
      }
    }

    public void M(String connectionId, String path, Boolean flag, int[] replyCode, String[] replyText)
    {
      if (eql != null)
      {
        eql.i(connectionId, path, flag, replyCode, replyText);
      }
    }

    public void R(String connectionId, String path, String options, Boolean flag, String[] fileList, String[] details, int[] replyCode, String[] replyText)
    {
      if (eql != null)
      {
        eql.J(connectionId, path, options, flag, fileList, details, replyCode, replyText);
      }
    }

    public void A(String connectionId, String path, Boolean flag, int[] replyCode, String[] replyText)
    {
      if (eql != null)
      {
        eql.r(connectionId, path, flag, replyCode, replyText);
      }
    }

    public void o(String connectionId, String path, Boolean flag, int[] replyCode, String[] replyText)
    {
      if (eql != null)
      {
        eql.H(connectionId, path, flag, replyCode, replyText);
      }
    }

    public void w(String connectionId, String path, long offset, Boolean flag, String[] localFile, int[] replyCode, String[] replyText)
    {
      if (eql != null)
      {
        eql.r(connectionId, path, offset, flag, localFile, replyCode, replyText);
      }
    }

    public void F(String connectionId, String path, Boolean flag, String[] localFile, int[] replyCode, String[] replyText)
    {
      if (eql != null)
      {
        eql.l(connectionId, path, flag, localFile, replyCode, replyText);
      }
    }

    public void V(String connectionId, String path, Boolean flag, String[] localFile, int[] replyCode, String[] replyText)
    {
      if (eql != null)
      {
        eql.j(connectionId, path, flag, localFile, replyCode, replyText);
      }
    }

    public void g(String connectionId, String path, String newPath, Boolean flag, int[] replyCode, String[] replyText)
    {
      if (eql != null)
      {
        eql.X(connectionId, path, newPath, flag, replyCode, replyText);
      }
    }

    public void t(String connectionId, String path, long offset, Boolean append, Boolean unique, Boolean flag, String[] localFile, int[] replyCode,
    String[] replyText)
    {
      if (eql != null)
      {
        eql.J(connectionId, path, offset, append, unique, flag, localFile, replyCode, replyText);
      }
    }

    /// <summary>
    /// rr uses this forwarder for login decisions, so with no sink the login result stays as rr
    /// first set it.
    /// </summary>
    public void F(String connectionId, String address, int port, String userName, String password, String[] rootDirectory, String[] homeDirectory, Boolean[] accept)
    {
      if (eql != null)
      {
        eql.M(connectionId, address, port, userName, password, rootDirectory, homeDirectory, accept);
      }
    }

    /// <summary>
    /// U calls this for each connection before the welcome is sent.
    /// </summary>
    public void a(String connectionId)
    {
      if (eql != null)
      {
        eql.J(connectionId);
      }
    }

    /// <summary>
    /// Z calls this after it logs the disconnect.
    /// </summary>
    public void I(String connectionId)
    {
      if (eql != null)
      {
        eql.M(connectionId);
      }
    }

    /// <summary>
    /// d routes its accept decision here, so with no sink accept keeps whatever value the caller
    /// set.
    /// </summary>
    public void rB(String connectionId, int code, Boolean[] accept)
    {
      if (eql != null)
      {
        eql.A(connectionId, code, accept);
      }
    }

    public void ry(String connectionId, String path, int direction)
    {
      if (eql != null)
      {
        eql.o(connectionId, path, direction);
      }
    }

    public void E(String connectionId, String path, int direction, long bytesTransferred, byte[] data)
    {
      if (eql != null)
      {
        eql.B(connectionId, path, direction, bytesTransferred, data);
      }
    }

    public void S(String connectionId, String path, int direction, int statusCode, String description)
    {
      if (eql != null)
      {
        eql.w(connectionId, path, direction, statusCode, description);
      }
    }

    /// <summary>
    /// These two helpers give the async overrides p and B a way to call the base class versions of
    /// p and B.
    /// </summary>
    private System.Threading.Tasks.Task W() => base.p();
    private System.Threading.Tasks.Task<String> Xk(rQm setting) => base.B(setting);
  }

  /// <exclude/>
  internal sealed class jB : yj, ICloneable
  {
    /// <summary>
    /// The base class receives null as its first argument. Then the fields are reset and the owner
    /// is stored in m.
    /// </summary>
    internal jB(jw owner, Socket socket, Object state, String connectionId) : base(null, socket, state)
    {
      m = null;
      t = 0;
      l = 0;
      G = "";
      m = owner;
    }

    /// <summary>
    /// Cloning is refused every time with error 702.
    /// </summary>
    public Object Clone()
    {
      throw new rQX(702, "Clone is not supported by Connection.");
    }
  }
}
