/*
 * Forwards each call to an ipz60e writer built over an ipz60ag around the given file. The names
 * differ between layers: e() ends an entry, b() finishes the archive, a() finishes and then calls
 * the output's b(), d() marks a restore point and c() goes back to it.
 */
namespace nsoftware.core;

internal class ipz60bi: nsoftware.core.ipz60ab {
  private nsoftware.core.ipz60e writer;
  
  public void a(nsoftware.core.ipz60x[] entries) {
    writer.a(entries);
  }
  
  public void a(long offset) {
    writer.a(offset);
  }

  public void a(int value) {
    writer.b(value);
  }
  
  public void a(bool closeOnFinish) {
    ((nsoftware.core.ipz60bp) writer).e.a(closeOnFinish);
  }

  public ipz60bi(nsoftware.core.j2cs.ipz60f file, nsoftware.core.j2cs.ipz60c encoding) {
    writer = new ipz60e(new ipz60ag(file), encoding);
  }
  
  public void a(nsoftware.core.ipz60x entry) {
    writer.b(entry);
  }
  
  public void e() {
    writer.e();
  }

  void ipz60ab.a() {
    this.e();
  }
  
  public void a(byte[] buffer, int offset, int count) {
    writer.a(buffer, offset, count);
  }
  
  public void b() {
    writer.c();
  }
  
  public void a() {
    writer.b();
  }

  void ipz60ab.c() {
    this.a();
  }
  
  public void a(byte[] password) {
    writer.a(password);
  }
  
  public void a(nsoftware.core.j2cs.ipz60c comment) {
    writer.b(comment);
  }
  
  public void d() {
    writer.d();
  }
  
  public void c() {
    writer.a();
  }
}
