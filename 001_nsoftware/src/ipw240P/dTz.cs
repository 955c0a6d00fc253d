/*
 * Sends bytes to a main target and an optional mirror. Single bytes collect in a 1000-byte buffer,
 * and every block write or flush sends that buffer out first, so both outputs get bytes in the
 * order they were written. When there is no mirror and the target's stream can seek, named
 * positions can be marked and jumped to. The position before a jump is kept so QK can return to
 * it.
 */
using System;
using System.IO;
namespace ipw240P {
internal sealed class dTz : dxJ { private dSy target; private dWJ mirror; public void Ca(bool value) { closeTarget = value; }
 internal dSJ V = new dSJ(); internal dSJ S = new dSJ(); internal long O = 0;
 internal byte[] U = new byte[1000]; internal int nsf = 0; private bool closeTarget = false;
 /// <summary>
 /// Pending bytes from Cf go out before this block, so they keep their place in the output. A count
 /// of 0 only flushes them.
 /// </summary>
 public dTz(dSy mainTarget, dWJ mirrorTarget) { this.target = mainTarget; mirror = mirrorTarget; }  public void BM(byte[] data, int offset, int count) { if (nsf != 0) { if (this.target != null) this.target.I(U, 0, nsf); if (mirror != null) mirror.yf(U, 0, nsf); nsf = 0; }  if (count != 0) { if (this.target != null) this.target.I(data, offset, count); if (mirror != null) mirror.yf(data, offset, count); }
  }  public async System.Threading.Tasks.Task BN(byte[] data, int offset, int count) { if (nsf != 0) { if (this.target != null) await this.target.Bj(U, 0, nsf);  if (mirror != null) mirror.yf(U, 0, nsf); nsf = 0; }  if (count != 0) { if (this.target != null) await this.target.Bj(data, offset, count);  if (mirror != null) mirror.yf(data, offset, count); }
  } public void Cf(int value) { if (nsf == U.Length) { if (this.target != null) this.target.I(U, 0, U.Length); if (mirror != null) mirror.yf(U, 0, U.Length); nsf = 0; }  U[nsf++] = (byte) value;
  }  public void Qa() { this.BM(null, 0, 0); if (this.target != null) this.target.yO(); }
 public async System.Threading.Tasks.Task Qf() { await this.BN(null, 0, 0); if (this.target != null) await this.target.q(); }
 /// <summary>
 /// By default the flush is not followed by the target's yD; it runs only after Ca(true). CI
 /// records a mark only when there is no mirror and the stream can seek. Flushing first makes the
 /// recorded position include the buffered bytes.
 /// </summary>
 public void QI() { this.BM(null, 0, 0); if (this.target != null) if (closeTarget) this.target.yD(); }  public void CI(String name) { if (this.target != null && mirror == null && this.target.Q.CanSeek) { this.BM(null, 0, 0); this.V.Add ((object) name); S.Add ((object) this.target.Q.Position); }
  } public bool CK(String name) { if (!(mirror == null && this.target != null) || !this.target.Q.CanSeek) { return false; }  this.BM(null, 0, 0); O = this.target.Q.Position;
 // The search runs from the newest mark backwards, so a name recorded twice goes to its latest
 // position. O keeps the pre-jump position for QK.
 for (int i = V.V() - 1; !(i < 0); i--) { if (((String) V.V(i)).Equals (name)) { this.target.Q.Seek ((long) S.V(i), System.IO.SeekOrigin.Begin); return true; }  }  return false;
  } public void QK() { if (!(mirror == null && this.target != null) || !this.target.Q.CanSeek) { return ;}  this.BM(null, 0, 0); this.target.Q.Seek(O, System.IO.SeekOrigin.Begin);
  } public bool QL() {
  // Returns false exactly when marks and jumps are available, and true otherwise.
  if (mirror == null && this.target != null && this.target.Q.CanSeek) {
  return false; }  return true; } } }
