/*
 * A POP3 mail client built on ipw50bk. Public methods and property accessors lead into DoAction,
 * which claims currentAction under the ho lock, runs one command exchange and rethrows the error
 * recorded in hp. The exchanges are: connect with USER/PASS, QUIT, RSET, DELE, RETR or TOP, STAT,
 * LIST, UIDL, or a raw command. SendCommand sends a line and requires a reply starting with "+".
 * Retrieval sets readState and then waits in a loop until the data callback a(byte[],bool) sees
 * the closing "." line. That callback parses headers into messageHeaders and header events, then
 * unstuffs body lines into messageText and transfer events. Listener events fire only while hp is
 * empty.
 */
namespace nsoftware.core
{
  using System;
  using j2cs;

  internal class ipw50ac :  ipw50bk
  {
    /// <summary>
    /// aev and aew are the two values the constructor can pass to ag; aew is chosen when the owner
    /// is an ipw50cf.
    /// </summary>
    internal const int aev = 110;
    internal const int aew = 995;
    /// <summary>
    /// readState values: in idle, data goes to the base; in headers and body, data is routed
    /// through the parsing in a(byte[],bool).
    /// </summary>
    private const int ReadIdle = 0;
    private const int ReadHeaders = 1;
    private const int ReadBody = 2;
    /// <summary>
    /// afa to afj (0 to 9) are the codes DoAction switches on: 0 calls ay(), 1 connect, 2
    /// disconnect, 3 retrieve, 4 delete, 5 RSET, 6 raw command, 7 STAT, 8 LIST, 9 UIDL.
    /// </summary>
    internal const int afa = 0;
    internal const int afb = 1;
    internal const int afc = 2;
    internal const int afd = 3;
    internal const int afe = 4;
    internal const int aff = 5;
    internal const int afg = 6;
    internal const int afh = 7;
    internal const int afi = 8;
    internal const int afj = 9;
    private int currentAction  = 0, 
      readState  = 0, 
      messageCount  = 0, 
      mailboxSize  = 0;
    /// <summary>
    /// bytesReceived is the running body size reported with each transfer event. messageNumber
    /// starts at 1, and b(int) keeps it at 1 or above.
    /// </summary>
    private int maxLines, 
      bytesReceived, 
      messageNumber  = 1;
    /// <summary>
    /// lastHeaderName holds the most recent named header, so continuation lines, which have an
    /// empty name, are still treated as part of it, such as a folded Content-Type.
    /// </summary>
    private ipw50v 
      rawCommand  = ipw50v.a(""), 
      user  = ipw50v.a(""), 
      password  = ipw50v.a(""), 
      lastHeaderName  = ipw50v.a("");
    private ipw50g messageHeaders;
    private ipw50bs messageText;
    private bool atLineStart, 
      statusFlag;
    private ipw50ap listener;
        public ipw50ac(Object A_0, Object A_1) : base(A_0, A_1)
        {
            if (A_0 is ipw50ap) listener = (ipw50ap)(A_0);
            this.j(ipw50q.r);
            try
            {
                // The two 20000 values and the ag choice are applied inside a try that swallows
                // ipw50ax, so construction does not fail on them.
                this.ah(20000);
                this.aj(20000);
                this.ag((A_0 is ipw50cf) ? aew : aev);
                return;
            }
            catch (ipw50ax)
            {
                return;
            }
        }

        public void o ()
        {
            this.d(1);
        }

        public void k ()
        {
            this.d(4);
        }

        public void ad ()
        {
            this.d(2);
        }

        public void y ()
        {
            this.d(0);
        }

        public void ac ()
        {
            this.d(5);
        }

        public void n ()
        {
            this.d(3);
        }

        
        private void SendCommand(ipw50v A_0)
    {
            // With a null command, the outgoing notification is skipped but e and the reply check
            // still run. OpenSession calls it this way first, so the reply read before USER is
            // sent must also start with "+".
            if(A_0 != null)
            {
        this.a(0, A_0);
            }
            this.e(A_0, ipw50q.o);
            this.a(1, this.mu);
            // A reply not starting with "+" becomes error 171 carrying the reply text.
            if (!this.mu.g("+"))
            {
                throw new ipw50ax(171, this.mu);
            }
            
    }

        
        private void OpenSession()
    {
            // Nothing happens when b4() is already true. Otherwise the counters are zeroed before
            // USER and PASS are sent.
            if (!this.b4())
            {
                this.messageCount = (this.mailboxSize = 0);
                this.a(2, ipw50v.a("Connecting to mail server."));
                this.statusFlag = false;
                this.bt();
                this.b(1);
                try
                {
                    this.SendCommand(null);
                    this.SendCommand(ipw50v.a(ipw50v.a("USER "), this.user));
                    this.SendCommand(ipw50v.a(ipw50v.a("PASS "), this.password));
                }
                catch (ipw50ax error)
                {
                    // On any login failure the session is closed with its own errors ignored, and
                    // the original error is rethrown.
                    try
                    {
                        this.CloseSession();
                    }
                    catch (ipw50ax)
                    {
                    }
                    throw error;
                }
            }
    }

