/*
 * Holds the asynchronous state machines XmppClient uses to authenticate with IQ queries, to send
 * one block of an in-band file transfer, and to react to incoming iq, message and presence
 * stanzas. Every machine here that has a MoveNext implements IAsyncStateMachine by hand. MoveNext
 * reads State, resumes from the saved awaiter when State names a suspension point, and otherwise
 * starts from the beginning. When an await is incomplete, it records the state and awaiter and
 * returns. The stanza handlers read attributes and child elements through client._o2b, moving it
 * with path strings such as "[1]", ".." and "/message". Every finished run ends in State -2, with
 * SetResult or SetException.
 */
namespace FtpClient
{
  using System;

  internal partial class XmppClient : ImapSessionBase, IFtpCommands {
    #region Private Types
    private partial struct IqAuthStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {
      /// <summary>
      /// Runs a two-round IQ authentication. From State -1 (or any value other than 0 or 1) it
      /// sends a get query naming the user; State 0 resumes after that send and State 1 after the
      /// set request. Between the rounds it checks which methods the reply offers and builds the
      /// set request from the reply's query children.
      /// </summary>
      void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
      {
        int state = State;
        XmppClient client = Client;
        try {
          System.Runtime.CompilerServices.TaskAwaiter taskAwaiter;
          // State 1 means the set request has already been sent, so everything up to the second
          // await is skipped.
          if (state != 1) {
            if (state != 0) {
              string query = "<iq type='get' id='" + client._8Sc() + "'><query xmlns='jabber:iq:auth'><username>" + client._I8G() + "</username></query></iq>";
              taskAwaiter = client._C0D(query).GetAwaiter();
              if (!taskAwaiter.IsCompleted) {
                // Recording State 0 before scheduling makes the resumed MoveNext take the else
                // branch below and collect this awaiter.
                this.State = 0;
                this.awaiter = taskAwaiter;
                this.Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, IqAuthStateMachine>(ref taskAwaiter, ref this);
                return;
              }
            }
            else {
              taskAwaiter = this.awaiter;
              // Resetting the field and setting State to -1 stops the struct from looking
              // suspended while it runs.
              this.awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
              this.State = -1;
            }

            // GetResult rethrows any failure of the send, and the outer catch turns it into a
            // faulted task.
            taskAwaiter.GetResult();

            // The reply's query element is selected here, and _1QF is then asked about digest and
            // password children under it.
            client._o2b._s2f("/iq/query/");
            bool digestSupported = client._o2b._1QF("digest");
            bool passwordSupported = client._o2b._1QF("password");

            // When neither method is offered, it fails before sending anything more.
            if ((false == digestSupported) && (false == passwordSupported))
            {
              string message = "Cannot authenticate using known IQ authentication methods.";
              throw new OAuthException(_7dC, message);
            }

            // A reconnect must use digest and a first connection must use password. For example,
            // IsReconnect true with only password offered throws the digest message even though a
            // method exists.
            if ((true == IsReconnect) && (false == digestSupported))
            {
              string message = "Cannot authenticate using digest IQ authentication.";
              throw new OAuthException(_7dC, message);
            }

            if ((false == IsReconnect) && (false == passwordSupported))
            {
              string message = "Cannot authenticate using plaintext IQ authentication.";
              throw new OAuthException(_7dC, message);
            }

            // The count is taken from the query element, and the loop below addresses children by
            // index from 1 to that count.
            int childCount = client._o2b._nj().Count;
            FtpLogging.TextBuilder request = new FtpLogging.TextBuilder();

            request._jvF("<iq type='set' id='" + client._8Sc() + "'>");

            request._jvF("<query xmlns='jabber:iq:auth'>");

            // Answers the server's field list child by child, in the server's order. For example,
            // children username, password and resource with IsReconnect false produce username,
            // password and resource elements in that order. A digest child in that case falls
            // through to the last branch and is copied only if its text is non-empty.
            for (int childIndex = 1; childIndex <= childCount; childIndex++) {
              // Steps into the child at childIndex. The ".." at the end of the loop returns to the
              // query element so the next relative index resolves against it.
              client._o2b._s2f("[" + childIndex.ToString() + "]");

              if (client._3tg("resource")) {
                // An empty _2Rf result still sends an empty resource element, so the field stays
                // present in the answer.
                if (client._2Rf().Length > 0)
                  request._jvF("<resource>" + client._2Rf() + "</resource>");
                else
                  request._jvF("<resource/>");
              }
              else
                if (client._3tg("username"))
                  request._jvF("<username>" + client._I8G() + "</username>");
                else
                  if ((client._3tg("digest")) && (IsReconnect))
                    request._jvF("<digest>" + client._enG() + "</digest>");
                  else
                    if ((client._3tg("password")) && (false == IsReconnect))
                      request._jvF("<password>" + client._8sE() + "</password>");
                    else
                      if (client._o2b._gkf().Length > 0) {
                        // Any other child with non-empty text is sent back under its own element
                        // name with the text the server supplied.
                        string elementName = client._o2b._NDH();
                        request._jvF("<" + elementName + ">" + client._o2b._gkf() + "</" + elementName + ">");
                      }

              // This must run for every child, matched or not, or the next "[i]" path would
              // resolve beneath the wrong element.
              client._o2b._s2f("..");
            }

            request._jvF("</query>");

            request._jvF("</iq>");

            // _DHf yields the accumulated text. Sending it is the second and final await.
            taskAwaiter = client._C0D(request._DHf()).GetAwaiter();
            if (!taskAwaiter.IsCompleted) {
              this.State = 1;
              this.awaiter = taskAwaiter;
              this.Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, IqAuthStateMachine>(ref taskAwaiter, ref this);
              return;
            }
          }
          else {
            taskAwaiter = this.awaiter;
            this.awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
            this.State = -1;
          }

          // Completes the set send; no reply to it is read inside this machine.
          taskAwaiter.GetResult();
        }
        catch (Exception ex) { this.State = -2; this.Builder.SetException(ex); return; }

        // -2 marks the machine finished; the catch above sets the same value on the fault path.
        this.State = -2;
        this.Builder.SetResult();
      }

