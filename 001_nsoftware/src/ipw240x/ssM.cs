/*
 * Collects name/value form variables and submits them through the NG request machinery in one of
 * three encodings, or resets the component. f is the single entry point for every action. A lock
 * on aff with currentAction rejects a second action while one runs, and the finally block clears
 * it again. The encoding set by m decides both the Content-Type given to RC and how f packages
 * formVars: a '&'-joined body, a multipart body built in mime, or a query string appended to the
 * URL from ti(). Connection, transfer, header, cookie and log callbacks are passed on to the
 * owning sRR when one was supplied.
 */
using System;

using ipw240x;
using nsoftware.IPWorks;

namespace ipw240x {
  internal sealed class ssM : NG {
    /// <summary>
    /// Zero means idle. f stores the running action here under the aff lock and puts zero back when
    /// the action finishes or throws.
    /// </summary>
    private int currentAction = 0;
    /// <summary>
    /// Holds 0, 1 or 2 as set by m; f reads it to pick how the form variables are sent.
    /// </summary>
    private int encoding = 0;

    /// <summary>
    /// Ordered list of FF entries. S(index) and L(index) address these positions, and action 2
    /// empties the list.
    /// </summary>
    private d formVars = new d();

    /// <summary>
    /// The multipart builder, reused by every submission with encoding 1. The constructor calls
    /// mime.Yo(-1) once, and bl disposes it.
    /// </summary>
    private dd mime = null;

    /// <summary>
    /// Stays null unless the first constructor argument is an sRR; every event override below does
    /// nothing while it is null.
    /// </summary>
    private sRR owner = null;

    public ssM(object o, object oo) : base(o, oo) {
      if (o is sRR) {
        owner = (sRR)o;
      }
      mime = new dd(null, oo);
      mime.Yo(-1);
    }

    public override void bl(bool disposing) {
      if (mime != null) mime.Dispose();
      base.bl(disposing);
    }

    /// <summary>
    /// Appends without checking for an existing name, so a name added twice is sent twice.
    /// </summary>
    public void O(string name, string value) {
      formVars.Add(new FF(name, value));
    }

    /// <summary>
    /// Cd, y, D and Co differ only in the action code they pass to f: 0 runs Cp, 1 submits the form
    /// and 2 resets.
    /// </summary>
    public override void Cd() {
      f(0);
    }

    public override void Co() {
      f(2);
    }

    public void y() {
      f(1);
    }

    /// <summary>
    /// Stores the URL through ts first, then submits the same way y does.
    /// </summary>
    public void D(string url) {
      ts(url);
      f(1);
    }

    /// <summary>
    /// Writes every variable as name=value in list order, with each side passed through saE.T in
    /// mode 3. The '&amp;' is written only while index &lt; S() - 1, so three variables give two
    /// separators and an empty list gives no pairs at all.
    /// </summary>
    private string EncodeFormVars() {

      si builder = new si();

      for (int index = 0; index < S(); index++) {

        FF formVar = S(index);

        builder.b(saE.T(3, formVar.ii()));
        builder.b('=');
        builder.b(saE.T(3, formVar.w()));

        if (index < S() - 1) {
          builder.b('&');
        }
      }
      return builder.h();
    }

    /// <summary>
    /// For the name usePlatformURLEncoder, the answer is always "false" when setting.m() is true;
    /// any other name is handed to the base class.
    /// </summary>
    protected internal override string bk(saF setting) {
      if (setting.w("usePlatformURLEncoder")) {
        if (setting.m()) {
          return "false";
        }
      } else {
        return base.bk(setting);
      }
      return "";
    }

    /// <summary>
    /// CV, CW, CG and CM each store the URL and then call CZ with their own code (1, 3, 2, 6). They
    /// bypass f, so neither the busy check nor the form variables are involved.
    /// </summary>
    public override void CV(string url) {
      ts(url);
      base.CZ(1);
    }

    public override void CW(string url) {
      ts(url);
      base.CZ(3);
    }

    public override void CG(string url) {
      ts(url);
      base.CZ(2);
    }

    public override void CM(string url) {
      ts(url);
      base.CZ(6);
    }

