/*
 * Holds a named segment definition: its component list, its XaQ conditions and its metadata
 * strings. XfE looks it up by tag and reads components, conditions and metadata by index.
 */
namespace calvoTro {
	using nsoftware.System;
	using nsoftware.System.IO;
	using nsoftware.System.Collections;
	using nsoftware.System.Text;
	using nsoftware.System.Runtime.CompilerServices;
internal sealed class XfB : fC {
  private aB conditions = new aB();
  private fg name = new fg();
  private aB components = new aB();
  private fO metadata = new fO();

  public XfB() {
  }
  public XfB(string b) {
    this.name.N(b);
  }
  public string F() {
    return this.name.e();
  }
  public aB d() {
    return components;
  }
  public aB j() {
    return this.conditions;
  }
  public fO c() {
    return metadata;
  }
  public void F(XaQ b) {
    this.conditions.Add(b);
  }
  public void l(string b) {
    metadata.b(b);
  }
}
}