      [System.Diagnostics.DebuggerHidden]
      void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
      {
        // Hands the boxed machine to the builder so later continuations run on that instance.
        Builder.SetStateMachine(stateMachine);
      }
    }

    /// <summary>
    /// Sends one block of a transfer. It reads into a buffer through Transfer._J2A, then either
    /// sends the bytes as one ibb data iq or calls _98E on cancel, end of data or an IOException.
    /// States: 0 waits on the read, 1 on the cancel close, 2 on the data send, 3 on the end-of-data
    /// close, and 4 on the close after an IOException.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    private struct IbbSendStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {
      public int State;
      public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
      public XmppClient Client;
      public FileTransferSession Transfer;
      public string RecipientJid;

      /// <summary>
      /// Allocated with client._iWb bytes on a fresh run and dropped when the machine finishes, so
      /// one block never exceeds _iWb bytes.
      /// </summary>
      private byte[] buffer;
      /// <summary>
      /// caughtError and ioErrorFlag carry an IOException out of the inner try, so the close that
      /// follows can have its own suspension point (state 4) outside that try.
      /// </summary>
      private object caughtError;
      private int ioErrorFlag;
      private System.Runtime.CompilerServices.TaskAwaiter<int> readAwaiter;
      private System.Runtime.CompilerServices.TaskAwaiter awaiter;
      /// <summary>
      /// Keeps the exception across the state 4 suspension for the log message written after the
      /// close.
      /// </summary>
      private System.IO.IOException readException;

