/*
 * Declares the Whois events, each raised by a public Fire method hidden from editors. A Fire
 * method does nothing when there are no subscribers. Otherwise it builds the args, fills Charset
 * from obj, and either calls the handlers directly or, through InvokeThrough, posts them and
 * waits. Any handler exception is wrapped in a VOw with code -1 and passed to obj.uM. Every event
 * except Error also reports that exception through OnError first.
 */
using System;
using System.ComponentModel;
using norviNor;

namespace nsoftware.IPWorks {
  public partial class Whois {
    // Events * ---------------
    // * fired to inform the user of important occurrences and changes
    #region Events

    public delegate void OnConnectedHandler(object sender, WhoisConnectedEventArgs e);
    [Description("This event is fired immediately after a connection completes (or fails).")]
    public event OnConnectedHandler OnConnected;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnected(int statusCode, string description) {
      if (OnConnected != null) {
        WhoisConnectedEventArgs e = new WhoisConnectedEventArgs();
        e.Charset = obj.ue();
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          // Marshalling happens only when invoker is set and differs from
          // SynchronizationContext.Current. With no invoker, or with the current context as
          // invoker, handlers run directly on the raising thread.
          if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) 
            InvokeEvent(OnConnected, e);
          else 
            OnConnected(this, e); 
        } catch (Exception ex) {
          // Any handler exception, including one that InvokeEvent rethrows, becomes a VOw with
          // code -1 whose message names the event.
          VOw ce = new VOw(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
          // ReportEventError calls OnError directly on this thread, without InvokeThrough, before
          // the error goes to obj.uM.
          ReportEventError(ce);
          obj.uM(ce);
        }
      }
    }
    
    public delegate void OnConnectionStatusHandler(object sender, WhoisConnectionStatusEventArgs e);
    [Description("This event is fired to indicate changes in the connection state.")]
    public event OnConnectionStatusHandler OnConnectionStatus;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
      if (OnConnectionStatus != null) {
        WhoisConnectionStatusEventArgs e = new WhoisConnectionStatusEventArgs();
        e.Charset = obj.ue();
        e._ConnectionEvent = connectionEvent;
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) 
            InvokeEvent(OnConnectionStatus, e);
          else 
            OnConnectionStatus(this, e); 
        } catch (Exception ex) {
          VOw ce = new VOw(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
          ReportEventError(ce);
          obj.uM(ce);
        }
      }
    }
    
    public delegate void OnDisconnectedHandler(object sender, WhoisDisconnectedEventArgs e);
    [Description("This event is fired when a connection is closed.")]
    public event OnDisconnectedHandler OnDisconnected;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnected(int statusCode, string description) {
      if (OnDisconnected != null) {
        WhoisDisconnectedEventArgs e = new WhoisDisconnectedEventArgs();
        e.Charset = obj.ue();
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) 
            InvokeEvent(OnDisconnected, e);
          else 
            OnDisconnected(this, e); 
        } catch (Exception ex) {
          VOw ce = new VOw(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
          ReportEventError(ce);
          obj.uM(ce);
        }
      }
    }
    
    public delegate void OnErrorHandler(object sender, WhoisErrorEventArgs e);
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        WhoisErrorEventArgs e = new WhoisErrorEventArgs();
        e.Charset = obj.ue();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) 
            InvokeEvent(OnError, e);
          else 
            OnError(this, e); 
        } catch (Exception ex) {
          VOw ce = new VOw(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          // There is no ReportEventError call here. An exception from an OnError handler only
          // reaches obj.uM, so that handler is not called again with its own error.
          obj.uM(ce);
        }
      }
    }

    private void ReportEventError(VOw ce) {
      if (OnError != null) {
        WhoisErrorEventArgs en = new WhoisErrorEventArgs();
        // The code and description come from ce.P() and ce.h(); Charset stays null in these args.
        en._ErrorCode = ce.P();
        en._Description = ce.h();
        OnError(this, en);
      }
    }

    [Browsable(true)]
    [DefaultValue(null)]
    [Description(@"If set to a valid Control, all event calls are synchronized through it.")]
    public System.Threading.SynchronizationContext InvokeThrough {
      get { return invoker; }
      // Accepts any SynchronizationContext; null makes every Fire method call its handlers on the
      // raising thread.
      set { invoker = value; }
    }
    private System.Threading.SynchronizationContext invoker;
    /// <summary>
    /// Holds syncObj while the posted callback runs and polls VOl.g(syncObj, 10) until finished is
    /// set. It then rethrows any handler error on the raising thread, where the Fire method's catch
    /// handles it.
    /// </summary>
    private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
      lock(syncObj) {
        bool finished = false;
        System.Exception handlerError = null;
        invoker.Post(delegate { 
          // DynamicInvoke wraps handler exceptions in TargetInvocationException, so the inner
          // exception is kept to report the handler's own error.
          try { onEventDelegate.DynamicInvoke(this, onEventArgs); } catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; } finally { finished = true; } 
        }, null);
        while (!finished) VOl.g(syncObj, 10);
        if (handlerError != null) throw handlerError;
      }
    }

    #endregion
  }
}
