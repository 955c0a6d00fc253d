/*
 * Exposes part of an IMAP client component as .NET events and properties over an internal engine
 * held in obj. Each Fire method receives event data from the engine side and builds an EventArgs
 * object. It runs the subscribed handler directly, or through InvokeEvent when an InvokeThrough
 * context is set and differs from the caller's current context. A handler exception is wrapped
 * with code -1, reported to the error event through ReportEventError, and then handed to obj.W.
 * Subscriptions use lock-free compare-and-swap loops on the backing delegate fields, and the
 * properties forward to obj, turning Xal exceptions into IPWorksImapException.
 */
using nsoftware.IPWorks;
using norviNor;
using System;
using System.ComponentModel;
using System.Threading;

namespace nsoftware.@async.IPWorks {
  public partial class Imap : System.ComponentModel.Component, XXu, XVs {
    /// <summary>
    /// Raises the message-part event. Each part attribute is copied unchanged into the args'
    /// backing fields, with no validation or trimming, so a null or empty value reaches the handler
    /// exactly as the caller passed it. Charset is set from obj.H() first, the same way every Fire
    /// method in this class does.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireMessagePart(string partId, long size, string contentType, string filename, string contentEncoding, string parameters, string multipartMode, string contentId, string contentDisposition) {
      // Nothing is allocated when no handler is attached, so firing an unobserved event costs only
      // this null check.
      if (mzj != null) {
        ImapMessagePartEventArgs e = new ImapMessagePartEventArgs();
        e.Charset = obj.H();
        e._PartId = partId;
        e._Size = size;
        e._ContentType = contentType;
        e._Filename = filename;
        e._ContentEncoding = contentEncoding;
        e._Parameters = parameters;
        e._MultipartMode = multipartMode;
        e._ContentId = contentId;
        e._ContentDisposition = contentDisposition;

        try {
          // Marshalling happens only when a context is set and the caller is not already on it.
          // With a null context, or when already on that context, the handler runs inline, so
          // InvokeEvent never posts work to the thread it would then sit waiting on.
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) InvokeEvent(mzj, e);
          else mzj(this, e);
        } catch (Exception ex) {
          // Code -1 and the handler's own message mark this as a failure in user code. The
          // exception is not rethrown here; it goes as xex first to the error event and then to
          // obj.W.
          Xal xex = new Xal(ex, -1, "An unhandled error occurred in the MessagePart event handler: " + ex.Message);
          ReportEventError(xex);
          obj.W(xex);
        }
      }
    } // FireMessagePart

    /// <summary>This event traces the commands sent to the mail server, and the respective replies.</summary>
    [Description("This event traces the commands sent to the mail server, and the respective replies.")]
    public event EventHandler<ImapPITrailEventArgs> OnPITrail {
      // Lock-free subscribe: read the current delegate, build a combined one, and store it only if
      // mzk still holds what was read. If another thread changed mzk in between, CompareExchange
      // returns that other value and the loop retries with it, so no concurrent subscription is
      // lost. Delegate.Combine with a null first argument simply returns value.
      add {
        EventHandler<ImapPITrailEventArgs> eventDel, newEvent;
        do {
          eventDel = mzk;
          newEvent = (EventHandler<ImapPITrailEventArgs>)System.Delegate.Combine(eventDel, value);
        } while ((object)Interlocked.CompareExchange(ref mzk, newEvent, eventDel) != (object)eventDel);
      }
      // Removal mirrors add. Delegate.Remove drops the last matching occurrence and yields null
      // once the invocation list is empty, which makes FirePITrail skip building args.
      remove {
        EventHandler<ImapPITrailEventArgs> eventDel, newEvent;
        do {
          eventDel = mzk;
          newEvent = (EventHandler<ImapPITrailEventArgs>)System.Delegate.Remove(eventDel, value);
        } while ((object)Interlocked.CompareExchange(ref mzk, newEvent, eventDel) != (object)eventDel);
      }
    }
   
    /// <summary>
    /// Raises the protocol trace event with the direction value and message text as given. It
    /// follows the same null check, dispatch choice and error path as FireMessagePart.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePITrail(int direction, string message) {
      if ((mzk != null)) {
        ImapPITrailEventArgs e = new ImapPITrailEventArgs();
        e.Charset = obj.H();
        e._Direction = direction;
        e._Message = message;

        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(mzk, e);
          else
            mzk(this, e);
        } catch (Exception ex) {
          Xal xex = new Xal(ex, -1, "An unhandled error occurred in the PITrail event handler: " + ex.Message);
          ReportEventError(xex);
          obj.W(xex);
        }
      }
    } // FirePITrail

    /// <summary>Fired after the server presents its certificate to the client.</summary>
    [Description("Fired after the server presents its certificate to the client.")]
    public event EventHandler<ImapSSLServerAuthenticationEventArgs> OnSSLServerAuthentication {
      // Same compare-and-swap subscribe loop as OnPITrail, applied to mzl.
      add {
        EventHandler<ImapSSLServerAuthenticationEventArgs> eventDel, newEvent;
        do {
          eventDel = mzl;
          newEvent = (EventHandler<ImapSSLServerAuthenticationEventArgs>)System.Delegate.Combine(eventDel, value);
        } while ((object)Interlocked.CompareExchange(ref mzl, newEvent, eventDel) != (object)eventDel);
      }
      // Same retry-until-unchanged removal loop, applied to mzl.
      remove {
        EventHandler<ImapSSLServerAuthenticationEventArgs> eventDel, newEvent;
        do {
          eventDel = mzl;
          newEvent = (EventHandler<ImapSSLServerAuthenticationEventArgs>)System.Delegate.Remove(eventDel, value);
        } while ((object)Interlocked.CompareExchange(ref mzl, newEvent, eventDel) != (object)eventDel);
      }
    }
   
    /// <summary>
    /// accept is an in/out cell: element 0 seeds e._Accept, and afterwards it is overwritten with
    /// the handler's decision. When a handler is attached, the array must be non-null and hold at
    /// least one element, or indexing it throws before the handler runs. With no handler, accept is
    /// left untouched.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      if ((mzl != null)) {
        ImapSSLServerAuthenticationEventArgs e = new ImapSSLServerAuthenticationEventArgs();
        e.Charset = obj.H();
        e._CertEncodedB = certEncoded;
        e._CertSubject = certSubject;
        e._CertIssuer = certIssuer;
        e._Status = status;
        // Example: the caller passes {false}; a handler that sets Accept to true leaves {true} in
        // the caller's array when this method returns.
        e._Accept = accept[0];

        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(mzl, e);
          else
            mzl(this, e);
        } catch (Exception ex) {
          Xal xex = new Xal(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
          ReportEventError(xex);
          obj.W(xex);
        }
        // This runs after the catch block, so the value is written back even when the handler
        // threw; whatever the handler set before throwing is kept.
        accept[0] = e._Accept;
      }
    } // FireSSLServerAuthentication

    /// <summary>Shows the progress of the secure connection.</summary>
    [Description("Shows the progress of the secure connection.")]
    public event EventHandler<ImapSSLStatusEventArgs> OnSSLStatus {
      // Same compare-and-swap subscribe loop, applied to mzm.
      add {
        EventHandler<ImapSSLStatusEventArgs> eventDel, newEvent;
        do {
          eventDel = mzm;
          newEvent = (EventHandler<ImapSSLStatusEventArgs>)System.Delegate.Combine(eventDel, value);
        } while ((object)Interlocked.CompareExchange(ref mzm, newEvent, eventDel) != (object)eventDel);
      }
      // Same removal loop, applied to mzm.
      remove {
        EventHandler<ImapSSLStatusEventArgs> eventDel, newEvent;
        do {
          eventDel = mzm;
          newEvent = (EventHandler<ImapSSLStatusEventArgs>)System.Delegate.Remove(eventDel, value);
        } while ((object)Interlocked.CompareExchange(ref mzm, newEvent, eventDel) != (object)eventDel);
      }
    }
   
    /// <summary>
    /// Raises the SSL progress event with a single message string, using the same dispatch and
    /// error handling as the other Fire methods.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLStatus(string message) {
      if ((mzm != null)) {
        ImapSSLStatusEventArgs e = new ImapSSLStatusEventArgs();
        e.Charset = obj.H();
        e._Message = message;

        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(mzm, e);
          else
            mzm(this, e);
        } catch (Exception ex) {
          Xal xex = new Xal(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
          ReportEventError(xex);
          obj.W(xex);
        }
      }
    } // FireSSLStatus

    /// <summary>This event is fired when the message body or the part data start transferring.</summary>
    [Description("This event is fired when the message body or the part data start transferring.")]
    public event EventHandler<ImapStartTransferEventArgs> OnStartTransfer {
      // Same compare-and-swap subscribe loop, applied to mzn.
      add {
        EventHandler<ImapStartTransferEventArgs> eventDel, newEvent;
        do {
          eventDel = mzn;
          newEvent = (EventHandler<ImapStartTransferEventArgs>)System.Delegate.Combine(eventDel, value);
        } while ((object)Interlocked.CompareExchange(ref mzn, newEvent, eventDel) != (object)eventDel);
      }
      // Same removal loop, applied to mzn.
      remove {
        EventHandler<ImapStartTransferEventArgs> eventDel, newEvent;
        do {
          eventDel = mzn;
          newEvent = (EventHandler<ImapStartTransferEventArgs>)System.Delegate.Remove(eventDel, value);
        } while ((object)Interlocked.CompareExchange(ref mzn, newEvent, eventDel) != (object)eventDel);
      }
    }
   
    /// <summary>
    /// Raises the start-of-transfer event carrying only the direction value, which is passed
    /// through uncompared and unchanged.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransfer(int direction) {
      if ((mzn != null)) {
        ImapStartTransferEventArgs e = new ImapStartTransferEventArgs();
        e.Charset = obj.H();
        e._Direction = direction;

        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(mzn, e);
          else
            mzn(this, e);
        } catch (Exception ex) {
          Xal xex = new Xal(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
          ReportEventError(xex);
          obj.W(xex);
        }
      }
    } // FireStartTransfer

    /// <summary>This event is fired while the message is transferred from the MailServer .</summary>
    [Description("This event is fired while the message is transferred from the MailServer .")]
    public event EventHandler<ImapTransferEventArgs> OnTransfer {
      // Same compare-and-swap subscribe loop, applied to mzo.
      add {
        EventHandler<ImapTransferEventArgs> eventDel, newEvent;
        do {
          eventDel = mzo;
          newEvent = (EventHandler<ImapTransferEventArgs>)System.Delegate.Combine(eventDel, value);
        } while ((object)Interlocked.CompareExchange(ref mzo, newEvent, eventDel) != (object)eventDel);
      }
      // Same removal loop, applied to mzo.
      remove {
        EventHandler<ImapTransferEventArgs> eventDel, newEvent;
        do {
          eventDel = mzo;
          newEvent = (EventHandler<ImapTransferEventArgs>)System.Delegate.Remove(eventDel, value);
        } while ((object)Interlocked.CompareExchange(ref mzo, newEvent, eventDel) != (object)eventDel);
      }
    }
   
    /// <summary>
    /// Raises the progress event. bytesTransferred is a long, so counts beyond int range pass
    /// through intact. percentDone is forwarded as received and is not computed or clamped here.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTransfer(int direction, long bytesTransferred, int percentDone, string text) {
      if ((mzo != null)) {
        ImapTransferEventArgs e = new ImapTransferEventArgs();
        e.Charset = obj.H();
        e._Direction = direction;
        e._BytesTransferred = bytesTransferred;
        e._PercentDone = percentDone;
        e._Text = text;

        try {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
            InvokeEvent(mzo, e);
          else
            mzo(this, e);
        } catch (Exception ex) {
          Xal xex = new Xal(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
          ReportEventError(xex);
          obj.W(xex);
        }
      }
    } // FireTransfer