      void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
      {
        int state = State;
        XmppClient client = Client;
        try {
          // Only a fresh run allocates; resumed runs keep the buffer already stored in the struct.
          if ((state < 0) || (state > 4))
          {
            buffer = new byte[client._iWb];
            ioErrorFlag = 0;
          }
          System.Runtime.CompilerServices.TaskAwaiter taskAwaiter;
          // State 4 means the IOException path is already waiting on its close, so the read and
          // send block is skipped.
          if (state != 4)
          {
            try {
              // States 1 to 3 each resume after a close or send whose result only needs checking;
              // nothing else in the block remains after them.
              if ((state >= 1) && (state <= 3))
              {
                taskAwaiter = this.awaiter;
                this.awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
                this.State = -1;
                taskAwaiter.GetResult();
              }
              else
              {
                System.Runtime.CompilerServices.TaskAwaiter<int> readTask;
                if (state == 0)
                {
                  readTask = this.readAwaiter;
                  this.readAwaiter = default(System.Runtime.CompilerServices.TaskAwaiter<int>);
                  this.State = -1;
                }
                else
                {
                  readTask = Transfer._J2A(buffer).GetAwaiter();
                  if (!readTask.IsCompleted) {
                    this.State = 0;
                    this.readAwaiter = readTask;
                    this.Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter<int>, IbbSendStateMachine>(ref readTask, ref this);
                    return;
                  }
                }

                // A count of zero or less is taken as end of data and leads to the close with true
                // as the third argument.
                int bytesRead = readTask.GetResult();
                if (bytesRead > 0)
                {
                  // This one-element array lets _z4d set a cancel flag that is read back after the
                  // call.
                  bool[] cancel = new bool[1];

                  // Passes several Transfer fields, Transfer._A9D() and Defaults._fJg to _z4d,
                  // which may set cancel[0].
                  client._z4d(Transfer._ndh, Transfer._C2h, Transfer._pGd, Transfer._TPH, Transfer._A9D(), Defaults._fJg, cancel);

                  if (cancel[0])
                  {
                    // On cancel, the block just read is not sent, and _98E runs with false as its
                    // third argument.
                    taskAwaiter = client._98E(Transfer, RecipientJid, false, true).GetAwaiter();
                    if (!taskAwaiter.IsCompleted) {
                      this.State = 1;
                      this.awaiter = taskAwaiter;
                      this.Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, IbbSendStateMachine>(ref taskAwaiter, ref this);
                      return;
                    }

                    taskAwaiter.GetResult();
                  }
                  else
                  {
                    // A fresh id is generated for each block and stored on Transfer before
                    // sending, so a reply carrying that id can be tied back to this transfer.
                    Transfer._K1d = client._8Sc();
                    // The to address falls back to client._LjI() when RecipientJid is empty. sid
                    // comes from Transfer._C2h and seq from Transfer._7pi, and only the first
                    // bytesRead bytes of the buffer are encoded.
                    string packet = "<iq from='" + client._0gc() + "' to='" + ((RecipientJid.Length > 0) ? RecipientJid : client._LjI()) + "' id='" + Transfer._K1d + "' type='set'>" +
                      "<data xmlns='http://jabber.org/protocol/ibb' sid='" + Transfer._C2h + "' seq='" + Transfer._7pi.ToString() + "'>" +
                        StringUtil._dQC(StringUtil._YIb(buffer, 0, bytesRead, false)) + "</data></iq>";
                    // The counter advances only after its value is written into the packet. For
                    // example, with _7pi at 0 this block carries seq='0' and leaves 1 for the next
                    // block.
                    Transfer._7pi++;
                    taskAwaiter = client._WMe(packet).GetAwaiter();
                    if (!taskAwaiter.IsCompleted) {
                      this.State = 2;
                      this.awaiter = taskAwaiter;
                      this.Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, IbbSendStateMachine>(ref taskAwaiter, ref this);
                      return;
                    }

                    taskAwaiter.GetResult();
                  }
                }
                else
                {
                  // End of data calls _98E with true in the third position, unlike the cancel and
                  // IOException paths.
                  taskAwaiter = client._98E(Transfer, RecipientJid, true, true).GetAwaiter();
                  if (!taskAwaiter.IsCompleted) {
                    this.State = 3;
                    this.awaiter = taskAwaiter;
                    this.Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, IbbSendStateMachine>(ref taskAwaiter, ref this);
                    return;
                  }

                  taskAwaiter.GetResult();
                }
              }
            }
            catch (System.IO.IOException ex) { this.caughtError = ex; this.ioErrorFlag = 1; }
          }

          // Only an IOException from the read, send or close reaches this path. Any other
          // exception goes to the outer catch and faults the task without a close.
          if (this.ioErrorFlag == 1)
          {
            if (state == 4)
            {
              taskAwaiter = this.awaiter;
              this.awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
              this.State = -1;
            }
            else
            {
              // The cast holds because only the IOException catch sets ioErrorFlag to 1.
              this.readException = (System.IO.IOException)this.caughtError;
              taskAwaiter = client._98E(Transfer, RecipientJid, false, true).GetAwaiter();
              if (!taskAwaiter.IsCompleted) {
                this.State = 4;
                this.awaiter = taskAwaiter;
                this.Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, IbbSendStateMachine>(ref taskAwaiter, ref this);
                return;
              }
            }

            taskAwaiter.GetResult();

            // The read failure is reported through _vLd after the close, and the task then
            // completes normally instead of faulting.
            client._vLd(_VfB, "Read file error: " + OAuthException._1TE(this.readException));

            this.readException = null;
          }

          // Clears the reference so the finished struct holds no exception.
          this.caughtError = null;
        }
        catch (Exception ex) { this.State = -2; this.buffer = null; this.Builder.SetException(ex); return; }

        this.State = -2;
        // The buffer is released on both the success and the fault exit.
        this.buffer = null;
        this.Builder.SetResult();
      }

