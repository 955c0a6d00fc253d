/*
 * Implements an SMTP client: it connects, greets with EHLO or HELO, can log in with AUTH LOGIN,
 * and then sends a message with MAIL, SAML, SOML or SEND, or runs EXPN, VRFY or a raw command.
 * Each public action maps to a method id and goes through Execute. Execute takes the ho lock,
 * refuses to start while another action runs, resets through ai(), dispatches, and rethrows the
 * first error stored in hp. Every command goes out through q, which reads reply lines until a
 * final code. Address, header and body settings stay in fields between calls until ResetFields
 * clears them.
 */
namespace nsoftware.core {
internal class ipw50b3 : ipw50bk {

  // methodId constants
  internal const int
    ov = 0,
    ow = 1,
    ox = 2,
    oy = 3,
    oz = 4,
    pa = 5,
    pb = 6,
    pc = 7,
    pd = 8,
    pe = 9,
    pf = 10,
    pg = 25,
    ph = 465;

  // State
  private int state = 0;

  // Config
  private int lineLength = 72; // in chars

  /// <summary>
  /// When false, ConnectAndLogin goes straight to HELO. lineLength above is the width given to the
  /// header wrapping calls on y.
  /// </summary>
  private bool useEhlo = true;

  private nsoftware.core.j2cs.ipw50v mailFrom;
  private nsoftware.core.j2cs.ipw50v sendTo; // To
  private nsoftware.core.j2cs.ipw50v cc; // CC
  private nsoftware.core.j2cs.ipw50v bcc; // BCC
  private nsoftware.core.j2cs.ipw50v replyTo;
  private nsoftware.core.j2cs.ipw50v date;  // DATE
  private nsoftware.core.j2cs.ipw50v subject; // SUBJECT
  private nsoftware.core.j2cs.ipw50v otherHeaders;

  private nsoftware.core.j2cs.ipw50v messageText;
  /// <summary>
  /// Holds messageText encoded by y.g. Null means it is encoded again on the next o() call.
  /// </summary>
  private byte[] messageBytes = null;

  private nsoftware.core.j2cs.ipw50v localHost = nsoftware.core.j2cs.ipw50v.a(""); // LocalHost
  private nsoftware.core.j2cs.ipw50v command = nsoftware.core.j2cs.ipw50v.a(""); // Command
  private nsoftware.core.j2cs.ipw50v user = nsoftware.core.j2cs.ipw50v.a(""); // User
  private nsoftware.core.j2cs.ipw50v password = nsoftware.core.j2cs.ipw50v.a(""); // Password

  private bool greeted;

  // Events
  private ipw50bg events = null;

  /// <summary>
  /// The port defaults to 465 when the owner is an ipw50cf and to 25 otherwise. Errors from these
  /// defaults are ignored, and ResetFields then clears the address, header, body and login fields.
  /// </summary>
  public ipw50b3(object owner, object context) : base(owner, context) {
    if (owner is ipw50bg)
      events = (ipw50bg)owner;

    base.j(ipw50q.r);

    try {
      ak(5000);
      ag((owner is ipw50cf) ? ph : pg);
    }
    catch (ipw50ax) {
    }
    
    ResetFields();
  }

  public void w() { 
    c(1);
  }

  public void ad() { 
    c(2);
  }

  public void s(nsoftware.core.j2cs.ipw50v address) {
    u(address);
    c(5);
  }

  public void c() { 
    c(0);
  }

  public void p() { 
    c(4);
  }

  public void g() { 
    c(3);
  }

  public void t() { 
    c(7);
  }

  public void ae() { 
    c(9);
  }

  public void v() { 
    c(8);
  }

