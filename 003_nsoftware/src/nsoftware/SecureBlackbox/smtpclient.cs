using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using System.IO;
using sbx220w;
namespace nsoftware.SecureBlackbox {
	///<summary>
	///<p>The component implements the <i>Simple Mail Transfer Protocol</i> (<b>SMTP</b>) as described in RFC 5321.</p>
	/// <p>The component can establish secure or cleartext connection, perform protocol exchange, send SMTP commands.</p>
	///<p>This component can also use a proxy to tunnel connections (see <b>Proxy</b>).</p>
	///<p><b>Connection and authentication:</b></p> <p>To connect to a server, first specify all of the following: 
	///<br />(a) initial <b>SocketSettings</b>; 
	///<br />(b) if using the <b>TLS</b> (<b>SSL</b>) protocol, relevant <b>TLSSettings</b>; 
	///<br />and (c) if the server requires authentication, <b>Username</b> and <b>Password</b>.
	///</p><p>Then call the <b>Connect</b> method.</p><p><b>Sending data:</b></p><p>Once 
	///the connection is established, use <b>Message</b> to set up the message to be sent to the server, 
	///and call the <b>SendMessage</b> method to send it.</p><p>If needed, additional actions can be performed 
	///via the <b>DoAction</b> method.</p>
	///<p><b>Events</b></p>
	///<p>The events allow for intervention during different stages of protocol exchange (<b>OnBeforeAuth</b>, <b>OnCommand</b>,
	///<b>OnCommandData</b>, <b>OnCommandReply</b>) as well as during the SSL/TLS handshake (<b>OnTLS*</b>). Events may be used to handle errors (<b>OnError</b>) and track progress of operations (<b>OnProgress</b>).
	///</p>
	/// </summary>

	[LicenseProvider(typeof(SmtpclientExtraValues))]
	[DefaultEvent("OnTLSShutdown")]
	public class Smtpclient : System.ComponentModel.Component, System.IDisposable, QwO, za {

		#region Event Handling

		#region Delegate declarations

		///<summary> Reports a command sent to the server.</summary>
		public delegate void OnCommandHandler(object sender, SmtpclientCommandEventArgs e);

		///<summary> Returns the data that accompanies the command.</summary>
		public delegate void OnCommandDataHandler(object sender, SmtpclientCommandDataEventArgs e);

		///<summary> Reports the receipt of a reply to a command.</summary>
		public delegate void OnCommandReplyHandler(object sender, SmtpclientCommandReplyEventArgs e);

		///<summary> Provides information about errors during SMTP operations.</summary>
		public delegate void OnErrorHandler(object sender, SmtpclientErrorEventArgs e);

		///<summary> Handles remote or external signing initiated by the SignExternal method or other source.</summary>
		public delegate void OnExternalSignHandler(object sender, SmtpclientExternalSignEventArgs e);

		///<summary> This event notifies the application about an underlying control flow event.</summary>
		public delegate void OnNotificationHandler(object sender, SmtpclientNotificationEventArgs e);

		///<summary> Reports the progress of the data transfer operation.</summary>
		public delegate void OnProgressHandler(object sender, SmtpclientProgressEventArgs e);

		///<summary> Fires when a remote TLS party requests a client certificate.</summary>
		public delegate void OnTLSCertNeededHandler(object sender, SmtpclientTLSCertNeededEventArgs e);

		///<summary> This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.</summary>
		public delegate void OnTLSCertValidateHandler(object sender, SmtpclientTLSCertValidateEventArgs e);

		///<summary> Fires when a TLS handshake with Host successfully completes.</summary>
		public delegate void OnTLSEstablishedHandler(object sender, SmtpclientTLSEstablishedEventArgs e);

		///<summary> Fires when a new TLS handshake is initiated, before the handshake commences.</summary>
		public delegate void OnTLSHandshakeHandler(object sender, SmtpclientTLSHandshakeEventArgs e);

		///<summary> Notifies the application about the PSK key exchange.</summary>
		public delegate void OnTLSPSKHandler(object sender, SmtpclientTLSPSKEventArgs e);

		///<summary> Reports the graceful closure of a TLS connection.</summary>
		public delegate void OnTLSShutdownHandler(object sender, SmtpclientTLSShutdownEventArgs e);

		///<summary> Fires before the authentication starts.</summary>
		public delegate void OnBeforeAuthHandler(object sender, SmtpclientBeforeAuthEventArgs e);

		///<summary> Allows to work with underlying SBB component.</summary>
		public delegate void OnSupercoreInterceptHandler(object sender, SmtpclientSupercoreInterceptEventArgs e);


		#endregion

		#region Event declarations

		///<summary>Allows to work with underlying SBB component.</summary>
		[Description("Allows to work with underlying SBB component.")]
		public event OnSupercoreInterceptHandler OnSupercoreIntercept;

		///<summary>Fires before the authentication starts.</summary>
		[Description("Fires before the authentication starts.")]
		public event OnBeforeAuthHandler OnBeforeAuth;

		///<summary>Reports a command sent to the server.</summary>
		[Description("Reports a command sent to the server.")]
		public event OnCommandHandler OnCommand;

		///<summary>Returns the data that accompanies the command.</summary>
		[Description("Returns the data that accompanies the command.")]
		public event OnCommandDataHandler OnCommandData;

