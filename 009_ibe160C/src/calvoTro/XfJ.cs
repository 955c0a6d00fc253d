/*
 * Holds one segment reference in a schema definition: requirement and usage characters read by
 * XfE.N, a metadata index (1-based, 0 for none), a position used to match constraints, and a
 * repeat count that defaults to 1.
 */
namespace calvoTro {
	using nsoftware.System;
	using nsoftware.System.IO;
	using nsoftware.System.Collections;
	using nsoftware.System.Text;
	using nsoftware.System.Runtime.CompilerServices;
	
internal sealed class XfJ : Xfg {
  private char requirement;
  private int repeat;
  private bool flag;
  private int metadataIndex;
  private int position;
  private char usage;

  public XfJ() {
    repeat = 1;
    metadataIndex = 0;
    position = 0;
    this.flag = false;
  }
  public char Q() {
    return this.requirement;
  }
  public void P(char b) {
    this.requirement = b;
  }
  public char k() {
    return this.usage;
  }
  public void r(char b) {
    this.usage = b;
  }
  public int j() {
    return metadataIndex;
  }
  public void w(int b) {
    metadataIndex = b;
  }
  public int I() {
    return position;
  }
  public void Q(int b) {
    position = b;
  }
  public int c() {
    return repeat;
  }
  public void F(int b) {
    repeat = b;
  }
  public void c(bool b) {
    this.flag = b;
  }
}
}
