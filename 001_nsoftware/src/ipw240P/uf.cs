/*
 * Adds secure-socket handling on top of the Mh base by keeping one uZ connection object per remote
 * host and port when X is set. When u is set, incoming datagrams reach W, which looks up or
 * creates a connection in the shared dictionary m and starts an accept thread tracked by an
 * AcceptState in fgu. TG pumps those accept states and each connection, and o tears them all down
 * on deactivation. When u is clear, a single connection in fgy carries outgoing data from Tb. The
 * lock object bmw guards p, the dictionary updates and additions to fgu.
 */
using System;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;

namespace ipw240p {
  internal class uf : Mh, yp {
    // *** METHODS ***
    public virtual void B(bool ab) {
      // Setting the current value again is allowed even while active, because the early return
      // comes before the Tu() check.
      if (ab == X) return;  // not changing
      if (this.Tu()) throw new hua(117, "Cannot change the SSLEnabled when control is Active.");

      X = ab;
    }

    public virtual void g(bool ab) { fgg = ab; }

    public virtual async System.Threading.Tasks.Task D(bool ab) {
      // Written under bmw so that LX, which W calls to decide whether new connections may be
      // created, sees a consistent value.
      lock (bmw) { p = ab; }
    }

    public virtual void U(re ab) { fgi = ab; }

    public virtual void E(bool ab) { fgs = ab; }

    /** @return Whether to use secure sockets. */
    public virtual bool LT() { return X; }

    public bool LX() {
      lock (bmw) { return p; } 
    }

    public virtual bool LJ() { return fgg; }

    /** @return A CertEncoded representing the server certificate. */
    public virtual re LC() { return fgi; }

    public virtual bool LL() { return fgs; }

    public System.Collections.Concurrent.ConcurrentDictionary<object, object> Lf() { return m; }

    private uZ GetConnection(string ab, int ac) {
      lock (bmw) {
        if (fgy != null && ab.Equals(fgy.M()) && (ac == fgy.E())) {
          return fgy;
        }

        return (uZ)Jp.w(Lf(), ab + ":" + ac.ToString());

      }
    }

    /// <summary>
    /// ac selects strict mode: with ac true an unknown id throws a hua, and with ac false it
    /// returns null.
    /// </summary>
    protected internal uZ k(string ab, bool ac) {
      lock (bmw) {
        uZ connection = null;
        Object thisObject = null;

        m.TryGetValue(ab, out thisObject);
        connection = (thisObject == null) ? null : (thisObject as uZ);
        if (ac && connection == null)
          throw new hua("Invalid ConnectionId: " + ab);
        return connection;
      }
    }

    private void AddConnection(uZ ab) {
      lock (bmw) {
        Jp.E(m, ab.A(), ab);
      }
    }

    private void ClearConnections() {
      lock (bmw) {
        m.Clear();
      }
    }

    private void RemoveConnection(string ab) {
      lock (bmw) {
        Object ignoredObject = null;
        m.TryRemove(ab, out ignoredObject);
      }
    }

    /// <summary>
    /// Copies every connection-level setting from this object into a new uZ. It must run before the
    /// connection is added or used, because later changes to these fields do not reach connections
    /// that already exist.
    /// </summary>
    protected internal void l(uZ ab, string ac, int ag) {
      ab.l(ac + ":" + ag.ToString());
      ab.g(ac);
      ab.x(ag);
      ab.A(this.qx());
      ab.Q(this.qB());
      // A value of zero from XG() is replaced by 5, so XG() = 0 passes 5 and XG() = 30 passes 30.
      ab.D().qC((XG() == 0) ? 5 : XG());
      ab.D().D(fgg);
      ab.D().s(fgi);
      ab.D().x(Q);
      ab.D().Te(cet);
      ab.D().B(H);
      ab.D().H(fgl);
      ab.D().g(fgf);
      ab.D().qx(fgs);
      ab.D().qK(fgt);
      ab.D().qB(fgv);
      ab.D().qD(fgw);
      ab.D().p(fgj);
      ab.D().O(fgm);
      ab.D().r(e);
      ab.D().y(v);
      ab.D().t(fgo);
      ab.D().j(fgp);
      ab.D().w(fgn);
      ab.D().A(fgq);
      ab.D().qs(fgr);
      ab.D().qq(x);
    }