		///<summary>Reports the receipt of a reply to a command.</summary>
		[Description("Reports the receipt of a reply to a command.")]
		public event OnCommandReplyHandler OnCommandReply;

		///<summary>Provides information about errors during SMTP operations.</summary>
		[Description("Provides information about errors during SMTP operations.")]
		public event OnErrorHandler OnError;

		///<summary>Handles remote or external signing initiated by the SignExternal method or other source.</summary>
		[Description("Handles remote or external signing initiated by the SignExternal method or other source.")]
		public event OnExternalSignHandler OnExternalSign;

		///<summary>This event notifies the application about an underlying control flow event.</summary>
		[Description("This event notifies the application about an underlying control flow event.")]
		public event OnNotificationHandler OnNotification;

		///<summary>Reports the progress of the data transfer operation.</summary>
		[Description("Reports the progress of the data transfer operation.")]
		public event OnProgressHandler OnProgress;

		///<summary>Fires when a remote TLS party requests a client certificate.</summary>
		[Description("Fires when a remote TLS party requests a client certificate.")]
		public event OnTLSCertNeededHandler OnTLSCertNeeded;

		///<summary>This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.</summary>
		[Description("This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.")]
		public event OnTLSCertValidateHandler OnTLSCertValidate;

		///<summary>Fires when a TLS handshake with Host successfully completes.</summary>
		[Description("Fires when a TLS handshake with Host successfully completes.")]
		public event OnTLSEstablishedHandler OnTLSEstablished;

		///<summary>Fires when a new TLS handshake is initiated, before the handshake commences.</summary>
		[Description("Fires when a new TLS handshake is initiated, before the handshake commences.")]
		public event OnTLSHandshakeHandler OnTLSHandshake;

		///<summary>Notifies the application about the PSK key exchange.</summary>
		[Description("Notifies the application about the PSK key exchange.")]
		public event OnTLSPSKHandler OnTLSPSK;

		///<summary>Reports the graceful closure of a TLS connection.</summary>
		[Description("Reports the graceful closure of a TLS connection.")]
		public event OnTLSShutdownHandler OnTLSShutdown;

		#endregion

		#region Event wrappers

		///<summary>Allows to work with underlying SBB component.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
			// The args object is built only when a handler is attached. With no subscribers
			// nothing is created and no error can be reported.
			if (OnSupercoreIntercept != null) {
				SmtpclientSupercoreInterceptEventArgs e = new SmtpclientSupercoreInterceptEventArgs();
				e.Charset = obj.IP();
				e._opId = opId;
				e._id = id;
				e._obj = sbbObj;
				try {
					// When InvokeThrough holds a control whose InvokeRequired is true, the handler
					// runs on that control's thread. Otherwise it runs on the thread that raised
					// the event.
					if ((invoker != null) && invoker.InvokeRequired) {
						lock (syncObj) {
							// BeginInvoke, then waiting until IsCompleted, then EndInvoke makes
							// the call synchronous for the raising thread. Any value the handler
							// writes into the args is therefore in place once this block exits.
							IAsyncResult ar = invoker.BeginInvoke(OnSupercoreIntercept, new object [] {this, e});
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else OnSupercoreIntercept(this, e);
				} catch (Exception ex) {
					// The handler's exception is wrapped with error code -1, and the handler's own
					// message is appended to the text.
					zi _ex = new zi(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
				// OnError is called directly here, not through FireError. It runs on the current
				// thread even when InvokeThrough is set, and an exception it throws is not caught
				// by this method.
				if (OnError != null) {
						SmtpclientErrorEventArgs errorE = new SmtpclientErrorEventArgs();
						errorE._ErrorCode = _ex.p();
						errorE._Description = _ex.W();
						OnError(this, errorE);
					}
					// The wrapped exception is handed to obj.f whether or not an OnError handler
					// is attached.
					obj.f(_ex);
				}
			}
		}

		///<summary>Fires before the authentication starts.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireBeforeAuth() {
			if (OnBeforeAuth != null) {
				SmtpclientBeforeAuthEventArgs e = new SmtpclientBeforeAuthEventArgs();
				e.Charset = obj.IP();
				try {
					if ((invoker != null) && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnBeforeAuth, new object [] {this, e});
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else OnBeforeAuth(this, e);
				} catch (Exception ex) {
					zi _ex = new zi(ex, -1, "An unhandled error occurred in the BeforeAuth event handler: " + ex.Message);
				if (OnError != null) {
						SmtpclientErrorEventArgs errorE = new SmtpclientErrorEventArgs();
						errorE._ErrorCode = _ex.p();
						errorE._Description = _ex.W();
						OnError(this, errorE);
					}
					obj.f(_ex);
				}
			}
		}

		///<summary>Reports a command sent to the server.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCommand(string cmd) {
			if (OnCommand != null) {
				SmtpclientCommandEventArgs e = new SmtpclientCommandEventArgs();
				e.Charset = obj.IP();
				e._Cmd = cmd;
				try {
					if ((invoker != null) && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnCommand, new object [] {this, e});
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else OnCommand(this, e);
				} catch (Exception ex) {
					zi _ex = new zi(ex, -1, "An unhandled error occurred in the Command event handler: " + ex.Message);
				if (OnError != null) {
						SmtpclientErrorEventArgs errorE = new SmtpclientErrorEventArgs();
						errorE._ErrorCode = _ex.p();
						errorE._Description = _ex.W();
						OnError(this, errorE);
					}
					obj.f(_ex);
				}
			}
		}

