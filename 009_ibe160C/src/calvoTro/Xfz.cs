/*
 * Names one schema definition and holds its ordered items, which XfE reads as loops (XfL) or
 * segment references (XfJ).
 */
namespace calvoTro {
	using nsoftware.System;
	using nsoftware.System.IO;
	using nsoftware.System.Collections;
	using nsoftware.System.Text;
	using nsoftware.System.Runtime.CompilerServices;
internal sealed class Xfz : fC {
  public fg J = new fg();
  public aB s = new aB();

  public Xfz() {
  }
  public Xfz(string b) {
    this.J.N(b);
  }

  public string Q() {
    return this.J.e();
  }

  public aB a() {
    return s;
  }
}
}
