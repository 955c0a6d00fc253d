/*
 * Wraps a file handle as the output that ipz60e writes to and adds named markers. b(name) stores
 * the name in hl and file.c() in hm at the same index. a(name) saves file.c() in hk and hands the
 * marked value to file.b, and d() later hands hk back to file.b. a() with no argument always
 * returns false.
 */
namespace nsoftware.core;

internal class ipz60ag: nsoftware.core.ipz60bl {
  private nsoftware.core.j2cs.ipz60f file;
  
  public void a(bool value) {
    closeOnFinish = value;
  }
  
  private bool closeOnFinish = false;
  internal long hk = 0;
  internal nsoftware.core.j2cs.ipz60n hl = new nsoftware.core.j2cs.ipz60n();
  internal nsoftware.core.j2cs.ipz60n hm = new nsoftware.core.j2cs.ipz60n();

  public ipz60ag(nsoftware.core.j2cs.ipz60f output) {
    file = output;
  }
  
  public void a(byte[] buffer, int offset, int count) {
    file.a(buffer, offset, count);
  }
  
  public void a(int value) {
    file.a(value);
  }
  
  public void c() {
  }

  void ipz60bl.a() {
    this.c();
  }
  
  public void b() {
    file.a(file.c());
    if (closeOnFinish) {
      file.b();
    }
  }
  
  public void b(nsoftware.core.j2cs.ipz60c name) {
    hl.d(name);
    hm.d((object) file.c());
  }

  void ipz60bl.a(nsoftware.core.j2cs.ipz60c name) {
    this.b(name);
  }
  
  public bool a(nsoftware.core.j2cs.ipz60c name) {
    hk = file.c();
    // Searches from newest to oldest, so a name marked twice resolves to its latest mark; with no
    // match it returns false, and only hk has changed.
    for (int index = hl.a() - 1; index >= 0; index--) {
      if (((nsoftware.core.j2cs.ipz60c) hl.c(index)).c(nsoftware.core.j2cs.ipz60c.a(name))) {
        file.b((long) hm.c(index));
        return true;
      }
    }
    return false;
  }
  
  public void e() {
    file.a(file.c());
  }
  
  public void d() {
    file.b(hk);
  }
  
  void ipz60bl.c() {
    this.d();
  }
  
  public bool a() {
    bool result = false;
    return result;
  }
}