        private void CloseSession()
    {
        if (this.b4())
        {
            // f(false) sits in the finally, so it runs even when the QUIT reply is rejected.
            try
            {
                this.a(2, ipw50v.a("Forcing disconnection from POP server."));
                this.SendCommand(ipw50v.a("QUIT"));
            }
            finally
            {
                ((ipw50ao)this).f(false);
            }
        }
    }

        private void ResetMessageBuffers()
    {
            // With base.k at 0, no copy is kept: both buffers become null, and i() and u() return
            // ipw50q.l.
            if(base.k == 0L)
            {
        this.messageHeaders = null;
        this.messageText = null;
            }
            else
            {
        this.messageHeaders = new ipw50g();
        this.messageText = new ipw50bs();
            }
            
    }

        //retrieves the current message (or its first lines) from the server
        private void RetrieveMessage()
    {
        ipw50v command;
        object lockObject = this.ho;
        {
          System.Threading.Monitor.Enter(lockObject);
          try
          {
            // The buffers are reset and the command is built under ho, so b(int) cannot change
            // messageNumber midway. Message 3 with maxLines 10 gives "TOP 3 10"; with maxLines 0
            // it gives "RETR 3".
            this.ResetMessageBuffers();
            string commandText;
            if (this.maxLines <= 0)
            {
              commandText = string.Concat("RETR ", this.messageNumber);
            }
            else
            {
              commandText = string.Concat("TOP ", this.messageNumber, " ", this.maxLines);
            }
            command = ipw50v.a(commandText);
          }
          finally
          {
            System.Threading.Monitor.Exit(lockObject);
          }
        }
        // The command is sent outside the lock, and readState becomes 1 only after its reply is
        // accepted, so the reply line itself is not parsed as a header.
        this.SendCommand(command);
        this.readState = 1;
        this.bytesReceived = 0;
        base.c(true);
        lockObject = this.ho;
        {
          System.Threading.Monitor.Enter(lockObject);
          try
          {
            ((ipw50ao)this).a(System.Threading.Thread.CurrentThread);
            // Waits until the data callback sets readState back to 0 on the closing "." line,
            // calling b(base.k) on each pass. If b4() turns false first, 32000 is thrown.
            while (this.readState != 0)
            {
              if (!this.b4())
              {
                  throw new ipw50ax(32000);
              }
              ((ipw50al)this).b(base.k);
            }
          }
          finally
          {
            System.Threading.Monitor.Exit(lockObject);
          }
        }
        base.c(false);
    }

        //queries the message count and mailbox size
        private void QueryMailboxStatus()
    {
        this.SendCommand(ipw50v.a("STAT"));
        // For the reply "+OK 5 1200", the space search from index 5 finds 5, so the count is "5"
        // and the size "1200". A non-numeric field raises FormatException, which DoAction's
        // ipw50ax catch does not handle.
        int separator = this.mu.b(' ', 5);
        ipw50v field = ipw50v.a(this.mu.a(4, separator));
        this.messageCount = int.Parse(ipw50v.a(field));
        field = ipw50v.a(this.mu.a(separator + 1));
        this.mailboxSize = int.Parse(ipw50v.a(field));
    }

        //queries the size of the current message
        private void QueryMessageSize()
    {
        // Only sends the command; aa() parses the size out of the reply left in mu.
        this.SendCommand(ipw50v.a(string.Concat("LIST ", this.messageNumber)));
    }

        //queries the unique id of the current message
        private void QueryMessageUid()
    {
        // Only sends the command; v() takes the id from the reply left in mu.
        this.SendCommand(ipw50v.a(string.Concat("UIDL ", this.messageNumber)));
    }

        internal void ai ()
        {
            base.ai();
            base.y.a();
        }

        public void d (int A_0) {this.DoAction(A_0);}