      [System.Diagnostics.DebuggerHidden]
      void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
      {
        Builder.SetStateMachine(stateMachine);
      }
    }

    /// <summary>
    /// Handles an incoming iq stanza. It reads id, type and from, lets _Qih drop the stanza,
    /// reports error iqs, dispatches on the first child, and then answers. States: 0 waits on the
    /// error report, 1 to 4 on child handlers, 5 on the error reply, 6 on the result hand-off, and
    /// 7 on the empty result reply.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    private struct IqStanzaHandlerStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {
      public int State;
      public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
      public XmppClient Client;

      /// <summary>
      /// The attributes are kept in fields because states after a suspension still need them.
      /// </summary>
      private string stanzaId;
      private string stanzaType;
      private string stanzaFrom;
      /// <summary>
      /// Set by the ping, si and _wxg branches. While it is false, a result iq is passed on to the
      /// matching transfer and a set iq with an id gets an empty result reply.
      /// </summary>
      private bool handled;
      private System.Runtime.CompilerServices.TaskAwaiter awaiter;
      /// <summary>
      /// handlerException and exceptionFlag hold a failure from dispatch, so the error reply can be
      /// awaited outside that try.
      /// </summary>
      private object handlerException;
      private int exceptionFlag;

      void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
      {
        int state = State;
        XmppClient client = Client;
        try {
          System.Runtime.CompilerServices.TaskAwaiter taskAwaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
          bool finished = false;
          // Values outside 1 to 7 are either a fresh run (-1) or the resume after the error report
          // (0).
          if ((state < 1) || (state > 7))
          {
            bool errorReported = (state == 0);
            if (errorReported)
            {
              taskAwaiter = this.awaiter;
              this.awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
              state = -1;
              this.State = -1;
            }
            else
            {
              stanzaId = "";
              stanzaType = "";
              stanzaFrom = "";
              stanzaId = client._o2b._glg("id");
              stanzaType = client._o2b._glg("type");
              stanzaFrom = client._o2b._glg("from");
              // _Qih may set ignore[0]. A dropped stanza skips dispatch and replies and completes
              // at once.
              bool[] ignore = new bool[1];
              client._Qih(client._Bzi, stanzaId, stanzaFrom, stanzaType, ignore);
              if (ignore[0])
                finished = true;
              else
                if (StringUtil.EqualsIgnoreCase(stanzaType, "error"))
                {
                  // An error iq goes to _b5G together with the result of _pl for its id, and then
                  // _EAG runs. Processing does not stop there but continues into child dispatch.
                  taskAwaiter = client._b5G(client._pl(stanzaId, false, -1), stanzaFrom, false, false, false).GetAwaiter();
                  if (!taskAwaiter.IsCompleted) {
                    this.State = 0;
                    this.awaiter = taskAwaiter;
                    this.Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, IqStanzaHandlerStateMachine>(ref taskAwaiter, ref this);
                    return;
                  }
                  // A report that completed without suspending needs the same GetResult and _EAG
                  // as the resumed state 0 path.
                  errorReported = true;
                }
            }

            if (errorReported)
            {
              taskAwaiter.GetResult();

              client._EAG();
            }

            // Reset only on runs that reach dispatch; a resumed state keeps the values saved
            // before it suspended.
            if (false == finished)
            {
              handled = false;
              exceptionFlag = 0;
            }
          }

          if (false == finished)
          {
            // States 5 to 7 resume after the dispatch block, so it is skipped for them.
            if ((state < 5) || (state > 7))
            {
              try {
                if ((state >= 1) && (state <= 4))
                {
                  taskAwaiter = this.awaiter;
                  this.awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
                  state = -1;
                  this.State = -1;
                  taskAwaiter.GetResult();
                }
                else
                  if (client._o2b._nj().Count > 0)
                  {
                    client._o2b._s2f("[1]");
                    // The branches are tried in order and the first match wins. None of the first
                    // four branches sets handled, and the first three run without awaiting.
                    if (client._oQH("query", _uyh))
                      client._GH(stanzaType);
                    else
                      if (client._oQH("query", _nEI))
                        client._IzC();
                      else
                        if (client._oQH("bind", _9dG))
                        {
                          // Reads the jid child's text and passes it to _Wfi with two empty
                          // strings.
                          client._o2b._s2f("jid");
                          client._Wfi(client._o2b._gkf(), "", "");
                        }
                        else
                          if (client._oQH("query", _82i))
                          {
                            taskAwaiter = client._5DB(stanzaId, stanzaType, stanzaFrom).GetAwaiter();
                            if (!taskAwaiter.IsCompleted) {
                              this.State = 1;
                              this.awaiter = taskAwaiter;
                              this.Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, IqStanzaHandlerStateMachine>(ref taskAwaiter, ref this);
                              return;
                            }

                            taskAwaiter.GetResult();
                          }
                          else
                            if (client._oQH("ping", _Llf))
                            {
                              // Set before the send, so a ping that suspends is still counted as
                              // handled when MoveNext resumes.
                              handled = true;
                              // Answers with an empty result carrying the same id. It goes back to
                              // the sender, or to client._LjI() when from is empty, and both from
                              // and id are escaped with SecurityElement.Escape.
                              taskAwaiter = client._WMe("<iq from='" + client._0gc() + "' to='" + ((stanzaFrom.Length > 0) ? System.Security.SecurityElement.Escape(stanzaFrom) : client._LjI()) + "' id='" + System.Security.SecurityElement.Escape(stanzaId) + "' type='result'/>").GetAwaiter();
                              if (!taskAwaiter.IsCompleted) {
                                this.State = 2;
                                this.awaiter = taskAwaiter;
                                this.Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, IqStanzaHandlerStateMachine>(ref taskAwaiter, ref this);
                                return;
                              }

                              taskAwaiter.GetResult();
                            }
                            else
                              if (client._oQH("si", _uyi))
                              {
                                handled = true;
                                taskAwaiter = client._ny(stanzaId, stanzaType, stanzaFrom).GetAwaiter();
                                if (!taskAwaiter.IsCompleted) {
                                  this.State = 3;
                                  this.awaiter = taskAwaiter;
                                  this.Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, IqStanzaHandlerStateMachine>(ref taskAwaiter, ref this);
                                  return;
                                }

                                taskAwaiter.GetResult();
                              }
                              else
                                if (client._wxg(_CwH))
                                {
                                  handled = true;
                                  taskAwaiter = client._JFD(stanzaId, stanzaFrom).GetAwaiter();
                                  if (!taskAwaiter.IsCompleted) {
                                    this.State = 4;
                                    this.awaiter = taskAwaiter;
                                    this.Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, IqStanzaHandlerStateMachine>(ref taskAwaiter, ref this);
                                    return;
                                  }

                                  taskAwaiter.GetResult();
                                }
                  }
              }
              catch (Exception ex) { this.handlerException = ex; this.exceptionFlag = 1; }
            }

            // A dispatch failure does not fault the task. Only a set iq with a non-empty id gets
            // an empty error reply; otherwise nothing is sent.
            if (this.exceptionFlag == 1)
            {
              if (state == 5)
              {
                taskAwaiter = this.awaiter;
                this.awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
                this.State = -1;
                taskAwaiter.GetResult();
              }
              else
                if ((StringUtil.EqualsIgnoreCase(stanzaType, "set")) && (stanzaId.Length > 0))
                {
                  // The error reply carries the escaped id and is addressed to client._LjI().
                  taskAwaiter = client._WMe("<iq from='" + client._0gc() + "' to='" + client._LjI() + "' id='" + System.Security.SecurityElement.Escape(stanzaId) + "' type='error'/>").GetAwaiter();
                  if (!taskAwaiter.IsCompleted) {
                    this.State = 5;
                    this.awaiter = taskAwaiter;
                    this.Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, IqStanzaHandlerStateMachine>(ref taskAwaiter, ref this);
                    return;
                  }

                  taskAwaiter.GetResult();
                }
            }
            else
            {
              this.handlerException = null;
              // A result iq that no handler claimed is passed to the transfer looked up by its id.
              if (StringUtil.EqualsIgnoreCase(stanzaType, "result"))
              {
                if (state == 6)
                {
                  taskAwaiter = this.awaiter;
                  this.awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
                  this.State = -1;
                  taskAwaiter.GetResult();
                }
                else
                  if (false == handled)
                  {
                    // A null here leaves the result without further action.
                    FileTransferSession transfer = client._pl(stanzaId, false, 0);
                    if (transfer != null)
                    {
                      taskAwaiter = client._lUE(transfer, stanzaFrom).GetAwaiter();
                      if (!taskAwaiter.IsCompleted) {
                        this.State = 6;
                        this.awaiter = taskAwaiter;
                        this.Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, IqStanzaHandlerStateMachine>(ref taskAwaiter, ref this);
                        return;
                      }

                      taskAwaiter.GetResult();
                    }
                  }
              }
              else
                if (state == 7)
                {
                  taskAwaiter = this.awaiter;
                  this.awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
                  this.State = -1;
                  taskAwaiter.GetResult();
                }
                else
                  if ((false == handled) && (StringUtil.EqualsIgnoreCase(stanzaType, "set")) && (stanzaId.Length > 0))
                  {
                    // Any other unhandled set with an id is acknowledged with an empty result. Get
                    // iqs and sets without an id receive no reply from this machine.
                    taskAwaiter = client._WMe("<iq from='" + client._0gc() + "' to='" + client._LjI() + "' id='" + System.Security.SecurityElement.Escape(stanzaId) + "' type='result'/>").GetAwaiter();
                    if (!taskAwaiter.IsCompleted) {
                      this.State = 7;
                      this.awaiter = taskAwaiter;
                      this.Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, IqStanzaHandlerStateMachine>(ref taskAwaiter, ref this);
                      return;
                    }

                    taskAwaiter.GetResult();
                  }
            }
          }
        }
        catch (Exception ex) { this.State = -2; this.stanzaId = null; this.stanzaType = null; this.stanzaFrom = null; this.Builder.SetException(ex); return; }

        this.State = -2;
        // The strings are released on both exits so the finished struct holds no stanza data.
        this.stanzaId = null;
        this.stanzaType = null;
        this.stanzaFrom = null;
        this.Builder.SetResult();
      }

