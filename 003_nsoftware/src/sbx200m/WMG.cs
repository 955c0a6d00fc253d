/*
 * Wraps an SBIMAPClient.TElIMAPClient and keeps a local picture of the IMAP session: the mailbox
 * list, the mailbox currently selected or examined with its message counters, and a list of
 * fetched message summaries. Connecting through I(address, port) builds a fresh client in
 * CreateClient, opens it, may upgrade it with STARTTLS and then logs in. Later operations call
 * CheckConnected first and, when they work on messages, CheckMailbox. Appends, expunges, flag
 * changes and idle updates adjust the counters and the summary list to match what the server
 * reported. mailboxLock guards currentMailbox and messagesLock guards messages and messagesListed,
 * while settings are read and written by name through Wh and R.
 */
using System;
using System.IO;

using SBThreading;
#pragma warning disable CS1591
#pragma warning disable CS0219
#pragma warning disable CS0168
#pragma warning disable CS0162
namespace sbx200m
{
/// <summary>
/// Instances are built by the dh factory that MG returns, which passes target and sender on to the
/// constructor.
/// </summary>
public class WMG : WXA
{
  /// <summary>
  /// Receives forwarded events; it stays null when the target is not a WMS, and every Fire call
  /// checks for that first.
  /// </summary>
  protected WMS component;
  /// <summary>
  /// True only after an unfiltered listing of the whole current mailbox (see ListMessages); appends
  /// extend the list, and Df adjusts the counters, only while it is set.
  /// </summary>
  protected bool messagesListed;
  /// <summary>
  /// Set by Re or Rx and guarded by mailboxLock; null means no mailbox is open, which makes
  /// CheckMailbox reject message operations.
  /// </summary>
  protected WMM currentMailbox;
  protected TElCriticalSection mailboxLock;
  /// <summary>
  /// With commandExpected, this drives HandleLog: the first sent line after a tagged reply becomes
  /// lastCommand, and later lines are reported against it until the reply carrying client.LastTag
  /// arrives.
  /// </summary>
  protected string lastCommand;
  protected bool commandExpected;
  /// <summary>
  /// Filled by Db and patched by RefreshMailbox after create, delete and rename; neither lock
  /// guards it.
  /// </summary>
  protected WMW mailboxes;

  protected WWF mailMessage;
  /// <summary>
  /// Extra header names fetched besides the standard five; null when there are none, or the single
  /// entry "*" when the whole header is fetched. It is passed to WMA.J with each fetch response.
  /// </summary>
  protected string[] otherHeaders;
  protected WMF messages;
  /// <summary>
  /// FETCH item list used by ListMessages and AddMessage; SetOtherHeaders rebuilds it, and the
  /// constructor calls it so the field is set from the start.
  /// </summary>
  protected string fetchItems;
  /// <summary>
  /// Guards messages and messagesListed; Df and g take this lock before mailboxLock when they need
  /// both.
  /// </summary>
  protected TElCriticalSection messagesLock;
  // backing field for property Password
  protected string password;
  protected WWj serverInfo;
  protected string userName;
  protected string authentications;
  protected bool idleAuto;
  protected int idleTimeout;
  protected string listCriteria;
  protected int maxLineLength;
  protected bool selectInbox;
  protected string tempPath;
  /// <summary>
  /// Null while disconnected; CreateClient creates it and Disconnect clears it, which is what
  /// CheckConnected tests.
  /// </summary>
  protected SBIMAPClient.TElIMAPClient client;

  /// <summary>
  /// Only a WMS target is kept as component; with any other target, events are not forwarded.
  /// </summary>
  public WMG(object target, object sender) : base(target, sender)
  {
    if (target is WMS)
      this.component = (WMS) target;
    
    client = default(SBIMAPClient.TElIMAPClient);
    messagesListed = default(bool);
    currentMailbox = default(WMM);
    mailboxLock = new TElCriticalSection();
    lastCommand = "";
    commandExpected = true;
    mailboxes = new WMW();
    mailMessage = default(WWF);
    messages = new WMF();
    fetchItems = default(string);
    messagesLock = new TElCriticalSection();
    // default value of Password
    password = "";
    serverInfo = new WWj();
    // default value of UserName
    userName = "";
    // default value of Authentications
    authentications = "PLAIN,DIGEST-MD5,CRAM-MD5,NTLM";
    // default value of IdleAuto
    idleAuto = false;
    // default value of IdleTimeout
    idleTimeout = 1740;
    listCriteria = default(string);
    // default value of MaxLineLength
    maxLineLength = 10000;
    // default value of SelectInbox
    selectInbox = true;
    // default value of TempPath
    tempPath = "";
    
    // The byte counters are read from the live client through these delegates, so they report 0
    // while disconnected.
    dev.Tv(new Ze(GetBytesSent));
    dev.TP(new Ze(GetBytesReceived));
    // Builds the default fetchItems; without this call fetchItems would stay null until
    // OtherHeaders is set.
    SetOtherHeaders("");
  }

  /* destructor */
  public override void MS()
  {
    // Disconnect(true) asks Close for a graceful shutdown; the finally block still drops local
    // state if closing fails.
    try
    {
      Disconnect(true);
    }
    finally
    {
      // ResetMailbox acquires both locks, so it has to run before mailboxLock and messagesLock are
      // set to null.
      ResetMailbox();
      mailboxLock = null;
      serverInfo = null;
      mailboxes = null;
      messages = null;
      messagesLock = null;
      mailMessage = null;
      base.MS();
    }
  }

  /// <summary>
  /// Returns the shared dh instance; Wh, R, GetMessageHeader and GetOtherHeaders call its WZ, J, WF
  /// and d members.
  /// </summary>
  public override lV.IW MG()
  {
    return dh.R;
  }

  /// <summary>
  /// R is the single shared instance, MO reports the type this factory builds and i constructs a
  /// new WMG.
  /// </summary>
  public class dh : WXA.dx
  {
    internal static readonly dh R;

    static dh()
    {
      R = new dh();
    }

    public override Type MO() { return typeof(WMG); }
    
    public override object i(object target, object sender)
    {
      return new WMG(target, sender);
    }
  }
  
  /// <summary>
  /// Closes the current mailbox on the server and forgets it locally; with no mailbox open it
  /// returns before even checking the connection.
  /// </summary>
  public void U()
  {
    if (currentMailbox == null)
      return;

    CheckConnected();

    try
    {
      client.CloseBox();
      // ResetMailbox runs only after CloseBox returns, so a failed close leaves the local
      // selection in place.
      ResetMailbox();
    }
    catch (Exception ex)
    {
      el.Al(ex);
    }
  }