		///<summary>Returns the data that accompanies the command.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCommandData(string cmd, string data) {
			if (OnCommandData != null) {
				SmtpclientCommandDataEventArgs e = new SmtpclientCommandDataEventArgs();
				e.Charset = obj.IP();
				e._Cmd = cmd;
				e._Data = data;
				try {
					if ((invoker != null) && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnCommandData, new object [] {this, e});
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else OnCommandData(this, e);
				} catch (Exception ex) {
					zi _ex = new zi(ex, -1, "An unhandled error occurred in the CommandData event handler: " + ex.Message);
				if (OnError != null) {
						SmtpclientErrorEventArgs errorE = new SmtpclientErrorEventArgs();
						errorE._ErrorCode = _ex.p();
						errorE._Description = _ex.W();
						OnError(this, errorE);
					}
					obj.f(_ex);
				}
			}
		}

		///<summary>Reports the receipt of a reply to a command.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireCommandReply(string cmd, string reply) {
			if (OnCommandReply != null) {
				SmtpclientCommandReplyEventArgs e = new SmtpclientCommandReplyEventArgs();
				e.Charset = obj.IP();
				e._Cmd = cmd;
				e._Reply = reply;
				try {
					if ((invoker != null) && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnCommandReply, new object [] {this, e});
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else OnCommandReply(this, e);
				} catch (Exception ex) {
					zi _ex = new zi(ex, -1, "An unhandled error occurred in the CommandReply event handler: " + ex.Message);
				if (OnError != null) {
						SmtpclientErrorEventArgs errorE = new SmtpclientErrorEventArgs();
						errorE._ErrorCode = _ex.p();
						errorE._Description = _ex.W();
						OnError(this, errorE);
					}
					obj.f(_ex);
				}
			}
		}

		///<summary>Provides information about errors during SMTP operations.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				SmtpclientErrorEventArgs e = new SmtpclientErrorEventArgs();
				e.Charset = obj.IP();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if ((invoker != null) && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnError, new object [] {this, e});
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else OnError(this, e);
				} catch (Exception ex) {
					// Unlike the other wrappers, a failure here is not reported back through
					// OnError, because the handler that failed is OnError itself and reporting it
					// there could recurse without end.
					zi _ex = new zi(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.f(_ex);
				}
			}
		}

		///<summary>Handles remote or external signing initiated by the SignExternal method or other source.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData) {
			if (OnExternalSign != null) {
				SmtpclientExternalSignEventArgs e = new SmtpclientExternalSignEventArgs();
				e.Charset = obj.IP();
				e._OperationId = operationId;
				e._HashAlgorithm = hashAlgorithm;
				e._Pars = pars;
				e._Data = data;
				// signedData must hold at least one element. GetValue(0) runs before the try, so a
				// null or empty array throws straight out of this method without being wrapped or
				// reported.
				e._SignedData = (string)signedData.GetValue(0);
				try {
					if ((invoker != null) && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnExternalSign, new object [] {this, e});
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else OnExternalSign(this, e);
				} catch (Exception ex) {
					zi _ex = new zi(ex, -1, "An unhandled error occurred in the ExternalSign event handler: " + ex.Message);
				if (OnError != null) {
						SmtpclientErrorEventArgs errorE = new SmtpclientErrorEventArgs();
						errorE._ErrorCode = _ex.p();
						errorE._Description = _ex.W();
						OnError(this, errorE);
					}
					obj.f(_ex);
				}
				// The one-element array serves as a by-ref argument. The handler's value is copied
				// back even when the handler threw. With no handler attached, the array is left as
				// it was.
				signedData[0] = e._SignedData;
			}
		}

		///<summary>This event notifies the application about an underlying control flow event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireNotification(string eventID, string eventParam) {
			if (OnNotification != null) {
				SmtpclientNotificationEventArgs e = new SmtpclientNotificationEventArgs();
				e.Charset = obj.IP();
				e._EventID = eventID;
				e._EventParam = eventParam;
				try {
					if ((invoker != null) && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnNotification, new object [] {this, e});
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else OnNotification(this, e);
				} catch (Exception ex) {
					zi _ex = new zi(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
				if (OnError != null) {
						SmtpclientErrorEventArgs errorE = new SmtpclientErrorEventArgs();
						errorE._ErrorCode = _ex.p();
						errorE._Description = _ex.W();
						OnError(this, errorE);
					}
					obj.f(_ex);
				}
			}
		}

		///<summary>Reports the progress of the data transfer operation.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireProgress(long total, long current, bool[] cancel) {
			if (OnProgress != null) {
				SmtpclientProgressEventArgs e = new SmtpclientProgressEventArgs();
				e.Charset = obj.IP();
				e._Total = total;
				e._Current = current;
				// cancel must hold at least one element. This read happens outside the try, so a
				// null or empty array is not caught here.
				e._Cancel = (bool)cancel.GetValue(0);
				try {
					if ((invoker != null) && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnProgress, new object [] {this, e});
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else OnProgress(this, e);
				} catch (Exception ex) {
					zi _ex = new zi(ex, -1, "An unhandled error occurred in the Progress event handler: " + ex.Message);
				if (OnError != null) {
						SmtpclientErrorEventArgs errorE = new SmtpclientErrorEventArgs();
						errorE._ErrorCode = _ex.p();
						errorE._Description = _ex.W();
						OnError(this, errorE);
					}
					obj.f(_ex);
				}
				// The handler's Cancel value is returned through cancel[0], including after a
				// handler exception. With no handler attached, the caller's value stays as it was.
				cancel[0] = e._Cancel;
			}
		}

		///<summary>Fires when a remote TLS party requests a client certificate.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertNeeded(string host, string CANames) {
			if (OnTLSCertNeeded != null) {
				SmtpclientTLSCertNeededEventArgs e = new SmtpclientTLSCertNeededEventArgs();
				e.Charset = obj.IP();
				e._Host = host;
				e._CANames = CANames;
				try {
					if ((invoker != null) && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnTLSCertNeeded, new object [] {this, e});
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else OnTLSCertNeeded(this, e);
				} catch (Exception ex) {
					zi _ex = new zi(ex, -1, "An unhandled error occurred in the TLSCertNeeded event handler: " + ex.Message);
				if (OnError != null) {
						SmtpclientErrorEventArgs errorE = new SmtpclientErrorEventArgs();
						errorE._ErrorCode = _ex.p();
						errorE._Description = _ex.W();
						OnError(this, errorE);
					}
					obj.f(_ex);
				}
			}
		}

		///<summary>This event is fired upon receipt of the TLS server's certificate, allowing the user to control its acceptance.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSCertValidate(string serverHost, string serverIP, bool[] accept) {
			if (OnTLSCertValidate != null) {
				SmtpclientTLSCertValidateEventArgs e = new SmtpclientTLSCertValidateEventArgs();
				e.Charset = obj.IP();
				e._ServerHost = serverHost;
				e._ServerIP = serverIP;
				// accept must hold at least one element. The handler sees the caller's current
				// value as its starting Accept.
				e._Accept = (bool)accept.GetValue(0);
				try {
					if ((invoker != null) && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnTLSCertValidate, new object [] {this, e});
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else OnTLSCertValidate(this, e);
				} catch (Exception ex) {
					zi _ex = new zi(ex, -1, "An unhandled error occurred in the TLSCertValidate event handler: " + ex.Message);
				if (OnError != null) {
						SmtpclientErrorEventArgs errorE = new SmtpclientErrorEventArgs();
						errorE._ErrorCode = _ex.p();
						errorE._Description = _ex.W();
						OnError(this, errorE);
					}
					obj.f(_ex);
				}
				// The handler's decision is written back through accept[0], even if the handler
				// threw. With no handler attached, the caller's value is unchanged.
				accept[0] = e._Accept;
			}
		}

		///<summary>Fires when a TLS handshake with Host successfully completes.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSEstablished(string host, string version, string ciphersuite, byte[] connectionId, bool[] abort) {
			if (OnTLSEstablished != null) {
				SmtpclientTLSEstablishedEventArgs e = new SmtpclientTLSEstablishedEventArgs();
				e.Charset = obj.IP();
				e._Host = host;
				e._Version = version;
				e._Ciphersuite = ciphersuite;
				e._ConnectionId = connectionId;
				// abort must hold at least one element. The read is outside the try.
				e._Abort = (bool)abort.GetValue(0);
				try {
					if ((invoker != null) && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnTLSEstablished, new object [] {this, e});
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else OnTLSEstablished(this, e);
				} catch (Exception ex) {
					zi _ex = new zi(ex, -1, "An unhandled error occurred in the TLSEstablished event handler: " + ex.Message);
				if (OnError != null) {
						SmtpclientErrorEventArgs errorE = new SmtpclientErrorEventArgs();
						errorE._ErrorCode = _ex.p();
						errorE._Description = _ex.W();
						OnError(this, errorE);
					}
					obj.f(_ex);
				}
				// The handler's Abort value is copied back through abort[0], including after an
				// exception in the handler.
				abort[0] = e._Abort;
			}
		}

		///<summary>Fires when a new TLS handshake is initiated, before the handshake commences.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSHandshake(string host, bool[] abort) {
			if (OnTLSHandshake != null) {
				SmtpclientTLSHandshakeEventArgs e = new SmtpclientTLSHandshakeEventArgs();
				e.Charset = obj.IP();
				e._Host = host;
				// abort must hold at least one element. The read is outside the try.
				e._Abort = (bool)abort.GetValue(0);
				try {
					if ((invoker != null) && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnTLSHandshake, new object [] {this, e});
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else OnTLSHandshake(this, e);
				} catch (Exception ex) {
					zi _ex = new zi(ex, -1, "An unhandled error occurred in the TLSHandshake event handler: " + ex.Message);
				if (OnError != null) {
						SmtpclientErrorEventArgs errorE = new SmtpclientErrorEventArgs();
						errorE._ErrorCode = _ex.p();
						errorE._Description = _ex.W();
						OnError(this, errorE);
					}
					obj.f(_ex);
				}
				// The handler's Abort value is copied back through abort[0], also after a handler
				// exception. It stays unchanged when no handler is attached.
				abort[0] = e._Abort;
			}
		}

		///<summary>Notifies the application about the PSK key exchange.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSPSK(string host, string hint) {
			if (OnTLSPSK != null) {
				SmtpclientTLSPSKEventArgs e = new SmtpclientTLSPSKEventArgs();
				e.Charset = obj.IP();
				e._Host = host;
				e._Hint = hint;
				try {
					if ((invoker != null) && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnTLSPSK, new object [] {this, e});
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else OnTLSPSK(this, e);
				} catch (Exception ex) {
					zi _ex = new zi(ex, -1, "An unhandled error occurred in the TLSPSK event handler: " + ex.Message);
				if (OnError != null) {
						SmtpclientErrorEventArgs errorE = new SmtpclientErrorEventArgs();
						errorE._ErrorCode = _ex.p();
						errorE._Description = _ex.W();
						OnError(this, errorE);
					}
					obj.f(_ex);
				}
			}
		}

		///<summary>Reports the graceful closure of a TLS connection.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTLSShutdown(string host) {
			if (OnTLSShutdown != null) {
				SmtpclientTLSShutdownEventArgs e = new SmtpclientTLSShutdownEventArgs();
				e.Charset = obj.IP();
				e._Host = host;
				try {
					if ((invoker != null) && invoker.InvokeRequired) {
						lock (syncObj) {
							IAsyncResult ar = invoker.BeginInvoke(OnTLSShutdown, new object [] {this, e});
							while (!ar.IsCompleted) zz.H(syncObj, 10);
							invoker.EndInvoke(ar);
						}
					}
					else OnTLSShutdown(this, e);
				} catch (Exception ex) {
					zi _ex = new zi(ex, -1, "An unhandled error occurred in the TLSShutdown event handler: " + ex.Message);
				if (OnError != null) {
						SmtpclientErrorEventArgs errorE = new SmtpclientErrorEventArgs();
						errorE._ErrorCode = _ex.p();
						errorE._Description = _ex.W();
						OnError(this, errorE);
					}
					obj.f(_ex);
				}
			}
		}


		#endregion

		#endregion

		#region Proxy handling

		/// <summary>
		/// Null, the default, means handlers run on whichever thread raises the event.
		/// </summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		[Browsable(true)]
		public System.Windows.Forms.Control InvokeThrough
		{
			get { return invoker; }
			set { invoker = value; }
		}

		///<summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			// Both accessors go through obj cast to zp.
			get { return ((zp)obj).O(); }
			set { ((zp)obj).a(value); }
		}

		#endregion

		#region About

		///<summary>Information about the component.</summary>
		[ParenthesizePropertyName(true)]
		[DefaultValue("SecureBlackbox 2022 - www.vendor.example")]
		[Description("Information about the component. Click to visit the product web page.")]
		[Editor(typeof(AboutSmtpclientTypeEditor), typeof(UITypeEditor))]
		public string About {
			// The text is constant. The setter discards values, so edits in the property grid have
			// no effect.
			get { return "SecureBlackbox 2022 [Build 8874]"; }
			set { }
		}

		#endregion

		#region Runtime License

		#region License Properties

		///<summary>Runtime license key (derived automatically from the development license).</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		[Category("SMTPClient")]
		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
			get {
				// A non-empty cached key is returned without calling f.S again.
				if ((rtk != null) && (rtk.Length > 0)) return rtk;
				try {
					int _rtl = 0;
					// Failures while fetching the key are swallowed. The getter then returns ""
					// instead of null.
					rtk = f.S(302, typeof(Smtpclient), ref _rtl);
				}catch (Exception) {}
				if (!string.IsNullOrEmpty(rtk)) {
					c.A(rtk);
				}
				return (rtk == null) ? "" : rtk;
			}
			set {
				// "-" is a reset marker that clears the cached key. Null and empty values are
				// ignored, and the current key stays in place.
				if (value == "-"){
					rtk = null;
					c.A("");
				} else if ((value != null) && (value.Length > 0)){
					rtk = value;
					c.A(rtk);
				}
			}
		}
		/// <summary>
		/// This flag records whether f.L has been called. Every public method calls f.L once if the
		/// flag is still false. The constructor sets it up front when Qyy.H() is false or when a
		/// key was passed in.
		/// </summary>
		bool rtk_pass = false;

		#endregion
		/// <summary>
		/// This field is static, so every instance locks and unlocks the license context with the
		/// same key object.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;
		private static object GetHttpContextBase() {
			return null;
		}
		private static object GetHttpContext() {
			try {
				if (httpCtx != null) return httpCtx;
				return GetHttpContextBase();
			} catch {
				return null;
			}
		}

		#endregion

		#region Constructors and destructors

		///<summary></summary>
		public Smtpclient() {
			this.constructorImpl(null, null);
		}

		///<summary></summary>
		public Smtpclient(string rtk) {
			this.constructorImpl(null, rtk);
		}

		///<summary></summary>
		public Smtpclient(System.ComponentModel.IContainer container) {
			this.constructorImpl(container, null);
		}

		///<summary></summary>
		public Smtpclient(System.ComponentModel.IContainer container, string rtk) {
			this.constructorImpl(container, rtk);
		}

		private void constructorImpl(System.ComponentModel.IContainer container, string rtk) {
			
			if (container != null) {
				// Adding the component to the container means the container disposes it along with
				// itself.
				container.Add(this);
			}

			c.L();
			try {
				
			// syncObj must exist before obj is created, because obj receives it. The event
			// wrappers lock on the same object.
			syncObj = new object();
			obj = new QwG(this, syncObj);
			// These initial values match the DefaultValue attributes of Domain, FIPSMode, Password
			// and Username, whose setters call the same obj members.
			obj.x("");
			obj.d(false);
			obj.Y("");
			obj.V("");
			} catch (zi) {
			}

			// When Qyy.H() is false, no runtime key is needed. When a key is passed in, it is
			// cached in rtk and applied through f.L and c.A, so the first method call skips f.L.
			if (!Qyy.H()) {
				rtk_pass = true;
			}
			else if (rtk != null) {
				this.rtk = rtk;
				f.L(302, typeof(Smtpclient), rtk);
				rtk_pass = true;
				c.A(rtk);
			} 
			else if (GetHttpContext() != null && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
				// LicenseManager.CurrentContext is process-wide, so it is swapped only under a
				// lock on the LicenseManager type. It is restored in finally. Any validation
				// exception on this path is discarded, and lob stays null.
				lock (typeof(LicenseManager)) {
					LicenseContext ctx = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new O();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(Smtpclient), this);
					} catch (Exception) {
					} finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = ctx;
					}
				}
			} else {
				// LicenseManager.Validate throws LicenseException when no valid license is found,
				// so construction fails on this path. The returned License is kept in lob and
				// released in MyDispose.
				lob = LicenseManager.Validate(typeof(Smtpclient), this);
			}
		}

		/// <summary>
		/// lob is cleared after disposal, so a repeated call does not dispose it again.
		/// </summary>
		private void MyDispose() {
			if (lob != null)
				{
						lob.Dispose();
						lob = null;
				}
			if (obj != null)
				obj.Dispose();
		}

		/// <summary>
		/// The finally block makes sure base.Dispose runs even if releasing lob or obj throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
			MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}

		#endregion


		QwG obj;
		object syncObj;
		string rtk;
		System.ComponentModel.License lob;
		System.Windows.Forms.Control invoker;

		///<summary>
		///The certificates that must be rejected as trust anchors.
		///</summary>
		[Description("The certificates that must be rejected as trust anchors.")]
		[Category("SMTPClient")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList BlockedCertificates {
			// Each get builds a new wrapper around the list currently held by obj, and a null list
			// gives null. Here zi errors surface as SecureBlackboxException, while the scalar
			// properties and the methods raise SecureBlackboxSmtpclientException.
			get {
				try {
		QnT val = obj.J(); return (val != null) ? new CertificateList(val, false, 0) : null;
				}
				catch(zi _ex) {
					throw new SecureBlackboxException(_ex);
				}
			}
			set {
				try {
					// Assigning null passes null through, not an empty list.
					obj.QG(value != null ? (QnT)value.GetUnderlyingObject() : null);
				}
				catch(zi _ex) {
					throw new SecureBlackboxException(_ex);
				}
			}
		}

		///<summary>
		///The TLS client certificate chain.
		///</summary>
		[Description("The TLS client certificate chain.")]
		[Category("SMTPClient")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList ClientChain {
			get {
				try {
		QnT val = obj.p(); return (val != null) ? new CertificateList(val, false, 0) : null;
				}
				catch(zi _ex) {
					throw new SecureBlackboxException(_ex);
				}
			}
			set {
				try {
					obj.Qf(value != null ? (QnT)value.GetUnderlyingObject() : null);
				}
				catch(zi _ex) {
					throw new SecureBlackboxException(_ex);
				}
			}
		}

		///<summary>
		///Returns the details of the underlying network connection.
		///</summary>
		[Description("Returns the details of the underlying network connection.")]
		[Category("SMTPClient")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public ConnectionInfo ConnectionInfo {
			get {
				try {
		QQr val = obj.Qy(); return (val != null) ? new ConnectionInfo(val) : null;
				}
				catch(zi _ex) {
					throw new SecureBlackboxSmtpclientException(_ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeConnectionInfo() {
			// Returning false keeps the designer from writing this runtime-only value into
			// generated code.
			return false;
		}


		///<summary>
		///Provides access to external signing and DC parameters.
		///</summary>
		[Description("Provides access to external signing and DC parameters.")]
		[Category("SMTPClient")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public ExternalCrypto ExternalCrypto {
			get {
				try {
		QOQ val = obj.QQ(); return (val != null) ? new ExternalCrypto(val) : null;
				}
				catch(zi _ex) {
					throw new SecureBlackboxSmtpclientException(_ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeExternalCrypto() {
			return false;
		}


		///<summary>
		///Additional certificates for chain validation.
		///</summary>
		[Description("Additional certificates for chain validation.")]
		[Category("SMTPClient")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList KnownCertificates {
			get {
				try {
		QnT val = ((QOT)obj).K(); return (val != null) ? new CertificateList(val, false, 0) : null;
				}
				catch(zi _ex) {
					throw new SecureBlackboxException(_ex);
				}
			}
			set {
				try {
					obj.QO(value != null ? (QnT)value.GetUnderlyingObject() : null);
				}
				catch(zi _ex) {
					throw new SecureBlackboxException(_ex);
				}
			}
		}

		///<summary>
		///Additional CRLs for chain validation.
		///</summary>
		[Description("Additional CRLs for chain validation.")]
		[Category("SMTPClient")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CRLList KnownCRLs {
			get {
				try {
		Qnv val = obj.a(); return (val != null) ? new CRLList(val, false, 0) : null;
				}
				catch(zi _ex) {
					throw new SecureBlackboxException(_ex);
				}
			}
			set {
				try {
					obj.Qw(value != null ? (Qnv)value.GetUnderlyingObject() : null);
				}
				catch(zi _ex) {
					throw new SecureBlackboxException(_ex);
				}
			}
		}

		///<summary>
		///Additional OCSP responses for chain validation.
		///</summary>
		[Description("Additional OCSP responses for chain validation.")]
		[Category("SMTPClient")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public OCSPResponseList KnownOCSPs {
			get {
				try {
		QnH val = ((QOT)obj).H(); return (val != null) ? new OCSPResponseList(val, false, 0) : null;
				}
				catch(zi _ex) {
					throw new SecureBlackboxException(_ex);
				}
			}
			set {
				try {
					obj.Qr(value != null ? (QnH)value.GetUnderlyingObject() : null);
				}
				catch(zi _ex) {
					throw new SecureBlackboxException(_ex);
				}
			}
		}

		///<summary>
		///Contains an e-mail message.
		///</summary>
		[Description("Contains an e-mail message.")]
		[Category("SMTPClient")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public MailMessage Message {
			get {
				try {
		QwD val = obj.E(); return (val != null) ? new MailMessage(val) : null;
				}
				catch(zi _ex) {
					throw new SecureBlackboxSmtpclientException(_ex);
				}
			}
			set {
				try {
					obj.a(value != null ? value.Unwrap() : null);
				}
				catch(zi _ex) {
					throw new SecureBlackboxSmtpclientException(_ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeMessage() {
			// Reading Message builds a new wrapper only to test it for null.
			return (Message != null); 
		}


		///<summary>
		///The proxy server settings.
		///</summary>
		[Description("The proxy server settings.")]
		[Category("SMTPClient")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public ProxySettings Proxy {
			get {
				try {
		Dv val = ((QOT)obj).b(); return (val != null) ? new ProxySettings(val) : null;
				}
				catch(zi _ex) {
					throw new SecureBlackboxSmtpclientException(_ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy() {
				// The settings object is exposed read-only, so the designer never writes it
				// through this property.
				return false;
		}

		///<summary>
		///The TLS server's certificate chain.
		///</summary>
		[Description("The TLS server's certificate chain.")]
		[Category("SMTPClient")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public CertificateList ServerChain {
			get {
				try {
		// This list has only a getter. The wrapper gets true as its second argument, unlike the
		// other certificate lists.
		QnT val = ((QOT)obj).E(); return (val != null) ? new CertificateList(val, true, 0) : null;
				}
				catch(zi _ex) {
					throw new SecureBlackboxException(_ex);
				}
			}
		}

		///<summary>
		///Encapsulates information about the server.
		///</summary>
		[Description("Encapsulates information about the server.")]
		[Category("SMTPClient")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		public SMTPServerInfo ServerInfo {
			get {
				try {
		QwQ val = obj.S(); return (val != null) ? new SMTPServerInfo(val) : null;
				}
				catch(zi _ex) {
					throw new SecureBlackboxSmtpclientException(_ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeServerInfo() {
			return false;
		}

		///<summary>
		///Manages network connection settings.
		///</summary>
		[Description("Manages network connection settings.")]
		[Category("SMTPClient")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public SocketSettings SocketSettings {
			get {
				try {
		Db val = obj.i(); return (val != null) ? new SocketSettings(val) : null;
				}
				catch(zi _ex) {
					throw new SecureBlackboxSmtpclientException(_ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSocketSettings() {
				return false;
		}

		///<summary>
		///Manages TLS layer settings.
		///</summary>
		[Description("Manages TLS layer settings.")]
		[Category("SMTPClient")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
		public TLSSettings TLSSettings {
			get {
				try {
		zQ val = obj.x(); return (val != null) ? new TLSSettings(val) : null;
				}
				catch(zi _ex) {
					throw new SecureBlackboxSmtpclientException(_ex);
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeTLSSettings() {
				return false;
		}

		///<summary>
		///A list of trusted certificates for chain validation.
		///</summary>
		[Description("A list of trusted certificates for chain validation.")]
		[Category("SMTPClient")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CertificateList TrustedCertificates {
			get {
				try {
		QnT val = ((QOT)obj).U(); return (val != null) ? new CertificateList(val, false, 0) : null;
				}
				catch(zi _ex) {
					throw new SecureBlackboxException(_ex);
				}
			}
			set {
				try {
					obj.Qn(value != null ? (QnT)value.GetUnderlyingObject() : null);
				}
				catch(zi _ex) {
					throw new SecureBlackboxException(_ex);
				}
			}
		}

		///<summary>
		///The sender host's domain name for HELO/EHLO.
		///</summary>
		[Description("The sender host's domain name for HELO/EHLO.")]
		[Category("SMTPClient")]
		[DefaultValue("")]
		[Browsable(true)]
		public string Domain {
			get {
				try {
					return obj.b();
				}
				catch(zi _ex) {
					throw new SecureBlackboxSmtpclientException(_ex);
				}
			}
			set {
				try {
					obj.x(value);
				}
				catch(zi _ex) {
					throw new SecureBlackboxSmtpclientException(_ex);
				}
			}
		}

		///<summary>
		///Reserved.
		///</summary>
		[Description("Reserved.")]
		[Category("SMTPClient")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool FIPSMode {
			get {
				try {
					return obj.d();
				}
				catch(zi _ex) {
					throw new SecureBlackboxSmtpclientException(_ex);
				}
			}
			set {
				try {
					obj.d(value);
				}
				catch(zi _ex) {
					throw new SecureBlackboxSmtpclientException(_ex);
				}
			}
		}

		///<summary>
		///The authentication password.
		///</summary>
		[Description("The authentication password.")]
		[Category("SMTPClient")]
		[DefaultValue("")]
		[Browsable(true)]
		public string Password {
			get {
				try {
					return obj.n();
				}
				catch(zi _ex) {
					throw new SecureBlackboxSmtpclientException(_ex);
				}
			}
			set {
				try {
					obj.Y(value);
				}
				catch(zi _ex) {
					throw new SecureBlackboxSmtpclientException(_ex);
				}
			}
		}

		///<summary>
		///The authentication username.
		///</summary>
		[Description("The authentication username.")]
		[Category("SMTPClient")]
		[DefaultValue("")]
		[Browsable(true)]
		public string Username {
			get {
				try {
					return obj.R();
				}
				catch(zi _ex) {
					throw new SecureBlackboxSmtpclientException(_ex);
				}
			}
			set {
				try {
					obj.V(value);
				}
				catch(zi _ex) {
					throw new SecureBlackboxSmtpclientException(_ex);
				}
			}
		}


		public string Config(string configurationString){
			// Config calls f.L first, like every public method, even for the "NodeID" shortcut.
			if (rtk_pass == false) {
				f.L(302, typeof(Smtpclient), rtk);
				rtk_pass = true;
			}
			// "NodeID" must match exactly, including case. It is answered by sbx220w.r.A() without
			// reaching obj.
			if (configurationString == "NodeID") { return sbx220w.r.A(); }
			try {
				return ((zp)obj).S(configurationString);
			}
			catch(zi _ex) {
				throw new SecureBlackboxSmtpclientException(_ex);
			}
		}

		///<summary>connects to the SMTP server</summary> 
		///<param name="address">SMTP server name or IP address.</param>
		///<param name="port">Port.</param>
		public void Connect(string address, int port) {
			if (rtk_pass == false) {
				f.L(302, typeof(Smtpclient), rtk);
				rtk_pass = true;
			}
			try {
				// As the class notes say, SocketSettings, TLSSettings, Username and Password
				// should be set before this call.
				obj.i(address, port);
			}  catch(zi _ex) {
				throw new SecureBlackboxSmtpclientException(_ex);
			}
		}


		///<summary>Disconnects from the server</summary> 
		public void Disconnect() {
			if (rtk_pass == false) {
				f.L(302, typeof(Smtpclient), rtk);
				rtk_pass = true;
			}
			try {
				obj.U();
			}  catch(zi _ex) {
				throw new SecureBlackboxSmtpclientException(_ex);
			}
		}


		///<summary>Performs the specified action.</summary> 
		///<param name="actionID">The requested action.</param>
		///<param name="actionParams">Parameters for the requested action.</param>
		public string DoAction(string actionID, string actionParams) {
			if (rtk_pass == false) {
				f.L(302, typeof(Smtpclient), rtk);
				rtk_pass = true;
			}
			try {
				// The action's result string is returned unchanged. zi errors become
				// SecureBlackboxSmtpclientException.
				return obj.kA(actionID, actionParams);
			}  catch(zi _ex) {
				throw new SecureBlackboxSmtpclientException(_ex);
			}
		}


		///<summary>Works with the SMTP server</summary> 
		///<param name="bytes">Byte array containing data to be sent to server.</param>
		public void SendBytes(byte[] bytes) {
			if (rtk_pass == false) {
				f.L(302, typeof(Smtpclient), rtk);
				rtk_pass = true;
			}
			try {
				obj.n(bytes);
			}  catch(zi _ex) {
				throw new SecureBlackboxSmtpclientException(_ex);
			}
		}


		///<summary>Works with the SMTP server</summary> 
		///<param name="filename">Path to the file containing data to be sent to server.</param>
		public void SendFile(string filename) {
			if (rtk_pass == false) {
				f.L(302, typeof(Smtpclient), rtk);
				rtk_pass = true;
			}
			try {
				obj.t(filename);
			}  catch(zi _ex) {
				throw new SecureBlackboxSmtpclientException(_ex);
			}
		}


		///<summary>Sends the message, as defined by the <b>Message</b> property, to the server</summary> 
		public void SendMessage() {
			if (rtk_pass == false) {
				f.L(302, typeof(Smtpclient), rtk);
				rtk_pass = true;
			}
			try {
				// The message sent is the one currently held by the Message property.
				obj.K();
			}  catch(zi _ex) {
				throw new SecureBlackboxSmtpclientException(_ex);
			}
		}


		///<summary>Works with the SMTP server</summary> 
		///<param name="stream">Stream object containing data to be sent to server.</param>
		public void SendStream(Stream stream) {
			if (rtk_pass == false) {
				f.L(302, typeof(Smtpclient), rtk);
				rtk_pass = true;
			}
			try {
				// The stream is passed to obj as given.
				obj.d(stream);
			}  catch(zi _ex) {
				throw new SecureBlackboxSmtpclientException(_ex);
			}
		}


	}	
}