      [System.Diagnostics.DebuggerHidden]
      void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
      {
        Builder.SetStateMachine(stateMachine);
      }
    }

    /// <summary>
    /// Handles an incoming message stanza. It classifies the type, logs error messages, walks every
    /// child of /message to collect body, thread, html, subject, receipt and delay data, and passes
    /// the result to _ToB under a lock. State 0 is the only suspension point, used while a receipt
    /// reply is sent from inside the child loop.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    private struct MessageHandlerStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {
      public int State;
      public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
      public XmppClient Client;
      /// <summary>
      /// Placed in client._HPc only for the duration of the _ToB call.
      /// </summary>
      public string MessageContext;

      private string fromJid;
      private string toJid;
      private string messageId;
      private int messageKind;
      private string subject;
      private string thread;
      private string body;
      private string html;
      /// <summary>
      /// Collects the markup of children that no branch recognises; it goes to _ToB as one string.
      /// </summary>
      private FtpLogging.TextBuilder unknownElements;
      /// <summary>
      /// The loop bounds are kept in fields so the loop can resume at the same child after a
      /// receipt send.
      /// </summary>
      private int childCount;
      private int childIndex;
      private System.Runtime.CompilerServices.TaskAwaiter awaiter;

      void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
      {
        int state = State;
        XmppClient client = Client;
        try {
          bool deliver = true;
          if (state != 0)
          {
            fromJid = client._o2b._glg("from");
            toJid = client._o2b._glg("to");
            messageId = client._o2b._glg("id");
            string type = client._o2b._glg("type");
            // messageKind becomes the index of the first _Pfg entry that matches type
            // case-insensitively, and stays 0 when none matches.
            messageKind = 0;
            for (int kind = 0; kind < _Pfg.Length; kind++)
              if (StringUtil.EqualsIgnoreCase(type, _Pfg[kind]))
              {
                messageKind = kind;
                break;
              }
            string errorCode = "";
            // Index 4 takes the error path: the error child's code attribute and description go to
            // _vLd.
            if (messageKind == 4)
            {
              client._o2b._s2f("error");
              // The value stays 700 when int.Parse throws FormatException on the code text.
              int code = 700;
              try {
                code = int.Parse(client._o2b._glg("code"));
              }
              catch (FormatException) {}
              string description = client._o2b._9Fb();
              client._vLd(code, description);
              // Commas around the code make the search below match whole entries. For example,
              // code 404 gives ",404,", which matches inside ",404,500," but not ",4040,".
              errorCode = "," + code.ToString() + ",";
            }
            // Non-error messages are always collected and delivered. An error message is delivered
            // only when its code appears in _64c; otherwise the handler ends after _vLd.
            if ((messageKind != 4) || ((errorCode.Length > 0) && (-1 < client._64c.IndexOf(errorCode, StringComparison.Ordinal))))
            {
              subject = "";
              thread = "";
              body = "";
              html = "";
              unknownElements = new FtpLogging.TextBuilder();
              client._o2b._s2f("/message");
              childCount = client._o2b._nj().Count;
              childIndex = 1;
            }
            else
              deliver = false;
          }

          if (deliver)
          {
            // State 0 enters the loop whatever the bounds, so the pending receipt send is
            // completed before childIndex advances.
            while ((state == 0) || (childIndex <= childCount))
            {
              if (state == 0)
              {
                System.Runtime.CompilerServices.TaskAwaiter receipt = this.awaiter;
                this.awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
                state = -1;
                this.State = -1;
                receipt.GetResult();
              }
              else
              {
                // Each child is addressed by an absolute path, so no return step is needed between
                // iterations.
                client._o2b._s2f("/message/[" + childIndex.ToString() + "]");
                string elementName = client._o2b._NDH();
                if (StringUtil.EqualsIgnoreCase(elementName, "body"))
                  body = client._o2b._gkf();
                else
                  if (StringUtil.EqualsIgnoreCase(elementName, "thread"))
                    thread = client._o2b._gkf();
                  else
                    if (StringUtil.EqualsIgnoreCase(elementName, "html"))
                      html = client._o2b._F8b();
                    else
                      if (StringUtil.EqualsIgnoreCase(elementName, "subject"))
                        subject = client._o2b._gkf();
                      else
                        if ((client._8c) && (client._oQH("received", _l7c)))
                          client._Iki = client._o2b._glg("id");
                        else
                          if ((client._8c) && (client._oQH("request", _l7c)))
                          {
                            // Replies with a received element carrying the original message id,
                            // with from and to swapped and a new id built from _A4i(); all three
                            // values are escaped.
                            System.Runtime.CompilerServices.TaskAwaiter receipt = client._WMe("<message from='" + System.Security.SecurityElement.Escape(toJid) + "' to='" + System.Security.SecurityElement.Escape(fromJid) + "' id='XMPPMessage" + client._A4i() + "'><received xmlns='urn:xmpp:receipts' id='" + System.Security.SecurityElement.Escape(messageId) + "'/></message>").GetAwaiter();
                            if (!receipt.IsCompleted) {
                              this.State = 0;
                              this.awaiter = receipt;
                              this.Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, MessageHandlerStateMachine>(ref receipt, ref this);
                              return;
                            }

                            receipt.GetResult();
                          }
                          else
                            if (client._oQH("delay", _l3i))
                              client._TJD = client._o2b._glg("stamp");
                            else
                              unknownElements._jvF(client._o2b._F8b());
              }

              // Also runs after a resumed receipt send, so the request child is not handled twice.
              ++childIndex;
            }

            // Under the lock on client._tFf, _HPc is set, _ToB is called, and _HPc, _Iki and _TJD
            // are cleared together, so values from this message do not carry into the next one.
            lock (client._tFf)
            {
              client._HPc = this.MessageContext;
              client._ToB(messageId, fromJid, messageKind, subject, thread, body, html, unknownElements._DHf());
              client._HPc = "";
              client._Iki = "";
              client._TJD = "";
            }

            // Collected text is released once delivered.
            subject = null;
            thread = null;
            body = null;
            html = null;
            unknownElements = null;
          }
        }
        catch (Exception ex) { State = -2; fromJid = null; toJid = null; messageId = null; Builder.SetException(ex); return; }

        State = -2;
        fromJid = null;
        toJid = null;
        messageId = null;
        Builder.SetResult();
      }

      [System.Diagnostics.DebuggerHidden]
      void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
      {
        Builder.SetStateMachine(stateMachine);
      }
    }

    /// <summary>
    /// Handles an incoming presence stanza. An error presence goes to _OdD(false), and a subscribe
    /// is accepted through _wAd or refused through _IPD while client._Klh is true. Every other
    /// presence becomes an availability index and status text for _21c. States 0 and 1 are the
    /// waits on the accept and refuse sends.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    private struct PresenceHandlerStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {
      public int State;
      public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
      public XmppClient Client;

      private System.Runtime.CompilerServices.TaskAwaiter awaiter;

      void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext()
      {
        int state = State;
        XmppClient client = Client;
        try {
          System.Runtime.CompilerServices.TaskAwaiter taskAwaiter;
          if ((state == 0) || (state == 1))
          {
            taskAwaiter = this.awaiter;
            this.awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
            this.State = -1;
            taskAwaiter.GetResult();
          }
          else
          {
            string from = client._o2b._glg("from");
            client._o2b._glg("to");
            string type = client._o2b._glg("type");
            if (StringUtil.EqualsIgnoreCase(type, "error"))
            {
              client._OdD(false);
            }
            else
              if ((StringUtil.EqualsIgnoreCase(type, "subscribe")) && (client._Klh))
              {
                // _WPh decides through accept[0], which starts false, so the request is refused
                // unless the flag is set. A subscribe while _Klh is false goes to the last branch
                // like any other presence.
                bool[] accept = new bool[1];
                client._WPh(from, accept);
                if (accept[0])
                {
                  taskAwaiter = client._wAd(from).GetAwaiter();
                  if (!taskAwaiter.IsCompleted) {
                    this.State = 0;
                    this.awaiter = taskAwaiter;
                    this.Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, PresenceHandlerStateMachine>(ref taskAwaiter, ref this);
                    return;
                  }
                }
                else
                {
                  taskAwaiter = client._IPD(from).GetAwaiter();
                  if (!taskAwaiter.IsCompleted) {
                    this.State = 1;
                    this.awaiter = taskAwaiter;
                    this.Builder.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, PresenceHandlerStateMachine>(ref taskAwaiter, ref this);
                    return;
                  }
                }

                taskAwaiter.GetResult();
              }
              else
              {
                // An empty type starts at availability 1 and any other type at 0, before show can
                // change it.
                int availability = (type.Length <= 0) ? 1 : 0;
                string status = "";
                for (int childCount = client._o2b._nj().Count, childIndex = 1; childIndex <= childCount; childIndex++)
                {
                  client._o2b._s2f("[" + childIndex.ToString() + "]");
                  string elementName = client._o2b._NDH();
                  if (StringUtil.EqualsIgnoreCase(elementName, "show"))
                  {
                    // A show value matching _jRB[index] sets availability to that index, and
                    // supplies _agE[index] as status only when no status text is set yet. A status
                    // child always overwrites, so explicit status text wins whichever order the
                    // children come in.
                    string show = client._o2b._gkf();
                    for (int index = 0; index < _jRB.Length; index++)
                      if (StringUtil.EqualsIgnoreCase(show, _jRB[index]))
                      {
                        availability = index;
                        if (status.Length == 0)
                          status = _agE[index];
                      }
                  }
                  else
                    if (StringUtil.EqualsIgnoreCase(elementName, "status"))
                      status = client._o2b._gkf();
                  // Returns to the presence element so the next "[i]" resolves correctly.
                  client._o2b._s2f("..");
                }
                // With neither show text nor status text, the default follows availability. For
                // example, a presence with no type and no children reports availability 1 with
                // _agE[1].
                if (status.Length == 0)
                  status = _agE[availability];

                client._21c(from, availability, status);
              }
          }
        }
        catch (Exception ex) { this.State = -2; this.Builder.SetException(ex); return; }

        this.State = -2;
        this.Builder.SetResult();
      }

      [System.Diagnostics.DebuggerHidden]
      void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine)
      {
        Builder.SetStateMachine(stateMachine);
      }
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    private partial struct PendingStanzaStateMachine : System.Runtime.CompilerServices.IAsyncStateMachine {
      /// <summary>
      /// State, Builder and the inputs are public fields, as in the other machines here, so they
      /// can be filled in before the machine starts.
      /// </summary>
      public int State;
      public System.Runtime.CompilerServices.AsyncTaskMethodBuilder Builder;
      public string IqType;
      public string IqId;
      public string StanzaId;
      public XmppClient Owner;

      private System.Runtime.CompilerServices.TaskAwaiter awaiter;
    }
    #endregion
  }
}