  /// <summary>
  /// Rejects an empty address or an existing client, creates and opens a client, may upgrade it
  /// with STARTTLS, and logs in unless the server still reports LoginDisabled.
  /// </summary>
  public void I(string address, int port)
  {
    if (string.IsNullOrEmpty(address))
      lj.H(1048577, "No address specified");
    if (client != null)
      lj.H(1048579, "The component is already connected");

    // CreateClient also clears the mailbox, message and server state left over from an earlier
    // session.
    CreateClient(address, port);
    E(0, "IMAPClient.BeforeConnect.Client", client);
    try
    {
      client.Open();
    }
    catch (Exception ex)
    {
      el.Al(ex);
    }

    // serverInfo is refreshed after the open, after the SSL upgrade and after login, so it follows
    // the client's latest state at each stage.
    StoreConnectionInfo();
    serverInfo.v(client);
    E(0, "IMAPClient.AfterConnect.Client", client);

    // If the server refuses login before TLS and lacks STARTTLS, the method returns without
    // logging in; the upgrade is made only when dep.G is 2, the value CreateClient maps to
    // explicit SSL, and for other values the second LoginDisabled test skips login.
    if (client.LoginDisabled)
    {
      if (!SupportsStartTLS())
        return;
      else
        if (dep.G == 2)
      {
        client.EstablishSSLSession();
        ZZ.c(client, dev);
        serverInfo.v(client);
        E(0, "IMAPClient.SSLEstablished.Client", client);
      }
    }

    if (!client.LoginDisabled)
    {
      if (component != null)
        component.FireBeforeAuth();

      try
      {
        client.Username = userName;
        // A password starting with "oauth:" enables XOAUTH2 at priority 100 and sends the text
        // after that prefix (the start index adds lj.J()); any other password disables XOAUTH2 and
        // is sent unchanged.
        if (!SBStrUtils.__Global.StringStartsWith(password, "oauth:", true))
        {
          client["XOAUTH2"] = false;
          client.Password = password;
        }
        else
        {
          client["XOAUTH2"] = true;
          client.set_SASLMechanismPriorities("XOAUTH2", 100);
          client.Password = SBStrUtils.__Global.StringSubstring(password, lj.J() + "oauth:".Length);
        }

        client.Login();
      }
      catch (Exception ex)
      {
        el.Al(ex);
      }

      serverInfo.v(client);
      E(0, "IMAPClient.AfterLogin.Client", client);
    }
  }

  /// <summary>
  /// Copies the single message in the UID range uid..uid to the named mailbox; the counters of the
  /// current mailbox are left unchanged.
  /// </summary>
  public void w(int uid, string mailbox)
  {
    CheckConnected();
    CheckMailbox();
    try
    {
      client.Copy(uid, uid, true, mailbox, null);
    }
    catch (Exception ex)
    {
      el.Al(ex);
    }
  }

  /// <summary>
  /// After CreateBox, the new mailbox and its parent paths are re-listed; RefreshParentMailboxes
  /// does nothing while the mailbox list is empty, for example before Db has run.
  /// </summary>
  public void U(string name)
  {
    CheckConnected();
    try
    {
      client.CreateBox(name);
    }
    catch (Exception ex)
    {
      el.Al(ex);
    }

    RefreshParentMailboxes(name, false);
  }

  public void z(string name)
  {
    CheckConnected();

    // Deleting the open mailbox first closes it and forgets it under mailboxLock, so the local
    // selection never names a mailbox that is being removed.
    mailboxLock.Acquire();
    try
    {
      if ((currentMailbox != null) && name == currentMailbox.x())
      {
        client.CloseBox();
        ResetMailbox();
      }
    }
    finally
    {
      mailboxLock.Release();
    }

    try
    {
      client.DeleteBox(name);
    }
    catch (Exception ex)
    {
      el.Al(ex);
    }

    // true makes RefreshParentMailboxes go from the deepest path upward, so the removed entry is
    // dropped before its parents are re-listed.
    RefreshParentMailboxes(name, true);
  }

  public void c()
  {
    // Passes false to client.Close, unlike the graceful close made by MS.
    Disconnect(false);
  }

  public void Rx(string name)
  {
    CheckConnected();
    try
    {
      // ExamineBox opens the mailbox read-only; the local state is replaced only once that call
      // has succeeded.
      client.ExamineBox(name);
      mailboxLock.Acquire();
      try
      {
        ResetMailbox();
        currentMailbox = new WMM(name);
        // MailBoxState fills the new WMM, but a separate StatusBox call supplies the unseen count,
        // which is the only field read from its result.
        currentMailbox.T(client.MailBoxState);
        SBIMAPClient.TElIMAPMailBoxState state = client.StatusBox(name, 2);
        try
        {
          currentMailbox.TT(state.UnseenMessages);
        }
        finally
        {
          state = null;
        }
      }
      finally
      {
        mailboxLock.Release();
      }
    }
    catch (Exception ex)
    {
      el.Al(ex);
    }
  }

  /// <summary>
  /// Queries any mailbox without touching the current one and only reports the result through
  /// FireMailboxStatus; nothing is stored locally.
  /// </summary>
  public void RR(string name)
  {
    CheckConnected();
    try
    {
      SBIMAPClient.TElIMAPMailBoxState state = client.StatusBox(name, 31);
      try
      {
        if (component != null)
          component.FireMailboxStatus(name, state.TotalMessages, state.RecentMessages, state.UnseenMessages, state.NextUID, state.UIDValidity);
      }
      finally
      {
        state = null;
      }
    }
    catch (Exception ex)
    {
      el.Al(ex);
    }
  }

  /// <summary>
  /// Lists every message with no flag filter; of the listing wrappers, only this one can leave
  /// messagesListed true, and only while ListCriteria is empty.
  /// </summary>
  public void z()
  {
    ListMessages(0, 0);
  }

  /// <summary>
  /// Lists messages that have bit 2, the same bit Df uses to drop items after Expunge.
  /// </summary>
  public void DE()
  {
    ListMessages(2, 0);
  }

  /// <summary>
  /// Rebuilds the list from LIST "" "*"; the list is cleared before the connection check, so
  /// calling this while disconnected still empties it.
  /// </summary>
  public void Db()
  {
    mailboxes.Clear();
    CheckConnected();
    SBIMAPClient.TElIMAPMailBoxesList list = new SBIMAPClient.TElIMAPMailBoxesList();

    try
    {
      try
      {
        client.List("", "*", list);
      }
      catch (Exception ex)
      {
        el.Al(ex);
      }

      var count = list.Count;
      for (int index = 0; index < count; index++)
      {
        WMX info = new WMX();
        try
        {
          info.q(list.Get(index));
          mailboxes.Add(info);
        }
        finally
        {
          info = null;
        }
      }
    }
    finally
    {
      list = null;
    }
  }

  /// <summary>
  /// Lists messages that have bit 16 but not bit 32; DR and DJ apply each of those two filters
  /// alone.
  /// </summary>
  public void Dy()
  {
    ListMessages(16, 32);
  }

  public void DR()
  {
    ListMessages(16, 0);
  }

  public void DJ()
  {
    ListMessages(0, 32);
  }

  /// <summary>
  /// Only sets bit 2; Df removes such messages from the local list after its Expunge.
  /// </summary>
  public void Rp(int uid)
  {
    g(uid, 2, 0);
  }

  /// <summary>
  /// Sets bit 32; for a listed message that lacked it, g lowers the unseen counter by one.
  /// </summary>
  public void Rn(int uid)
  {
    g(uid, 32, 0);
  }

  public void Dl()
  {
    CheckConnected();
    try
    {
      client.Noop();
    }
    catch (Exception ex)
    {
      el.Al(ex);
    }
  }

