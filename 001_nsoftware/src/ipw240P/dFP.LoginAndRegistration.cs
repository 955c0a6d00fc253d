using System;
using System.Collections;
using System.Threading.Tasks;

namespace ipw240P {
    internal sealed partial class dFP: cQ, dBk {

#region Public Methods

#region Login

    /// <summary>
    /// Login to the XMPP server.
    /// </summary>
    /// <remarks>
    /// This method connects, opens the XML streams, negotiates security, optionally binds a resource and
    /// initiates an IM session, and sets the status to available.
    /// </remarks>
    public async Task LoginAsync() {
      try {
        await gW();

        cjc = 0;
        // Immediate encryption is used when mode is 1, or when mode is 0 and the port is not 5222;
        // e.g. mode 0 on port 5223 sets the flag, and on port 5222 it does not.
        bool flag = po() == 1 || (po() == 0 && TM() != 5222);
        jE(2, "Connecting to server.");
        mfy = flag ? 1 : 0;
        await b(true, true);

        int num = po();
        // This test must match the flag above so the secure handshake runs before any stream data
        // is sent.
        if (num == 1 || (num == 0 && TM() != 5222)) {
          await ph();
        }

        jE(2, "Opening XML streams.");
        await go();
        int num2 = po();

        // Port 5222 in mode 0, or mode 2, negotiates security inside the opened stream; if mdx is
        // false the login fails with error 606.
        if ((num2 == 0 && TM() == 5222) || num2 == 2) {
          if (mdx) {
            await IY();
          }
          else {
            throw new dxQ(606, "User requires SSL, but the server does not support it.");
          }
        }

        await If();

        // Runs only when mdw is set and mel holds at least one entry.
        if (mdw && mel.Count > 0) {
          await Ig();
        }

        if (mds) {
          jE(2, "Binding resource.");
          await II();
        }
        if (mdt) {
          jE(2, "Initiating IM session.");
          await IU();
        }

        if (mdv) {
          await Ij();
        }

        jE(2, "Setting status to 'available'.");
        await ES(true);
        jE(2, "Login complete.");
      }
      finally {
        ((Nr)this).J();
      }
    }

#endregion

#region Disconnect

    /// <summary>
    /// Disconnects from the XMPP server.
    /// </summary>
    /// <remarks>
    /// This method sets the status to unavailable and disconnects from the XMPP server.
    /// </remarks>
    public async Task DisconnectAsync() {
      // Taking and at once releasing the semaphore only waits out any operation holding it; it is
      // not held while disconnecting.
      await mga.WaitAsync();
      mga.Release();

      if (mdl && NC()) {
        try {
          ((Nr)this).R();
          IL();
          await ES(false);
          await gK();
        }
        finally {
          await IV();

          // Keep processing incoming data until the connection is reported closed, so no pending
          // input is left behind.
          while (NC()) {
            await MG();
          }

          byc = 0L;
        }
      }
    }

#endregion

#region Logout

    /// <summary>
    /// Logout from the XMPP server.
    /// </summary>
    /// <remarks>
    /// This method closes the XML streams. 
    /// </remarks>
    public async Task LogoutAsync() {
      if (mdl) {
        mdj.Xv(false);
        N.Xv(false);
        await Qa(mdh);
        // Cleared after the close is sent, so a second logout does nothing.
        mdl = false;

        if (mfl != null) {
          await mfl.b();
          mfl = null;
        }
      }
    }

#endregion

#region RegisterWithServer

    /// <summary>
    /// Queries the registration fields.
    /// </summary>
    /// <remarks>
    /// This method asks the server which fields are needed to register a user account. If not yet connected, it connects first and disconnects afterwards.
    /// </remarks>
    public async Task RegisterWithServerAsync(string fp) {
      await mga.WaitAsync();
      mga.Release();

      // Only a connection opened here is closed in the finally block; an existing one is left as
      // it is.
      bool flag = !NC();
      if (flag) {
        await gW();
        ((Nr)this).R();
        EH(fp);
        await b(true, true);
        await go();
      }

      string rs = "<iq type='get' id='" + IN();
      // The 'to' attribute is added only when meb is non-empty.
      if (meb != null && meb.Length > 0) {
        rs = rs + "' to='" + s();
      }
      rs += "'><query xmlns='jabber:iq:register'/></iq>";

      try {
        await b(rs, "iq", "", false);
      }
      finally {
        if (flag) {
          await NE();
        }
      }
    }

#endregion

#region AddRegistrationField

    /// <summary>
    /// Adds a registration field.
    /// </summary>
    public async Task AddRegistrationFieldAsync(string name, string value) {
      MM.g(mem, name, new dFS(name, value));
    }

#endregion

#endregion

#region Private Methods

    private async Task OpenStreamAsync() {
      string header = "<?xml version='1.0'?><stream:stream to='" + s() + "' xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams' version='1.0'>";
      await Qa(header);
      // Marked open before waiting, so a logout during the wait still closes the stream.
      mdl = true;

      // Both flags must be set by incoming processing before the stream is usable; this loops
      // until then.
      while (!mdm || !mfg) {
        await MG();
      }
    }

    private async Task SubmitRegistrationAsync(string fp) {
      bool flag = !NC();
      if (flag) {
        await gW();
        ((Nr)this).R();
        EH(fp);
        await b(true, true);
        await go();
      }

      dFS dfsusr = w("username", true);
      // Empty username and password fields fall back to mdy.M and med.
      if (dfsusr.m().Length == 0) {
        dfsusr.X(mdy.M);
      }
      dFS dfspwd = w("password", true);
      if (dfspwd.m().Length == 0) {
        dfspwd.X(med);
      }

      dSr oDocument = new dSr();
      IEnumerator enumerator = MM.R(mem);
      while (enumerator.MoveNext()) {
        dFS dfsNew = (dFS)MM.E(mem, enumerator.Current);
        // Fields with an empty value are left out of the request.
        if (dfsNew.j.Length > 0) {
          oDocument.CL("<" + dfsNew.x + ">" + dfsNew.j + "</" + dfsNew.x + ">");
        }
      }

      // send register message
      string outgoing = "<iq type='set' to='" + s() + "' id='" + IN();
      outgoing = outgoing + "'><query xmlns='jabber:iq:register'>" + oDocument.Y() + "</query></iq>";

      try {
        await b(outgoing, "iq", "", false);
      }
      finally {
        if (flag) {
          await NE();
        }
      }
    }

#endregion

    }
}