        private void DoAction(int A_0)
    {
            if(A_0 == 0)
            {
        this.ay();
            }
            else
            {
        object lockObject = this.ho;
        {
          System.Threading.Monitor.Enter(lockObject);
          try
          {
            // Only one action runs at a time; a second concurrent call throws 174.
            if (this.currentAction != 0)
            {
                throw new ipw50ax(174);
            }
            this.ai();
            this.currentAction = A_0;
          }
          finally
          {
            System.Threading.Monitor.Exit(lockObject);
          }
        }
                            try
                {
                    int action = A_0;
                    switch (action)
                    {
                        case 1:
                            this.OpenSession();
                            break;
                        case 2:
                            this.CloseSession();
                            break;
                        case 5:
                            this.SendCommand(ipw50v.a("RSET"));
                            break;
                        case 4:
                            this.SendCommand(ipw50v.a(string.Concat("DELE ", this.messageNumber)));
                            break;
                        case 3:
                            this.RetrieveMessage();
                            break;
                        case 7:
                            this.QueryMailboxStatus();
                            break;
                        case 8:
                            this.QueryMessageSize();
                            break;
                        case 9:
                            this.QueryMessageUid();
                            break;
                        case 6:
                        {
                            // An empty raw command sends nothing and succeeds.
                            if (this.rawCommand.d() > 0)
                            {
                                this.SendCommand(this.rawCommand);
                            }
                            break;
                        }
                    }
                }
                catch (ipw50ax error)
                {
                    // If hp already holds an error, that error wins over the one caught here.
                    if(this.hp == null)
                    {
                        this.hp = error;
                    }
                }
                finally
                {
                    lockObject = this.ho;
                    {
                        System.Threading.Monitor.Enter(lockObject);
                        try
                        {
                            this.currentAction = 0;
                            if (this.hp != null)
                            {
                                // Error code 201 also triggers a(false, 0L), with its own failure
                                // ignored, before hp is thrown.
                                if(this.hp.b() == 201)
                                {
                                    try
                                    {
                                        ((ipw50ao)this).a(false, 0L);
                                    }
                                    catch(ipw50ax)
                                    {
                                    }
                                }
                                // Throwing here still releases ho through the enclosing finally,
                                // and currentAction is already 0, so the next action can start.
                                throw this.hp;
                            }
                        }
                        finally
                        {
                            System.Threading.Monitor.Exit(lockObject);
                        }
                    }
                }
    }
            
    }

    public int p ()
    {
            int result = this.currentAction;
        return result;
    }

    public ipw50v s ()
    {
            ipw50v result = base.b9();
        return result;
    }

    public void e (ipw50v A_0)
    {
            base.am(A_0);
        return;
    }

    public int w ()
    {
            int result = base.bz();
        return result;
    }

    public void e (int A_0)
    {
            base.ag(A_0);
        return;
    }

    public ipw50v z ()
    {
            ipw50v result = this.user;
        return result;
    }

    public void b (ipw50v A_0)
    {
        this.user = ((A_0 != null) ? A_0 : ipw50q.l);
        return;
    }

    public ipw50v m ()
    {
            ipw50v result = this.password;
        return result;
    }

    public void d (ipw50v A_0)
    {
        this.password = ((A_0 != null) ? A_0 : ipw50q.l);
        return;
    }

    public ipw50v v ()
    {
        ipw50v result;
            // When b4() is false, no command is sent and "" is returned. For the reply "+OK 3
            // abc", the space search from index 4 finds 5, giving "abc". Any failure also yields
            // "".
            if(!this.b4())
            {
        result = ipw50v.a("");
            }
            else
            {
        try
        {
            this.DoAction(9);
            result = ipw50v.a(this.mu.a(this.mu.b(' ', 4) + 1));
        }
        catch(Exception)
        {
            result = ipw50v.a("");
        }
            }
            
        return result;
    }

    public int t ()
    {
        try
        {
            // Errors are ignored, so the result may be a value left by an earlier STAT, or the 0
            // set on connect.
            this.DoAction(7);
        }
        catch(Exception)
        {
        }
            int result = this.messageCount;
        return result;
    }

    public int h ()
    {
        try
        {
            this.DoAction(7);
        }
        catch(Exception)
        {
        }
            int result = this.mailboxSize;
        return result;
    }

    public int j ()
    {
            int result = this.messageNumber;
        return result;
    }

    public void b (int A_0)
    {
        object lockObject = this.ho;
        {
          System.Threading.Monitor.Enter(lockObject);
          try
          {
              // Numbers below 1 become 1, so 0 gives 1. Stored headers and text are dropped, and
              // the getters return ipw50q.l until the next retrieval.
              this.messageNumber = ((A_0 < 1) ? 1 : A_0);
              this.messageHeaders = null;
              this.messageText = null;
          }
          finally
          {
            System.Threading.Monitor.Exit(lockObject);
          }
        }
        return;
    }

