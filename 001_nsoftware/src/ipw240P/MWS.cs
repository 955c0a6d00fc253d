/*
 * Copies a single file over a connection using rcp commands: action 1 downloads remote to local,
 * and action 2 uploads local to remote. Perform allows one action at a time, using currentAction
 * under a lock on xtx, and clears it in its finally block. During a download, QD writes incoming
 * data to localFile until bytesRemaining, taken from the server's C line, reaches zero. DB gathers
 * the other data stream into errorOutput, which is used in error messages. Connection events are
 * forwarded to owner when it is an Mge.
 */
using System;
using System.IO;
using ipworks;
namespace ipw240P {
internal sealed class MWS : eMP { 
  /// <summary>
  /// Mode text sent in the upload C line; defaults to "0600".
  /// </summary>
  private string permissions = "0600";
  /// <summary>
  /// Set to -1 while commands and replies are exchanged, so QD hands data to the base class.
  /// Otherwise it holds the file bytes still expected.
  /// </summary>
  private int bytesRemaining = 0;
  private string remoteFile = "";
  private euL errorOutput = new euL();
  private eaL localFile = null;
  private int protocol = 0;
  private int currentAction = 0;
  private Mge owner = null;
public MWS(object v, object af) : base(af) { if (v is Mge) { owner = (Mge)v; } Reset(); }
public override void TC() { Reset(); }
private void Reset() { permissions = "0600"; this.bytesRemaining = 0; remoteFile = ""; errorOutput = new euL(); localFile = null; protocol = 0; currentAction = 0; Wp(60); }
  public void e() { m(1); }
  public void V() { m(2); }
public string q() { return permissions; }
  public void h(string v) { permissions = (v != null) ? v : ""; }
public string w() { return remoteFile; }
  public void t(string v) { remoteFile = (v != null) ? v : ""; }
public string i() { return base.V(); }
  public void Y(string v) { m(v); }
public string X() { return base.e(); }
  public void g(string v) { k(v); }
public int A() { return protocol; }
  /// <summary>
  /// Only 0 and 1 are accepted; any other value throws 202 and leaves protocol unchanged.
  /// </summary>
  public void i(int v) {
switch (v) {
case 0: HC(512); break;
case 1: HC(514); break;
default: throw new euS(202, "Invalid protocol.");
}
protocol = v; }
public bool g() { return currentAction == 0; }
public void m(int v) { Perform(v); }
  /// <summary>
  /// Action 0 calls Tp and skips the busy check.
  /// </summary>
  private void Perform(int v) { if (v == 0) { Tp(); } else {
// The check and set happen under one lock, so a second concurrent call gets 305 instead of
// starting.
lock (xtx) { if (currentAction != 0) { throw new euS(305, "Busy performing current action."); } this.Ty(); currentAction = v; }
try {
// Both paths are checked before any command is sent.
if (this.SB().Length == 0) throw(new euS(306, "A valid local file is required for this operation."));
        if (remoteFile.Length == 0) throw(new euS(307, "A valid remote file is required for this operation."));
        errorOutput.g();
this.HW(euP.xtj);
        this.bytesRemaining = -1;
        switch (v) {
              case 1: { // copy FROM remote to this.SB()
                      s("rcp -f " + remoteFile, false);
                      q(eMP.u);
                      // A reply starting with "D" is skipped by reading one more line, which must
                      // then start with "C".
                      if (((Moo)this).f.StartsWith("D", StringComparison.Ordinal)) q(eMP.u);
                      if (!((Moo)this).f.StartsWith("C", StringComparison.Ordinal)) {
                          // The server's own line is shown when it starts with eMP.xng; otherwise
                          // the collected error output is shown.
                          string errorMessage = "RCP protocol error. " + ((((Moo)this).f.StartsWith(eMP.xng, StringComparison.Ordinal)) ? ((Moo)this).f : errorOutput.t());
                          throw new euS(311, errorMessage);
                      }
                      // The size is the text between the first and second spaces; in "C0644 1234
                      // a.txt" that is "1234".
                      int sizeStart = ((Moo)this).f.IndexOf(' ') + 1;
                      int sizeEnd = ((Moo)this).f.IndexOf(' ', sizeStart);
                      try {
                          this.bytesRemaining = int.Parse(euT.Sy((((Moo)this).f), sizeStart, sizeEnd));
                      }
                      catch (Exception) {
                          throw(new euS(311, "RCP protocol error. Invalid server response"));
                      }
                      try {
                          localFile = new eaL(this.SB());
                      }
                      catch (System.IO.IOException ) {
                          throw(new euS(304, "Cannot write to file \"" + this.SB() + "\"."));
                      }
this.HW(euP.xtg);
                      this.Hx(eMP.u);
                        Of(true);
                      base.X();
                      break;
                  }
              case 2: { // copy FROM this.SB() to remote
                      s(("rcp -t " + remoteFile), false);
                      eaV sourceFile = new eaV(I);
                if (sourceFile == null) { throw(new euS(305, "Could not open file \"" + I + "\".")); }
this.HW(eMP.u);
                      // The C line carries the mode, the local file size and the remote name,
                      // ending in a newline.
                      q(euT.JL("C" + permissions + " " + Convert.ToString(sourceFile.k()) + " " + remoteFile + "\n"));
                      // Any non-empty reply to the C line is reported as error 311.
                      if (((Moo)this).f.Length > 0) {
                          throw(new euS(311, "RCP protocol error. " + ((Moo)this).f + ("."))); 
                      }
                      this.X(I, 2, 1, false);
                      this.Sy(false);
              break;
                  }
        }
      } catch (euS ex) { 
// Errors go to Sp instead of being thrown here; the finally block throws whatever xtt holds after
// cleanup.
Sp(ex);
    } finally { 
if (xnl.Length > 0) {
          Sp(new euS(311, "RCP protocol error. " + xnl + ("."))); 
}
      lock (xtx) {
          // The local file is closed even after a failure; a failed close is reported as 304.
          if (localFile != null) { try { localFile.WL(); } catch (System.IO.IOException ) { Sp(new euS(304, "Cannot write to local file.")); } }
euS error = xtt;
// The inner finally clears currentAction even if base.q throws, so the component is never left
// busy.
try { base.q(false, false); } finally { currentAction = 0; }
this.TN();
        if (error != null) throw(error);
}
    }
  } }
public override void QB(int v, string af) { if (owner != null) owner.FireConnected(v, af); }
public override void NN(string v, int af, string ai, string aj) { if (owner != null) { owner.FireConnectionStatus(v, af, ai); } }
public override void QQ(int v, string af) { if (owner != null) { owner.FireDisconnected(v, af); } }
public override void QD(byte[] v, bool af) { 
  if (this.bytesRemaining == -1) {
    base.QD(v, af); 
  } else { 
    // Data past the expected size is dropped: with 10 bytes remaining and 16 arriving, only the
    // first 10 are written.
    if (v.Length > this.bytesRemaining) {
      byte[] part = new byte[Math.Max(this.bytesRemaining, 0)];
      Array.Copy(v, part, part.Length);
      v = part;
    }
    try {
      localFile.xj(v);
    }
    catch (System.IO.IOException ) { 
      // A write failure is reported and q(false, false) is called, with its errors ignored.
      Sp(new euS(304, "Cannot write to file.")); 
      try { this.q(false, false); }
      catch (euS ) {}
      return;
    }
    this.bytesRemaining -= v.Length;
    // Once the expected bytes have arrived, Hx and Sy are called and their errors are ignored.
    if (this.bytesRemaining <= 0) {
      try { this.Hx(eMP.u); }
      catch (euS ) {}
      try { this.Sy(false); }
      catch (euS ) {}
    }
  }
}
public override void DB(byte[] v, bool af) { errorOutput.u(v); } }
}
