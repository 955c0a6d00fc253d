/*
 * Holds proxy settings (server, port, user, password, authentication scheme) and keeps an
 * authorization value in e, which is rebuilt when the user or password changes. Static helpers
 * read proxy values through HXA.J from the Internet Settings key and check a host, port or
 * protocol against a semicolon-separated override list that may use '*' wildcards. Clone returns a
 * field-by-field copy.
 */
using System;

namespace pellelor
{
  internal sealed class HrZ : Hop
  {
    /// <summary>
    /// Authorization value: for scheme 0 it is "Basic " plus Hoc.I(1, "user:password"). XX sets a
    /// custom value, and a change of scheme clears it.
    /// </summary>
    public string e = "";
    private string password = "";
    private int port = 80;
    private string server = "";
    private int winScheme = 0;
    private string user = "";
    /// <summary>
    /// Scheme code; XU maps 0 to 6 to their names.
    /// </summary>
    private int authScheme = 0;
    private string proxyPassword = "";
    // properties
    private bool useWinAuth = false;
    private bool persistEncodedPassword = true;


    public HrZ()
    {
    }

    public HrZ(string host, int port) : this(host, port, "", "", 0, false)
    {
    }

    public HrZ(string host, int port, string user, string password) : this(host, port, user, password, 0, false)
    {
    }

    /// <summary>
    /// The password and the user are each set through a method that calls BuildAuthorization, so e
    /// reflects both once the user is set. The schema argument goes to winScheme, not authScheme.
    /// </summary>
    public HrZ(string host, int port, string user, string password, int schema, bool useWinIntegratedAuth)
    {
      this.Xc(host);
      this.Xj(password);
      this.Xo(port);
      this.XN(schema);
      this.Xe(user);
      this.Xd(useWinIntegratedAuth);
    }

    public string k()
    {
      return XU(authScheme);
    }

    public int R()
    {
      return authScheme;
    }

    public string M()
    {
      return this.e;
    }

    public string s()
    {
      return password;
    }

    public int u()
    {
      return this.port;
    }

    public string T()
    {
      return server;
    }

    public int n()
    {
      return winScheme;
    }

    public int XF(bool pUseWinDefaults)
    {
      // A winScheme of 0 reads as 3 only when defaults are requested.
      if (winScheme == 0 & pUseWinDefaults) return 3; else return winScheme;
    }

    public string L()
    {
      return user;
    }

    public bool q()
    {
      return useWinAuth;
    }

    public void Xl(int pScheme)
    {
      // Changing the scheme clears e and does not rebuild it. Switching to 3 also clears the user
      // and password. Going back to 0 leaves e empty until Xe or Xj is called.
      if (!(authScheme == pScheme)) {
        this.e = "";
        if (pScheme == 3) user = password = "";
      }
      authScheme = pScheme;
    }

    public void XX(string pCustom)
    {
      this.e = (System.Object)pCustom == null ? "" : pCustom;
      // A custom value always switches the scheme to 2.
      authScheme = 2;
    }

    public void Xj(string pPassword)
    {
      password = Hoc.M(pPassword);
      BuildAuthorization();
    }

    public void Xo(int pPort)
    {
      this.port = pPort;
    }

    public void Xc(string pServer)
    {
      server = (System.Object)pServer != null ? pServer : "";
    }

    public void XN(int pWinSchema)
    {
      winScheme = pWinSchema;
    }

    public void Xe(string pUser)
    {
      user = Hoc.M(pUser);
      BuildAuthorization();
    }

    public void XA(bool pPersistEncodedPassword)
    {
      persistEncodedPassword = pPersistEncodedPassword;
    }

    public void XS(string pProxyPassword)
    {
      proxyPassword = pProxyPassword;
    }

    public string J()
    {
      return proxyPassword;
    }

    public void Xd(bool pUseWinAuth)
    {
      useWinAuth = pUseWinAuth;
    }


    public static string XU(int pProxyAuthScheme)
    {
      switch (pProxyAuthScheme) {
        case 0:
          return "Basic";
        case 1:
          return "Digest";
        case 2:
          return "Proprietary";
        case 3:
          return "None";
        case 4:
          return "NTLM";
        case 5:
          return "Negotiate";
        case 6:
          return "Automatic";
      }

      // Unknown codes give an empty name.
      return "";
    }

    public static string J(string pDecodedPassword, HoV pPasswordFormat)
    {
      // Returns "" when HoX.k() is false.
      if (HoX.k()) {
        return HXS.QB(pDecodedPassword, pPasswordFormat);
      } else
        return "";
    }