    public async override System.Threading.Tasks.Task o(bool ab)
    {
      // Asking for the state the object is already in does nothing.
      if (this.Tu() == ab) return;

      if (u) {
        // Activation with X and fgx both set needs fgi and a private key on it (fgi.vC()),
        // otherwise it fails with hua 404 before anything changes.
        if (ab && X && fgx) {
          if (fgi == null) throw new hua(404, "Server certificate is required");
          if (!fgi.vC()) throw new hua(404, "Server certificate private key is required");
        }

        //making sure there are no lingering connections    
        if (!ab && X) {
          // While fgh is true, TG waits on each running accept instead of skipping it, so the XV
          // loop can drain fgu to zero.
          fgh = true;
          while (fgu.Count > 0) {
            await XV();
          }

          var connIds = Jp.k(m);
          while (connIds.MoveNext()) {
            uZ conn = k((string)connIds.Current, false);
            if (conn != null) await conn.D().j();
          }

          ClearConnections();
          fgh = false;
        }
      } else {
        if (!ab && X && fgy != null) await fgy.D().j();
      }

      // p is updated only after the base state change, so W cannot create connections before
      // activation finishes, and after deactivation p is cleared last.
      await base.o(ab);

      if (u) {
        await D(ab);
      }
    }

    internal async override System.Threading.Tasks.Task TG(int ab) {
      await base.TG(ab);
      // Only the per-connection housekeeping below depends on u; the base pump always runs.
      if (!u) return;

      hyB stillRunning = new hyB();
      int i;

      for (i = 0; i < fgu.Count; i++) {
        AcceptState connArgs = (AcceptState)fgu[i];
        // Running accepts are kept for the next pass. Finished ones with an Error are reported and
        // their connection removed, and finished ones without an error are simply dropped.
        if (connArgs.IsRunning()) {
          if (fgh) {
            await connArgs.WaitAsync();
          }
          stillRunning.Add(connArgs);
        } else if (connArgs.Error != null) {
          V(connArgs.Connection, 1, "Accept error" + hua.l(connArgs.Error), "Info");
          RemoveConnection(connArgs.Connection.A());
        }
        connArgs = null;
      }

      // don't want to keep refs to finished threads
      fgu = stillRunning;

      var connectionsCopy = m;
      var keys = Jp.k(connectionsCopy);

      while (keys.MoveNext()) {
        uZ connection = (uZ)Jp.w(connectionsCopy, keys.Current);
        // Only connections whose pG() is true get Xa. A hua from Xa is reported through Tu and
        // then closes that one connection, so it does not stop the loop over the rest.
        if (connection != null && connection.D().pG()) {
          hua huaConnectionEx = null;

          try {
            await connection.D().Xa();
          } catch (hua huaEx) {
            huaConnectionEx = huaEx;
          }

          if (huaConnectionEx != null) {
            Tu(connection, 0, "DoEvents error: " + huaConnectionEx.k());

            await connection.D().j();
          }

          huaConnectionEx = null;
        }
        connection = null;
      }
    }