  public void z(nsoftware.core.j2cs.ipw50v address) {
    u(address);
    c(6);
  }
  
  
  /// <summary>
  /// Sends one command and waits for its whole reply. A null line is not logged; ConnectAndLogin
  /// passes null to collect the server greeting. Each reply line in mu is logged with direction 1
  /// and judged by its first character. A 1 keeps waiting and a 3 ends the wait. A 2 ends it unless
  /// the fourth character is '-', which SMTP uses to mark another line of the same reply. Anything
  /// else, or an empty line, throws 161 with the reply.
  /// </summary>
  internal void q (nsoftware.core.j2cs.ipw50v line) {
    if (line != null) a(0, line);
    e(line, ipw50q.o);
    bool failed = false;
    for (;;) {
      a(1, mu);
      int length = mu.d();
      // For example, 250-SIZE keeps reading, 250 OK stops, 354 after DATA stops, and 550 throws.
      if (length > 0) {
        bool done = false;
        switch (mu.b(0)) {
          case '1':
            break;

          case '2':
            done = true;
            if (length > 3) {
              // During EXPN, each reply line longer than three characters passes its mu.a(4) value
              // to j() and so to the owner's event.
              if (state == pa)
                j(nsoftware.core.j2cs.ipw50v.a(mu.a(4)));
              if (mu.b(3) == '-')
                done = false;
            }
            break;

          case '3':
            done = true;
            break;

          default:
            failed = true;
            break;
        }
        if (done)
          break;
      }
      else {
        failed = true;
      }
      if (failed)
        throw new ipw50ax(161, mu);
      // bm() runs before the next pass inspects mu again.
      bm();
    }
  }

  
  private nsoftware.core.j2cs.ipw50v ExtractAddress(nsoftware.core.j2cs.ipw50v address) {
    int start = address.b('<') + 1;
    int end = address.b('>'); if (end == -1) end = address.d();
    if (end - start > 256) end = start + 256;

    return nsoftware.core.j2cs.ipw50v.a(address.a(start, end));
  }

  
  private void SendMessage(nsoftware.core.j2cs.ipw50v verb) {
    // A sender is required (164) and so is a To list (165). RSET clears any earlier transaction on
    // a reused connection before the verb's FROM line.
    if (mailFrom.d() == 0)
      throw new ipw50ax(164);
    if (sendTo.d() == 0)
      throw new ipw50ax(165);
    q(nsoftware.core.j2cs.ipw50v.a("RSET"));
    q(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(verb, nsoftware.core.j2cs.ipw50v.a(" FROM: <")), ExtractAddress(mailFrom)), nsoftware.core.j2cs.ipw50v.a(">")));

    // To (required)
    ipw50b6 addresses = new ipw50b6(sendTo);
    // A refused To or Cc recipient aborts the send, but a refused Bcc recipient is skipped.
    while (addresses.a()) {
      q(nsoftware.core.j2cs.ipw50v.a("RCPT TO: <" + addresses.b() + ">"));
    }

    // Cc (optional)
    addresses = new ipw50b6(cc);
    while (addresses.a()) {
      q(nsoftware.core.j2cs.ipw50v.a("RCPT TO: <" + addresses.b() + ">"));
    }

    // Bcc (optional)
    addresses = new ipw50b6(bcc);
    while (addresses.a()) {
      try {
        q(nsoftware.core.j2cs.ipw50v.a("RCPT TO: <" + addresses.b() + ">"));
      }
      catch (ipw50ax) {}
    }

    // DATA is accepted through the 3 reply branch of q. Each header is then built as one line,
    // wrapped to lineLength, and all are written together by ag.
    q(nsoftware.core.j2cs.ipw50v.a("DATA"));
    nsoftware.core.j2cs.ipw50g headers = new nsoftware.core.j2cs.ipw50g();