  /// <summary>
  /// Appends raw message bytes to the current mailbox, holding mailboxLock across the append and
  /// the counter updates so HandleIdle, which takes the same lock, does not interleave with them.
  /// </summary>
  public void e(byte[] data, int flags, string internalDate)
  {
    CheckConnected();
    CheckMailbox();
    mailboxLock.Acquire();
    try
    {
      SBIMAPClient.TElIMAPAppendResult appendResult = new SBIMAPClient.TElIMAPAppendResult();
      try
      {
        Stream stream;
        try
        {
          stream = el.f(data);
          try
          {
            // An empty internalDate sends no date; otherwise the value is passed through lj.MO to
            // the Append overload that takes one.
            if (string.IsNullOrEmpty(internalDate))
              client.Append(currentMailbox.x(), WQp.FF(flags), stream, appendResult);
            else
              client.Append(currentMailbox.x(), WQp.FF(flags), lj.MO(internalDate), stream, appendResult);
          }
          finally
          {
            stream = null;
          }
        }
        catch (jW)
        {
          throw;
        }
        catch (Exception ex)
        {
          el.Al(ex);
        }
        // Total and recent each grow by one; these are the counters Di fills from TotalMessages
        // and RecentMessages. Example: 10 total and 0 recent become 11 and 1.
        currentMailbox.c(currentMailbox.w() + 1);
        currentMailbox.d(currentMailbox.q() + 1);
        // A new message counts as unseen when Seen (32) is not among its flags, including when
        // no flags were given.
        if ((flags & 32) == 0)
          currentMailbox.TT(currentMailbox.os() + 1);
        // A zero UIDValidity in the append result leaves the stored value untouched.
        if (appendResult.UIDValidity != 0)
          currentMailbox.TO(appendResult.UIDValidity);
        // The summary list gains the new message only when it mirrors the whole mailbox and the
        // server returned exactly one UID; AddMessage then takes messagesLock while mailboxLock is
        // still held.
        if (messagesListed && appendResult.UIDs.UID && (appendResult.UIDs.Count == 1))
          AddMessage(appendResult.UIDs.Get(0).ID);
      }
      finally
      {
        appendResult = null;
      }
    }
    finally
    {
      mailboxLock.Release();
    }
  }

  /// <summary>
  /// Works like e but reads from a file; the stream opened by el.U is disposed in finally, even
  /// when Append fails.
  /// </summary>
  public void b(string fileName, int flags, string internalDate)
  {
    if (string.IsNullOrEmpty(fileName))
      lj.H(1048577, "The filename is not set");

    CheckConnected();
    CheckMailbox();
    mailboxLock.Acquire();
    try
    {
      SBIMAPClient.TElIMAPAppendResult appendResult = new SBIMAPClient.TElIMAPAppendResult();
      try
      {
        Stream stream;
        try
        {
          stream = el.U(fileName);
          try
          {
            if (string.IsNullOrEmpty(internalDate))
              client.Append(currentMailbox.x(), WQp.FF(flags), stream, appendResult);
            else
              client.Append(currentMailbox.x(), WQp.FF(flags), lj.MO(internalDate), stream, appendResult);
          }
          finally
          {
            stream.Dispose();
            stream = null;
          }
        }
        catch (jW)
        {
          throw;
        }
        catch (Exception ex)
        {
          el.Al(ex);
        }
        currentMailbox.c(currentMailbox.w() + 1);
        currentMailbox.d(currentMailbox.q() + 1);
        if ((flags & 32) == 0)
          currentMailbox.TT(currentMailbox.os() + 1);
        if (appendResult.UIDValidity != 0)
          currentMailbox.TO(appendResult.UIDValidity);
        if (messagesListed && appendResult.UIDs.UID && (appendResult.UIDs.Count == 1))
          AddMessage(appendResult.UIDs.Get(0).ID);
      }
      finally
      {
        appendResult = null;
      }
    }
    finally
    {
      mailboxLock.Release();
    }
  }

  /// <summary>
  /// Serializes mailMessage with a WWB writer and appends it through a temporary file in TempPath
  /// when one is set, otherwise through memory.
  /// </summary>
  public void U(int flags, string internalDate)
  {
    if (mailMessage == null)
      lj.H(1048578, "No mail message has been provided");

    CheckConnected();
    CheckMailbox();

    try
    {
      if (!string.IsNullOrEmpty(tempPath))
      {
        // The temporary name joins TempPath with a fresh GUID, so separate calls get distinct
        // files; lj.DW receives the name in finally whether or not the append worked.
        string fileName = SBStrUtils.__Global.PathConcatenate(tempPath, SBUtils.__Global.GenerateGUID());
        try
        {
          WWB writer = new WWB(null, null);
          try
          {
            writer.dX(mailMessage);
            writer.E(fileName);
          }
          finally
          {
            writer = null;
          }

          b(fileName, flags, internalDate);
        }
        finally
        {
          lj.DW(fileName);
        }
      }
      else
      {
        Stream stream = new MemoryStream();
        try
        {
          WWB writer = new WWB(null, null);
          try
          {
            writer.dX(mailMessage);
            writer.K(stream);
          }
          finally
          {
            writer = null;
          }

          // Writing leaves the memory stream positioned at its end, so it is rewound first;
          // otherwise Append would start reading at the end.
          SBStreams.__Global.StreamRewind(stream);
          I(stream, flags, internalDate);
        }
        finally
        {
          stream = null;
        }
      }
    }
    catch (jW)
    {
      throw;
    }
    catch (Exception ex)
    {
      el.Al(ex);
    }
  }

  /// <summary>
  /// Appends from a stream the caller owns, which is not disposed here; unlike e and b, every
  /// exception from Append, jW included, goes to el.Al.
  /// </summary>
  public void I(Stream stream, int flags, string internalDate)
  {
    if (stream == null)
      lj.H(1048577, "No input stream provided");

    CheckConnected();
    CheckMailbox();
    mailboxLock.Acquire();
    try
    {
      SBIMAPClient.TElIMAPAppendResult appendResult = new SBIMAPClient.TElIMAPAppendResult();
      try
      {
        try
        {
          if (string.IsNullOrEmpty(internalDate))
            client.Append(currentMailbox.x(), WQp.FF(flags), stream, appendResult);
          else
            client.Append(currentMailbox.x(), WQp.FF(flags), lj.MO(internalDate), stream, appendResult);
        }
        catch (Exception ex)
        {
          el.Al(ex);
        }

        currentMailbox.c(currentMailbox.w() + 1);
        currentMailbox.d(currentMailbox.q() + 1);
        if ((flags & 32) == 0)
          currentMailbox.TT(currentMailbox.os() + 1);
        if (appendResult.UIDValidity != 0)
          currentMailbox.TO(appendResult.UIDValidity);
        if (messagesListed && appendResult.UIDs.UID && (appendResult.UIDs.Count == 1))
          AddMessage(appendResult.UIDs.Get(0).ID);
      }
      finally
      {
        appendResult = null;
      }
    }
    finally
    {
      mailboxLock.Release();
    }
  }