    protected internal async override System.Threading.Tasks.Task<string> q(hus ab) {
      String propValue = "";

      // Each branch reads when ab.y() is true and writes otherwise, and the read result is
      // returned as a string. Names that match no branch go to the base class.
      if (ab.l("EnabledCipherSuites") || ab.l("SSLEnabledCipherSuites")) {
        if (ab.y()) propValue = fgl;
        else fgl = ab.M();
      } else if (ab.l("MaxConnections")) {
        if (ab.y()) propValue = fgk.ToString();
        else fgk = ab.t();
      } else if (ab.l("KeepAliveMode")) {
        if (ab.y()) propValue = fgt.ToString();
        else fgt = ab.t();
      } else if (ab.l("LogSSLPackets")) {
        if (ab.y()) propValue = H.ToString();
        else H = ab.A();
      } else if (ab.l("KeepAliveTime")) {
        if (ab.y()) propValue = fgv.ToString();
        else fgv = ab.t();
      } else if (ab.l("KeepAliveInterval")) {
        if (ab.y()) propValue = fgw.ToString();
        else fgw = ab.t();
      } else if (ab.l("UseRawPublicKey")) {
        if (ab.y()) propValue = fgj.T.ToString();
        else fgj.T = ab.A();
      } else if (ab.l("CACertFilePaths")) {
        if (ab.y()) propValue = fgm;
        else fgm = ab.M();
      } else if (ab.l("SSLCACerts")) {
        if (ab.y()) propValue = e;
        else e = ab.M();
      } else if (ab.l("ReuseSSLSession")) {
        if (ab.y()) propValue = v.ToString();
        else v = ab.A();
      } else if (ab.l("SSLCheckCRL")) {
        if (ab.y()) propValue = fgj.c.ToString();
        else fgj.c = ab.t();
      } else if (ab.l("SSLCheckOCSP")) {
        if (ab.y()) propValue = fgj.p.ToString();
        else fgj.p = ab.t();
      } else if (ab.l("SSLEnableRenegotiation")) {
        if (ab.y()) propValue = fgo.ToString();
        else fgo = ab.A();
      } else if (ab.y() &&
        (ab.l("SSLNegotiatedVersion") || ab.l("SSLNegotiatedCipher") || ab.l("SSLNegotiatedCipherSuite") ||
          ab.l("SSLNegotiatedKeySize") || ab.l("SSLNegotiatedKeyExchange") || ab.l("SSLNegotiatedKeyExchangeSize"))) {

        Hashtable conns = null;

        // An id for which huu.oS holds reads fgy's values. Any other id must name a known
        // connection, or k throws. A value missing from that connection's table reads as "".
        string connId = ab.D();
        if (huu.oS(connId))
          conns = fgy.D().H();
        else
          conns = k(connId, true).D().H();

        if (!conns.ContainsKey(ab.k()))
          propValue = "";
        else
          propValue = (string)Jp.K(conns, ab.k());

      } else if (ab.l("SSLSecurityFlags")) {
        if (ab.y()) propValue = fgp.ToString();
        else fgp = ab.t();
      } else if (ab.l("SSLServerCACerts") || ab.l("SSLClientCACerts")) {
        if (ab.y()) propValue = fgn;
        else fgn = ab.M();
      } else if (ab.l("SignatureAlgorithms") || ab.l("TLS12SignatureAlgorithms")) {
        if (ab.y()) propValue = fgq;
        else fgq = ab.M();
      } else if (ab.l("SupportedGroups") || ab.l("TLS12SupportedGroups")) {
        if (ab.y()) propValue = fgr;
        else fgr = ab.M();
      } else if (ab.l("SSLEnabledProtocols")) {
        // Reads and writes both return the fixed value 3072, and a write stores nothing.
        propValue = 3072.ToString();
      } else if (ab.l("SSLKeyLogFile")) {
        if (ab.y()) propValue = x;
        else x = ab.M();
      } else
        propValue = await base.q(ab);

      return propValue;
    }

    public virtual void M(re ab) { Q = ab; }

    public virtual re LW() { return Q; }

    public virtual re Lm() {
      uZ qVar = this.fgy;
      // Returns null unless fgy exists and its c() is true.
      if (qVar != null && qVar.D().c()) return qVar.D().v(); else return null;
    }

    public async override System.Threading.Tasks.Task Tb(byte[] ab)
    {
      if (X) {
        uZ connection = GetConnection(this.qp(), this.qi());
        // With no matching connection, any old fgy is closed and replaced by a freshly configured
        // one for qp()/qi(). U() is awaited on it before the data is sent.
        if (connection == null) {
          if (this.fgy != null) await this.fgy.D().j();
          this.LS();
          await this.fgy.D().U();
          connection = this.fgy;
        }
        await connection.D().qN(ab);
      } else {
        await base.Tb(ab);
      }
    }

    protected internal uZ LS() {
      this.fgy = new uZ(this, this.bmw);
      this.l(this.fgy, this.qp(), this.qi());
      return this.fgy;
    }

    public async override System.Threading.Tasks.Task W(byte[] ab, string ac, int ag) {
      if (!this.X) {
        // Without X, the data goes straight to G with an empty connection id.
        await G("", ac, ag, ab);
        return;
      }
      try {
        // Try an existing connection.
        uZ connection = GetConnection(ac, ag);
        if (connection == null) {
          // New connections are made only while LX() is true and yh.qp accepts the data.
          if (LX() && yh.qp(ab)) {
            // The array lets the TT handler change the decision. For example, with fgk = 10 and
            // ten stored connections it starts false.
            bool[] accept = { m.Count < fgk };
            TT(ac, ag, accept);
            if (accept[0]) {
              connection = new uZ(this, this.bmw);
              this.l(connection, ac, ag);
              AddConnection(connection);
              AcceptState createClientArgs = new AcceptState(connection, this.bmw);
              // The connection is already in m before its accept thread starts, so later data from
              // the same host and port finds it. Its AcceptState goes into fgu for TG to track.
              Thread connReceiver = new Thread(new ParameterizedThreadStart(AcceptConnection));
              connReceiver.IsBackground = true;
              connReceiver.Start(createClientArgs);
              lock (bmw) { fgu.Add(createClientArgs); }
              createClientArgs = null;
              connReceiver = null;
            }
            accept = null;
          }
        }
        if (connection == null) {
          // Data from an unknown source that gets no new connection is reported through Tu and
          // dropped.
          Tu("", 0, "No connection available, sourceAddress: " + ac + ", sourcePort: " + ag);
          return;
        } else {
          await connection.v(ab);
        }
        connection = null;
      } catch (hua ipwsEx) {
        V("", 1, "DataIn error: " + ipwsEx.k(), "Info");

        // A hua raised while handling the data is logged and passed to Y instead of escaping to
        // the caller.
        Y(ipwsEx);
        ipwsEx = null;
      }
    }