        /// <summary>
        /// Action 0 runs Cp directly, with no busy check. Any other action first claims
        /// currentAction under aff, throwing error 143 if another action holds it, and calls Cl
        /// before the work starts.
        /// </summary>
        public void f(int action) {

            d parts;

            int index;

            FF formVar;

            if (action == 0) {
                Cp();
            } else {

                lock (aff) {

                    if (currentAction != 0) {
                        throw new sMu(143, "Busy performing other action.");
                    }

                    this.Cl();
                    currentAction = action;
                }
                try {
                    // The reset path empties the variables and calls mime.hQ(5) and CZ(4). It then
                    // sets encoding back to 0 through m, which also restores the urlencoded
                    // Content-Type, and calls bW(60). The finally block still clears currentAction
                    // after the return.
                    if (action == 2) {
                        formVars.Clear();
                        mime.hQ(5);
                        base.CZ(4);
                        m(0);
                        bW(60);
                        return;
                    }
                    // An encoding outside 0 to 2 matches no case, so nothing is sent and the
                    // action ends quietly.
                    switch (encoding) {
                        case 0:
                        // Encoding 0 turns the joined pairs into the request body via saE.sC and
                        // sends it with CZ(2), the same code CG uses.
                        this.Ri(saE.sC(EncodeFormVars()));
                        base.CZ(2);
                        break;

                        case 1:
                        // Encoding 1 calls mime.hQ(5) before filling the part list and hQ(4) after
                        // it. Each variable becomes one part carrying its value bytes and a
                        // Content-Disposition header that names the field.
                        mime.hQ(5);
                        parts = mime.Kc();
                        for (index = 0; index < S(); index++) {
                            formVar = S(index);
                            formVar.Yd(saE.sC(formVar.w()));
                            formVar.YY(0);
                            formVar.YQ("Content-Disposition: form-data; name=\"" + formVar.ii() + "\"\r\n");
                            parts.Add(formVar);
                        }

                        mime.hQ(4);
                        // This overwrites the Content-Type that m set, so that it carries the
                        // boundary from mime.KJ(), which must match the boundary in the body taken
                        // from mime.KS().
                        this.RC("multipart/form-data; boundary=\"" + mime.KJ() + "\"");
                        this.Ri(mime.KS());
                        base.CZ(2);
                        break;
                        case 2:
                        // Encoding 2 puts nothing in a body: the pairs follow a '?' on the URL,
                        // and CZ(1) is used, as in CV.
                        ts(ti() + "?" + EncodeFormVars());
                        base.CZ(1);
                        break;
                    }
                } finally {
                    lock (aff) {
                        currentAction = 0;
                    }
                }
            }
        }

    /// <summary>
    /// Stores the encoding and sets the matching Content-Type. Encoding 2 sets it empty because the
    /// data travels in the URL; any other value is stored but leaves the Content-Type as it was.
    /// </summary>
    public void m(int value) {

      encoding = value;

      switch (encoding) {

      case 0:

        this.RC("application/x-www-form-urlencoded");
        break;

      case 1:

        this.RC("multipart/form-data");
        break;

      case 2:

        this.RC("");
        break;
      }
    }

    public int P() {
      return encoding;
    }

    /// <summary>
    /// Validates the index through L first, so an out-of-range index throws error 202 rather than a
    /// list exception.
    /// </summary>
    public FF S(int index) {
      L(index);
      return (FF)formVars[index];
    }

    /// <summary>
    /// Valid indexes run from 0 to Count - 1. A null slot is filled in place with a new FF, so
    /// callers of S never receive null.
    /// </summary>
    internal void L(int index) {

      if (index < 0 || index >= formVars.Count) {
        throw new sMu(202, "Invalid FormVarIndex.");
      }

      if (formVars[index] == null) {
        formVars.q(new FF(), index);
      }

    }

    public d w() {
      return formVars;
    }

    public int S() {
      return formVars.Count;
    }

    public override void p(int statusCode, string description) {
      if (owner != null) {
        owner.FireConnected(statusCode, description);
      }
    }

    public override void Q(string connectionEvent, int statusCode, string description, string extra) {
      if (owner != null) {
        owner.FireConnectionStatus(connectionEvent, statusCode, description);
      }
    }

    public override void J(string location, bool[] accept) {
      if (owner != null) owner.FireRedirect(location, accept);
    }

    /// <summary>
    /// The base handling runs before the Disconnected event is raised.
    /// </summary>
    public override void k(int statusCode, string description) {
      base.k(statusCode, description);

      if (owner != null) {
        owner.FireDisconnected(statusCode, description);
      }
    }

    /// <summary>
    /// Header and cookie events are passed on only while v is null.
    /// </summary>
    public override void E(string field, string value) {
      if (owner != null && v == null) owner.FireHeader(field, value);
    }

    public override void b(string name, string value, string expires, string domain, string path, bool secure) {
      if (owner != null && v == null) owner.FireSetCookie(name, value, expires, domain, path, secure);
    }

    public override void Co(int direction) {
      if (owner != null) owner.FireStartTransfer(direction);
    }

    /// <summary>
    /// The third argument comes from ajh[direction].f applied to the byte count.
    /// </summary>
    public override void o(int direction, long bytesTransferred, byte[] text) {
      if (owner != null) owner.FireTransfer(direction, bytesTransferred, ajh[direction].f(bytesTransferred), text);
    }

    public override void Ck(int direction) {
      if (owner != null) owner.FireEndTransfer(direction);
    }

    public override void Q(int errorCode, string description) {
      if (owner != null) owner.FireError(errorCode, description);
    }

    public override void p(int logLevel, string message, string logType) {
      if (owner != null) {
        owner.FireLog(logLevel, message, logType);
      }
    }

    public override void k(string httpVersion, int statusCode, string description) {
      if (owner != null) owner.FireStatus(httpVersion, statusCode, description);
    }
  }
}