  /// <summary>
  /// Expunges, then removes from the summary list every item with bit 2, and lowers the mailbox
  /// counters by what was removed when the list mirrors the whole mailbox.
  /// </summary>
  public void Df()
  {
    CheckConnected();
    CheckMailbox();

    messagesLock.Acquire();
    try
    {
      try
      {
        client.Expunge(null);
        // With nothing listed there is nothing to reconcile; this return still passes through the
        // finally that releases messagesLock.
        if (messages.get_Count() == 0)
          return;
        int index = 0;
        int removed = 0;
        int removedRecent = 0;
        int removedUnseen = 0;
        // index advances only when an item is kept, because RemoveAt shifts the next item into the
        // same slot. Example: items with bits 2, 0 and 2|16 give removed 2, removedRecent 1 and
        // removedUnseen 2, and leave one item.
        while (true)
        {
          if (index >= messages.get_Count())
            break;
          WMA item = messages.q(index);
          if ((item.s() & 2) == 0)
            index = index + 1;
          else
          {
            removed = removed + 1;
            if ((item.s() & 16) != 0)
              removedRecent = removedRecent + 1;
            if ((item.s() & 32) == 0)
              removedUnseen = removedUnseen + 1;
            messages.RemoveAt(index);
          }
        }
        // The counters change only when messagesListed is set, because a filtered list may not
        // hold every expunged message.
        if (messagesListed)
        {
          mailboxLock.Acquire();
          try
          {
            currentMailbox.c(currentMailbox.w() - removed);
            currentMailbox.d(currentMailbox.q() - removedRecent);
            currentMailbox.TT(currentMailbox.os() - removedUnseen);
          }
          finally
          {
            mailboxLock.Release();
          }
        }
      }
      catch (jW)
      {
        throw;
      }
      catch (Exception ex)
      {
        el.Al(ex);
      }
    }
    finally
    {
      messagesLock.Release();
    }
  }

  /// <summary>
  /// Fetches the whole message by UID into memory and returns what el.b makes of the stream; the
  /// result stays null if a non-jW exception goes to el.Al and control comes back.
  /// </summary>
  public byte[] RI(int uid)
  {
    CheckConnected();
    CheckMailbox();

    byte[] result = default(byte[]);
    try
    {
      Stream stream = new MemoryStream();
      try
      {
        client.FetchMessage(uid, true, stream);
        result = el.b(stream);
      }
      finally
      {
        stream = null;
      }
    }
    catch (jW)
    {
      throw;
    }
    catch (Exception ex)
    {
      el.Al(ex);
    }

    return result;
  }

  /// <summary>
  /// Fetches the message into the file stream from el.J, which is disposed in finally.
  /// </summary>
  public void FJ(int uid, string fileName)
  {
    CheckConnected();
    CheckMailbox();

    try
    {
      Stream stream = el.J(fileName);
      try
      {
        client.FetchMessage(uid, true, stream);
      }
      finally
      {
        stream.Dispose();
        stream = null;
      }
    }
    catch (jW)
    {
      throw;
    }
    catch (Exception ex)
    {
      el.Al(ex);
    }
  }

  /// <summary>
  /// Loads a message into mailMessage; the field is cleared first so a failure leaves no stale
  /// message, and WWn parses it from a temporary file when TempPath is set, or from memory
  /// otherwise.
  /// </summary>
  public void Rd(int uid)
  {
    mailMessage = null;

    CheckConnected();
    CheckMailbox();

    if (!string.IsNullOrEmpty(tempPath))
    {
      string fileName = SBStrUtils.__Global.PathConcatenate(tempPath, SBUtils.__Global.GenerateGUID());
      try
      {
        FJ(uid, fileName);

        WWn reader = new WWn(null, null);
        try
        {
          reader.VJ(fileName);
          Rl(reader.VT());
        }
        finally
        {
          reader = null;
        }
      }
      finally
      {
        lj.DW(fileName);
      }
    }
    else
    {
      Stream stream = new MemoryStream();
      try
      {
        FF(uid, stream);
        // After FetchMessage writes, the memory stream sits at its end, so it is rewound before
        // WWn reads it.
        SBStreams.__Global.StreamRewind(stream);

        WWn reader = new WWn(null, null);
        try
        {
          reader.VV(stream);
          Rl(reader.VT());
        }
        finally
        {
          reader = null;
        }
      }
      finally
      {
        stream = null;
      }
    }
  }

  /// <summary>
  /// Writes into the caller's stream and neither rewinds nor disposes it.
  /// </summary>
  public void FF(int uid, Stream stream)
  {
    CheckConnected();
    CheckMailbox();
    try
    {
      client.FetchMessage(uid, true, stream);
    }
    catch (Exception ex)
    {
      el.Al(ex);
    }
  }

  /// <summary>
  /// Reloads the current mailbox's counters from one StATUS query; these are the values the append,
  /// expunge, flag and idle paths otherwise adjust step by step.
  /// </summary>
  public void Di()
  {
    CheckConnected();
    CheckMailbox();

    try
    {
      mailboxLock.Acquire();
      try
      {
        var state = client.StatusBox(currentMailbox.x(), 31);
        try
        {
          currentMailbox.c(state.TotalMessages);
          currentMailbox.d(state.RecentMessages);
          currentMailbox.TT(state.UnseenMessages);
          currentMailbox.K(state.NextUID);
          currentMailbox.TO(state.UIDValidity);
        }
        finally
        {
          state = null;
        }
      }
      finally
      {
        mailboxLock.Release();
      }
    }
    catch (Exception ex)
    {
      el.Al(ex);
    }
  }

  /// <summary>
  /// INBOX is matched case-insensitively and handled separately, because renaming INBOX in IMAP
  /// moves its messages to the new name while INBOX itself remains.
  /// </summary>
  public void FT(string name, string newName)
  {
    if (SBStrUtils.__Global.StringEqualsIgnoreCase(name, "INBOX"))
      RenameInbox(newName);
    else
      RenameMailbox(name, newName);
  }

  /// <summary>
  /// Works like Rx but uses SelectBox, which opens the mailbox read-write; the previous mailbox is
  /// forgotten only after the select succeeds.
  /// </summary>
  public void Re(string name)
  {
    CheckConnected();
    try
    {
      client.SelectBox(name);
      mailboxLock.Acquire();
      try
      {
        ResetMailbox();
        currentMailbox = new WMM(name);
        currentMailbox.T(client.MailBoxState);
        var state = client.StatusBox(name, 2);
        try
        {
          currentMailbox.TT(state.UnseenMessages);
        }
        finally
        {
          state = null;
        }
      }
      finally
      {
        mailboxLock.Release();
      }
    }
    catch (Exception ex)
    {
      el.Al(ex);
    }
  }

