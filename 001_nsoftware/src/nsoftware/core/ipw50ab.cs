/*
 * Sends a mail message with file attachments on top of the SMTP client in ipw50b3. The body text
 * and the attachments are held as parts of an ipw50ak MIME object: part 0 is the text and parts 1
 * and up are files. When there are attachments, the MIME object is pointed at a temporary file,
 * its headers are merged into the base headers, and the base MAIL send runs. Without attachments,
 * the plain text part is sent. In both cases the connection is closed and any temporary file is
 * deleted afterward.
 */
namespace nsoftware.core {
using System;

internal class ipw50ab : ipw50b3 {

  // methodId constants
  internal const int
    qb = 0,
    qc = 1;

  // Events
  private ipw50c events;

  // State
  private int state = 0;

  private ipw50ak mime;
  private nsoftware.core.j2cs.ipw50v otherHeaders = ipw50q.l;

  /// <summary>
  /// Events reach the owner only if it is an ipw50c. b(0) gives the MIME object its single text
  /// part, and a failure there is ignored.
  /// </summary>
  public ipw50ab(Object owner, Object context) : base(owner, context) {
    if (owner is ipw50c)
      events = (ipw50c)owner;

    mime = new ipw50ak(null, context);
    try {
      b(0);
    }
    catch (ipw50ax) {
    }
  }

  /// <summary>
  /// Appends after the last attachment. With 2 attachments (3 parts), index is 3, the part count
  /// grows to 4 and the file name goes into part 3.
  /// </summary>
  public void a(nsoftware.core.j2cs.ipw50v attachment) {
    int index = a() + 1;
    b(index);
    b(index, attachment);
  }

  public void g() { 
    c(1);
  }

  public void c() { 
    c(0);
  }

  public int e() {
    int result = state; 
    return result; 
  }
  
  public void c(int methodId) { 
    Execute(methodId);
  }
  
  
  private void Execute(int methodId) {
    if (methodId == 0)
      ay();
    else if (methodId == 1) {
      // A second send while state is nonzero fails with 166. State stays 1 until the finally block
      // clears it.
      lock (ho) {
        if (state != 0)
          throw new ipw50ax(166);
        ai();
        state = methodId;
      }

      nsoftware.core.j2cs.ipw50t tempFile = null;

      try {
        if (a() > 0) {
          tempFile = nsoftware.core.j2cs.ipw50t.a("ipw", "tmp");
          
          mime.a(ipw50bm.c(nsoftware.core.j2cs.ipw50v.a(tempFile.f())));
          mime.t(3);
          // The headers sent are this object's own extra headers followed by what mime.k()
          // returns. The body is a fixed preamble wrapped in ipw50q.o breaks.
          base.d(nsoftware.core.j2cs.ipw50v.a(j(), mime.k()));
          base.b(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(ipw50q.o, nsoftware.core.j2cs.ipw50v.a("This is a message encoded in MIME format.")), ipw50q.o), ipw50q.o));
          ai(nsoftware.core.j2cs.ipw50v.a(tempFile.f()));
        }
        else {
          base.d(j());
          base.b(d());
          ai(ipw50q.l);  // none
        }

        // The transfer itself goes through the base MAIL path, which connects and logs in first.
        base.c(oy);
      }
      catch (ipw50ax ex) {
        if (hp == null) hp = ex;
      }
      finally {
        // The first error is saved before base.c(ox) and put back afterward, so a failure while
        // disconnecting never replaces it.
        ipw50ax firstError = hp;
        
        try { base.c(ox); }
        catch (ipw50ax disconnectError) {
          if (hp == null) hp = disconnectError;
        }

        if (firstError != null)
          hp = firstError;

        // Delete the temporary file we created for MIME encoding
        try {
          if (tempFile != null)
            tempFile.e();
        }
        catch (System.Security.SecurityException) {
          if (hp == null)
            hp = new ipw50ax(304);
        }

        lock (ho) {
          state = 0;
          if (hp != null)
            throw hp;
        }
      }
    }
  }

  public nsoftware.core.j2cs.ipw50v j() {
    nsoftware.core.j2cs.ipw50v result = otherHeaders;
    
    return result;
  }

  public void d(nsoftware.core.j2cs.ipw50v value) {
    otherHeaders = ipw50bk.a(value); 
  }

  // MIME
  public int a() {
    // Part 0 is the text body, so a MIME object with 3 parts reports 2 attachments.
    int result = mime.i() - 1;
    return result;
  }
  
  public void b(int count) {
    // The text part is always kept: a count of 0 or -1 both give 1 part.
    mime.u(count > -1 ? count + 1 : 1);
  }

  public nsoftware.core.j2cs.ipw50v d(int index) {
    nsoftware.core.j2cs.ipw50v result = ipw50bm.c(mime.aa(index));
    return result;
  }
  
  public void b(int index, nsoftware.core.j2cs.ipw50v fileName) {
    mime.c(index, fileName);
  }

  /// <summary>
  /// Decodes part 0 with the charset from y.d(). A decoding error yields an empty value rather than
  /// a throw.
  /// </summary>
  public nsoftware.core.j2cs.ipw50v d() {
    try { return ipw50bm.a(mime.aa(0), ((ipw50q)this).y.d()); }
    catch (ipw50ax) { return nsoftware.core.j2cs.ipw50v.a(""); }
  }
  
  public void b(nsoftware.core.j2cs.ipw50v text) {
    // With a charset set, part 0 gets flag 0 from mime.b and charset="..." as its content-type
    // parameter; otherwise it gets flag 1.
    if (((ipw50q)this).y.d().d() != 0) {
      mime.b(0, 0);
      mime.g(0, nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a("charset=\""), ((ipw50q)this).y.d()), nsoftware.core.j2cs.ipw50v.a("\"")));
    }
    else
      mime.b(0, 1);
  
    mime.e(0, nsoftware.core.j2cs.ipw50v.a("text/plain"));
    mime.a(0, text == null ? ipw50q.j : ((ipw50q)this).y.g(text));
  }

  /// <summary>
  /// Unlike the base class, these handlers forward to the ipw50c owner without checking hp.
  /// </summary>
  public override void a(ipw50ax error) { 
    if (events != null) events.a(error.b(), error.c());
  }

  public override void a(int direction, nsoftware.core.j2cs.ipw50v message) {
    if (events != null) events.b(direction, message);
  }
  
  public override void f() {
    if (events != null) events.b();
  }
  
  public override void a(int count, byte[] data) { 
    if (events != null) events.a(count);
  }
  
  public override void b() {
    if (events != null) events.a();
  }
}

} // package
