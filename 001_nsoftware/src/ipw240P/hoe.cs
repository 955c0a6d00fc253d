/*
 * Implements an SNPP paging client. Each public entry point maps to an action code that RunAction
 * runs under a busy guard. The field M holds the running action, and a second action started
 * meanwhile fails with error 323. Q sends a command and waits for a final reply, which SendPage,
 * ConnectToServer and ForceDisconnect build on. Property requests go through q, and trace and
 * error events are forwarded to the owner E when it is set.
 */
using System;
using System.Threading.Tasks;
namespace ipw240p
{
  internal sealed partial class hoe : ipw240p.kJ
  {
    public override void Xh(object owner)
    {
      if (owner is ipw240p.hxe)
      {
        // E is set only when the owner is an hxe; until then Th, T and K do nothing.
        E = (ipw240p.hxe) owner;
      }

      base.Xh(owner);
    }

    protected internal override async System.Threading.Tasks.Task<string> q(ipw240p.hus request)
    {
      if (request.l("SingleLineMessage"))
      {
        // When y() is true the current value is returned; otherwise the request's value is stored
        // and an empty string is returned.
        if (request.y()) { return A.ToString() ?? ""; }
        A = request.A();
        return "";
      }

      if (request.l("LoginId"))
      {
        if (request.y()) { return mtd; }
        mtd = request.x();
        return "";
      }

      string result = await base.q(request);
      return result;
    }

    public override async System.Threading.Tasks.Task Jf()
    {
      // Action codes: 1 connects, 2 disconnects, 3 connects and sends a page, 4 clears the page
      // fields and 5 sends a raw command.
      await w(1);
    }

    public override async System.Threading.Tasks.Task Jh()
    {
      await w(2);
    }

    public override async System.Threading.Tasks.Task JT()
    {
      await w(4);
    }

    public async System.Threading.Tasks.Task s()
    {
      await w(3);
    }

    public async System.Threading.Tasks.Task n(string command)
    {
      // A null command is stored as empty, so action 5 then sends nothing.
      this.h = ((object) command != null) ? command: "";
      await RunAction(5);
    }

    internal async System.Threading.Tasks.Task Q(string command)
    {
      // ConnectToServer passes null for its first exchange after connecting, and no outgoing trace
      // is written for it.
      if ((object) command != null) Th(0, command);
      await l(command, "\r\n");
      bool invalidReply = false;
      while (true)
      {
        Th(1, base.H);
        int length = base.H.Length;
        if (length > 0)
        {
          // Only the first character of the reply picks the case. For example, "250" ends the wait
          // while "214" and "1xx" keep it going. "421" or "550" falls to the default and throws
          // error 321.
          char replyCode = base.H[0];
          switch (replyCode)
          {
            case '1':
              break;

            case '2':
              if (base.H.StartsWith("214", System.StringComparison.Ordinal)) break;
              return;

            case '3':
            case '8':
            case '9':
              return;

            default:
              invalidReply = true;
              break;
          }
        }
        else
        {
          invalidReply = true;
        }

        if (invalidReply) throw new ipw240p.hua(321, ("SNPP protocol error. " + base.H + "."));
        // The wait continues here only after a '1' reply or a "214" reply.
        await Lo();
      }
    }

    private async System.Threading.Tasks.Task SendPage()
    {
      // mte holds the pager id, and without it no PAGE command is sent.
      if ((this.mte).Length == 0)
      {
        throw new ipw240p.hua(324, "Please specify a pagerId.");
      }

      await Q(("PAGE " + (this.mte)));
      // When A is true the message goes as one MESS line. Otherwise it goes as a DATA block whose
      // final "." line ends the block, and Q appends the CRLF after that dot.
      if ((this.A))
      {
        await Q(("MESS " + (this.S)));
      }
      else
      {
        await Q("DATA");
        await Q(((this.S) + ("\r\n" + ".")));
      }

      await Q("SEND");
    }