  /// <summary>
  /// Changes the flags of one message, removing before adding, then updates the local item and the
  /// counters from the FLAGS in the last Store's reply.
  /// </summary>
  public void g(int uid, int flagsToAdd, int flagsToRemove)
  {
    CheckConnected();
    CheckMailbox();

    // The response is cleared before each Store, so when both masks are set only the add's reply
    // is examined; with both masks zero it stays empty and nothing local changes.
    var response = new SBIMAPClient.TElIMAPFetchResponse(true);
    try
    {
      if (flagsToRemove != 0)
      {
        response.Clear();
        client.Store(uid, uid, true, SBIMAPClient.TSBIMAPStoreFlagsOperation.imapRemoveFlags, WQp.FF(flagsToRemove), false, response);
      }

      if (flagsToAdd != 0)
      {
        response.Clear();
        client.Store(uid, uid, true, SBIMAPClient.TSBIMAPStoreFlagsOperation.imapAddFlags, WQp.FF(flagsToAdd), false, response);
      }

      messagesLock.Acquire();
      try
      {
        // The local item is touched only when messages is not empty and the server returned
        // exactly one FETCH reply.
        if ((messages.get_Count() != 0) && (response.Count == 1))
        {
          var index = FindMessage(uid);
          if (index >= 0)
          {
            var item = messages.q(index);
            var wasRecent = ((item.s() & 16) != 0);
            var wasSeen = ((item.s() & 32) != 0);
            var flagsItem = response.Get(0).GetByName("FLAGS");
            if (flagsItem != null)
            {
              item.N(WQp.Fi(flagsItem.Flags));

              mailboxLock.Acquire();
              try
              {
                // The counters move with each change in the item's bits. Example: Rn on a listed
                // message without bit 32 gives wasSeen false, the new flags include 32, and the
                // unseen counter drops by one.
                if (wasRecent && ((item.s() & 16) == 0))
                  currentMailbox.d(currentMailbox.q() - 1);
                if (!wasRecent && ((item.s() & 16) != 0))
                  currentMailbox.d(currentMailbox.q() + 1);

                if (wasSeen && ((item.s() & 32) == 0))
                  currentMailbox.TT(currentMailbox.os() + 1);
                if (!wasSeen && ((item.s() & 32) != 0))
                  currentMailbox.TT(currentMailbox.os() - 1);
              }
              finally
              {
                mailboxLock.Release();
              }
            }
          }
        }
      }
      finally
      {
        messagesLock.Release();
      }
    }
    finally
    {
      response = null;
    }
  }

  public WMM DT()
  {
    return currentMailbox;
  }

  /// <summary>
  /// DV and Dk hand out the live collections that this class keeps changing, not copies.
  /// </summary>
  public WMW DV()
  {
    return mailboxes;
  }

  public WWF Ds()
  {
    return mailMessage;
  }

  public WMF Dk()
  {
    return messages;
  }

  public string DU()
  {
    return password;
  }

  public WWj Dc()
  {
    return serverInfo;
  }

  public string Dz()
  {
    return userName;
  }

  /// <summary>
  /// Keeps its own WWF instance, made on first use, and passes the given value to Wp rather than
  /// storing the caller's reference; null clears the field, and passing the instance already held
  /// returns at once.
  /// </summary>
  public void Rl(WWF value)
  {
    if (object.ReferenceEquals(value, mailMessage))
      return;
    if (value == null)
    {
      mailMessage = null;
    }
    else
    {
      if (mailMessage == null)
        mailMessage = new WWF();
      mailMessage.Wp(value as le);
    }
  }

  /// <summary>
  /// Also pushes the new value to a live client.
  /// </summary>
  public void Rm(string value)
  {
    password = value;

    if (client != null)
      client.Password = value;
  }

  public void Ro(string value)
  {
    userName = value;

    if (client != null)
      client.Username = value;
  }

  /// <summary>
  /// When den.u equals 3, the web tunnel's response header text and body are passed to den before
  /// ZZ.c is called with the client and dev.
  /// </summary>
  protected void StoreConnectionInfo()
  {
    if (den.u == 3)
    {
      den.c(client.WebTunnelResponseHeaders.Text);
      den.N(client.WebTunnelResponseBody);
    }
    ZZ.c(client, dev);
  }

  protected void ApplyAuthentications()
  {
    if (client == null)
      return;

    // Both priorities start at 0 and the SASL mechanisms are cleared, so settings from an earlier
    // list do not carry over.
    client.PlainLoginPriority = 0;
    client.SASLLoginPriority = 0;
    client.ClearSASLMechanisms();
    string[] mechanisms = SBStrUtils.__Global.StringSplit(authentications, ',');
    int count = (mechanisms != null) ? mechanisms.Length : 0;
    // Earlier entries get higher priority, count - index. Example: the default
    // "PLAIN,DIGEST-MD5,CRAM-MD5,NTLM" gives PLAIN 4, DIGEST-MD5 3, CRAM-MD5 2 and NTLM 1, and
    // SASLLoginPriority takes 3 from the first SASL entry.
    for (int index = 0; index < count; index++)
    {
      string mechanism = mechanisms[index];
      if (SBStrUtils.__Global.StringEquals(mechanism, "PLAIN"))
        client.PlainLoginPriority = count - index;
      else
      {
        if (client.SASLLoginPriority == 0)
          client.SASLLoginPriority = count - index;
        client[mechanism] = true;
        client.set_SASLMechanismPriorities(mechanism, count - index);
      }
    }
  }

  /// <summary>
  /// Forwards the reason and the accept array to the component; with no component, accept is left
  /// as it came in.
  /// </summary>
  protected override void u(string reason, bool[] accept)
  {
    if (component != null)
      component.FireCertificateValidate(reason, accept);
  }

  protected override void A(string first, string second, string third, string fourth, string[] values)
  {
  }

  protected void FireNotification(string eventType, string eventParam)
  {
    if (component != null)
      component.FireNotification(eventType, eventParam);
  }

  protected long GetBytesSent(object sender)
  {
    if (client != null)
      return client.TotalBytesSent;
    else
      return 0;
  }

  protected long GetBytesReceived(object sender)
  {
    if (client != null)
      return client.TotalBytesReceived;
    else
      return 0;
  }

  /// <summary>
  /// lj.Mu and lj.MV carry cancel into and back out of the array that FireProgress receives, so the
  /// component's answer reaches the client.
  /// </summary>
  protected void HandleProgress(object sender, long progress, long total, ref bool cancel)
  {
    if (component == null)
      return;
    bool[] cancelValue = lj.Mu(cancel);
    component.FireProgress(progress, total, cancelValue);
    cancel = lj.MV(cancelValue);
  }

  /// <summary>
  /// Only the error code is forwarded, with an empty message; fatal and remote are dropped.
  /// </summary>
  protected void HandleError(object sender, int errorCode, bool fatal, bool remote)
  {
    if (component != null)
      component.FireError(errorCode, "");
  }

  /// <summary>
  /// Example: sent "a1 SELECT INBOX" while commandExpected fires FireCommand; a received "* 3
  /// EXISTS" fires FireCommandReply; a received line starting with LastTag fires FireCommandReply
  /// and resets the state; any other received line fires FireCommandReplyData.
  /// </summary>
  protected void HandleLog(object sender, SBIMAPClient.TSBIMAPLogDirection direction, string text)
  {
    if (component == null)
      return;
    if (direction == SBIMAPClient.TSBIMAPLogDirection.ldSent)
      if (commandExpected)
      {
        lastCommand = text;
        commandExpected = false;
        component.FireCommand(text);
      }
      else
        component.FireCommandData(lastCommand, text);
    else
      if (SBStrUtils.__Global.StringStartsWith(text, "*") || SBStrUtils.__Global.StringStartsWith(text, "+"))
      component.FireCommandReply(lastCommand, text);
    else
      if (SBStrUtils.__Global.StringStartsWith(text, client.LastTag))
    {
      component.FireCommandReply(lastCommand, text);
      commandExpected = true;
      lastCommand = "";
    }
    else
      component.FireCommandReplyData(lastCommand, text);
  }