    public int aa ()
    {
        int result;
            if(!this.b4())
            {
        result = (0);
            }
            else
            {
        try
        {
            this.DoAction(8);
            // For "+OK 3 1200" this returns 1200; with no connection or on any failure it returns
            // 0.
            result = int.Parse(this.mu.a(this.mu.b(' ', 4) + 1));
        }
        catch(Exception)
        {
            result = (0);
        }
            }
            
        return result;
    }

    public int q ()
    {
            int result = this.maxLines;
        return result;
    }

    public void c (int A_0)
    {
        // Negative values become 0, which makes RetrieveMessage send RETR instead of TOP.
        this.maxLines = ((A_0 > 0) ? A_0 : 0);
        return;
    }

    public void c (ipw50v A_0)
    {
            this.rawCommand = ((A_0 != null) ? A_0 : ipw50q.l);
            this.DoAction(6);
        return;
    }

    public ipw50v i ()
    {
        object lockObject = this.ho;
        {
          System.Threading.Monitor.Enter(lockObject);
          try
          {
              ipw50v result = ((this.messageHeaders != null) ? this.messageHeaders.h() : ipw50q.l);
              return result;
          }
          finally
          {
            System.Threading.Monitor.Exit(lockObject);
          }
        }
    }

    public ipw50v u ()
    {
        object lockObject = this.ho;
        {
          System.Threading.Monitor.Enter(lockObject);
          try
          {
              ipw50v result;
              if(this.messageText == null)
              {
                  result = ipw50q.l;
              }
              else
              {
                  try
                  {
                      // If a() throws ipw50ax, the text is read through d() instead.
                      result = this.messageText.a();
                  }
                  catch(ipw50ax)
                  {
                      result = this.messageText.d();
                  }
              }
              return result;
          }
          finally
          {
            System.Threading.Monitor.Exit(lockObject);
          }
        }
    }

    internal void f (ipw50v A_0)
        {
            this.messageHeaders = new ipw50g(ipw50v.a(A_0));
            return;
        }

    internal ipw50v x ()
        {
            ipw50v result = this.i();
            return result;
        }

    internal void a (byte[] A_0)
        {
            this.messageText = new ipw50bs().a(A_0);
            return;
        }

    internal byte[] r ()
        {
            byte[] result = ((this.messageText == null) ? ipw50q.j : this.messageText.f());
            return result;
        }

    public override void c (ipw50ax A_0)
    {
            base.c(A_0);
            // A connect error is not rethrown here; a new error 172 is passed to a instead. On
            // success a status event reports "Connected.".
            if(A_0 == null)
            {
        this.a(2, ipw50v.a("Connected."));
            }
            else
            {
                ((ipw50ao)this).a(new ipw50ax(172));
            }
        return;
    }

    public override void b (ipw50ax A_0)
    {
            base.b(A_0);
            if(A_0 == null)
            {
        this.a(2, ipw50v.a("Disonnected."));
            }
            else
            {
                ((ipw50ao)this).a(new ipw50ax(172));
            }
        return;
    }