    private void ResetPage()
    {
      // The chained assignment clears mte, S, P and h to the same empty string.
      string empty;
      (this.mte) = (empty = "");
      (this.S) = (empty = empty);
      (this.P) = (empty = empty);
      this.h = empty;
    }

    private async System.Threading.Tasks.Task ConnectToServer()
    {
      // Returns at once when JS() is true; ForceDisconnect uses the opposite test.
      if ((this.JS()))
      {
        return ;
      }

      Th(2, "Connecting to SNPP server.");
      await LR();
      ipw240p.hua failure = null;
      try
      {
        await Q(null);
        // LOGI is sent only when a login id is set, and CALL only when P is nonempty.
        if ((this.mtd).Length > 0)
        {
          await Q(("LOGI " + (this.mtd)));
        }

        if ((this.P).Length > 0)
        {
          await Q(("CALL " + (this.P)));
        }
      }
      catch (ipw240p.hua error)
      {
        // The error is kept so that a failure during the disconnect attempt is swallowed and the
        // first error is rethrown.
        failure = error;
      }

      if (failure != null)
      {
        try
        {
          await ForceDisconnect();
        }
        catch (ipw240p.hua)
        {
        }

        throw failure;
      }
    }

    private async System.Threading.Tasks.Task ForceDisconnect()
    {
      if ((!(this.JS())))
      {
        return ;
      }

      try
      {
        Th(2, "Forcing disconnection from SNPP server.");
        await Q("QUIT");
      }
      finally
      {
        // Xd(false) runs even if QUIT fails.
        await Xd(false);
      }
    }

    public async System.Threading.Tasks.Task w(int action)
    {
      await RunAction(action);
    }

    private async System.Threading.Tasks.Task RunAction(int action)
    {
      // Action 0 skips the busy guard and only awaits TJ.
      if (action == 0)
      {
        await TJ();
        return ;
      }

      lock (this.bmw)
      {
        // Checking and setting M inside the lock makes claiming the busy slot atomic.
        if ((this.M != 0)) throw new ipw240p.hua(323, "Busy performing current action.");
        Xi();
        (this.M) = action;
      }

      try
      {
        switch (action)
        {
          case 1:
            await ConnectToServer();
            break;

          case 2:
            await ForceDisconnect();
            break;

          case 3:
            await ConnectToServer();
            await SendPage();
            break;

          case 4:
            ResetPage();
            break;

          case 5:
            if ((this.h).Length > 0)
            {
              await Q((this.h));
            }

            break;
        }
      }
      finally
      {
        try
        {
          if ((this.bms) != null)
          {
            // When bms.c() returns 201, t(false, false) is tried and its errors are ignored before
            // Tf runs.
            if (((this.bms).c() == 201))
            {
              try
              {
                await t(false, false);
              }
              catch (ipw240p.hua)
              {
              }
            }

            Tf();
          }
        }
        finally
        {
          (this.M) = 0;
          // M is cleared in this inner finally, so later actions are not left blocked even if the
          // cleanup above throws.
          p();
        }
      }
    }

    public async System.Threading.Tasks.Task H(string command)
    {
      this.h = ((object) command != null) ? command: "";
      await RunAction(5);
    }

    public override void K(string source, int code, string description, string details)
    {
      if ((E != null))
      {
        E.M(source, code, description);
      }
    }

    public override async System.Threading.Tasks.Task V(int status, string description)
    {
      // A nonzero status is reported as error 322.
      if ((status == 0))
      {
        Th(2, "Connected.");
      }
      else
      {
        V(new ipw240p.hua(322, "Error communicating with server."));
      }
    }

    public override async System.Threading.Tasks.Task i(int status, string description)
    {
      if ((status == 0))
      {
        Th(2, "Disconnected.");
      }
      else
      {
        V(new ipw240p.hua(322, "Error communicating with server."));
      }
    }

    public override void Th(int level, string message)
    {
      if ((E != null)) E.p(level, message);
    }

    public override void T(int code, string text)
    {
      if ((E != null)) E.M(code, text);
    }
  }
}