  protected void HandleIdle(object sender, SBIMAPClient.TElIMAPIdleUpdate update)
  {
    if (update.ExpungedMessages.Count != 0)
    {
      long id = -1;
      int number = -1;
      messagesLock.Acquire();
      try
      {
        // Only the first expunged ID is handled per update. A matching item is removed and its H()
        // value, the one FindMessage compares with UIDs, is reported, while every other item
        // receives the ID through r, so the scan covers the whole list.
        id = update.ExpungedMessages[0].ID;
        var index = 0;
        while (true)
        {
          if (index >= messages.get_Count())
            break;
          WMA item = messages.N(index);
          if (item.b() == id)
          {
            number = item.H();
            messages.RemoveAt(index);
          }
          else
          {
            item.r(id);
            index = index + 1;
          }
        }
      }
      finally
      {
        messagesLock.Release();
      }

      // The notification is raised after messagesLock is released; number stays -1, and nothing is
      // raised, when no listed item matched.
      if (number >= 0)
        FireNotification("MessageDeleted", lj.DD(number));
    }
    else
      if (update.ChangedMessages.Count != 0)
    {
      long id = -1;
      int number = -1;
      messagesLock.Acquire();
      try
      {
        // Only the first changed message is applied, and the scan stops at its first match.
        id = update.ChangedMessages[0].ID;
        var index = 0;
        while (true)
        {
          if (index >= messages.get_Count())
            break;
          WMA item = messages.N(index);
          if (item.b() == id)
          {
            number = item.H();
            item.U(update.ChangedMessages[0]);
            break;
          }

          index = index + 1;
        }
      }
      finally
      {
        messagesLock.Release();
      }

      if (number >= 0)
        FireNotification("MessageUpdated", lj.DD(number));
    }
    else
    {
      // With no expunged or changed messages, growth in TotalMessages counts as new mail. Example:
      // a counter of 10 and a total of 12 set the counter to 12 and raise MessageAdded with 12; a
      // total of 10 or less raises nothing.
      bool added = false;
      long total = update.MailBoxState.TotalMessages;
      mailboxLock.Acquire();
      try
      {
        if (currentMailbox.w() < total)
        {
          currentMailbox.c((int)total);
          added = true;
        }
      }
      finally
      {
        mailboxLock.Release();
      }

      if (added)
        FireNotification("MessageAdded", lj.DA(total));
    }
  }

  /// <summary>
  /// Trims the list and each entry, drops empty entries and rejects any non-PLAIN name for which
  /// CreateSASLClient returns null. Example: " PLAIN, ,CRAM-MD5 " becomes "PLAIN,CRAM-MD5" when
  /// CRAM-MD5 is supported.
  /// </summary>
  protected string ValidateAuthentications(string value)
  {
    string mechanism = SBStrUtils.__Global.StringTrim(value);
    if (string.IsNullOrEmpty(mechanism))
      lj.H(1048577, "No authentication method(s) specified");

    string[] mechanisms = SBStrUtils.__Global.StringSplit(mechanism, ',', true);
    int count = (mechanisms != null) ? mechanisms.Length : 0;
    string result = "";
    for (int index = 0; index < count; index++)
    {
      mechanism = SBStrUtils.__Global.StringTrim(mechanisms[index]);
      if (string.IsNullOrEmpty(mechanism))
        continue;

      if (!SBStrUtils.__Global.StringEqualsIgnoreCase(mechanism, "PLAIN"))
      {
        SBSASL.TElSASLClient saslClient = SBSASL.__Global.CreateSASLClient(mechanism);
        if (saslClient == null)
          lj.a(1048577, "The following authentication method is not supported: {0}", new object[] { mechanism });
        saslClient = null;
      }

      result = string.IsNullOrEmpty(result) ? mechanism : result + "," + mechanism;
    }

    // A value made only of commas and spaces passes the first check but leaves the result empty
    // here.
    if (string.IsNullOrEmpty(result))
      lj.H(1048577, "No authentication method(s) specified");

    return result;
  }

  protected void SetOtherHeaders(string value)
  {
    if (string.IsNullOrEmpty(value))
    {
      otherHeaders = null;

      // An empty value fetches only the five standard header fields, with a peek so the messages
      // are not marked by the fetch.
      string section = string.Format("HEADER.FIELDS ({0})", "FROM TO DATE SUBJECT X-PRIORITY");
      fetchItems = string.Format("UID RFC822.SIZE INTERNALDATE FLAGS BODY.PEEK[{0}]", section);
    }
    else
      if (value == "*")
    {
      // "*" fetches the entire header through BODY.PEEK[HEADER], and otherHeaders holds the single
      // entry "*".
      otherHeaders = new string[1];
      otherHeaders[0] = "*";

      fetchItems = string.Format("UID RFC822.SIZE INTERNALDATE FLAGS BODY.PEEK[{0}]", "HEADER");
    }
    else
    {
      otherHeaders = null;

      string[] names = SBStrUtils.__Global.StringSplit(value, ',', true);
      string[] standardNames = SBStrUtils.__Global.StringSplit("FROM TO DATE SUBJECT X-PRIORITY", ' ', true);
      int count = (names != null) ? names.Length : 0;
      for (int index = 0; index < count; index++)
      {
        // Names are trimmed and uppercased, and only those that WQp.E does not match against the
        // standard five are added to otherHeaders.
        string name = SBStrUtils.__Global.StringToUpper(SBStrUtils.__Global.StringTrim(names[index]));
        if (!WQp.E(standardNames, name))
        {
          int length = (otherHeaders == null) ? 0 : otherHeaders.Length;
          otherHeaders = lj.J(otherHeaders, length + 1);
          otherHeaders[length] = name;
        }
      }

      // When lj.v gives an empty string, only the standard five are requested; otherwise its
      // result follows them, so a result of X-MAILER yields HEADER.FIELDS (FROM TO DATE SUBJECT
      // X-PRIORITY X-MAILER).
      value = lj.v(otherHeaders, ' ');
      if (string.IsNullOrEmpty(value))
        value = "FROM TO DATE SUBJECT X-PRIORITY";
      else
        value = "FROM TO DATE SUBJECT X-PRIORITY " + value;

      string section = string.Format("HEADER.FIELDS ({0})", value);
      fetchItems = string.Format("UID RFC822.SIZE INTERNALDATE FLAGS BODY.PEEK[{0}]", section);
    }
  }

  /// <summary>
  /// Serves names beginning with MessageHeader that lj.Mh splits into exactly two parts: parts[0]
  /// gives the header name after the prefix and parts[1] the list index. Any other shape, a
  /// non-numeric index (read as -1) or an index outside messages returns an empty string.
  /// </summary>
  protected string GetMessageHeader(string name)
  {
    string result = "";

    if (messages == null)
      return result;

    string[] parts = lj.Mh(name);
    int count = (parts != null) ? parts.Length : 0;
    if (count != 2)
      return result;

    messagesLock.Acquire();
    try
    {
      string header = SBStrUtils.__Global.StringSubstring(parts[0], "MessageHeader".Length + lj.J(), 1000);
      int index = SBStrUtils.__Global.StrToIntDef(parts[1], -1);
      // This early return still passes through the finally that releases messagesLock.
      if ((index < 0) || (index >= messages.get_Count()))
        return result;

      WMA item = messages.H(index) as WMA;

      result = MG().WZ(item.I(header));
    }
    finally
    {
      messagesLock.Release();
    }

    return result;
  }