    public override void a (byte[] A_0, bool A_1)
    {
        ipw50v line;
        ipw50v headerName;
        ipw50v headerValue;
        switch (this.readState)
            {
                case 0:
                {
                    base.a(A_0, A_1);
                    break;
                }
                case 1:
                {
                    // While reading headers, only complete lines (A_1 true) are handled, and an
                    // empty line ends the headers.
                    if (A_1)
      {
        if (A_0.Length == 0)
        {
          // When base.h is non-empty, bn() runs and any error it raises goes to a rather than
          // being thrown, so body reading still begins. l() then notifies the listener.
          if (base.h.d() > 0)
          {
                        try
                        {
                            this.bn();
                        }
                        catch (ipw50ax error)
                        {
                            ((ipw50ao)this).a(error);
                        }
          }
          this.atLineStart = true;
          this.readState = 2;
          this.l();
        }
        else
        {
                              line = ipw50bm.b(A_0);
                              headerName = ipw50b0.b(line);
                              headerValue = ipw50b0.a(line);
          // A continuation line has an empty name, so lastHeaderName keeps the previous header and
          // the line's value is treated as part of it.
          if (headerName.d() > 0)
          {
            this.lastHeaderName = headerName;
          }
                              // A Content-Type value is given to base.y, and when text is stored,
                              // y.b() is passed to messageText. Subject, From and Reply-To values
                              // are rewritten through y.f before being stored and reported.
                              if (this.lastHeaderName.e("Content-Type"))
          {
            base.y.d(headerValue);
            if (this.messageText != null)
            {
              this.messageText.a(base.y.b());
            }
          }
                              else if (this.lastHeaderName.e("Subject") || this.lastHeaderName.e("From") || this.lastHeaderName.e("Reply-To"))
          {
            headerValue = base.y.f(headerValue);
          }
          if (this.messageHeaders != null)
          {
            // A named line is stored as "Name:", then " value" and ipw50q.o. A continuation line
            // adds only " value" and ipw50q.o.
            if (headerName.d() > 0)
            {
              this.messageHeaders.a(ipw50v.a(headerName)).a(":");
            }
            this.messageHeaders.a(" ").a(ipw50v.a(headerValue)).a(ipw50v.a(ipw50q.o));
          }
          this.a(headerName, headerValue);
        }
      }
                    break;
                }
                case 2:
      {
        int length = A_0.Length;
        // Unstuffing applies only at a line start: "..x" is passed on as ".x". A line of just "."
        // ends the message: it fires ab(), returns readState to 0 and calls ipw50b.a(ho), and
        // nothing from that line is delivered.
        if (this.atLineStart && length > 0 && A_0[0] == '.')
        {
          length--;
          if (length == 0)
          {
            this.bs();
            this.ab();
            this.readState = 0;
            ipw50b.a(this.ho);
            break;
          }
          byte[] original = A_0;
          A_0 = new byte[length];
          j2cs.ipw50s.a(original, 1, A_0, 0, length);
        }
        // atLineStart follows A_1, so a block that continues a partial line is never checked for a
        // leading dot.
        this.atLineStart = A_1;
        // Counts the unstuffed length plus 2 for each complete line, so a full "Hello" line adds
        // 7.
        this.bytesReceived += length;
        if (A_1)
        {
          this.bytesReceived += 2;
        }
                    try
                    {
                        base.a(A_0, A_1 ? ipw50q.r : ipw50q.j);
                    }
                    catch (ipw50ax error)
                    {
                        ((ipw50ao)this).a(error);
                    }
        // messageText receives the untransformed bytes. Only the listener's transfer event below
        // sees data converted by y.d, and only when y.b() is non-empty.
        if (this.messageText != null)
        {
          this.messageText.c(A_0).e(A_1 ? ipw50q.r : ipw50q.j);
        }
        if (base.y.b().d() > 0)
        {
          A_0 = ipw50bm.c(base.y.d(A_0));
        }
        this.a(this.bytesReceived, A_0, A_1);
        break;
      }
            }
        return;
    }


    public virtual void a (int A_0, ipw50v A_1)
    {
        object lockObject = this.ho;
        {
            System.Threading.Monitor.Enter(lockObject);
            try
            {
                // Each listener event is suppressed once hp holds an error, so the listener hears
                // nothing after a failure.
                if (this.hp == null && this.listener != null)
                {
                    this.listener.b(A_0, A_1);
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(lockObject);
            }
        }
    }


    public virtual void a (ipw50v A_0, ipw50v A_1)
    {
        object lockObject = this.ho;
        {
            System.Threading.Monitor.Enter(lockObject);
            try
            {
                if (this.hp == null && this.listener != null)
                {
                    this.listener.a(A_0, A_1);
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(lockObject);
            }
        }
    }


    public virtual void l ()
    {
        object lockObject = this.ho;
        {
            System.Threading.Monitor.Enter(lockObject);
            try
            {
                if (this.hp == null && this.listener != null)
                {
                    this.listener.b();
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(lockObject);
            }
        }
    }


    /// <summary>
    /// Unlike the other event helpers, this one takes no lock; the body path calls it for every
    /// delivered block.
    /// </summary>
    public virtual void a (int A_0, byte[] A_1, bool A_2)
    {
        if (this.hp == null && this.listener != null)
        {
            this.listener.a(A_0, A_1, A_2);
        }
    }


    public virtual void ab ()
    {
        object lockObject = this.ho;
        {
            System.Threading.Monitor.Enter(lockObject);
            try
            {
                if (this.hp == null && this.listener != null)
                {
                    this.listener.a();
                }
            }
            finally
            {
                System.Threading.Monitor.Exit(lockObject);
            }
        }
    }

    
    public override void a (ipw50ax A_0)
    {
            if(this.hp == null && this.listener != null)
            {
        this.listener.a(A_0.b(), A_0.c());
            }
            
    }

  }  

}
