/*
 * Opens an existing archive both for reading and for adding entries. The base class reads the
 * directory, and the entries it finds are handed to an ipz60bi writer, so the directory written at
 * the end lists old and new entries together. Writing calls are forwarded to hc.
 */
namespace nsoftware.core;

internal class ipz60ay: nsoftware.core.ipz60a8, nsoftware.core.ipz60ab {
  internal nsoftware.core.ipz60bi hc;

  public ipz60ay(nsoftware.core.j2cs.ipz60c fileName, nsoftware.core.j2cs.ipz60c encoding) {
    go = encoding;
    nsoftware.core.j2cs.ipz60b file = new nsoftware.core.j2cs.ipz60b(nsoftware.core.j2cs.ipz60c.a(fileName));
    if (file.i() > gl) {
      throw new nsoftware.core.ipz60bn(nsoftware.core.j2cs.ipz60c.a("Huge zip files (over 4 GB) are not supported."));
    }
    if (!file.e()) {
      throw new System.IO.IOException(nsoftware.core.j2cs.ipz60c.a(nsoftware.core.j2cs.ipz60c.a(nsoftware.core.j2cs.ipz60c.a(nsoftware.core.j2cs.ipz60c.a("File "), fileName), nsoftware.core.j2cs.ipz60c.a(" does not exist or has been deleted."))));
    }
    
    gm = new nsoftware.core.j2cs.ipz60f(fileName, nsoftware.core.j2cs.ipz60c.a("rw"));
    hc = new nsoftware.core.ipz60bi(gm, encoding);
    g();
    hc.a(gn);
  }

  public void a(bool closeOnFinish) {
    hc.a(closeOnFinish);
  }
  
  /// <summary>
  /// Runs the reading side first, then hc.a(), which finishes the writer and then calls its
  /// output's b().
  /// </summary>
  public override void a() {
    base.a();
    hc.a();
  }
  
  public override void a(byte[] password) {
    gr = password;
    hc.a(password);
  }

  /// <summary>
  /// Before the first added entry, the writer's next offset is set to base.d, the old directory's
  /// offset, and a restore point is marked there. base.d is then cleared so this happens only once,
  /// and new entries go where the old directory began.
  /// </summary>
  public void a(nsoftware.core.ipz60x entry) {
    if (base.d != 0) {
      gm.b(base.d);
      gm.a(base.d);
      hc.a(base.d);
      hc.d();
      base.d = 0;
    }
    hc.a(entry);
  }

  public void d() {
    hc.c();
  }
  
  public void a(byte[] buffer, int offset, int count) {
    hc.a(buffer, offset, count);
  }
  
  public void a(int value) {
    hc.a(value);
  }

  public void c() {
    hc.e();
  }

  void ipz60ab.a() {
    this.c();
  }
  
  public void b() {
    hc.b();
  }
  
  public void a(nsoftware.core.j2cs.ipz60c comment) {
    hc.a(comment);
  }
}