  /// <summary>
  /// Returns "" when there are no extra names; otherwise lj.v receives otherHeaders with ',' and WZ
  /// converts its result.
  /// </summary>
  protected string GetOtherHeaders()
  {
    if (otherHeaders == null || otherHeaders.Length == 0)
      return "";
    else
      return MG().WZ(lj.v(otherHeaders, ','));
  }

  /// <summary>
  /// Setting names are compared case-insensitively; names starting with MessageHeader go to
  /// GetMessageHeader and anything unknown goes to the base class.
  /// </summary>
  protected override string Wh(string name)
  {
    if (name.ToLowerInvariant() == "Authentications".ToLowerInvariant())
      return authentications;
    else
      if (name.ToLowerInvariant() == "IdleAuto".ToLowerInvariant())
      return MG().WZ(idleAuto);
    else
      if (name.ToLowerInvariant() == "IdleTimeout".ToLowerInvariant())
      return MG().WZ(idleTimeout);
    else
      if (name.ToLowerInvariant() == "ListCriteria".ToLowerInvariant())
      return MG().WZ(listCriteria);
    else
      if (name.ToLowerInvariant() == "MaxLineLength".ToLowerInvariant())
      return MG().WZ(maxLineLength);
    else
      if (name.ToLowerInvariant() == "OtherHeaders".ToLowerInvariant())
      return GetOtherHeaders();
    else
      if (name.ToLowerInvariant() == "SelectInbox".ToLowerInvariant())
      return MG().WZ(selectInbox);
    else
      if (name.ToLowerInvariant() == "TempPath".ToLowerInvariant())
      return MG().WZ(tempPath);
    else
      if (name.ToLowerInvariant().StartsWith("MessageHeader".ToLowerInvariant()))
      return GetMessageHeader(name);
    else
      return base.Wh(name);
  }

  /// <summary>
  /// IdleAuto and IdleTimeout reach a live client only when their value changes, Authentications
  /// and MaxLineLength take effect at the next CreateClient, OtherHeaders affects the next fetch,
  /// and unknown names go to the base class.
  /// </summary>
  protected override void R(string name, string value)
  {
    if (name.ToLowerInvariant() == "Authentications".ToLowerInvariant())
      authentications = ValidateAuthentications(value);
    else
      if (name.ToLowerInvariant() == "IdleAuto".ToLowerInvariant())
    {
      bool newIdleAuto = MG().J(value, idleAuto);
      if (idleAuto != newIdleAuto)
      {
        idleAuto = newIdleAuto;
        if (client != null)
          client.IdleAuto = newIdleAuto;
      }
    }
    else
      if (name.ToLowerInvariant() == "IdleTimeout".ToLowerInvariant())
    {
      int newIdleTimeout = MG().WF(value, idleTimeout);
      if (idleTimeout != newIdleTimeout)
      {
        idleTimeout = newIdleTimeout;
        if (client != null)
          client.IdleTimeout = newIdleTimeout;
      }
    }
    else
      if (name.ToLowerInvariant() == "ListCriteria".ToLowerInvariant())
      listCriteria = MG().d(value);
    else
      if (name.ToLowerInvariant() == "MaxLineLength".ToLowerInvariant())
      maxLineLength = MG().WF(value, maxLineLength);
    else
      if (name.ToLowerInvariant() == "OtherHeaders".ToLowerInvariant())
      SetOtherHeaders(value);
    else
      if (name.ToLowerInvariant() == "SelectInbox".ToLowerInvariant())
      selectInbox = MG().J(value, selectInbox);
    else
      if (name.ToLowerInvariant() == "TempPath".ToLowerInvariant())
      tempPath = MG().d(value);
    else
      base.R(name, value);
  }

  /// <summary>
  /// Searches the client's Capabilities for STARTTLS; it returns false while disconnected.
  /// </summary>
  protected bool SupportsStartTLS()
  {
    if (client != null)
      return client.Capabilities.IndexOf("STARTTLS") >= 0;
    else
      return false;
  }

  /// <summary>
  /// Clears all session state, then builds and configures a new client with idle settings, event
  /// handlers, address, port, line length, the SSL mode from dep.G and the authentication
  /// priorities.
  /// </summary>
  protected void CreateClient(string address, int port)
  {
    mailMessage = null;
    ResetMailbox();
    serverInfo.b();
    lastCommand = "";
    commandExpected = true;
    mailboxes.Clear();
    messages.Clear();
    messagesListed = false;
    client = new SBIMAPClient.TElIMAPClient();
    client.IdleAuto = idleAuto;
    client.IdleTimeout = idleTimeout;

    o(client);

    client.OnError += new SBUtils.TSBErrorEvent(HandleError);
    client.OnIdle += new SBIMAPClient.TSBIMAPIdleEvent(HandleIdle);
    client.OnLog += new SBIMAPClient.TSBIMAPLogEvent(HandleLog);
    client.OnProgress += new SBTypes.TSBProgressEvent(HandleProgress);
    client.Address = address;
    client.AutoCAPA = SBIMAPClient.TSBIMAPAutoCAPAMode.capaBoth;
    client.MaxLineLength = maxLineLength;
    client.Port = port;

    b(client);

    switch (dep.G)
    {
      case 0:
        client.UseSSL = false;
        break;
      case 1:
        client.UseSSL = false;
        break;
      case 2:
        client.UseSSL = true;
        client.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
        break;
      case 3:
        client.UseSSL = true;
        client.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
        break;
    }

    // This runs once client exists, because ApplyAuthentications returns early while client is
    // null.
    ApplyAuthentications();
    m();
  }

  protected void CheckConnected()
  {
    if (client == null)
      lj.H(1048579, "The client is not connected");
  }

  protected void CheckMailbox()
  {
    if (currentMailbox == null)
      lj.H(1048579, "No current mailbox");
  }

  /// <summary>
  /// Each lock is held only around its own fields, never both at once.
  /// </summary>
  protected void ResetMailbox()
  {
    mailboxLock.Acquire();
    try
    {
      currentMailbox = null;
    }
    finally
    {
      mailboxLock.Release();
    }

    messagesLock.Acquire();
    try
    {
      messages.Clear();
      messagesListed = false;
    }
    finally
    {
      messagesLock.Release();
    }
  }

  /// <summary>
  /// Exact match on m() through StringEquals; returns -1 when no entry matches.
  /// </summary>
  protected int FindMailbox(string name)
  {
    var count = mailboxes.get_Count();
    for (int index = 0; index < count; index++)
    {
      if (SBStrUtils.__Global.StringEquals(mailboxes.N(index).m(), name))
        return index;
    }

    return - 1;
  }

  protected int FindListedMailbox(SBIMAPClient.TElIMAPMailBoxesList list, string name)
  {
    var count = list.Count;
    for (int index = 0; index < count; index++)
    {
      if (SBStrUtils.__Global.StringEquals(list.Get(index).Name, name))
        return index;
    }

    return - 1;
  }

  /// <summary>
  /// Linear scan comparing each item's H() with uid; returns -1 when none matches.
  /// </summary>
  protected int FindMessage(int uid)
  {
    var count = messages.get_Count();
    for (int index = 0; index < count; index++)
    {
      if (messages.q(index).H() == uid)
        return index;
    }

    return - 1;
  }

