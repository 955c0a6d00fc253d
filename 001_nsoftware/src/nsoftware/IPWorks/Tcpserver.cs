/*
 * Wraps an engine object in a component that exposes a TCP server through properties, methods and
 * events. Nearly every property and method passes its call straight to `obj` and turns a thrown
 * `VOw` into an `IPWorksTcpserverException`. Operations that act on the server call `RTKCheck`
 * first, and the constructor sets up the license state. The engine reports activity through the
 * public `Fire*` methods. Each one builds an event-args object and calls the handler, either
 * directly or through `InvokeEvent` on the `InvokeThrough` context, then copies any values the
 * handler changed back into the one-element arrays it was given.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Runtime.CompilerServices;
using System.Security;
using System.Threading;
using norviNor;
namespace nsoftware.IPWorks {
    //**************************************************************************
    // Tcpserver Component
    //**************************************************************************

    /// <summary>
    ///  The Tcpserver component provides a simple interface for implementing TCP servers.
    /// </summary>
    [LicenseProviderAttribute(typeof(TcpserverExtraValues))]
    [DefaultEvent("OnSSLStatus")]
    public class Tcpserver : System.ComponentModel.Component, norviNor.VaG, norviNor.Vld, norviNor.VaQ {
        /// <summary>
        /// Private lock token passed to `LicenseManager.LockContext` and `UnlockContext`, so only
        /// the constructor's web-context branch can release the context it locked.
        /// </summary>
        private static readonly object licenseManagerLock = new object();
        /// <summary>
        /// Returns `httpCtx` when it is set, and otherwise whatever `GetHttpContextBase` gives. Any
        /// exception becomes null, so the constructor's license branch never fails because of this
        /// probe.
        /// </summary>
        private static object GetHttpContext()
        {
            try
            {
                // The cast to object lets both sides of the conditional share one type.
                return  (httpCtx != null) ? (object)httpCtx : GetHttpContextBase();

            }
            catch
            {
                // A failed probe is treated the same as having no web context.
                return null;
            }
        }

        private static object GetHttpContextBase()
        {
            // With `httpCtx` also null, `GetHttpContext` returns null, and the constructor takes
            // the plain `LicenseManager.Validate` branch.
            return null;

        }

        
        /// <summary>
        /// Engine instance. Nearly every member of this class forwards to it, and it is created
        /// with this component and `syncObj`.
        /// </summary>
        private norviNor.Vsn obj;
        /// <summary>
        /// Shared monitor. It is given to the engine at construction, and `InvokeEvent` holds it
        /// while it waits for a posted handler.
        /// </summary>
        private object syncObj;

        /// <summary>
        /// Runtime license key. It is either supplied to the constructor, set through
        /// `RuntimeLicense`, or filled in by the `RuntimeLicense` getter.
        /// </summary>
        private string rtk;
        /// <summary>
        /// Static and initialised to null. While it stays null, `GetHttpContext` falls through to
        /// `GetHttpContextBase`.
        /// </summary>
        private static object httpCtx = null;
        /// <summary>
        /// License from `LicenseManager.Validate`. It is kept only so `MyDispose` can dispose it,
        /// and it stays null on the key and web-context constructor paths.
        /// </summary>
        private System.ComponentModel.License lob;
        
        /// <summary>
        /// Handler chains, one per event: `tcy` Connected, `tcz` ConnectionRequest, `tda` DataIn,
        /// `tdb` Disconnected, `tdc` Error, `tdd` ReadyToSend, `tde` SSLClientAuthentication, `tdf`
        /// SSLConnectionRequest, `tdg` SSLStatus.
        /// </summary>
        private OnConnectedHandler tcy;
        private OnConnectionRequestHandler tcz;
        private OnDataInHandler tda;
        private OnDisconnectedHandler tdb;
        /// <summary>
        /// Besides its own event, this chain also receives the handler failures that
        /// `ReportEventError` reports from the other `Fire` methods.
        /// </summary>
        private OnErrorHandler tdc;
        private OnReadyToSendHandler tdd;
        private OnSSLClientAuthenticationHandler tde;
        private OnSSLConnectionRequestHandler tdf;
        private OnSSLStatusHandler tdg;
        
        /// <summary>
        /// Target context for events. When it is null, handlers run on whichever thread calls the
        /// `Fire` method.
        /// </summary>
        private System.Threading.SynchronizationContext invoker;
        

        /// <summary>
        /// All four constructors end up in the two-argument one. A null container means the
        /// component is not added to any container, and a null key means a license check through
        /// `LicenseManager`.
        /// </summary>
        public Tcpserver() : this((System.ComponentModel.IContainer) null, (string) null) {
        }

        public Tcpserver(string rtk) : this((System.ComponentModel.IContainer) null, rtk) {
        }

        public Tcpserver(System.ComponentModel.IContainer container) : this(container, (string) null) {
        }

        /// <summary>
        /// Becomes true after the first `XTi.v` call in `RTKCheck` returns, so that call runs at
        /// most once per instance once it has succeeded.
        /// </summary>
        private bool rtk_pass = false;

        /// <summary>
        /// The order is: join the container, build and initialise the engine, then settle the
        /// license. The license step runs even if engine initialisation threw a `VOw`, because that
        /// exception is swallowed.
        /// </summary>
        public Tcpserver(System.ComponentModel.IContainer container, string rtk) {
            
            // Adding happens first, so a later `Dispose` through the container reaches this
            // instance.
            if (container != null) container.Add(this);
            
            try {
                // `syncObj` has to exist before the engine is built, because the engine receives
                // it as its second argument.
                syncObj = new object();
                obj = new norviNor.Vsn(this, syncObj);
                obj.SD("IPWorks");
                ((norviNor.VOn)obj).l("8668");
                // Initial engine values go through the same calls the property setters use. For
                // example, `Y` empty matches `DefaultEOLB`, `b(2048)` matches
                // `DefaultMaxLineLength`'s `DefaultValue` 0x800, and `yT(true)` matches `Linger`'s
                // `DefaultValue` true.
                obj.Y(new byte[0]);
                obj.s(0);
                obj.b(2048);
                obj.N(false);
                obj.j(0);
                obj.uT(false);
                obj.yT(true);
                obj.pS(0);
                obj.Tp(false);
                // `SI` is the call `SSLProvider` sets through, and `Sa` on the next line is the
                // call `SSLStartMode` sets through.
                obj.SI(0);
                obj.Sa(3);
            }
            catch (norviNor.VOw e) {}

          

            // An explicit key skips `LicenseManager` entirely. It is stored and checked
            // immediately, so a bad key fails here rather than at the first operation.
            if (rtk != null) {
              this.rtk = rtk;
              RTKCheck();
            }
            else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
                  // Locking on the `LicenseManager` type keeps two constructors from swapping the
                  // global `CurrentContext` at the same time.
                  lock (typeof(System.ComponentModel.LicenseManager))
                  {
                      // Saved so the `finally` block can put the process-wide license context back
                      // however validation ends.
                      System.ComponentModel.LicenseContext oldContext = System.ComponentModel.LicenseManager.CurrentContext;
                      try
                      {
                          // A custom context is installed for this one `Validate` call and then
                          // locked, so nothing else can replace it in between.
                          System.ComponentModel.LicenseManager.CurrentContext = new norviNor.XTm();
                          System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                          // The returned license is discarded on this path, so `lob` stays null
                          // and `MyDispose` has nothing to release for it.
                          System.ComponentModel.LicenseManager.Validate(typeof(Tcpserver), this);
                      }
                      catch (System.Exception ex)
                        {
                        }
                      finally
                      {
                          // Unlocking before restoring is required, because `CurrentContext`
                          // cannot be assigned while the context is locked.
                          System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
                          System.ComponentModel.LicenseManager.CurrentContext = oldContext;
                      }
                  }
            }
            else {
              // Desktop and design-time path. A failed validation throws out of the constructor,
              // and a successful result is kept for disposal.
              lob = System.ComponentModel.LicenseManager.Validate(typeof(Tcpserver), this);
            }
        }

        /// <summary>
        /// The setter ignores its value, so designers can assign `About` without affecting
        /// anything.
        /// </summary>
        [EditorAttribute("nsoftware.IPWorks.AboutTcpserverTypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a"), DefaultValue("IPWorks 2022 - www.componentvendor.example"), ParenthesizePropertyName(true), Description("Information about the component. Click to visit the product web page.")]
        public string About {
            // A fixed text. It is not read from the engine.
            get { return "IPWorks 2022 [Build 8668]"; }
            set {}
        }

        /// <summary>
        /// The key is not shown in the property grid, but it is serialized as content, so a key
        /// placed in a designer file is restored through the setter.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Description("Runtime license key (derived automatically from the development license)."), DefaultValue(""), Category("TCPServer")]
public string RuntimeLicense {
            get {
              
          // A stored non-empty key always wins over a fresh lookup.
          if (rtk != null && rtk.Length > 0) return rtk;

          try {
            int rc = 0;
            // The result is cached in `rtk`, so later reads return it without calling `XTi.P`
            // again. `rc` receives a value that is not inspected here.
            rtk = norviNor.XTi.P(12, typeof(Tcpserver), ref rc);
          }
          catch (Exception ex) {
          }
          // Never returns null. When nothing is found or the lookup throws, the caller gets "".
          return rtk == null? "" : rtk;
            
        }
        
        set {
          
            // Null and "" are ignored and leave the current key in place. Any other value replaces
            // it.
            if (value != null && value.Length > 0) {
                rtk = value;
            }
            // "-" acts as a reset. The line above first stores "-", and this line then clears
            // `rtk` to null, so the next get performs the lookup again.
            if (value == "-") rtk = null; 

        }
        
        }

        /// <summary>
        /// Guards every operation that acts on the server. If `XTi.v` throws, `rtk_pass` stays
        /// false, and the next call checks again and throws again.
        /// </summary>
        private void RTKCheck() {
          if (!rtk_pass) {
            norviNor.XTi.v(12, typeof(Tcpserver), rtk);
            rtk_pass = true;
          }
        }

        // Component (designer) interface

        private void MyDispose() {
            // `lob` is nulled after disposal, so a second `Dispose` does not release the license
            // twice.
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }
            if (obj != null) obj.Dispose();
        }

        /// <summary>
        /// `base.Dispose` runs in `finally`, so the component leaves its container even if
        /// releasing the license or the engine throws.
        /// </summary>
        protected override void Dispose(bool disposing) {
            try {
                MyDispose();
            }
            finally {
                base.Dispose(disposing);
            }
        }
        
        #pragma warning disable 67

        /// <summary>
        ///  This event is fired immediately after a connection completes (or fails).
        /// </summary>
        [Description("This event is fired immediately after a connection completes (or fails).")]
        public event OnConnectedHandler OnConnected {
            // `Synchronized` locks the instance during add and remove, so concurrent subscribers
            // cannot lose each other's `Combine` result. Removing a handler that is not in the
            // chain leaves the chain unchanged, and removing the last one sets the field to null.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { tcy = (OnConnectedHandler) System.Delegate.Combine(tcy, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { tcy = (OnConnectedHandler) System.Delegate.Remove(tcy, value); }
        }
        
        /// <summary>
        /// Called by the engine. The null test returns early when nobody is subscribed, so no
        /// event-args object is built.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireConnected(string connectionId, int statusCode, string description) {
            if (tcy != null) {
                TcpserverConnectedEventArgs e = new TcpserverConnectedEventArgs();
                // Each event args receives the value of `obj.ue()` as its `Charset`.
                e.Charset = obj.ue();
                e._ConnectionId = connectionId;
                e._StatusCode = statusCode;
                e._Description = description;
                try {
                    // Handlers are marshalled only when a context is set and it is not the calling
                    // thread's own. Posting to the current context and then waiting for it in
                    // `InvokeEvent` would never finish.
                    if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                        InvokeEvent(tcy, e);
                    }
                    else tcy(this, e);
                }
                catch (Exception ex) {
                    // A handler failure does not propagate to the engine's caller. It is wrapped
                    // with code -1 and the handler's message, shown to `OnError` subscribers, and
                    // then passed to `obj.uM`.
                    VOw obe = new VOw(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
                    ReportEventError(obe);
                    obj.uM(obe);
                }
            }
        }
        
        /// <summary>
        ///  This event is fired when a request for connection comes from a remote host.
        /// </summary>
        [Description("This event is fired when a request for connection comes from a remote host.")]
        public event OnConnectionRequestHandler OnConnectionRequest {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { tcz = (OnConnectionRequestHandler) System.Delegate.Combine(tcz, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { tcz = (OnConnectionRequestHandler) System.Delegate.Remove(tcz, value); }
        }
        
        /// <summary>
        /// `accept` is a one-element in/out array. Its current value seeds `e.Accept`, and the
        /// handler's final choice is written back for the engine to read.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireConnectionRequest(string address, int port, bool[] accept) {
            if (tcz != null) {
                TcpserverConnectionRequestEventArgs e = new TcpserverConnectionRequestEventArgs();
                e.Charset = obj.ue();
                e._Address = address;
                e._Port = port;
                e._Accept = accept[0];
                try {
                    if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                        InvokeEvent(tcz, e);
                    }
                    else tcz(this, e);
                }
                catch (Exception ex) {
                    VOw obe = new VOw(ex, -1, "An unhandled error occurred in the ConnectionRequest event handler: " + ex.Message);
                    ReportEventError(obe);
                    obj.uM(obe);
                }
                // The copy-back runs after the catch block, so even a handler that threw still
                // passes on any change it made before failing. For example, if `accept[0]` is true
                // and the handler sets `Accept` to false, `accept[0]` ends as false.
                accept[0] = e._Accept;
            }
        }
        
        /// <summary>
        ///  This event is fired when data come in.
        /// </summary>
        [Description("This event is fired when data come in.")]
        public event OnDataInHandler OnDataIn {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { tda = (OnDataInHandler) System.Delegate.Combine(tda, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { tda = (OnDataInHandler) System.Delegate.Remove(tda, value); }
        }
        
        /// <summary>
        /// `text` is stored in the args as is, without a copy, so the handler sees the same array
        /// the engine passed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireDataIn(string connectionId, byte[] text, bool EOL) {
            if (tda != null) {
                TcpserverDataInEventArgs e = new TcpserverDataInEventArgs();
                e.Charset = obj.ue();
                e._ConnectionId = connectionId;
                e._TextB = text;
                e._EOL = EOL;
                try {
                    if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                        InvokeEvent(tda, e);
                    }
                    else tda(this, e);
                }
                catch (Exception ex) {
                    VOw obe = new VOw(ex, -1, "An unhandled error occurred in the DataIn event handler: " + ex.Message);
                    ReportEventError(obe);
                    obj.uM(obe);
                }
            }
        }
        
        /// <summary>
        ///  This event is fired when a connection is closed.
        /// </summary>
        [Description("This event is fired when a connection is closed.")]
        public event OnDisconnectedHandler OnDisconnected {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { tdb = (OnDisconnectedHandler) System.Delegate.Combine(tdb, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { tdb = (OnDisconnectedHandler) System.Delegate.Remove(tdb, value); }
        }
        
        /// <summary>
        /// Same delivery and failure path as `FireConnected`, with the closing connection's status
        /// code and description.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireDisconnected(string connectionId, int statusCode, string description) {
            if (tdb != null) {
                TcpserverDisconnectedEventArgs e = new TcpserverDisconnectedEventArgs();
                e.Charset = obj.ue();
                e._ConnectionId = connectionId;
                e._StatusCode = statusCode;
                e._Description = description;
                try {
                    if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                        InvokeEvent(tdb, e);
                    }
                    else tdb(this, e);
                }
                catch (Exception ex) {
                    VOw obe = new VOw(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
                    ReportEventError(obe);
                    obj.uM(obe);
                }
            }
        }
        
        /// <summary>
        ///  This event fires information about errors during data delivery.
        /// </summary>
        [Description("This event fires information about errors during data delivery.")]
        public event OnErrorHandler OnError {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { tdc = (OnErrorHandler) System.Delegate.Combine(tdc, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { tdc = (OnErrorHandler) System.Delegate.Remove(tdc, value); }
        }
        
        /// <summary>
        /// Unlike the other `Fire` methods, a failing Error handler is not sent through
        /// `ReportEventError`. That would call the same handler again for its own failure, so the
        /// wrapped error goes only to `obj.uM`.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(string connectionId, int errorCode, string description) {
            if (tdc != null) {
                TcpserverErrorEventArgs e = new TcpserverErrorEventArgs();
                e.Charset = obj.ue();
                e._ConnectionId = connectionId;
                e._ErrorCode = errorCode;
                e._Description = description;
                try {
                    if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                        InvokeEvent(tdc, e);
                    }
                    else tdc(this, e);
                }
                catch (Exception ex) {
                    VOw obe = new VOw(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                    obj.uM(obe);
                }
            }
        }
        
        /// <summary>
        ///  This event is fired when the component is ready to send data.
        /// </summary>
        [Description("This event is fired when the component is ready to send data.")]
        public event OnReadyToSendHandler OnReadyToSend {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { tdd = (OnReadyToSendHandler) System.Delegate.Combine(tdd, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { tdd = (OnReadyToSendHandler) System.Delegate.Remove(tdd, value); }
        }
        
        /// <summary>
        /// Only the connection id is passed, and no value comes back to the engine.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireReadyToSend(string connectionId) {
            if (tdd != null) {
                TcpserverReadyToSendEventArgs e = new TcpserverReadyToSendEventArgs();
                e.Charset = obj.ue();
                e._ConnectionId = connectionId;
                try {
                    if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                        InvokeEvent(tdd, e);
                    }
                    else tdd(this, e);
                }
                catch (Exception ex) {
                    VOw obe = new VOw(ex, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ex.Message);
                    ReportEventError(obe);
                    obj.uM(obe);
                }
            }
        }
        
        /// <summary>
        ///  This event is fired when the client presents its credentials to the server.
        /// </summary>
        [Description("This event is fired when the client presents its credentials to the server.")]
        public event OnSSLClientAuthenticationHandler OnSSLClientAuthentication {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { tde = (OnSSLClientAuthenticationHandler) System.Delegate.Combine(tde, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { tde = (OnSSLClientAuthenticationHandler) System.Delegate.Remove(tde, value); }
        }
        
        /// <summary>
        /// `certEncoded` goes into the args without a copy. As in `FireConnectionRequest`,
        /// `accept[0]` is read before the handler and written back after it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
            if (tde != null) {
                TcpserverSSLClientAuthenticationEventArgs e = new TcpserverSSLClientAuthenticationEventArgs();
                e.Charset = obj.ue();
                e._ConnectionId = connectionId;
                e._CertEncodedB = certEncoded;
                e._CertSubject = certSubject;
                e._CertIssuer = certIssuer;
                e._Status = status;
                e._Accept = accept[0];
                try {
                    if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                        InvokeEvent(tde, e);
                    }
                    else tde(this, e);
                }
                catch (Exception ex) {
                    VOw obe = new VOw(ex, -1, "An unhandled error occurred in the SSLClientAuthentication event handler: " + ex.Message);
                    ReportEventError(obe);
                    obj.uM(obe);
                }
                // This write runs after the catch block as well, so the handler's last assignment
                // to `Accept` is returned even when the handler threw.
                accept[0] = e._Accept;
            }
        }
        
        /// <summary>
        ///  This event fires when a Secure Sockets Layer (SSL) connection is requested.
        /// </summary>
        [Description("This event fires when a Secure Sockets Layer (SSL) connection is requested.")]
        public event OnSSLConnectionRequestHandler OnSSLConnectionRequest {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { tdf = (OnSSLConnectionRequestHandler) System.Delegate.Combine(tdf, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { tdf = (OnSSLConnectionRequestHandler) System.Delegate.Remove(tdf, value); }
        }
        
        /// <summary>
        /// Four one-element arrays carry the certificate choice both ways. Each `[0]` seeds the
        /// args, and the handler's values are written back after it returns or throws.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject) {
            if (tdf != null) {
                TcpserverSSLConnectionRequestEventArgs e = new TcpserverSSLConnectionRequestEventArgs();
                e.Charset = obj.ue();
                e._ConnectionId = connectionId;
                e._SupportedCipherSuites = supportedCipherSuites;
                e._SupportedSignatureAlgs = supportedSignatureAlgs;
                e._CertStoreType = certStoreType[0];
                e._CertStore = certStore[0];
                e._CertPassword = certPassword[0];
                e._CertSubject = certSubject[0];
                try {
                    if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                        InvokeEvent(tdf, e);
                    }
                    else tdf(this, e);
                }
                catch (Exception ex) {
                    VOw obe = new VOw(ex, -1, "An unhandled error occurred in the SSLConnectionRequest event handler: " + ex.Message);
                    ReportEventError(obe);
                    obj.uM(obe);
                }
                // All four copy-backs happen whether or not the handler changed them, so an
                // untouched field returns its original value.
                certStoreType[0] = e._CertStoreType;
                certStore[0] = e._CertStore;
                certPassword[0] = e._CertPassword;
                certSubject[0] = e._CertSubject;
            }
        }
        
        /// <summary>
        ///  This event is fired to show the progress of the secure connection.
        /// </summary>
        [Description("This event is fired to show the progress of the secure connection.")]
        public event OnSSLStatusHandler OnSSLStatus {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { tdg = (OnSSLStatusHandler) System.Delegate.Combine(tdg, value); }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { tdg = (OnSSLStatusHandler) System.Delegate.Remove(tdg, value); }
        }
        
        /// <summary>
        /// Progress messages for a connection's secure negotiation. Handler failures follow the
        /// same report-then-`uM` path as the other events.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireSSLStatus(string connectionId, string message) {
            if (tdg != null) {
                TcpserverSSLStatusEventArgs e = new TcpserverSSLStatusEventArgs();
                e.Charset = obj.ue();
                e._ConnectionId = connectionId;
                e._Message = message;
                try {
                    if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                        InvokeEvent(tdg, e);
                    }
                    else tdg(this, e);
                }
                catch (Exception ex) {
                    VOw obe = new VOw(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
                    ReportEventError(obe);
                    obj.uM(obe);
                }
            }
        }
        #pragma warning restore 67

        /// <summary>
        /// Runs the Error handlers directly on the current thread, not through `InvokeThrough`. The
        /// args carry the code and text taken from the wrapped exception through `ce.P()` and
        /// `ce.h()`, and `Charset` is not assigned.
        /// </summary>
        private void ReportEventError(norviNor.VOw ce) {
            if (tdc != null){
                TcpserverErrorEventArgs e = new TcpserverErrorEventArgs();
                e._ErrorCode = ce.P();
                e._Description = ce.h();
                tdc(this, e);
            }
        }
        
         
        /// <summary>
        ///  If set to a valid Control, all event calls are synchronized through it.
        /// </summary>
        [DefaultValue((string)null),Browsable(true), Description("If set to a valid Control, all event calls are synchronized through it.")]
        public System.Threading.SynchronizationContext InvokeThrough {
            // Can be changed at any time. Each `Fire` call reads `invoker` when it runs, so a
            // change takes effect from the next event.
            get { return invoker; }
            set { invoker = value; }
        }
            
        /// <summary>
        /// Posts the handler to `invoker` and blocks the firing thread until it has run. Event
        /// order stays the same as the engine's, and values the handler writes into the args are
        /// ready for the copy-back that follows.
        /// </summary>
        private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
            // Holding `syncObj` lets only one marshalled event be in flight at a time for this
            // component.
            lock (syncObj) {
                bool finished = false;
                System.Exception handlerError = null;
                // `Post` is asynchronous, so the wait loop below is what turns it into a
                // synchronous call.
                invoker.Post( (_) => {
                    try {
                         // `DynamicInvoke` wraps a handler's exception in a
                         // `TargetInvocationException`. The catch block unwraps it with
                         // `InnerException`, so the firing thread sees the handler's own
                         // exception.
                         onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
                    }
                    catch (System.Exception ex) { handlerError = ex.InnerException ?? ex; }
                    finally {
                        // Set in a finally block so the waiting loop ends even when the handler
                        // throws. The exception itself is kept and rethrown on
                        // the thread waiting here.
                        finished = true;
                    }
                }, null);

                // We need to keep the thread around because the operation isn't done yet.
                while (!finished) {
                    // The loop repeats the `VOl.g` call on `syncObj` with 10 until the posted
                    // callback sets `finished`.
                    norviNor.VOl.g(syncObj, 10); 
                }
                // Rethrown on the engine's thread, where the calling `Fire` method's catch block
                // wraps and reports it like a direct handler failure.
                if (handlerError != null) throw handlerError;
            }
        }

           // Member access


        /// <summary>
        ///  Gets or sets an object that can be used to synchronize access to this component.
        /// </summary>
        [Browsable(false), Description("Gets or sets an object that can be used to synchronize access to this component."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object SyncRoot {
            // The getter reads through the `VOn` interface, and the setter calls the engine
            // directly.
            get { return ((norviNor.VOn)obj).E(); }
            set { obj.pT(value); }
        }


        /// <summary>
        ///  This property includes the maximum number of pending connections maintained by the Transmission Control Protocol (TCP)/IP subsystem.
        /// </summary>
        [Category("TCPServer"), DefaultValue(5), Browsable(false)]
        [Description("This property includes the maximum number of pending connections maintained by the Transmission Control Protocol (TCP)/IP subsystem."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int ConnectionBacklog {
            // Every property accessor below follows this pattern: one engine call, with an engine
            // `VOw` rethrown as `IPWorksTcpserverException`. Exceptions of any other type pass
            // through unwrapped.
            get {
                try {
                    // Read through the `VXO` interface view of the engine. The setter below uses
                    // `obj` directly.
                    return ((norviNor.VXO)obj).i();
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
            set {
                try {
                    obj.R(value);
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
        }
            
        /// <summary>
        ///  This property includes a collection of currently connected clients.
        /// </summary>
        [Category("TCPServer"), Browsable(true)]
        [Description("This property includes a collection of currently connected clients."), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public ConnectionMap Connections {
            get {
                try {
                    // Each read builds a new `ConnectionMap` over `obj.Xu()`, so keep the result
                    // instead of reading the property repeatedly in a loop.
                    return new ConnectionMap(obj.Xu());
                }
                catch(norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
        }


        /// <summary>
        ///  This property includes a default end-of-line (EOL) value to be used by incoming connections.
        /// </summary>
        [Category("TCPServer"), Browsable(false)]
        [Description("This property includes a default end-of-line (EOL) value to be used by incoming connections."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public byte[] DefaultEOLB {
            get {
                try {
                    // The engine's array is returned without a copy here, unlike the setter.
                    return obj.l();
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
            set {
                try {
                    // The setter stores a clone, so a caller who later changes the array they
                    // passed does not change the value the engine holds. Null passes through as
                    // null.
                    obj.Y(value == null ? null : (byte[])value.Clone());
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
                
            }
        }
        
         
        [Category("TCPServer"), DefaultValue(""), Browsable(true)]
        [Description("This property includes a default end-of-line (EOL) value to be used by incoming connections.")]
        public string DefaultEOL {
            // The text view of the same value as `DefaultEOLB`. Bytes are converted using
            // `obj.ue()`, the same value every event receives as `Charset`.
            get {
                try {
                    return norviNor.Vhs.P(obj.l(), obj.ue());
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
            set {
                try {
                    // Setting the text form replaces the byte value that `DefaultEOLB` returns.
                    obj.Y(norviNor.Vhs.A(value, obj.ue()));
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
        }

        /// <summary>
        /// Sets the value from a slice of `value` given by `offset` and `length`, passed through
        /// `VOf.F`, the same helper the ranged `SendBytes` overload uses.
        /// </summary>
        public void SetDefaultEOL(byte[] value, int offset, int length) {
            try {
                obj.Y(norviNor.VOf.F(value, offset, length));
            }
            catch (norviNor.VOw e) {
                throw new IPWorksTcpserverException(e);
            }
        }

        /// <summary>
        ///  This property includes the default idle timeout for inactive clients.
        /// </summary>
        [Category("TCPServer"), DefaultValue(0), Browsable(true)]
        [Description("This property includes the default idle timeout for inactive clients."), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int DefaultIdleTimeout {
            get {
                try {
                    // A plain pass-through. The constructor initialised it with `s(0)`, matching
                    // the `DefaultValue` of 0.
                    return obj.O();
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
            set {
                try {
                    obj.s(value);
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
        }
        
        /// <summary>
        ///  The property includes the default maximum line length value for inbound connections.
        /// </summary>
        [Category("TCPServer"), DefaultValue(0x800), Browsable(true)]
        [Description("The property includes the default maximum line length value for inbound connections."), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public int DefaultMaxLineLength {
            get {
                try {
                    // The constructor initialised this to 2048 through `b(2048)`, which matches
                    // the `DefaultValue` of 0x800.
                    return obj.h();
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
            set {
                try {
                    obj.b(value);
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
        }
        
        /// <summary>
        ///  This property tells the component whether or not to treat new connections as line oriented.
        /// </summary>
        [Category("TCPServer"), DefaultValue(false), Browsable(true)]
        [Description("This property tells the component whether or not to treat new connections as line oriented."), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool DefaultSingleLineMode {
            get {
                try {
                    // The constructor initialised this to false through `N(false)`.
                    return obj.Q();
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
            set {
                try {
                    obj.N(value);
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
        }


        /// <summary>
        ///  This property includes an initial timeout value to be used by incoming connections.
        /// </summary>
        [Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Category("TCPServer"), DefaultValue(0)]
        [Description("This property includes an initial timeout value to be used by incoming connections.")]
        public int DefaultTimeout {
            get {
                try {
                    // The constructor initialised this to 0 through `j(0)`.
                    return obj.b();
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
            set {
                try {
                    obj.j(value);
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
        }
        
        /// <summary>
        ///  When True, KEEPALIVE packets are enabled (for long connections).
        /// </summary>
        [Description("When True, KEEPALIVE packets are enabled (for long connections)."), DefaultValue(false), Category("TCPServer"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Browsable(true)]
        public bool KeepAlive {
            get {
                try {
                    // The constructor initialised this to false through `uT(false)`.
                    return obj.Tf();
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
            set {
                try {
                    obj.uT(value);
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
        }


        /// <summary>
        ///  When set to True, connections are terminated gracefully.
        /// </summary>
        [Description("When set to True, connections are terminated gracefully."), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), DefaultValue(true), Category("TCPServer")]
        [Browsable(true)]
        public bool Linger {
            get {
                try {
                    // The constructor initialised this to true through `yT(true)`, matching the
                    // `DefaultValue` of true.
                    return obj.SG();
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
            set {
                try {
                    obj.yT(value);
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
        }


        /// <summary>
        ///  If set to True, the component accepts incoming connections on LocalPort.
        /// </summary>
        [Category("TCPServer"), DefaultValue(false), Browsable(false)]
        [Description("If set to True, the component accepts incoming connections on LocalPort."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Listening {
            get {
                try {
                    // Reading goes through the `VXO` view and needs no license check.
                    return ((norviNor.VXO)obj).w();
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
            set {
                // Only the setter checks the runtime key, so reading `Listening` works even when
                // the key is rejected.
                RTKCheck();
                try {
                    obj.uf(value);
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
        }
          
        /// <summary>
        ///  The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
        /// </summary>
        [Category("TCPServer"), DefaultValue(""), Browsable(true)]
        [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted."), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string LocalHost {
            get {
                try {
                    // A plain pass-through to the engine, with no local validation of the host
                    // name.
                    return obj.To();
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
            set {
                try {
                    obj.pX(value);
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
        }
          
        /// <summary>
        ///  This property includes the Transmission Control Protocol (TCP) port in the local host where the component listens.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true), DefaultValue(0), Category("TCPServer")]
        [Description("This property includes the Transmission Control Protocol (TCP) port in the local host where the component listens.")]
        public int LocalPort {
            get {
                try {
                    // The constructor initialised this to 0 through `pS(0)`, matching the
                    // `DefaultValue` of 0.
                    return obj.TL();
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
            set {
                try {
                    obj.pS(value);
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
        }
        
           
        /// <summary>
        ///  If set to True, the server asks the client(s) for a certificate.
        /// </summary>
        [Category("TCPServer"), DefaultValue(false), Browsable(true)]
        [Description("If set to True, the server asks the client(s) for a certificate."), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public bool SSLAuthenticateClients {
            get {
                try {
                    // The constructor initialised this to false through `Tp(false)`.
                    return obj.JM();
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
            set {
                try {
                    obj.Tp(value);
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
        }

           
        /// <summary>
        ///  The certificate to be used during SSL negotiation.
        /// </summary>
        [Category("TCPServer"), Browsable(true)]
        [EditorAttribute("nsoftware.IPWorks.CertificateUITypeEditor, nsoftware.IPWorks.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [Description("The certificate to be used during SSL negotiation."), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
                public Certificate SSLCert {
            get {  
                try {
                    // Each read wraps a non-null engine certificate in a new `Certificate`, so two
                    // reads give different objects. No certificate gives null.
                    norviNor.Xcn c = obj.XV();
                    return c != null ? new Certificate(c) : null;
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
          
            }
            set {
                try {
                    // Stores the unwrapped engine object. Null clears it.
                    obj.SJ(value != null ? value.Unwrap() : null);
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
        }
        
        /// <summary>
        /// Designer hook, found by its `ShouldSerialize` name. The certificate is written to
        /// designer code only when one is set, and because it reads `SSLCert`, an engine error here
        /// surfaces as `IPWorksTcpserverException`.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        private bool ShouldSerializeSSLCert() {
            return SSLCert != null;
        }

        /// <summary>
        ///  Whether TLS/SSL is enabled.
        /// </summary>
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden), Description("Whether TLS/SSL is enabled."), DefaultValue(false), Category("TCPServer")]
        [Browsable(false)]
        public bool SSLEnabled {
            get {
                try {
                    // Hidden from the designer and not serialized, so it exists only at run time.
                    return obj.py();
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
            set {
                try {
                    obj.Sf(value);
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
        }
        

        /// <summary>
        ///  This specifies the SSL/TLS implementation to use.
        /// </summary>
        [Category("TCPServer"), DefaultValue(TcpserverSSLProviders.sslpAutomatic), Browsable(true)]
        [Description("This specifies the SSL/TLS implementation to use."), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public TcpserverSSLProviders SSLProvider {
            get {
                try {
                    // The engine's int is cast to the enum without a range check, so an undefined
                    // value comes back as a bare number in the enum type.
                    return (TcpserverSSLProviders) obj.Xa();
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
            set {
                try {
                    // The enum is passed as its underlying int. The constructor initialised this
                    // through `SI(0)`.
                    obj.SI((int) value);
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
        }


        /// <summary>
        ///  Determines how the component starts the SSL negotiation.
        /// </summary>
        [Category("TCPServer"), DefaultValue(TcpserverSSLStartModes.sslNone), Browsable(true)]
        [Description("Determines how the component starts the SSL negotiation."), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public TcpserverSSLStartModes SSLStartMode {
            get {
                try {
                    // The engine's int is cast to the enum without a range check.
                    return (TcpserverSSLStartModes) obj.pS();
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
            set {
                try {
                    // The constructor initialised this through `Sa(3)`, so the value read after
                    // construction follows from that call, not from the `DefaultValue` attribute.
                    obj.Sa((int) value);
                }
                catch (norviNor.VOw e) {
                    throw new IPWorksTcpserverException(e);
                }
            }
        }


        /// <summary>
        ///  This method changes the record length of the specified connection.
        /// </summary>
        public void ChangeRecordLength(string connectionId, int recordLength) {
            // Every method from here on runs `RTKCheck` before calling the engine, so a rejected
            // key stops the operation before anything reaches the connection.
            RTKCheck();
            try {
                obj.Q((object)connectionId, recordLength);
            }
            catch (norviNor.VOw e) {
                throw new IPWorksTcpserverException(e);
            }
        }

        /// <summary>
        ///  Sets or retrieves a configuration setting.
        /// </summary>
        public string Config(string configurationString) {
            // These four keys must match exactly, including case, and are answered without
            // `RTKCheck` or the engine. For example, "BuildInfo" returns "22.0.8668", but
            // "buildinfo" goes to the engine.
            if (configurationString == "NodeID") return Xec.g(); else if (configurationString == "BuildInfo") return "22.0.8668"; else if (configurationString == "MajorVersion") return "22"; else if (configurationString == "LicenseInfo") return norviNor.XTi.i(12, typeof(Tcpserver), rtk, "");
            // A set request for `UseFIPSCompliantAPI` means a prefix match that ignores case and
            // leading whitespace, plus an '=' after position 0. For example, "
            // usefipscompliantapi=true" first calls `XTi.Y` with the key, while
            // "UseFIPSCompliantAPI" alone only queries the setting.
            if (configurationString != null && configurationString.TrimStart(null).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
              norviNor.XTi.Y(rtk);
            }
            // Every other string, including null, is checked against the key and then handed to
            // `obj.TV`, whose result is returned.
            RTKCheck();
            try {
                return obj.TV(configurationString);
            }
            catch (norviNor.VOw e) {
                throw new IPWorksTcpserverException(e);
            }
        }

        /// <summary>
        ///  This method closes the connection.
        /// </summary>
        public void Disconnect(string connectionId) {
            RTKCheck();
            try {
                // Takes only the connection id, with no local check that the id exists.
                obj.pH(connectionId);
            }
            catch (norviNor.VOw e) {
                throw new IPWorksTcpserverException(e);
            }
        }
        
        /// <summary>
        ///  This method processes any outstanding events, and returns to the calling program.
        /// </summary>
        public void DoEvents() {
            RTKCheck();
            try {
                // Processes events on the calling thread, so handlers fired here run on that
                // thread unless `InvokeThrough` sends them elsewhere.
                obj.Ug();
            }
            catch (norviNor.VOw e) {
                throw new IPWorksTcpserverException(e);
            }
        }
        
        /// <summary>
        ///  This method interrupts the specified connection.
        /// </summary>
        public void Interrupt(string connectionId) {
            RTKCheck();
            try {
                // Acts only on the given connection. Other connections and listening are left
                // alone.
                obj.w(connectionId);
            }
            catch (norviNor.VOw e) {
                throw new IPWorksTcpserverException(e);
            }
        }
        
        /// <summary>
        ///  This method temporarily suspends incoming data events for the specified connection.
        /// </summary>
        public void PauseData(string connectionId) {
            RTKCheck();
            try {
                // The connection id is boxed to object for this engine call, as it is for
                // `ChangeRecordLength` and `Send`.
                obj.m((object)connectionId);
            }
            catch (norviNor.VOw e) {
                throw new IPWorksTcpserverException(e);
            }
        }
        
        /// <summary>
        ///  This method combines the reading of the data and the invocation of data events.
        /// </summary>
        public void ProcessData(string connectionId) {
            RTKCheck();
            try {
                // Passes the connection id straight to the engine. Any events the engine fires as
                // a result still go through the `Fire` methods above.
                obj.A(connectionId);
            }
            catch (norviNor.VOw e) {
                throw new IPWorksTcpserverException(e);
            }
        }
        
        /// <summary>
        ///  This method resets the component to its initial state.
        /// </summary>
        public void Reset() {
            RTKCheck();
            try {
                // A runtime key accepted earlier stays accepted, because `rtk_pass` is not cleared
                // here.
                obj.IT();
            }
            catch (norviNor.VOw e) {
                throw new IPWorksTcpserverException(e);
            }
        }
        
        /// <summary>
        ///  This method sends the data in the Text parameter to the specified connection.
        /// </summary>
        public void Send(string connectionId, byte[] text) {
            RTKCheck();
            try {
                // The array is passed without a copy.
                obj.g((object)connectionId, text);
            }
            catch (norviNor.VOw e) {
                throw new IPWorksTcpserverException(e);
            }
        }
        
        /// <summary>
        ///  This method sends a single record made of the byte array specified in Data.
        /// </summary>
        public void SendBytes(string connectionId, byte[] data) {
            RTKCheck();
            try {
                // Like `Send`, this passes the array without a copy. The engine call is different,
                // though: `U` here, `g` for `Send`.
                obj.U(connectionId, data);
            }
            catch (norviNor.VOw e) {
                throw new IPWorksTcpserverException(e);
            }
        }
        
        /// <summary>
        ///  This method sends a single record made of the byte array specified in Data.
        /// </summary>
        public void SendBytes(string connectionId, byte[] data, int offset, int lenData) {
            RTKCheck();
            try {
                // Only the `lenData` bytes starting at `offset` are sent, taken through `VOf.F`
                // before the same engine call as the two-argument overload.
                obj.U(connectionId, norviNor.VOf.F(data, offset, lenData));
            }
            catch (norviNor.VOw e) {
                throw new IPWorksTcpserverException(e);
            }
        }

        /// <summary>
        ///  This method sends the contents of a file to the specified connection.
        /// </summary>
        public void SendFile(string connectionId, string fileName) {
            RTKCheck();
            try {
                // `fileName` is passed straight to the engine. Opening or reading the file is not
                // done here.
                obj.nn(connectionId, fileName);
            }
            catch (norviNor.VOw e) {
                throw new IPWorksTcpserverException(e);
            }
        }
        
        /// <summary>
        ///  This method sends the byte string specified in the Text parameter followed by the default EOL string to the specified connection.
        /// </summary>
        public void SendLine(string connectionId, string text) {
            RTKCheck();
            try {
                // The text goes to the engine as a string, and any conversion to bytes happens
                // there.
                obj.x(connectionId, text);
            }
            catch (norviNor.VOw e) {
                throw new IPWorksTcpserverException(e);
            }
        }
        
        /// <summary>
        ///  This method sends the byte string specified in Text.
        /// </summary>
        public void SendText(string connectionId, string text) {
            RTKCheck();
            try {
                // Differs from `SendLine` only in the engine call, `nH` instead of `x`.
                obj.nH(connectionId, text);
            }
            catch (norviNor.VOw e) {
                throw new IPWorksTcpserverException(e);
            }
        }
        
        /// <summary>
        ///  This method assigns a data source to be used during uploads.
        /// </summary>
        public void SetUploadStream(string connectionId, System.IO.Stream stream) {
            RTKCheck();
            try {
                // The explicit cast to `Vhl` throws `InvalidCastException` for any other stream
                // type. Because that is not a `VOw`, it escapes unwrapped. A null stream passes
                // the cast unchanged.
                obj.E(connectionId, (norviNor.Vhl)stream);
            }
            catch (norviNor.VOw e) {
                throw new IPWorksTcpserverException(e);
            }
        }
        
        /// <summary>
        ///  This method shuts down all connections.
        /// </summary>
        public void Shutdown() {
            RTKCheck();
            try {
                // Unlike `Disconnect`, this takes no connection id.
                obj.d();
            }
            catch (norviNor.VOw e) {
                throw new IPWorksTcpserverException(e);
            }
        }
        
        /// <summary>
        ///  This method starts listening for incoming connection requests.
        /// </summary>
        public void StartListening() {
            RTKCheck();
            try {
                // The method form of starting to listen. It is the same check-then-forward pattern
                // as the `Listening` setter, but it calls a different engine method.
                obj.i();
            }
            catch (norviNor.VOw e) {
                throw new IPWorksTcpserverException(e);
            }
        }
        
        /// <summary>
        ///  This method starts the SSL negotiation on the specified connection.
        /// </summary>
        public void StartSSL(string connectionId) {
            RTKCheck();
            try {
                // The connection id is boxed to object for this engine call.
                obj.P((object)connectionId);
            }
            catch (norviNor.VOw e) {
                throw new IPWorksTcpserverException(e);
            }
        }
        
        /// <summary>
        ///  This method stops listening for connections.
        /// </summary>
        public void StopListening() {
            RTKCheck();
            try {
                // Takes no connection id, so it is not scoped to a single connection.
                obj.s();
            }
            catch (norviNor.VOw e) {
                throw new IPWorksTcpserverException(e);
            }
        }
        
        //********************************************************************
        // Events
        //********************************************************************
        
        public delegate void OnConnectedHandler(object sender, TcpserverConnectedEventArgs e);
        /// <summary>
        /// Every `Fire` method and `InvokeEvent` passes this component instance as `sender`, so a
        /// handler can cast `sender` back to `Tcpserver`.
        /// </summary>
        public delegate void OnConnectionRequestHandler(object sender, TcpserverConnectionRequestEventArgs e);
        public delegate void OnDataInHandler(object sender, TcpserverDataInEventArgs e);
        public delegate void OnDisconnectedHandler(object sender, TcpserverDisconnectedEventArgs e);
        /// <summary>
        /// Handlers of this type also receive the failures of other handlers through
        /// `ReportEventError`. Those args carry the wrapped exception's code and text but no
        /// connection id.
        /// </summary>
        public delegate void OnErrorHandler(object sender, TcpserverErrorEventArgs e);
        public delegate void OnReadyToSendHandler(object sender, TcpserverReadyToSendEventArgs e);
        public delegate void OnSSLClientAuthenticationHandler(object sender, TcpserverSSLClientAuthenticationEventArgs e);
        /// <summary>
        /// The certificate fields this handler leaves in its args are what
        /// `FireSSLConnectionRequest` writes back to the engine.
        /// </summary>
        public delegate void OnSSLConnectionRequestHandler(object sender, TcpserverSSLConnectionRequestEventArgs e);
        public delegate void OnSSLStatusHandler(object sender, TcpserverSSLStatusEventArgs e);
    }
}