    // To
    headers.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(base.y.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a("To: "), sendTo), lineLength), ipw50q.o)));
    headers.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(base.y.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a("From: "), mailFrom), lineLength), ipw50q.o)));

    // If they provided a charset, add the Content-Type header unless content type was already set.
    if (base.y.d().d() > 0) {
      // A match at index 0, or one whose preceding ipw50q.o ends right before it, counts as an
      // existing Content-Type header and suppresses this one. A match inside a longer header name
      // does not.
      int contentTypeIndex = otherHeaders.e().IndexOf("content-type:");
      if (contentTypeIndex == -1 || (contentTypeIndex > 0 && otherHeaders.a(nsoftware.core.j2cs.ipw50v.a(ipw50q.o), contentTypeIndex) + 2 != contentTypeIndex)) {
        headers.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(base.y.b(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a("Content-Type: text/plain; charset="), base.y.d()), lineLength), ipw50q.o)));
      }
    }

    // Subject
    if (subject.d() > 0)
      headers.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(base.y.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a("Subject: "), subject), lineLength), ipw50q.o)));

    // Reply to
    if (replyTo.d() > 0)
      headers.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(base.y.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a("Reply-To: "), replyTo), lineLength), ipw50q.o)));

    // Date
    if (date.d() > 0)
      headers.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(base.y.b(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a("Date: "), date), lineLength), ipw50q.o)));

    // Cc
    if (cc.d() > 0)
      headers.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a(base.y.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a("Cc: "), cc), lineLength), ipw50q.o)));

    // Custom header
    if (otherHeaders.d() > 0)
      headers.a(nsoftware.core.j2cs.ipw50v.a(otherHeaders));

    // A lone ipw50q.o after the header lines ends the header block.
    headers.a(nsoftware.core.j2cs.ipw50v.a(ipw50q.o));

    ag(headers.h());

    // The body bytes, and then any base.i content, are each sent between f() and b(), which fire
    // the owner's events.b() and events.a(). base.l is set to 0 before each.
    byte[] body = o();

    if (body.Length > 0) {
      base.l = 0;
      f();
      ipw50bs buffer = (new ipw50bs()).a(body);
      a(ipw50bm.a(buffer).f(), 2);
      b();
    }

    if (base.i.d() > 0) {
      base.l = 0;
      f();
      a(ms, 2);
      b();
    }

    ag(ipw50q.o);
    // A line holding only "." ends the data in SMTP, and q waits for the server's reply to it.
    q(nsoftware.core.j2cs.ipw50v.a("."));
  }
  
  
  private void SendWith(int methodId) {
    // Method ids 3, 7, 8 and 9 pick the verb; any other id sends nothing.
    switch (methodId) {
      case pd:
        SendMessage(nsoftware.core.j2cs.ipw50v.a("SOML"));
        break;

      case pc:
        SendMessage(nsoftware.core.j2cs.ipw50v.a("SAML"));
        break;

      case pe:
        SendMessage(nsoftware.core.j2cs.ipw50v.a("SEND"));
        break;

      case oy:
        SendMessage(nsoftware.core.j2cs.ipw50v.a("MAIL"));
        break;
    }
  }
  
  
  private void Expand() {
    q(base.y.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a("EXPN "), sendTo), lineLength));
  }
  
  
  private void Verify() {
    // After VRFY, the server's last reply line replaces sendTo, so the To field no longer holds
    // the queried address.
    q(base.y.a(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a("VRFY "), sendTo), lineLength));
    sendTo = mu;
  }
  
  
  private void ResetFields() {
    // base.i and the login are cleared too, and the cached body bytes are dropped. localHost,
    // command, lineLength and useEhlo are kept.
    mailFrom = sendTo = cc = bcc = replyTo = date = subject = otherHeaders = messageText = base.i = user = password = nsoftware.core.j2cs.ipw50v.a("");
    messageBytes = null;
  }


  // establish connection and log in
  private void ConnectAndLogin() {

    // Does nothing when b4() is true, so an existing session is reused. Without a localHost, the
    // EHLO or HELO name comes from ipw50h.a(), and its error is wrapped in an ipw50ax.
    if (!b4()) {
      nsoftware.core.j2cs.ipw50v heloName = localHost;

      if (localHost.d() == 0) {
        try {
          heloName = nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50h.a().ToString());
        }
        catch (nsoftware.core.j2cs.ipw50o ex) {
          throw new ipw50ax(ex);
        }
      }
      
      a(2, nsoftware.core.j2cs.ipw50v.a("Connecting to mail server."));
      greeted = false;

      // connect to the specified host
      bt();

      // do server handshaking
      try {
        q(null); // log the first msg from the smtp server

        // try to say hello ( ehlo first, helo second )
        bool useHelo = true;
        // A rejected EHLO falls back to HELO on the same connection.
        if (useEhlo) {
          try {
            q(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a("EHLO "), heloName));
            useHelo = false;
          }
          catch (ipw50ax) {}
        }

        if (useHelo) {
          q(nsoftware.core.j2cs.ipw50v.a(nsoftware.core.j2cs.ipw50v.a("HELO "), heloName));
        }

        // Login runs only when both user and password are set. The 3 reply code to AUTH LOGIN lets
        // q return, and the user and password then go out as separate lines encoded by ipw50b2.
        if (user.d() > 0 && password.d() > 0) {
          q(nsoftware.core.j2cs.ipw50v.a("AUTH LOGIN"));
          
          ipw50b2 encoder = new ipw50b2(null, ho);
          encoder.acc = 1;
          encoder.a(ipw50bm.c(user));
          encoder.f(4);
          q(ipw50bm.b(encoder.w()));

          encoder.a(ipw50bm.c(password));
          encoder.f(4);
          q(ipw50bm.b(encoder.w()));
        }
      }
      catch (ipw50ax ex) {
        // Any handshake failure closes the connection, ignoring errors from doing so, and rethrows
        // the original error.
        try {
          Disconnect();
        }
        catch (ipw50ax) {}
        throw ex;
      }
    }

  }
  
  
  private void Disconnect() {
    // QUIT is attempted, and f(false) runs even if QUIT fails.
    if (b4()) {
      try {
        a(2, nsoftware.core.j2cs.ipw50v.a("Forcing disconnection from SMTP server."));
        q(nsoftware.core.j2cs.ipw50v.a("QUIT"));
      }
      finally {
        f(false);
      }
    }
  }

  
  internal void ai() {
    base.ai();
    base.y.a();
  }


  public void c(int methodId) { 
    Execute(methodId);
  }
  
  
  private void Execute(int methodId) {
    // Id 0 calls ay() at once, without the lock or the busy check, so it can run while another
    // action is in progress.
    if ( methodId == 0 )
      ay();
    else {
      lock (ho) {
        // Only one action runs at a time: a nonzero state throws 166, and state holds the running
        // id until the finally block.
        if (state != 0)
          throw new ipw50ax(166);
        ai();
        state = methodId;
      }

      try {
        switch (methodId) {
          case oy:
          case pc:
          case pd:
          case pe:
            ConnectAndLogin();
            SendWith(methodId);
            break;

          case ow:
            ConnectAndLogin();
            break;

          case ox: 
            Disconnect(); 
            break;
          
          case oz: 
            ResetFields();
            break;
          
          case pa:
            ConnectAndLogin();
            Expand();
            break;
          
          case pb:
            ConnectAndLogin();
            Verify();
            break;

          case pf:
            ConnectAndLogin();
            if (command.d() > 0)
              q(command);
            break;
        }
      }
      catch (ipw50ax ex) {
        // Only the first error is kept in hp.
        if (hp == null) hp = ex;
      }
      finally {
        lock (ho) {
          state = 0;
          if (hp != null) {
            // An error with code 201 also calls a(false, 0), ignoring its failure, before the
            // error is rethrown.
            if (hp.b() == 201) {
              try { a(false, 0); }
              catch (ipw50ax) {}
            }
            throw hp;
          }
        }
      }

    }
  }

  public int e() {
    int result = state;
    return result;
  }

  public void t(nsoftware.core.j2cs.ipw50v value) {
    // A null value becomes ipw50q.l, as in most string setters below.
    user = value != null ? value : ipw50q.l;
  }

  public nsoftware.core.j2cs.ipw50v ac() {
    nsoftware.core.j2cs.ipw50v result = user;
    return result;
  }

  public void v(nsoftware.core.j2cs.ipw50v value) {
    password = value != null ? value : ipw50q.l;
  }

  public nsoftware.core.j2cs.ipw50v s() {
    nsoftware.core.j2cs.ipw50v result = password;
    return result;
  }
  
  public nsoftware.core.j2cs.ipw50v ah() {
    nsoftware.core.j2cs.ipw50v result = b9();
    return result;
  }

  public void l(nsoftware.core.j2cs.ipw50v value) {
    try { am(value); }
    catch (ipw50ax ex) { throw ex; }
  }

  public int u() {
    int result = bz();
    return result;
  }
  
  public void g(int value) {
    ag(value);
  }

  public nsoftware.core.j2cs.ipw50v aa() {
    nsoftware.core.j2cs.ipw50v result = mailFrom;
    return result;
  }

  public void k(nsoftware.core.j2cs.ipw50v value) {
    mailFrom = value != null ? value : ipw50q.l;
  }

  public nsoftware.core.j2cs.ipw50v x() {
    nsoftware.core.j2cs.ipw50v result = sendTo;
    return result;
  }

  public void u(nsoftware.core.j2cs.ipw50v value) {
    sendTo = value != null ? value : ipw50q.l;
  }

  public nsoftware.core.j2cs.ipw50v m() {
    nsoftware.core.j2cs.ipw50v result = cc;
    return result;
  }

  public void w(nsoftware.core.j2cs.ipw50v value) {
    cc = value != null ? value : ipw50q.l;
  }

  public nsoftware.core.j2cs.ipw50v ag() {
    nsoftware.core.j2cs.ipw50v result = bcc;
    return result;
  }

  public void y(nsoftware.core.j2cs.ipw50v value) {
    bcc = value != null ? value : ipw50q.l;
  }

  public nsoftware.core.j2cs.ipw50v n() {
    nsoftware.core.j2cs.ipw50v result = replyTo;
    return result;
  }

  public void n(nsoftware.core.j2cs.ipw50v value) {
    replyTo = value != null ? value : ipw50q.l;
  }

  public nsoftware.core.j2cs.ipw50v q() {
    nsoftware.core.j2cs.ipw50v result = date;
    return result;
  }

  public void r(nsoftware.core.j2cs.ipw50v value) {
    date = value != null ? value : ipw50q.l;
  }

  public nsoftware.core.j2cs.ipw50v ab() {
    nsoftware.core.j2cs.ipw50v result = date;
    return result;
  }

  public void p(nsoftware.core.j2cs.ipw50v value) {
    date = value != null ? value : ipw50q.l;
  }

  public nsoftware.core.j2cs.ipw50v r() {
    // Returns the subject wrapped on its own to lineLength, without the "Subject: " prefix used in
    // the header.
    nsoftware.core.j2cs.ipw50v result = base.y.a(subject, lineLength);
    return result;
  }

  public void o(nsoftware.core.j2cs.ipw50v value) {
    subject = value != null ? value : ipw50q.l;
  }

  public nsoftware.core.j2cs.ipw50v j() {
    nsoftware.core.j2cs.ipw50v result = otherHeaders;
    return result;
  }

  public void d(nsoftware.core.j2cs.ipw50v value) {
    otherHeaders = ipw50bk.a(value);
  }

  internal byte[] o() {
    // Encodes messageText with y.g on first use and caches the result. An encoding error caches
    // ipw50q.j instead.
    if (messageBytes == null) {
      try {
        messageBytes = base.y.g(messageText);
      }
      catch (ipw50ax) {
        messageBytes = ipw50q.j;
      }
    }
    byte[] result = messageBytes;
    return result;
  }

  internal void a(byte[] value) {
    // These bytes take the place of messageText until b() sets new text and clears them.
    messageBytes = value;
  }

  public nsoftware.core.j2cs.ipw50v d() {
    nsoftware.core.j2cs.ipw50v result = ipw50bm.b(o());
    return result;
  }

  public void b(nsoftware.core.j2cs.ipw50v value) {
    messageText = value != null ? value : ipw50q.l;
    messageBytes = null;
  }
  
  public nsoftware.core.j2cs.ipw50v af() {
    nsoftware.core.j2cs.ipw50v result = localHost;
    return result;
  }

  public void x(nsoftware.core.j2cs.ipw50v value) {
    localHost = value != null ? value : ipw50q.l;
  }

  
  public int y() {
    int result = lineLength;
    return result;
  }
  
  public void f(int value) { 
    // Values below 1 are stored as 0.
    lineLength = value > 0 ? value : 0;
  }

  public void m(nsoftware.core.j2cs.ipw50v value) {
    // Setting the command runs it at once through Execute with id 10, which connects and logs in
    // first. An empty command only connects.
    command = value != null ? value : ipw50q.l;
    Execute(pf);
  }

  public bool z() {
    bool result = useEhlo;
    return result;
  }

  public void b(bool value) {
    useEhlo = value;
  }

  public override void c(ipw50ax error) {
    // The connection result is logged with direction 2, and any error is reported as 162.
    base.c(error);
    if (error == null)
      a(2, nsoftware.core.j2cs.ipw50v.a("Connected."));
    else
      a(new ipw50ax(162));
  }
  
  public override void b(ipw50ax error) {
    base.b(error);
    if (error == null)
      a(2, nsoftware.core.j2cs.ipw50v.a("Disonnected."));
    else
      a(new ipw50ax(162));
  }  

  /// <summary>
  /// Once hp holds an error, these handlers fire no more events, so only the first failure reaches
  /// the owner. a(ipw50ax) below fires regardless.
  /// </summary>
  public virtual void a(int direction, nsoftware.core.j2cs.ipw50v message) {
    lock (ho)
      if (hp == null && events != null) events.b(direction, message);
  }

  public virtual void j(nsoftware.core.j2cs.ipw50v value) {
    lock (ho)
      if (hp == null && events != null) events.a(value);
  }

  public virtual void f() { 
    lock (ho)
      if (hp == null && events != null) events.b();
  }

  public override void a(int count, byte[] data) { 
    if (hp == null && events != null) events.a(count);
  }

  public virtual void b() {
    lock (ho)
      if (hp == null && events != null) events.a();
  }

  public override void a(ipw50ax error) { 
    if (events != null) events.a(error.b(), error.c());
  }
}

} // package