  /// <summary>
  /// Fetches one UID with fetchItems and appends its parsed summary at the end of messages; an
  /// empty fetch response adds nothing.
  /// </summary>
  protected void AddMessage(int uid)
  {
    try
    {
      SBIMAPClient.TElIMAPFetchResponse response = client.Fetch(uid, uid, true, fetchItems);
      try
      {
        if (response.Count == 0)
          return;
        WMA item = new WMA();
        try
        {
          item.J(response.Get(0), otherHeaders);
          messagesLock.Acquire();
          try
          {
            messages.Add(item);
          }
          finally
          {
            messagesLock.Release();
          }
        }
        finally
        {
          item = null;
        }
      }
      finally
      {
        response = null;
      }
    }
    catch (jW)
    {
      throw;
    }
    catch (Exception ex)
    {
      el.Al(ex);
    }
  }

  /// <summary>
  /// Re-lists one path: an entry both listed and known is updated, one only listed is added, one
  /// only known is removed, and one in neither changes nothing.
  /// </summary>
  protected void RefreshMailbox(string name)
  {
    SBIMAPClient.TElIMAPMailBoxesList list = new SBIMAPClient.TElIMAPMailBoxesList();

    try
    {
      try
      {
        client.List("", name, list);
      }
      catch (Exception)
      {
        // A failing LIST is absorbed here and leaves the local entry as it was.
        return;
      }

      int listIndex = FindListedMailbox(list, name);
      int knownIndex = FindMailbox(name);

      if ((listIndex >= 0) && (knownIndex >= 0))
      {
        WMX info = mailboxes.N(knownIndex);
        info.q(list.Get(listIndex));
      }
      else
        if (listIndex >= 0)
      {
        WMX info = new WMX();
        try
        {
          info.q(list.Get(listIndex));
          mailboxes.Add(info);
        }
        finally
        {
          info = null;
        }
      }
      else
        if (knownIndex >= 0)
        mailboxes.RemoveAt(knownIndex);
    }
    finally
    {
      list = null;
    }
  }

  protected void RefreshParentMailboxes(string name, bool deleted)
  {
    if (mailboxes.get_Count() == 0)
      return;

    string path = mailboxes.N(0).r();
    if (string.IsNullOrEmpty(path))
      return;

    // The hierarchy delimiter is read from the r() value of the first known mailbox at offset
    // lj.J(); an empty r() stops the refresh.
    char delimiter = path[lj.J()];
    string[] parts = lj.I(name, delimiter, false);
    int count = (parts != null) ? parts.Length : 0;

    // Creation refreshes the paths lj.g builds from 1, 2 and more parts, so parents come before
    // the child, while deletion goes through them in reverse.
    if (!deleted)
    {
      for (int index = 0; index < count; index++)
      {
        path = lj.g(parts, delimiter, index + 1);
        RefreshMailbox(path);
      }
    }
    else
    {
      for (int index = count - 1; index >= 0; index--)
      {
        path = lj.g(parts, delimiter, index + 1);
        RefreshMailbox(path);
      }
    }
  }

  /// <summary>
  /// Local state is cleared before Close, and client is set to null in finally, so the object
  /// counts as disconnected even when Close fails.
  /// </summary>
  protected void Disconnect(bool graceful)
  {
    if (client == null)
      return;

    serverInfo.b();
    mailboxes.Clear();
    ResetMailbox();
    try
    {
      try
      {
        det.Clear();
        client.Close(graceful);
      }
      catch (Exception ex)
      {
        el.Al(ex);
      }
    }
    finally
    {
      lastCommand = "";
      // CreateClient sets commandExpected back to true before a new session logs anything.
      commandExpected = false;
      base.J();

      client = null;
    }
  }

  protected void ListMessages(int includeFlags, int excludeFlags)
  {
    CheckConnected();
    CheckMailbox();

    string criteria = WQp.v(listCriteria, includeFlags, excludeFlags);
    messagesLock.Acquire();
    try
    {
      // The list is emptied and unmarked before searching, so a failed or empty search leaves an
      // empty list with messagesListed false.
      messages.Clear();
      messagesListed = false;

      try
      {
        // One Fetch call then retrieves fetchItems for every search match.
        var found = client.Search(true, criteria);
        try
        {
          if ((found == null) || (found.Count == 0))
            return;

          var response = client.Fetch(found, fetchItems);
          try
          {
            var count = response.Count;
            for (int index = 0; index < count; index++)
            {
              WMA item = new WMA();
              try
              {
                item.J(response.Get(index), otherHeaders);
                messages.Add(item);
              }
              finally
              {
                item = null;
              }
            }
            // Only an unfiltered listing marks the list as mirroring the mailbox. Example: z()
            // with an empty ListCriteria sets it, while DE or any ListCriteria leaves it false.
            messagesListed = (includeFlags == 0) && (excludeFlags == 0) && (string.IsNullOrEmpty(listCriteria));
          }
          finally
          {
            response = null;
          }
        }
        finally
        {
          found = null;
        }
      }
      catch (jW)
      {
        throw;
      }
      catch (Exception ex)
      {
        el.Al(ex);
      }
    }
    finally
    {
      messagesLock.Release();
    }
  }

  protected void RenameInbox(string newName)
  {
    CheckConnected();

    try
    {
      client.RenameBox("INBOX", newName);

      mailboxLock.Acquire();
      try
      {
        if ((currentMailbox != null) && SBStrUtils.__Global.StringEqualsIgnoreCase(currentMailbox.x(), "INBOX"))
        {
          // If INBOX is the open mailbox, CHECK is sent and its status is read again because its
          // messages moved; when no messages remain, the local summary list is dropped as well.
          client.Check();

          var state = client.StatusBox(currentMailbox.x(), 31);
          try
          {
            currentMailbox.s(state);
          }
          finally
          {
            state = null;
          }

          if (currentMailbox.w() == 0)
          {
            messagesLock.Acquire();
            try
            {
              messages.Clear();
              messagesListed = false;
            }
            finally
            {
              messagesLock.Release();
            }
          }
        }
      }
      finally
      {
        mailboxLock.Release();
      }
    }
    catch (jW)
    {
      throw;
    }
    catch (Exception ex)
    {
      el.Al(ex);
    }

    // Only newName is refreshed, since INBOX itself is not removed.
    RefreshParentMailboxes(newName, false);
  }

  /// <summary>
  /// If the renamed mailbox is open, its stored name is switched through v and its status is read
  /// again under the new name.
  /// </summary>
  protected void RenameMailbox(string name, string newName)
  {
    CheckConnected();

    try
    {
      client.RenameBox(name, newName);

      mailboxLock.Acquire();
      try
      {
        if ((currentMailbox != null) && SBStrUtils.__Global.StringEquals(currentMailbox.x(), name))
        {
          client.Check();

          currentMailbox.v(newName);

          var state = client.StatusBox(newName, 31);
          try
          {
            currentMailbox.s(state);
          }
          finally
          {
            state = null;
          }
        }
      }
      finally
      {
        mailboxLock.Release();
      }
    }
    catch (jW)
    {
      throw;
    }
    catch (Exception ex)
    {
      el.Al(ex);
    }

    // The old path is refreshed as deleted, deepest first, then the new path as created,
    // shallowest first.
    RefreshParentMailboxes(name, true);
    RefreshParentMailboxes(newName, false);
  }
}
}