/// <summary>
/// Feeds a wrapped handler failure to the error event held in mzd, filling the error args from xex.
/// It calls mzd directly on the current thread, without InvokeEvent and without its own try block.
/// An exception from the error handler therefore leaves the calling Fire method's catch block
/// before obj.W runs.
/// </summary>
private void ReportEventError(Xal e) {
      if ((mzd != null)) {
        ImapErrorEventArgs eventArgs = new ImapErrorEventArgs();
        eventArgs._ErrorCode = e.g();
        eventArgs._Description = e.U();
        mzd(this, eventArgs);
      }
    } // ReportEventError

    /// <summary>
    /// Backs the invoker field that every Fire method reads. When null, the default, handlers run
    /// on whichever thread raised the event.
    /// </summary>
    [DefaultValue(null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [Browsable(true)]
    public System.Threading.SynchronizationContext InvokeThrough {
      get { return invoker; }
      set { invoker = value; }
    }

    /// <summary>
    /// Posts the handler to the InvokeThrough context and waits for it, giving a synchronous event
    /// call over the asynchronous Post. An exception from the handler is kept and rethrown
    /// on this thread.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
      // The lock lets only one marshalled event be outstanding at a time across threads. syncObj
      // is also passed to the wait call below.
      lock (syncObj) {
        // finished and handlerError are captured by the posted lambda; that is how the context
        // thread hands its outcome back to this waiting thread.
        bool finished = false;
        System.Exception handlerError = null;
        // DynamicInvoke wraps a handler's exception in TargetInvocationException, so
        // InnerException recovers the original. The finally block sets finished even when the
        // handler throws, which is what ends the wait loop.
        invoker.Post((object obj) => { try { onEventDelegate.DynamicInvoke(this, onEventArgs); } catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally { finished = true; } }, null);
        // Polls until the posted callback's finally block has set finished, calling XQ.x between
        // checks.
        while (!finished) { XQ.x(syncObj, 10); }
        // Rethrowing on this thread lets the calling Fire method's catch wrap the handler error
        // exactly as it would for an inline call.
        if (handlerError != null) throw handlerError;
      }
    }

    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot {
      // Both accessors pass straight to obj, without the Xal translation the other properties use.
      get { return obj.iF(); }
      set { obj.I(value); }
    }

    /// <summary>This property includes the authentication mechanism to be used when connecting to the mail server.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [Description("This property includes the authentication mechanism to be used when connecting to the mail server.")]
    [DefaultValue(ImapAuthMechanisms.amUserPassword)]
    [Category("IMAP")]

    public ImapAuthMechanisms AuthMechanism {
      get {
        try {
          // The engine holds the mechanism as a number read through the bd view of obj; the cast
          // maps it back to the enum, and the setter converts the enum with (int).
          return (ImapAuthMechanisms) ((bd) obj).k();
        }
        catch(Xal ex) {
          // Only Xal is caught, so engine errors surface as IPWorksImapException while any other
          // exception type propagates unchanged. Every property below repeats this pattern.
          throw new IPWorksImapException(ex);
        }
      }
      set {
        try {
          obj.BC((int) (value));
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
    }

    /// <summary>This property determines whether or not to automatically decode message parts.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [Description("This property determines whether or not to automatically decode message parts.")]
    [DefaultValue(false)]
    [Category("IMAP")]

    public bool AutoDecodeParts {
      get {
        try {
          // Read through obj.Wy; the setter below writes through obj.gF with the same exception
          // translation.
          return obj.Wy();
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
      set {
        try {
          obj.gF(value);
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
    }

    /// <summary>This shows whether the component is connected.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This shows whether the component is connected.")]
    [DefaultValue(false)]
    [Category("IMAP")]

    public bool Connected {
      get {
        try {
          // Read-only: there is no setter, so connection state changes only through engine
          // operations.
          return obj.VT();
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
    }

    /// <summary>This property includes the byte index of the position where the transfer should end.</summary>
  [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This property includes the byte index of the position where the transfer should end.")]
    [DefaultValue(0L)]
    [Category("IMAP")]

    public long EndByte {
      get {
        try {
          // A long, so byte positions past int range are representable; the value goes to and from
          // the engine without range checks here.
          return obj.hR();
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
      set {
        try {
          obj.h(value);
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
    }

    /// <summary>A set of properties related to firewall access.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [Description("A set of properties related to firewall access.")]
    [Category("IMAP")]

    public Firewall Firewall {
      get {
        try {
            // A new Firewall wrapper is built on each read, so two reads return distinct objects
            // around the engine value. Null passes through when the engine has none.
            kh val = obj.fr();
            return (val != null) ? new Firewall(val) : null;
            }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
      set {
        try {
          // Unwrap hands the engine-side object back to obj; assigning null clears it.
          obj.Tp((value != null) ? value.Unwrap() : null);
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
    }
    /// <summary>
    /// Follows the designer's ShouldSerialize naming convention, so Firewall is written to designer
    /// code only when the getter returns a non-null wrapper.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeFirewall() { return this.Firewall != null; }


    /// <summary>The current status of the component.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [Description("The current status of the component.")]
    [DefaultValue(true)]
    [Category("IMAP")]
    [ReadOnly(true)]

    public bool Idle {
      get {
        try {
          // Read-only status from obj.ET; the attribute default is true.
          return obj.ET();
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
    }

    /// <summary>The last reply from the server.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The last reply from the server.")]
    [DefaultValue("")]
    [Category("IMAP")]
    [ReadOnly(true)]

    public string LastReply {
      get {
        try {
          // Read through the bd view of obj, the same cast AuthMechanism uses.
          return ((bd) obj).O();
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
    }

    /// <summary>This property includes the path to a local file for downloading the message body.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [Description("This property includes the path to a local file for downloading the message body.")]
    [DefaultValue("")]
    [Category("IMAP")]

    public string LocalFile {
      get {
        try {
          // Stored in the engine as given; the setter does not check the path.
          return obj.Mu();
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
      set {
        try {
          obj.MI(value);
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
    }

    /// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [DefaultValue("")]
    [Category("IMAP")]

    public string LocalHost {
      get {
        try {
          // Passed straight to and from the engine, with the usual Xal translation.
          return obj.VI();
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
      set {
        try {
          obj.eS(value);
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
    }

    /// <summary>This property includes the name of the mailbox selected on the server.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [Description("This property includes the name of the mailbox selected on the server.")]
    [DefaultValue("Inbox")]
    [Category("IMAP")]

    public string Mailbox {
      get {
        try {
          // The attribute default is "Inbox"; the setter forwards the name unchanged through
          // obj.gg.
          return obj.hj();
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
      set {
        try {
          obj.gg(value);
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
    }

    /// <summary>This property defines flags in the selected mailbox.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This property defines flags in the selected mailbox.")]
    [DefaultValue("")]
    [Category("IMAP")]
    [ReadOnly(true)]

    public string MailboxFlags {
      get {
        try {
          return obj.hG();
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
    }





    /// <summary>The property includes the collection of mailboxes listed by the server.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("The property includes the collection of mailboxes listed by the server.")]
    [Category("IMAP")]

    public MailboxList MailboxList {
      get {
        try {
          // Builds a fresh MailboxList over obj.fh() on each read. A caller iterating it can hold
          // one instance rather than reading the property repeatedly.
          return new MailboxList(obj.fh(), true);
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
    }

    /// <summary>This property includes the port of the IMAP server (default is 143).</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This property includes the port of the IMAP server (default is 143).")]
    [DefaultValue(143)]
    [Category("IMAP")]

    public int MailPort {
      get {
        try {
          // Attribute default is 143; the setter forwards any int, with no port-range check at
          // this level.
          return obj.fO();
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
      set {
        try {
          obj.gT(value);
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
    }

    /// <summary>This property includes the name or address of the mail server (IMAP server).</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [Description("This property includes the name or address of the mail server (IMAP server).")]
    [DefaultValue("")]
    [Category("IMAP")]
   
  
   public string MailServer {
      get {
        try {
          return obj.fk();
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
      set {
        try {
          obj.gi(value);
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
    }

    /// <summary>This property provides the raw message content.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This property provides the raw message content.")]
    [Category("IMAP")]

    public byte[] MessageB {
      get {
        try {
          // Returns obj.EI() directly; the setter below is the side that copies.
          return obj.EI();
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
      set {
        try {
          // Cloning means later edits to the caller's array do not reach the stored message; null
          // is forwarded as null.
          obj.TB((value!=null) ? (byte[]) value.Clone() : null);
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
    }

    /// <summary>This property provides the raw message content.</summary>
    [Description("This property provides the raw message content.")]
    [DefaultValue("")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]

    public string Message {
      get {
        try {
          // Message and MessageB both read the engine value through obj.EI, and both setters write
          // through obj.TB, so setting either replaces what the other returns. The text form
          // converts using obj.H(), the same value the events store as Charset.
          return XQG.E(obj.EI(), obj.H());
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
      set {
        try {
          // Converts the string with obj.H() and stores the bytes through the same TB call as
          // MessageB.
          obj.TB(XQG.Q(value, obj.H()));
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
    }

    public void SetMessage(byte[] value, int offset, int length) {
      try {
        // Stores only the range given by offset and length, through the same TB call, so it also
        // replaces Message and MessageB. The range is passed to Xas.F and is not checked here.
        this.obj.TB(Xas.F(value, offset, length));
      }
      catch(Xal ex) {
        throw new IPWorksImapException(ex);
      }
    }

    /// <summary>This property includes the ContentEncoding of the selected message.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("This property includes the ContentEncoding of the selected message.")]
    [DefaultValue("")]
    [Category("IMAP")]
    [ReadOnly(true)]

    public string MessageContentEncoding {
      get {
        try {
          // Read-only, with no setter; the value comes from the engine through obj.fQ.
          return obj.fQ();
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
    }

    /// <summary>This property includes the ContentType of the message.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This property includes the ContentType of the message.")]
    [DefaultValue("")]
    [Category("IMAP")]
    [ReadOnly(true)]

    public string MessageContentType {
      get {
        try {
          return obj.fR();
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
    }

    /// <summary>This property includes the total number of messages on the Mailbox .</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [Description("This property includes the total number of messages on the Mailbox .")]
    [DefaultValue(0)]
    [Category("IMAP")]
    [ReadOnly(true)]

    public int MessageCount {
      get {
        try {
          // Read-only count from obj.fj, with an attribute default of 0.
          return obj.fj();
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
    }

    /// <summary>The property includes the time the message was created.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("The property includes the time the message was created.")]
    [DefaultValue("")]
    [Category("IMAP")]
    [ReadOnly(true)]

    public string MessageDate {
      get {
        try {
          return obj.fx();
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
    }

    /// <summary>This property includes the time the message was delivered to the mail server.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This property includes the time the message was delivered to the mail server.")]
    [DefaultValue("")]
    [Category("IMAP")]
    [ReadOnly(true)]

    public string MessageDeliveryTime {
      get {
        try {
          return obj.WP();
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
    }

    /// <summary>This property contains the flags of the current message.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This property contains the flags of the current message.")]
    [DefaultValue("")]
    [Category("IMAP")]

    public string MessageFlags {
      get {
        try {
          // Readable and writable, unlike the other per-message fields around it; the setter
          // forwards the string through obj.gq.
          return obj.Wh();
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
      set {
        try {
          obj.gq(value);
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
    }

    /// <summary>This property includes the address of the author of the message.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This property includes the address of the author of the message.")]
    [DefaultValue("")]
    [Category("IMAP")]
    [ReadOnly(true)]

    public string MessageFrom {
      get {
        try {
          return obj.Wf();
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
    }

    /// <summary>This property includes the collection of RFC 822-encoded headers of the message.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("This property includes the collection of RFC 822-encoded headers of the message.")]
    [Category("IMAP")]

    public HeaderList MessageHeaders {
      get {
        try {
          // Another fresh wrapper per read. Unlike MailboxList and MessageInfo, it is built with
          // false as its second argument.
          return new HeaderList(obj.WW(), false);
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
    }

  /// <summary>This property includes the string version of the RFC 822-encoded headers in the message.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("This property includes the string version of the RFC 822-encoded headers in the message.")]
    [DefaultValue("")]
    [Category("IMAP")]

    public string MessageHeadersString {
      get {
        try {
          // Text form of the headers from obj.WE; the setter writes through obj.gL.
          return obj.WE();
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
      set {
        try {
          obj.gL(value);
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
    }

    /// <summary>This property includes the message identifier of the current message.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("This property includes the message identifier of the current message.")]
    [DefaultValue("")]
    [Category("IMAP")]
    [ReadOnly(true)]

    public string MessageId {
      get {
        try {
          return obj.WL();
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }
    }

    /// <summary>This property includes the collection of messages retrieved by FetchMessageInfo .</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("This property includes the collection of messages retrieved by FetchMessageInfo .")]
    [Category("IMAP")]

    public MessageInfoList MessageInfo {
      get {
        try {
          // Another fresh wrapper per read, built over obj.hx() with true as its second argument,
          // like MailboxList.
          return new MessageInfoList(obj.hx(), true);
        }
        catch(Xal ex) {
          throw new IPWorksImapException(ex);
        }
      }

    }
}
}
