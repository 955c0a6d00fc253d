/*
 * Runs an FTP control session and its data transfers. ipw50bu sends commands, reads replies in
 * SendCommand and runs each numbered action through Execute. Execute allows one action at a time,
 * except the TYPE switches, and runs Logon first when b4() is false. Afterwards it calls f(false)
 * on any data connection, drops it and rethrows the first error stored in hp. Transfers and
 * listings open a second connection as an ipw50ag, passive via PASV or active via PORT; by its
 * mode it counts and forwards file data, reports names or parses listing lines. Events reach the
 * optional ipw50bx listener only while hp is null.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
namespace nsoftware.core
{
  using j2cs;

  class ipw50bu : ipw50bk
  {
    /// <summary>
    /// Action codes passed to Execute: 1 ABOR, 4 RETR, 5 STOR, 6 DELE, 7 rename, 8 NLST, 9 LIST, 10
    /// MKD, 11 RMD, 12 APPE, 13 STOU, 14 TYPE A, 15 TYPE I, 16 CWD/CDUP, 17 PWD, 18 custom command;
    /// 0 calls ay() instead.
    /// </summary>
    internal const int qh = 0;
    internal const int qi = 1;
    internal const int qj = 2;
    internal const int qk = 3;
    internal const int ql = 4;
    internal const int qm = 5;
    internal const int qn = 6;
    internal const int qo = 7;
    internal const int qp = 8;
    internal const int qq = 9;
    internal const int qr = 10;
    internal const int qs = 11;
    internal const int qt = 12;
    internal const int qu = 13;
    internal const int qv = 14;
    internal const int qw = 15;
    internal const int qx = 16;
    internal const int qy = 17;
    internal const int qz = 18;
    /// <summary>
    /// rc (2) is the logon action and may run while no connection exists; ra and rb share values
    /// with qh and qi.
    /// </summary>
    internal const int ra = 0;
    internal const int rb = 1;
    internal const int rc = 2;
    private const int ActionLogoff = 3;
    internal const int rf = 21;
    internal const int rg = 990;

    private ipw50ag dataConnection;
    private ipw50v user;
    private ipw50v password;
    private ipw50v remotePath;
    private ipw50v remoteFile;
    private ipw50v newRemoteFile;
    private ipw50v customCommand = ipw50v.a("");
    /// <summary>
    /// Non-zero while an action runs; Execute refuses a second action unless it is a TYPE switch,
    /// and restores the previous value when done.
    /// </summary>
    private int currentAction = 0;
    /// <summary>
    /// Transfer mode: 1 selects TYPE A and 2 selects TYPE I; the value is kept even before logon
    /// and is applied again by Logon.
    /// </summary>
    internal int ad = 0;
    /// <summary>
    /// Restart offset as text; k() turns null or empty into "0", and only a value other than "0"
    /// causes a REST command.
    /// </summary>
    private ipw50v startByte = ipw50v.a("0");
    private bool passive = false;

    private ipw50bx listener = null;

    public ipw50bu(object AA, object AB) : base(AA, AB)
    {
      // Events are forwarded only when the creating object is an ipw50bx; otherwise listener stays
      // null and every notify method does nothing.
      if (AA is ipw50bx) listener = (ipw50bx) AA;
      try {
        // The value passed to ag depends on whether the creator is an ipw50cf; an ipw50ax thrown
        // here is ignored so construction still completes.
        ag((AA is ipw50cf) ? rg : rf);
      } catch (ipw50ax e) {}
      ResetProperties();
      base.j(ipw50q.r);
    }

    /// <summary>
    /// Each parameterless method below runs one action code through d; for example aa sends ABOR, u
    /// downloads, k uploads with STOR, q logs on and f logs off.
    /// </summary>
    public void aa()
    {
      d(1);
    }

    public void y()
    {
      d(12);
    }

    public void x()
    {
      d(6);
    }

    public void u()
    {
      d(4);
    }

    public void h()
    {
      d(0);
    }

    public void i()
    {
      d(8);
    }

    public void p()
    {
      d(9);
    }

    public void f()
    {
      d(3);
    }

    public void q()
    {
      d(2);
    }

    public void e()
    {
      d(10);
    }

    public void z()
    {
      d(11);
    }

    public void v()
    {
      d(7);
    }

    public void ac()
    {
      d(13);
    }

    public void k()
    {
      d(5);
    }


    public void s(int AA)
    {
      // Passes the value to the open data connection, if any, as well as to the base connection,
      // under the shared lock.
      lock (ho) {
        if (dataConnection != null) dataConnection.s(AA);
        base.s(AA);
      }
    }

    private void ResetProperties()
    {
      // All six fields receive the same empty value object.
      user = password = base.h = remotePath = remoteFile = newRemoteFile = ipw50v.a("");
    }

    /// <summary>
    /// Reads reply lines into mu until one settles the command; a null argument only reads, which
    /// is how final replies after a transfer are collected.
    /// </summary>
    private void SendCommand(ipw50v AA)
    {
      if (AA != null) a(0, AA);
      e(AA, ipw50q.o);
      bool failed = false;
      ipw50v multiLineCode = ipw50v.a("");
      while (true) {
        a(1, mu);
        // After a line whose fourth character is '-', its three-digit code is kept and later lines
        // are read until one matches it via mu.g, as FTP multi-line replies end.
        if (multiLineCode.d() > 0 && mu.g(ipw50v.a(multiLineCode))) multiLineCode = ipw50v.a("");
        if (multiLineCode.d() == 0) {
          // A line shorter than four characters cannot hold a code and separator, so it counts as
          // failure.
          if (mu.d() < 4) {
            failed = true;
          }
          else if (mu.b(3) != '-') {
            // First digits 1 to 3 end the wait successfully; 4, 5 and anything else fail.
            switch (mu.b(0)) {
            case '1':
            case '2':
            case '3':
              return;
            case '4':
              // After ABOR a 426 reply does not fail; failed stays false and the loop reads the
              // next reply line.
              if (AA != null && AA.e("ABOR") && mu.g("426")) break;
              failed = true;
              break;
            case '5':
            default:
              failed = true;
              break;
            }
          }
          else {
            try {
              // The three-character prefix must parse as a number before it is kept as the
              // multi-line code; otherwise the reply fails.
              int.Parse(mu.a(0, 3));
              multiLineCode = ipw50v.a(mu.a(0, 3));
            }
            catch (FormatException e) {
              failed = true;
            }
          }
        }
        // bm() is called after each line that does not end or fail the wait, before the next line
        // is read.
        if (failed) throw new ipw50ax(141, mu);
        bm();
      }
    }

    public void e(ipw50v AA)
    {
      user = AA != null ? AA : ipw50q.l;
    }

    public ipw50v ab()
    {
      return user;
    }

    public void g(ipw50v AA)
    {
      password = AA != null ? AA : ipw50q.l;
    }

    public ipw50v s()
    {
      return password;
    }

    public void i(ipw50v AA)
    {
      lock (ho) {
        remotePath = AA != null ? AA : ipw50q.l;
        // When b4() is true, setting the path changes the server directory at once through action
        // 16; otherwise only the field changes.
        if (b4()) Execute(16);
      }
    }

    public ipw50v m()
    {
      lock (ho) {
        if (b4()) {
          try {
            Execute(17);
            // Takes the text between index 5 and the next quote; for the reply 257 "/home/x" is
            // current, index 5 is the slash, giving /home/x. Any exception leaves the path empty.
            int end = mu.b("\"", 5);
            remotePath = ipw50v.a(mu.a(5, end));
          }
          catch (Exception e) {
            remotePath = ipw50v.a("");
          }
        }
        return remotePath;
      }
    }

    public void h(ipw50v AA)
    {
      remoteFile = AA != null ? AA : ipw50q.l;
    }

    public ipw50v g()
    {
      return remoteFile;
    }

    public void j(ipw50v AA)
    {
      newRemoteFile = AA != null ? AA : ipw50q.l;
    }

    public ipw50v r()
    {
      return newRemoteFile;
    }

    public virtual void a(bool AA)
    {
      passive = AA;
    }

    public bool n()
    {
      return passive;
    }

    public void e(int AA)
    {
      lock (ho) {
        if (b4()) {
          if (AA == 1) Execute(14);
          else if (AA == 2) Execute(15);
        }
        ad = AA;
      }
    }


    public int w()
    {
      return ad;
    }

    public ipw50v l()
    {
      return startByte;
    }

    public void k(ipw50v AA)
    {
      startByte = AA == null || AA.d() == 0 ? ipw50v.a("0") : AA;
    }

    private void OpenPassiveDataConnection(ipw50v AA)
    {
      SendCommand(ipw50v.a("PASV"));
      // Parses the PASV reply's parenthesised list h1,h2,h3,h4,p1,p2; missing parentheses or fewer
      // than six fields fail.
      int open = mu.f("(");
      int close = 0;
      if (open != -1) {
        close = mu.b(")", open);
      }
      if (open == -1 || close == -1) {
        throw new ipw50ax(141);
      }
      ipw50v address = ipw50v.a(mu.a(open+1, close));
      ipw50e parts = new ipw50e(address, ipw50v.a(","));
      if (parts.e() < 6) {
        throw new ipw50ax(141);
      }
      ipw50g host = new ipw50g();
      int i;
      for (i = 0; i < 3; i++) {
        host.a(ipw50v.a(parts.d())).a(".");
      }
      host.a(ipw50v.a(parts.d()));
      ipw50v hostAddress = host.h();
      int port;
      try {
        port = int.Parse(ipw50v.a(parts.d())) * 256 + int.Parse(ipw50v.a(parts.d()));
      }
      catch (FormatException e) {
        throw new ipw50ax(141);
      }
      dataConnection = new ipw50ag(this, ho);
      dataConnection.k = base.k;
      dataConnection.h(cg());
      dataConnection.al(bw());
      dataConnection.am(hostAddress);
      dataConnection.ag(port);
      dataConnection.ao(ce());
      dataConnection.ai(cb());
      // REST is sent only for download (4) and STOR (5), not for APPE, STOU or listings.
      if (currentAction == 5 || currentAction == 4) {
        if (!startByte.c("0")) {
          SendCommand(ipw50v.a(ipw50v.a("REST "), startByte));
        }
      }
      ag(ipw50v.a(AA, ipw50q.o));
      // In passive mode the data connection's bt() is called before the transfer command's reply
      // is read; an ipw50ax is thrown for a reply starting with 5.
      dataConnection.bt();
      a(0, AA);
      SendCommand(null);
      if (mu.g("5")) throw new ipw50ax(142, mu);
    }

    private void OpenActiveDataConnection(ipw50v AA)
    {
      ipw50a listenSocket = null;
      try {
        IPAddress localAddress = ipw50h.c(bw());
        // Listens on a system-chosen port (0) at the address from bw().
        listenSocket = new ipw50a(0, 50, localAddress);
        listenSocket.a(100);

        ipw50e octets = new ipw50e(ipw50v.a(localAddress.ToString()), ipw50v.a("."));
        ipw50g portArguments = new ipw50g();
        while (octets.f()) {
          portArguments.a(ipw50v.a(ipw50v.a(octets.d(), ipw50v.a(","))));
        }

        int localPort = listenSocket.b();
        portArguments.a(localPort / 256).a(",").a(localPort % 256);
        SendCommand(ipw50v.a(ipw50v.a("PORT "), portArguments.h()));

        if (currentAction == 5 || currentAction == 4) {
          if (!startByte.c("0")) {
            SendCommand(ipw50v.a(ipw50v.a("REST "), startByte));
          }
        }

        ag(ipw50v.a(AA, ipw50q.o));
        a(0, AA);
        SendCommand(null);
        if (mu.g("5")) throw new ipw50ax(142, mu);

        // In active mode the reply is read first, then accept is retried after each ipw50d
        // exception while b4() is true and hp is null; an IOException fails.
        while (b4() && hp == null) {
          try {
            Socket socket = listenSocket.c();
            dataConnection = new ipw50ag(this, socket, ho);
            dataConnection.k = base.k;
            dataConnection.bt();
            break;
          }
          catch (ipw50d e) {}
          catch (IOException e) {
            throw new ipw50ax(142);
          }
        }
      }
      catch (IOException ex) {
        throw new ipw50ax(142);
      }
      finally {
        // The listening socket is always closed, whether the accept worked or not; the accepted
        // socket lives on in dataConnection.
        if (listenSocket != null) {
          try {
            listenSocket.a();
          }
          catch (IOException e) {}
        }
      }
    }

    private void OpenDataConnection(ipw50v AA)
    {
      if (passive) OpenPassiveDataConnection(AA);
      else
        OpenActiveDataConnection(AA);
    }

    private void Download()
    {
      if (remoteFile.d() == 0) {
        throw new ipw50ax(146);
      }
      OpenDataConnection(ipw50v.a(ipw50v.a("RETR "), remoteFile));
      // Copying base.h lets the data connection decide whether bytes go to a file; a startByte
      // that does not parse leaves the counter g unchanged.
      dataConnection.h = base.h;
      try {
        dataConnection.g = int.Parse(ipw50v.a(startByte));
      }
      catch (Exception e) {}
      dataConnection.ah(20000);
      dataConnection.aj(20000);
      dataConnection.c();
      // Reads the final reply after the data connection has been drained.
      SendCommand(null);
    }

    private void Upload(int AA)
    {
      ipw50v command = null;
      // STOU needs no remote name; STOR and APPE require remoteFile and fail with 146 when it is
      // empty.
      if (AA == qu) {
        command = ipw50v.a("STOU");
      }
      else {
        if (remoteFile.d() == 0) {
          throw new ipw50ax(146);
        }
        if (AA == qm) {
          command = ipw50v.a(ipw50v.a("STOR "), remoteFile);
        }
        else if (AA == qt) {
          command = ipw50v.a(ipw50v.a("APPE "), remoteFile);
        }
      }
      OpenDataConnection(command);
      dataConnection.h = base.h;
      try {
        dataConnection.l = int.Parse(ipw50v.a(startByte));
      }
      catch (Exception e) {}
      // Signals the listener through j() before the data is sent with dataConnection.a(2, ...);
      // true is passed only when the transfer mode is 1.
      j();
      try {
        dataConnection.ak(20000);
        dataConnection.a(2, ad == 1);
      }
      finally {
        try {
          // dataConnection.f(false) is called and the field cleared before the final reply is
          // read, so Execute's cleanup finds no connection left.
          dataConnection.f(false);
        }
        catch (ipw50ax e) {}
        dataConnection = null;
      }
      SendCommand(null);
      t();
    }

    private void List(int AA)
    {
      bool switchMode = ad == 2;
      try {
        if (switchMode) e(1);
        switch (AA) {
        case qp:
          OpenDataConnection(ipw50v.a(ipw50v.a("NLST"), ((remoteFile.d() > 0) ? ipw50v.a(ipw50v.a(" "), remoteFile) : ipw50q.l)));
          dataConnection.a(2);
          break;
        case qq:
          OpenDataConnection(ipw50v.a(ipw50v.a("LIST"), ((remoteFile.d() > 0) ? ipw50v.a(ipw50v.a(" "), remoteFile) : ipw50q.l)));
          dataConnection.a(3);
          break;
        }
      }
      finally {
        if (switchMode) e(2);
      }
      SendCommand(null);
    }

    private void Logon()
    {
      // When b4() is false, bt() is called and the greeting is read before USER and PASS; an empty
      // user or password skips that command.
      if (!b4()) {
        a(2, ipw50v.a("Connecting to FTP server."));
        bt();
        SendCommand(null);
      }
      if (user.d() > 0) {
        SendCommand(ipw50v.a(ipw50v.a("USER "), user));
      }
      if (password.d() > 0) {
        SendCommand(ipw50v.a(ipw50v.a("PASS "), password));
      }
      // Reapplies the stored transfer mode now that the session exists.
      e(ad);
    }

    private void Logoff()
    {
      if (b4()) {
        try {
          a(2, ipw50v.a("Forcing disconnection from FTP server."));
          SendCommand(ipw50v.a("QUIT"));
        }
        finally {f(false);}
      }
    }

    public void f(ipw50v AA)
    {
      customCommand = AA != null ? AA : ipw50q.l;
      Execute(18);
    }

    internal void ay()
    {
      lock (ho) {
        base.ay();
        if (dataConnection != null) dataConnection.ay();
      }
    }

    public int o()
    {
      return currentAction;
    }

    public void d(int AA)
    {
      Execute(AA);
    }

    private void Execute(int AA)
    {
      if (AA == 0) ay();
      else {
        int previousAction = currentAction;
        lock (ho) {
          // Re-entrant calls such as Execute(2) for an automatic logon run on the same thread
          // holding ho, so the lock does not block them.
          if (currentAction != 0 && AA != qv && AA != qw) throw new ipw50ax(143);
          ai();
          // Any action other than logon and logoff first runs logon when b4() is false;
          // currentAction is still unchanged at that point, so the nested call passes the check.
          if (!b4() && AA != rc && AA != ActionLogoff) Execute(2);
          currentAction = AA;
        }
        try {
          switch (AA) {
          case qi:
            SendCommand(ipw50v.a("ABOR"));
            break;
          case rc:
            Logon();
            break;
          case ActionLogoff:
            Logoff();
            break;
          case ql:
            Download();
            break;
          case qm:
          case qt:
          case qu:
            Upload(AA);
            break;
          case qn:
            SendCommand(ipw50v.a(ipw50v.a("DELE "), remoteFile));
            break;
          case qo:
            SendCommand(ipw50v.a(ipw50v.a("RNFR "), remoteFile));
            SendCommand(ipw50v.a(ipw50v.a("RNTO "), newRemoteFile));
            break;
          case qp:
          case qq:
            List(AA);
            break;
          case qr:
            SendCommand(ipw50v.a(ipw50v.a("MKD "), remoteFile));
            break;
          case qs:
            SendCommand(ipw50v.a(ipw50v.a("RMD "), remoteFile));
            break;
          case qv:
            SendCommand(ipw50v.a("TYPE A"));
            break;
          case qw:
            SendCommand(ipw50v.a("TYPE I"));
            break;
          case qx:
            if (remotePath.c("..")) SendCommand(ipw50v.a("CDUP"));
            else SendCommand(ipw50v.a(ipw50v.a("CWD "), remotePath));
            break;
          case qy:
            SendCommand(ipw50v.a("PWD"));
            break;
          case qz:
            SendCommand(customCommand);
            break;
          }          
        }
        catch (ipw50ax e) {
          // Only the first error is kept; later ones are dropped, and listeners stay silent while
          // hp is set.
          if (hp == null) hp = e;
        }
        finally {
          lock (ho) {
            currentAction = previousAction;
            try {
              if (dataConnection != null) dataConnection.f(false);
            }
            catch (ipw50ax e) {}
            dataConnection = null;
            if (hp != null) {
              // When the stored error's b() is 201, a(false, 0) is also called, with its own
              // errors ignored, before the error is rethrown.
              if (hp.b() == 201) {
                try {a(false, 0);}
                catch (ipw50ax e) {}
              }
              throw hp;
            }
          }
        }
      }
    }

    public virtual void a(int AA, ipw50v AB)
    {
      lock (ho) {
        // Every notify method below forwards only when no error is stored and a listener exists.
        if (hp == null && listener != null) listener.b(AA, AB);
      }
    }

    public virtual void j()
    {
      lock (ho) {
        if (hp == null && listener != null) listener.b();
      }
    }

    public override void a(int AA, byte[] AB)
    {
      if (hp == null && listener != null) listener.a(AA, AB);
    }

    public virtual void t()
    {
      lock (ho) {
        if (hp == null && listener != null) listener.a();
      }
    }

    public virtual void a(ipw50v AA, ipw50v AB, bool AC, int AD, ipw50v AE)
    {
      if (hp == null && listener != null) listener.a(AA, AB, AC, AD, AE);
    }

    public override void a(ipw50ax AA)
    {
      if (hp == null && listener != null) {
        // A null error is reported as code 0 with "OK"; otherwise AA.b() and AA.c() are passed on.
        if (AA != null)
          listener.a(AA.b(), AA.c());
        else
          listener.a(0, ipw50v.a("OK"));
      }
    }
  }

  /// <summary>
  /// Handles the data connection of one transfer or listing; mode decides what incoming bytes
  /// become.
  /// </summary>
  class ipw50ag : ipw50bk
  {
    private const int ModeIgnore = 0;
    private const int ModeTransfer = 1;
    private const int ModeNameList = 2;
    private const int ModeList = 3;

    private bool toFile;
    /// <summary>
    /// Byte count of the current transfer, seeded with the restart offset so progress reports count
    /// from there.
    /// </summary>
    internal int g;
    private int mode = 0;

    private ipw50bu owner;

    internal ipw50ag (ipw50bu AA, object AB) : base(null, AB)
    {
      owner = AA;
      s(((ipw50al) AA).d);
    }

    internal ipw50ag (ipw50bu AA, Socket AB, object AC) : base(null, AB, AC)
    {
      owner = AA;
      s(((ipw50al) AA).d);
    }

    private void Receive()
    {
      c(true);
      owner.j();
      Finish();
    }

    internal void c()
    {
      try {
        // Writes to a file only when base.h is non-empty; the file position starts at g, the
        // restart offset.
        toFile = !(base.h.d() == 0);
        if (toFile) {
          bn();
          base.a(g);
        }
        mode = ModeTransfer;
        // The value passed to j depends on whether the owner's transfer mode is 1.
        j((owner.ad == 1) ? ipw50q.r : ipw50q.j);
        Receive();
      }
      finally {
        bs();
      }
    }

    internal void a(int AA)
    {
      mode = AA;
      j(ipw50q.r);
      Receive();
    }

    private void Finish()
    {
      br();
      owner.t();
    }

    public override void a(byte[] AA, bool AB)
    {
      switch (mode) {
      case ModeIgnore:
        break;
      case ModeTransfer:
        // For each chunk g grows by its length, plus the length of ipw50q.r when AB is true; the
        // running total is passed to the owner with the data or with ipw50q.j when written to a
        // file.
        g += AA.Length;
        try {
          if (toFile) {
            base.a(AA, AB ? ipw50q.u : ipw50q.j);
            if (AB) g += ipw50q.r.Length;
            owner.a(g, ipw50q.j);
          }
          else {
            owner.a(g, AA);
            if (AB) {
              g += ipw50q.r.Length;
              owner.a(g, ipw50q.r);
            }
          }
        }
        catch (ipw50ax e) {
          // A write failure is reported through the owner and a(false, 0) is called, its own
          // errors ignored.
          owner.a(e);
          try { a(false, 0);}catch(ipw50ax ax){}
        }
        break;
      case ModeNameList:
        owner.a(ipw50bm.b(AA), ipw50q.l, false, 0, ipw50q.l);
        break;
      case ModeList:
        a(ipw50bm.b(AA));
        break;
      }
    }

    internal void a(ipw50v AA)
    {
      // Lines starting with "total" are skipped. A line starting with a digit is read as date,
      // time, then size or <DIR>; only its digits count, so 1,234 gives 1234.
      if (AA.g("total")) {}
      else {
        ipw50v fileName = ipw50v.a("");
        ipw50v fileTime = ipw50v.a("");
        ipw50v sizeField;
        int fileSize = 0;
        bool isDir = false;
        try {
          ipw50e tokens = new ipw50e(AA);
          ipw50g digits;
          char ch = AA.b(0);
          if (ch >= '0' && ch <= '9') {
            fileTime = ipw50v.a(ipw50v.a(tokens.d(), ipw50v.a(" ")), tokens.d());
            sizeField = tokens.d();
            isDir = sizeField.e("<DIR>");
            if (!isDir) {
              digits = new ipw50g();
              int length = sizeField.d();
              for (int i = 0; i < length; i++) {
                ch = sizeField.b(i);
                if (ch >= '0' && ch <= '9') digits.a(ch);
              }
              fileSize = int.Parse(ipw50v.a(digits.h()));
            }
          }
          else {
            // Otherwise a leading 'd' marks a directory. After three skipped tokens, for
            // -rw-r--r-- 1 user group 1234 Jan 01 12:00 a.txt the token group fails to parse, so
            // size is 1234 and the time is Jan 01 12:00.
            isDir = (ch == 'd');
            tokens.d();
            tokens.d();
            tokens.d();
            sizeField = tokens.d();
            try {
              fileSize = int.Parse(ipw50v.a(sizeField));
              fileTime = tokens.d();
              try {
                int.Parse(ipw50v.a(fileTime));
                fileTime = tokens.d();
              }
              catch (Exception er) {}
            }
            catch (Exception er) {
              try {
                fileSize = int.Parse(ipw50v.a(tokens.d()));
              }
              catch (Exception e2) {}
              fileTime = tokens.d();
            }
            fileTime = ipw50v.a(fileTime, ipw50v.a(ipw50v.a(" "), tokens.d()));
            fileTime = ipw50v.a(fileTime, ipw50v.a(ipw50v.a(" "), tokens.d()));
          }
          // The name is the next token plus whatever tokens.a returns when more remain, so names
          // with spaces are kept.
          fileName = ipw50v.a(tokens.d(), tokens.f() ? tokens.a(ipw50v.a("")) : ipw50q.l);
        }
        catch (Exception e1) {}
        // Parse errors are swallowed; the line is still reported with whatever fields were filled.
        owner.a(AA, fileName, isDir, fileSize, fileTime);
      }
    }

    public override void a(int AA, byte[] AB)
    {
      owner.a(AA, ipw50q.j);
    }
  }

}