    protected internal override void TV() {
      // Deactivation is run to completion through hyf.A before fgy and the dictionary are cleared
      // and the base cleanup runs.
      hyf.A(this.o(false));
      this.fgy = null;
      this.ClearConnections();
      base.TV();
    }

    private async void AcceptConnection(Object ab) {
      AcceptState c = (AcceptState)ab; 
      try {
        // at end, signal accept finished
        await c.Connection.D().I();
        lock (this.bmw) {
          c.Running = false;
        }
      } catch (Exception e) {
        lock (this.bmw) {
          c.Error = e;
          c.Running = false;
        }
      }
    }

    public void N(uZ ab, int ac, string ag) {
      q(ab.A(), ab.M(), ab.E(), ac, ag);
    }

    public async System.Threading.Tasks.Task z(uZ ab, int ac, string ag) {
      string p = ab.A();

      // The connection leaves the dictionary before z is raised, so handlers of z no longer find
      // it through k.
      this.RemoveConnection(p);
      
      await this.z(p, ac, ag);

      p = null;
    }

    public async System.Threading.Tasks.Task TX(uZ ab, byte[] ac) {
      // The target host and port are set from the connection before the base h sends, so the bytes
      // go to that peer.
      a(ab.M());
      qn(ab.E());
      await base.h(ac, 0, ac.Length);
    }

    public System.Threading.Tasks.Task TJ(uZ ab, byte[] ac) {
      return G(ab.A(), ab.M(), ab.E(), ac);
    }

    public System.Threading.Tasks.Task Lu() {
      return base.TG(20);
    }

    public void Tu(uZ ab, int ac, string ag) { Tu(ab.A(), ac, ag); }
    public void V(uZ ab, int ac, string ag, string aj) { V(ab.A(), ac, ag, aj); }
    public void TC(uZ ab, string ac) { TC(ab.A(), ac); }
    /// <summary>
    /// Connections whose c() is true raise f, and all others raise L.
    /// </summary>
    public void C(uZ ab, byte[] ac, string ag, string aj, string at, bool[] av) {
      if (ab.D().c()) {
        f(ab.A(), ac, ag, aj, at, av);
      } else {
        L(ab.A(), ac, ag, aj, at, av);
      }
    }

    /// <summary>
    /// Overridable hooks that do nothing here. TT may set the first element of its array to change
    /// whether a connection is accepted.
    /// </summary>
    protected internal virtual void TT(string ab, int ac, bool[] ag) { }
    protected internal virtual void q(string ab, string ac, int ag, int aj, string at) { }
    protected internal virtual async System.Threading.Tasks.Task z(string ab, int ac, string ag) { }
    protected internal virtual async System.Threading.Tasks.Task G(string ab, string ac, int ag, byte[] aj) { }
    protected internal virtual void Tu(string ab, int ac, string ag) { }
    protected internal virtual void V(string ab, int ac, string ag, string aj) { }
    protected internal virtual void TC(string ab, string ac) { }
    protected internal virtual void L(string ab, byte[] ac, string ag, string aj, string at, bool[] av) { }
    protected internal virtual void f(string ab, byte[] ac, string ag, string aj, string at, bool[] av) { }

    /// <summary>
    /// Links one connection to the thread accepting it. Running starts true and is written by
    /// AcceptConnection under the shared lock that IsRunning reads with.
    /// </summary>
    private sealed class AcceptState {
      public uZ Connection;
      public bool Running;
      public Exception Error;
      private object SyncRoot;

      public AcceptState(uZ connection, object syncRoot) {
        Connection = connection;
        Running = true;
        Error = null;
        SyncRoot = syncRoot;
      }

      public bool IsRunning() {
        lock (SyncRoot) {
          return Running;
        }
      }

      /// <summary>
      /// Used only while fgh is set, to wait for the connection's Xo before deactivation continues.
      /// </summary>
      public async System.Threading.Tasks.Task WaitAsync() {
        await Connection.D().Xo();
      }
    }
  }
}