    public static bool XZ(bool pThrow)
    {
      bool retval;
      try {
        // True only when ProxyEnable reads exactly "1"; a read failure throws only when pThrow is
        // set, and otherwise gives false.
        retval = HXA.J("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyEnable").Equals("1");
      } catch (System.Exception e) {
        if (pThrow) throw new Hoe(0, Hoe.R(e));
        retval = false;
      }

      return retval;
    }

    public static string ji(bool pThrow)
    {
      string retval;
      try {
        retval = HXA.J("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyServer");
      } catch (System.Exception e) {
        if (pThrow) throw new Hoe(0, Hoe.R(e));
        retval = "";
      }

      return retval;
    }

    public static bool a(string pHost, int pPortNum, string pProtocol)
    {
      try {
        // Any failure to read or match gives false, so the host is not treated as overridden.
        string ps = HXA.J("Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings", "ProxyOverride");
        return R(ps, pHost, pPortNum, pProtocol);
      } catch (System.Exception) {
        return false;
      }
    }

    public static bool R(string pOverrideString, string pProxyHost, int pPortNum, string pProtocol)
    {
      try {
        if ((System.Object)pOverrideString == null || pOverrideString.Trim().Length == 0) return false;
        string[] o = pOverrideString.Split(new char[1] {';'}, StringSplitOptions.RemoveEmptyEntries);
        for (int x = 0; x < o.Length; x++) {
          o[x] = o[x].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
        }

        if (o.Length == 0) return false;

        //check the protocol
        if ((System.Object)pProtocol != null && pProtocol.Trim().Length > 0) {
          pProtocol = pProtocol.Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
          if (!pProtocol.EndsWith("://", StringComparison.Ordinal)) pProtocol = pProtocol + "://";

          for (int i = 0; i < o.Length; i++) {
            if (o[i].Equals(pProtocol)) return true;
          }
        }

        //look for the port number
        if (pPortNum > 0) {
          for (int i = 0; i < o.Length; i++) {
            if (o[i].Equals(System.Convert.ToString(pPortNum) ?? "")) return true;
          }
        }

        if ((System.Object)pProxyHost != null && pProxyHost.Trim().Length > 0) {
          pProxyHost = pProxyHost.Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
          for (int i = 0; i < o.Length; i++) {
            if (o[i].ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals(pProxyHost)) return true;
            if (o[i].Contains("*")) {
              bool gotmatch = false;
              string hostcomp = pProxyHost;
              string overridecomp = o[i];

              while (hostcomp.Length > 0 && overridecomp.Length > 0) {
                if (overridecomp == "*") {
                  gotmatch = true;
                  break;
                }

                if (overridecomp[0] == '*') {
                  //eat stars
                  while (overridecomp.Length > 0 && overridecomp[0] == '*') {
                    overridecomp = Hoc.MK(overridecomp, 1);
                  }

                  if (overridecomp.Length == 0) {
                    //match remaining stars
                    gotmatch = true;
                    break;
                  }

                  int nextstar = overridecomp.IndexOf("*", StringComparison.Ordinal);
                  string backsrch = nextstar < 0 ? overridecomp : Hoc.T(overridecomp, 0, nextstar);
                  int backpos = hostcomp.IndexOf(backsrch, StringComparison.Ordinal);
                  if (backpos < 0) {
                    //no match
                    break;
                  }

                  hostcomp = Hoc.MK(hostcomp, backpos);
                  //start scanning
                } else {
                  //look for the next star
                  int nextstar = overridecomp.IndexOf("*", StringComparison.Ordinal);
                  if (nextstar < 0) {
                    //no more *'s, check for match
                    gotmatch = overridecomp.Equals(hostcomp);
                    break;
                  }

                  if (Hoc.T(hostcomp, 0, nextstar).Equals(Hoc.T(overridecomp, 0, nextstar))) {
                    hostcomp = Hoc.MK(hostcomp, nextstar);
                    overridecomp = Hoc.MK(overridecomp, nextstar);
                  } else {
                    //no match
                    break;
                  }
                }
              }

              if (gotmatch) return true;
            }
          }
        }

        return false;
      } catch (System.Exception) {
        return false;
      }
    }

    private void BuildAuthorization()
    {
      // For schemes other than 0, e only changes here, when the user or password is empty.
      if (user.Length == 0 || password.Length == 0) {
        this.e = "";
      }
      switch (authScheme) {
        case 0: {
            this.e = "Basic " + Hoc.I(1, user + ":" + password);
            break;
          }

        case 1:
          break;
        case 4:
          break;
      }
    }

    public override object Clone()
    {
      return MemberwiseClone();
    }


  }
}
