namespace nsoftware.async.RalsaZa;

using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using System.Diagnostics;
using System.IO;
using System.Security;

using NamedPipes;

/// <summary>The PipeClient component implements the client side of the Windows named pipes protocol.</summary>
/// <remarks>
/// <para>PipeClient is a fast, simple and powerful component that handles all aspects of receiving and delivering data bytes or lines via named pipe on Windows. In addition interrupt handling and error reporting make this a versatile component. Using this component is extremely straightforward: just specify the name of the pipe to connect to and call the Connect method.</para>
/// </remarks>
[DefaultEvent("OnReadyToSend")]
[LicenseProviderAttribute(typeof(PipeClientExtraValues))]
public class PipeClient : Component, NamedPipes.IErrorEvents {
		#region Public Methods

		/// <summary>Sets a configuration or invokes a method.</summary>
		/// <param name='configurationString'>The configuration or method call.  Please see the documentation for a list.</param>
		public Task<string> Config(string configurationString) {
			return Config(configurationString, CancellationToken.None);
		}

		/// <summary>Sets a configuration or invokes a method.</summary>
		/// <param name='configurationString'>The configuration or method call.  Please see the documentation for a list.</param>
		/// <param name='cancellationToken'>A cancellation token to monitor for cancellation requests.</param>
		public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
			// Every public method starts with the same guard. A disposed component, or one whose
			// inner client was never created, fails fast with ObjectDisposedException before any
			// waiting begins.
			if(disposed) throw new System.ObjectDisposedException("PipeClient");
			// The inner client is read once into a local so the rest of the call works on one
			// instance, even if Dispose runs in the meantime.
			var localObj = this.obj;
			if(localObj == null) {
				throw new System.ObjectDisposedException("PipeClient");
			}
			// Taking the async lock and releasing it right away makes this call wait until any
			// call that holds the lock has finished. The call itself then runs without holding the
			// lock.
			var entered = await objLock.EnterAsync(cancellationToken);
			if(entered)
				objLock.Release();

			// These fixed queries are answered before the runtime license check, so they work even
			// when no valid runtime key is set.
			if(configurationString=="NodeID") {
				return NamedPipes.NodeIdentity.GetNodeId();
			}
 
			if(configurationString=="BuildInfo") {
				return "24.0.9716";
			}
 
			if(configurationString=="MajorVersion") {
				return "24";
			}
 
			if(configurationString=="LicenseInfo") {
				// The runtime key is passed along so the license report describes the key this
				// instance uses.
				return NamedPipes.LicenseHelper.GetLicenseInfo(11, typeof(PipeClient), rtk, "");
			}
 
			// Only an assignment such as "UseFIPSCompliantAPI=true" needs the FIPS license check.
			// A plain query without '=' at position 1 or later skips it, and so does a null
			// string.
			if((configurationString != null) && ((configurationString.Trim().StartsWith("UseFIPSCompliantAPI", StringComparison.OrdinalIgnoreCase) && configurationString.IndexOf('=') > 0))) {
				NamedPipes.LicenseHelper.CheckFipsLicense(this.rtk);
			}
			// Every configuration string that is not a fixed query needs a valid runtime license
			// before it reaches the inner client.
			this.RTKCheck();
			try {
			// The caller's token is installed only when the lock was entered. A call that did not
			// enter leaves the current token of the inner client in place.
			if(entered)
				localObj.SetCancellationToken(cancellationToken);
			return await localObj.ConfigAsync( configurationString);
			} catch(NamedPipes.MailException se) {
				// A cancellation anywhere in the exception chain is rethrown as it is, so callers
				// see TaskCanceledException instead of a wrapped component error.
				CheckCancelException(se);
				throw new RalsaZaException(se, "PipeClient");
			} finally {
				// The token is reset to None so that a later call with no token is not cancelled
				// by this caller's token. It is skipped after disposal, because the inner client
				// may already be gone.
				if(entered && !disposed)
					localObj.SetCancellationToken(CancellationToken.None);
				objLock.TryRelease(entered);
			}
		}

		/// <summary>Opens a connection to the specified named pipe.</summary>
		public Task Connect() {
			return Connect(CancellationToken.None);
		}

		/// <summary>Opens a connection to the specified named pipe.</summary>
		/// <param name='cancellationToken'>A cancellation token to monitor for cancellation requests.</param>
		public async Task Connect(CancellationToken cancellationToken) {
			if(disposed) throw new System.ObjectDisposedException("PipeClient");
			var localObj = this.obj;
			if(localObj == null) {
				throw new System.ObjectDisposedException("PipeClient");
			}
			var entered = await objLock.EnterAsync(cancellationToken);
			if(entered)
				objLock.Release();

			this.RTKCheck();
			try {
			if(entered)
				localObj.SetCancellationToken(cancellationToken);
			await localObj.ConnectAsync();
			} catch(NamedPipes.MailException se) {
				CheckCancelException(se);
				throw new RalsaZaException(se, "PipeClient");
			} finally {
				if(entered && !disposed)
					localObj.SetCancellationToken(CancellationToken.None);
				objLock.TryRelease(entered);
			}
		}

		/// <summary>Closes the connection to the named pipe.</summary>
		public Task Disconnect() {
			return Disconnect(CancellationToken.None);
		}

		/// <summary>Closes the connection to the named pipe.</summary>
		/// <param name='cancellationToken'>A cancellation token to monitor for cancellation requests.</param>
		public async Task Disconnect(CancellationToken cancellationToken) {
			if(disposed) throw new System.ObjectDisposedException("PipeClient");
			var localObj = this.obj;
			if(localObj == null) {
				throw new System.ObjectDisposedException("PipeClient");
			}
			var entered = await objLock.EnterAsync(cancellationToken);
			if(entered)
				objLock.Release();

			this.RTKCheck();
			try {
			if(entered)
				localObj.SetCancellationToken(cancellationToken);
			// Disconnect maps to the inner client's disconnecting step. Interrupt below calls its
			// DisconnectAsync instead.
			await localObj.OnDisconnectingAsync();
			} catch(NamedPipes.MailException se) {
				CheckCancelException(se);
				throw new RalsaZaException(se, "PipeClient");
			} finally {
				if(entered && !disposed)
					localObj.SetCancellationToken(CancellationToken.None);
				objLock.TryRelease(entered);
			}
		}

		/// <summary>Processes events from the internal event queue.</summary>
		public Task DoEvents() {
			return DoEvents(CancellationToken.None);
		}

		/// <summary>Processes events from the internal event queue.</summary>
		/// <param name='cancellationToken'>A cancellation token to monitor for cancellation requests.</param>
		public async Task DoEvents(CancellationToken cancellationToken) {
			if(disposed) throw new System.ObjectDisposedException("PipeClient");
			var localObj = this.obj;
			if(localObj == null) {
				throw new System.ObjectDisposedException("PipeClient");
			}
			var entered = await objLock.EnterAsync(cancellationToken);
			if(entered)
				objLock.Release();

			this.RTKCheck();
			try {
			if(entered)
				localObj.SetCancellationToken(cancellationToken);
			await localObj.DoEventsAsync();
			} catch(NamedPipes.MailException se) {
				CheckCancelException(se);
				throw new RalsaZaException(se, "PipeClient");
			} finally {
				if(entered && !disposed)
					localObj.SetCancellationToken(CancellationToken.None);
				objLock.TryRelease(entered);
			}
		}

		/// <summary>Waits until a complete record is received, or until timeout.</summary>
		public Task<string> GetLine() {
			return GetLine(CancellationToken.None);
		}

		/// <summary>Waits until a complete record is received, or until timeout.</summary>
		/// <param name='cancellationToken'>A cancellation token to monitor for cancellation requests.</param>
		public async Task<string> GetLine(CancellationToken cancellationToken) {
			if(disposed) throw new System.ObjectDisposedException("PipeClient");
			var localObj = this.obj;
			if(localObj == null) {
				throw new System.ObjectDisposedException("PipeClient");
			}
			var entered = await objLock.EnterAsync(cancellationToken);
			if(entered)
				objLock.Release();

			this.RTKCheck();
			try {
			if(entered)
				localObj.SetCancellationToken(cancellationToken);
			// The result is the next complete record, split by EOL or RecordLength.
			return await localObj.ReadResponseAsync();
			} catch(NamedPipes.MailException se) {
				CheckCancelException(se);
				throw new RalsaZaException(se, "PipeClient");
			} finally {
				if(entered && !disposed)
					localObj.SetCancellationToken(CancellationToken.None);
				objLock.TryRelease(entered);
			}
		}

		/// <summary>Interrupt the current method call.</summary>
		public Task Interrupt() {
			return Interrupt(CancellationToken.None);
		}

		/// <summary>Interrupt the current method call.</summary>
		/// <param name='cancellationToken'>A cancellation token to monitor for cancellation requests.</param>
		public async Task Interrupt(CancellationToken cancellationToken) {
			if(disposed) throw new System.ObjectDisposedException("PipeClient");
			var localObj = this.obj;
			if(localObj == null) {
				throw new System.ObjectDisposedException("PipeClient");
			}
			var entered = await objLock.EnterAsync(cancellationToken);
			if(entered)
				objLock.Release();

			this.RTKCheck();
			try {
			if(entered)
				localObj.SetCancellationToken(cancellationToken);
			// Interrupt ends the pending operation by dropping the connection on the inner client.
			await localObj.DisconnectAsync();
			} catch(NamedPipes.MailException se) {
				CheckCancelException(se);
				throw new RalsaZaException(se, "PipeClient");
			} finally {
				if(entered && !disposed)
					localObj.SetCancellationToken(CancellationToken.None);
				objLock.TryRelease(entered);
			}
		}

		/// <summary>Process pending incoming data.</summary>
		public Task ProcessData() {
			return ProcessData(CancellationToken.None);
		}

		/// <summary>Process pending incoming data.</summary>
		/// <param name='cancellationToken'>A cancellation token to monitor for cancellation requests.</param>
		public async Task ProcessData(CancellationToken cancellationToken) {
			if(disposed) throw new System.ObjectDisposedException("PipeClient");
			var localObj = this.obj;
			if(localObj == null) {
				throw new System.ObjectDisposedException("PipeClient");
			}
			var entered = await objLock.EnterAsync(cancellationToken);
			if(entered)
				objLock.Release();

			this.RTKCheck();
			try {
			if(entered)
				localObj.SetCancellationToken(cancellationToken);
			// ProcessData re-enables reception of data that is waiting, which is why it maps to
			// EnableAsync.
			await localObj.EnableAsync();
			} catch(NamedPipes.MailException se) {
				CheckCancelException(se);
				throw new RalsaZaException(se, "PipeClient");
			} finally {
				if(entered && !disposed)
					localObj.SetCancellationToken(CancellationToken.None);
				objLock.TryRelease(entered);
			}
		}

		/// <summary>Sends text (buffer) over the current EPipeClient connection.</summary>
		/// <param name='text'>The buffer to send.</param>
		public Task Send(byte[] text) {
			return Send(text, CancellationToken.None);
		}

		/// <summary>Sends text (buffer) over the current EPipeClient connection.</summary>
		/// <param name='text'>The buffer to send.</param>
		/// <param name='cancellationToken'>A cancellation token to monitor for cancellation requests.</param>
		public async Task Send(byte[] text, CancellationToken cancellationToken) {
			if(disposed) throw new System.ObjectDisposedException("PipeClient");
			var localObj = this.obj;
			if(localObj == null) {
				throw new System.ObjectDisposedException("PipeClient");
			}
			var entered = await objLock.EnterAsync(cancellationToken);
			if(entered)
				objLock.Release();

			this.RTKCheck();
			try {
			if(entered)
				localObj.SetCancellationToken(cancellationToken);
			await localObj.SendAllAsync(text);
			} catch(NamedPipes.MailException se) {
				CheckCancelException(se);
				throw new RalsaZaException(se, "PipeClient");
			} finally {
				if(entered && !disposed)
					localObj.SetCancellationToken(CancellationToken.None);
				objLock.TryRelease(entered);
			}
		}

		/// <summary>Sends a byte array over the current pipe.</summary>
		/// <param name='data'>An array of bytes representing the data to send.</param>
		public Task SendBytes(byte[] data) {
			return SendBytes(data, CancellationToken.None);
		}

		/// <summary>Sends a byte array over the current pipe.</summary>
		/// <param name='data'>An array of bytes representing the data to send.</param>
		/// <param name='cancellationToken'>A cancellation token to monitor for cancellation requests.</param>
		public async Task SendBytes(byte[] data, CancellationToken cancellationToken) {
			if(disposed) throw new System.ObjectDisposedException("PipeClient");
			var localObj = this.obj;
			if(localObj == null) {
				throw new System.ObjectDisposedException("PipeClient");
			}
			var entered = await objLock.EnterAsync(cancellationToken);
			if(entered)
				objLock.Release();

			this.RTKCheck();
			try {
			if(entered)
				localObj.SetCancellationToken(cancellationToken);
			await localObj.SendBytesAsync(data);
			} catch(NamedPipes.MailException se) {
				CheckCancelException(se);
				throw new RalsaZaException(se, "PipeClient");
			} finally {
				if(entered && !disposed)
					localObj.SetCancellationToken(CancellationToken.None);
				objLock.TryRelease(entered);
			}
		}

		/// <summary>Sends a byte buffer over the current pipe.</summary>
		/// <param name='data'>The buffer from which the data to send is copied.</param>
		/// <param name='offset'>The position in Data from which lenData bytes are to be written.</param>
		/// <param name='lenData'>The number of bytes to send from Data.</param>
		public async Task SendBytes(byte[] data, int offset, int lenData) {
			// This overload takes no token, so the disposed exception carries the name given here
			// and the call cannot be cancelled.
			if(disposed) throw new System.ObjectDisposedException("EPipeClient");
			var localObj = this.obj;
			if(localObj == null) {
				throw new System.ObjectDisposedException("EPipeClient");
			}
			// A fixed None token keeps the lock and token handling the same as in the overloads
			// that accept a token.
			CancellationToken cancellationToken = CancellationToken.None;
			var entered = await objLock.EnterAsync(cancellationToken);
			if(entered)
				objLock.Release();

			this.RTKCheck();
			try {
			if(entered)
				localObj.SetCancellationToken(cancellationToken);
			// The offset and lenData arguments go unchanged to the inner client, which is where
			// the range is checked.
			await localObj.SendBytesAsync( data, offset, lenData);
			} catch(NamedPipes.MailException se) {
				CheckCancelException(se);
				throw new RalsaZaException(se, "PipeClient");
			} finally {
				if(entered && !disposed)
					localObj.SetCancellationToken(CancellationToken.None);
				objLock.TryRelease(entered);
			}
		}

		/// <summary>Sends a file over the current pipe.</summary>
		/// <param name='fileName'>The full path of the file to send.</param>
		public Task SendFile(string fileName) {
			return SendFile(fileName, CancellationToken.None);
		}

		/// <summary>Sends a file over the current pipe.</summary>
		/// <param name='fileName'>The full path of the file to send.</param>
		/// <param name='cancellationToken'>A cancellation token to monitor for cancellation requests.</param>
		public async Task SendFile(string fileName, CancellationToken cancellationToken) {
			if(disposed) throw new System.ObjectDisposedException("PipeClient");
			var localObj = this.obj;
			if(localObj == null) {
				throw new System.ObjectDisposedException("PipeClient");
			}
			var entered = await objLock.EnterAsync(cancellationToken);
			if(entered)
				objLock.Release();

			this.RTKCheck();
			try {
			if(entered)
				localObj.SetCancellationToken(cancellationToken);
			await localObj.SendFileAsync(fileName);
			} catch(NamedPipes.MailException se) {
				CheckCancelException(se);
				throw new RalsaZaException(se, "PipeClient");
			} finally {
				if(entered && !disposed)
					localObj.SetCancellationToken(CancellationToken.None);
				objLock.TryRelease(entered);
			}
		}

		/// <summary>Sends a line of text over the current pipe.</summary>
		/// <param name='text'>The string of text to send.</param>
		public Task SendLine(string text) {
			return SendLine(text, CancellationToken.None);
		}

		/// <summary>Sends a line of text over the current pipe.</summary>
		/// <param name='text'>The string of text to send.</param>
		/// <param name='cancellationToken'>A cancellation token to monitor for cancellation requests.</param>
		public async Task SendLine(string text, CancellationToken cancellationToken) {
			if(disposed) throw new System.ObjectDisposedException("PipeClient");
			var localObj = this.obj;
			if(localObj == null) {
				throw new System.ObjectDisposedException("PipeClient");
			}
			var entered = await objLock.EnterAsync(cancellationToken);
			if(entered)
				objLock.Release();

			this.RTKCheck();
			try {
			if(entered)
				localObj.SetCancellationToken(cancellationToken);
			await localObj.SendLineAsync( text);
			} catch(NamedPipes.MailException se) {
				CheckCancelException(se);
				throw new RalsaZaException(se, "PipeClient");
			} finally {
				if(entered && !disposed)
					localObj.SetCancellationToken(CancellationToken.None);
				objLock.TryRelease(entered);
			}
		}

		/// <summary>Sends a Unicode string over the current pipe.</summary>
		/// <param name='text'>The Unicode string to send.</param>
		public Task SendText(string text) {
			return SendText(text, CancellationToken.None);
		}

		/// <summary>Sends a Unicode string over the current pipe.</summary>
		/// <param name='text'>The Unicode string to send.</param>
		/// <param name='cancellationToken'>A cancellation token to monitor for cancellation requests.</param>
		public async Task SendText(string text, CancellationToken cancellationToken) {
			if(disposed) throw new System.ObjectDisposedException("PipeClient");
			var localObj = this.obj;
			if(localObj == null) {
				throw new System.ObjectDisposedException("PipeClient");
			}
			var entered = await objLock.EnterAsync(cancellationToken);
			if(entered)
				objLock.Release();

			this.RTKCheck();
			try {
			if(entered)
				localObj.SetCancellationToken(cancellationToken);
			await localObj.SendTextAsync( text);
			} catch(NamedPipes.MailException se) {
				CheckCancelException(se);
				throw new RalsaZaException(se, "PipeClient");
			} finally {
				if(entered && !disposed)
					localObj.SetCancellationToken(CancellationToken.None);
				objLock.TryRelease(entered);
			}
		}

		/// <summary>Associates a stream instance that receives the data coming in on the current pipe connection.</summary>
		/// <param name='receiveStream'>The stream instance to associate for receiving data from the current pipe.</param>
		public Task SetReceiveStream(System.IO.Stream receiveStream) {
			return SetReceiveStream(receiveStream, CancellationToken.None);
		}

		/// <summary>Associates a stream instance that receives the data coming in on the current pipe connection.</summary>
		/// <param name='receiveStream'>The stream instance to associate for receiving data from the current pipe.</param>
		/// <param name='cancellationToken'>A cancellation token to monitor for cancellation requests.</param>
		public async Task SetReceiveStream(System.IO.Stream receiveStream, CancellationToken cancellationToken) {
			if(disposed) throw new System.ObjectDisposedException("PipeClient");
			var localObj = this.obj;
			if(localObj == null) {
				throw new System.ObjectDisposedException("PipeClient");
			}
			var entered = await objLock.EnterAsync(cancellationToken);
			if(entered)
				objLock.Release();

			this.RTKCheck();
			try {
			if(entered)
				localObj.SetCancellationToken(cancellationToken);
			// The stream is wrapped as a packet source, and incoming data is written into it.
			await localObj.SetReceiveStreamAsync(Configuration.Packet.FromStream(receiveStream));
			} catch(NamedPipes.MailException se) {
				CheckCancelException(se);
				throw new RalsaZaException(se, "PipeClient");
			} finally {
				if(entered && !disposed)
					localObj.SetCancellationToken(CancellationToken.None);
				objLock.TryRelease(entered);
			}
		}

		/// <summary>Associates a stream instance as the source of data to send on the current pipe connection.</summary>
		/// <param name='sendStream'>The stream instance to associate for sending on the current pipe.</param>
		public Task SetSendStream(System.IO.Stream sendStream) {
			return SetSendStream(sendStream, CancellationToken.None);
		}

		/// <summary>Associates a stream instance as the source of data to send on the current pipe connection.</summary>
		/// <param name='sendStream'>The stream instance to associate for sending on the current pipe.</param>
		/// <param name='cancellationToken'>A cancellation token to monitor for cancellation requests.</param>
		public async Task SetSendStream(System.IO.Stream sendStream, CancellationToken cancellationToken) {
			if(disposed) throw new System.ObjectDisposedException("PipeClient");
			var localObj = this.obj;
			if(localObj == null) {
				throw new System.ObjectDisposedException("PipeClient");
			}
			var entered = await objLock.EnterAsync(cancellationToken);
			if(entered)
				objLock.Release();

			this.RTKCheck();
			try {
			if(entered)
				localObj.SetCancellationToken(cancellationToken);
			// The stream is wrapped as a packet source, and outgoing data is read from it.
			await localObj.SetSendStreamAsync(Configuration.Packet.FromStream(sendStream));
			} catch(NamedPipes.MailException se) {
				CheckCancelException(se);
				throw new RalsaZaException(se, "PipeClient");
			} finally {
				if(entered && !disposed)
					localObj.SetCancellationToken(CancellationToken.None);
				objLock.TryRelease(entered);
			}
		}

		#endregion
		#region Private Methods

		private static readonly object licenseManagerLock = new object();

		private static object httpCtx = null;
		/// <summary>
		/// Any failure while looking up an HTTP context counts as "no context", so licensing falls
		/// through to the default path.
		/// </summary>
		private static object GetHttpContext()
		{
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		private static object GetHttpContextBase()
		{
			return null;
		}

		/// <summary>
		/// The chain is walked through InnerException so that a cancellation nested at any depth is
		/// found.
		/// </summary>
		private void CheckCancelException(Exception e)
			{
				while (e != null) {
					// The original exception object is rethrown, so its type is kept for callers
					// who filter on cancellation.
					if (e is TaskCanceledException)
						throw e;
					e = e.InnerException;
				}
			}

		#endregion
		#region Constructors and Destructors

		/// <summary>PipeClient component constructor.</summary>
		public PipeClient() : this((System.ComponentModel.IContainer)null, (string)null) {
		}

		public PipeClient(string rtk) : this((System.ComponentModel.IContainer)null, rtk) {
		}

		/// <summary>PipeClient component constructor.</summary>
		public PipeClient(System.ComponentModel.IContainer container) : this(container, (string)null) {
		}


		private readonly NamedPipes.AsyncLock objLock = new NamedPipes.AsyncLock();

		/// <summary>
		/// Order matters here. The inner client is built and given its defaults before licensing
		/// runs, so license failures still leave a usable object for Dispose.
		/// </summary>
		public PipeClient(System.ComponentModel.IContainer container, string rtk) {
			if(container != null)
				container.Add(this);

			// Setup errors from the inner client are swallowed. If construction itself throws, obj
			// stays null and every later method call reports ObjectDisposedException.
			try {
				syncObj = new object();

				obj = new NamedPipes.NamedPipeClient(this, syncObj);
				obj.SetProductName("RalsaZa");
				obj.SetBuildNumber("9716");
				// An empty terminator is the default, so incoming data is not split on any EOL
				// sequence until one is set.
				obj.SetTerminator(new byte[0]);
 
				obj.SetPipeName("");
 
				// The default timeout is 60, which matches the DefaultValue on the Timeout
				// property.
				obj.SetTimeout(60);
			}
			catch(NamedPipes.MailException) {
			}

			// When FIPS mode is active, the runtime license check is marked as passed and no key
			// is validated.
			if(NamedPipes.FipsState.IsActive()) {
				rtk_pass = true;
			}
			else {
				// An explicit key is stored and validated at once, so a bad key fails in the
				// constructor and not on first use.
				if(rtk != null) {
					this.rtk = rtk;
					this.RTKCheck();
				}
				else if(GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
					// The LicenseManager type is locked while its global context is swapped, so
					// other threads do not validate against the temporary context.
					lock(typeof(System.ComponentModel.LicenseManager)) {
						System.ComponentModel.LicenseContext savedContext = System.ComponentModel.LicenseManager.CurrentContext;
						try {
							// Validation runs under a runtime license context. Any error is
							// swallowed on this path.
							System.ComponentModel.LicenseManager.CurrentContext = new NamedPipes.RuntimeLicenseContext();
							System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
							System.ComponentModel.LicenseManager.Validate(typeof(PipeClient), this);
						}
						catch(Exception) {
						}
						finally {
							// The context lock is released and the saved context restored in
							// finally, so a failed validation does not leave global state changed.
							System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
							System.ComponentModel.LicenseManager.CurrentContext = savedContext;
						}
					}
				}
				else {
					// On the default path, a validation failure propagates out of the constructor.
					// The returned license is kept so Dispose can release it.
					lob = System.ComponentModel.LicenseManager.Validate(typeof(PipeClient), this);
				}
			}
		}

		/// <summary>Used internally by the control.</summary>
		[DefaultValue("RalsaZa 2024 - www.vendor.example")]
		[DescriptionAttribute("Information about the component. Click to visit the product web page."), ParenthesizePropertyName(true)]
		[Editor("nsoftware.async.RalsaZa.AboutPipeClientTypeEditor, nsoftware.RalsaZa.Design, Version=24.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About { get { return "RalsaZa 2024 [Build 9716]"; } set { } }

		private string rtk;
		[DefaultValue("")]
		[CategoryAttribute("PipeClient")]
		[DescriptionAttribute("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		public string RuntimeLicense { get {
										// A key that is already set is returned as it is. Only a
										// null or empty key triggers the lookup below.
										if((this.rtk != null) && (this.rtk.Length > 0))
											return this.rtk;
										try {
											int i = 0;
											// The looked-up key is cached in rtk. A lookup failure
											// is ignored, and the getter then returns an empty
											// string.
											this.rtk = NamedPipes.LicenseHelper.GetRuntimeKey( 11, typeof(PipeClient), ref i);
										}
										catch(Exception) {	}
										return this.rtk ?? ""; }
							
							set {
								// Null or empty assignments are ignored and keep the current key.
								if(value != null && value.Length > 0)
									this.rtk = value; 
								// Assigning "-" clears the key. The next read of the getter then
								// looks the key up again.
								if (value == "-")
									this.rtk = null;  } }


		private bool rtk_pass;
		/// <summary>
		/// Validation runs at most once per instance. rtk_pass is set only after ValidateRuntimeKey
		/// returns, so a failed check is repeated on the next call.
		/// </summary>
		private void RTKCheck() {
			if(rtk_pass)
				return;

			NamedPipes.LicenseHelper.ValidateRuntimeKey( 11, typeof(PipeClient), this.rtk );
			rtk_pass = true; 
		}

		System.ComponentModel.License lob;

		/// <summary>
		/// This runs on every Dispose call, even a repeated one. The license is nulled after
		/// release so it is not disposed twice.
		/// </summary>
		private void MyDispose() {
			if(lob != null) {
				lob.Dispose();
				lob = null;
			}
			if(obj != null)
				obj.Dispose();
		}

		bool disposed;
		/// <summary>Cleans up the object.</summary>
		protected override void Dispose(bool disposing) {
			// The finally block makes sure base.Dispose always runs, even when releasing the inner
			// client throws.
			try {
				MyDispose();

				if(disposed)
					return;
				// disposed is set only after resources are released. Public methods check it first
				// and throw ObjectDisposedException.
				disposed = true;
			} finally {
				base.Dispose(disposing);
			}
		}

		#endregion
		#region Events and Delegates

		#region OnConnected
		/// <summary>Fired immediately after a connection completes.</summary>
		[DescriptionAttribute("Fired immediately after a connection completes.")]public event System.EventHandler<PipeClientConnectedEventArgs> OnConnected;
		/// <summary>This event is used internally to fire the event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]public void FireConnected() {
			// Event args are built only when a handler is attached, so events with no subscriber
			// cost nothing.
			if(OnConnected != null)
			{
				PipeClientConnectedEventArgs e = new PipeClientConnectedEventArgs();
				e.Charset = obj.GetCharset();
				// A handler exception does not escape into the inner client's thread. It is
				// wrapped with code -1, raised through OnError and also reported to the inner
				// client.
				try { if((invoker != null) && (invoker != SynchronizationContext.Current)) InvokeEvent(OnConnected, e); else OnConnected(this, e); } catch (Exception ie) { MailException ce = new MailException(ie, -1, "An unhandled error occurred in the Connected event handler: " + ie.Message); ReportEventError(ce); obj.ReportError(ce); }
			}
}
		#endregion
		#region OnDataIn
		/// <summary>This event is fired when data (complete lines) come in.</summary>
		[DescriptionAttribute("This event is fired when data (complete lines) come in.")]public event System.EventHandler<PipeClientDataInEventArgs> OnDataIn;
		/// <summary>This event is used internally to fire the event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]public void FireDataIn(byte[] text, bool EOL) {
			if(OnDataIn != null)
			{
				PipeClientDataInEventArgs e = new PipeClientDataInEventArgs();
				e.Charset = obj.GetCharset();
				// The raw bytes are passed as they are. EndOfLine tells whether this chunk ended
				// on the EOL terminator or is a partial record.
				e._TextB = text;
				e.EndOfLine = EOL;
				try { if((invoker != null) && (invoker != SynchronizationContext.Current)) InvokeEvent(OnDataIn, e); else OnDataIn(this, e); } catch (Exception ie) { MailException ce = new MailException(ie, -1, "An unhandled error occurred in the DataIn event handler: " + ie.Message); ReportEventError(ce); obj.ReportError(ce); }
			}
}
		#endregion
		#region OnDisconnected
		/// <summary>Fired when a connection is closed.</summary>
		[DescriptionAttribute("Fired when a connection is closed.")]public event System.EventHandler<PipeClientDisconnectedEventArgs> OnDisconnected;
		/// <summary>This event is used internally to fire the event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]public void FireDisconnected() {
			if(OnDisconnected != null)
			{
				PipeClientDisconnectedEventArgs e = new PipeClientDisconnectedEventArgs();
				e.Charset = obj.GetCharset();
				try { if((invoker != null) && (invoker != SynchronizationContext.Current)) InvokeEvent(OnDisconnected, e); else OnDisconnected(this, e); } catch (Exception ie) { MailException ce = new MailException(ie, -1, "An unhandled error occurred in the Disconnected event handler: " + ie.Message); ReportEventError(ce); obj.ReportError(ce); }
			}
}
		#endregion
		#region OnError
		/// <summary>Fired when information is available about errors during data delivery.</summary>
		[DescriptionAttribute("Fired when information is available about errors during data delivery.")]public event System.EventHandler<PipeClientErrorEventArgs> OnError;
		/// <summary>This event is used internally to fire the event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]public void FireError(int errorCode, string description) {
			if(OnError != null)
			{
				PipeClientErrorEventArgs e = new PipeClientErrorEventArgs();
				e.Charset = obj.GetCharset();
				e._ErrorCode = errorCode;
				e._Description = description;
				// Unlike the other events, a failure in the Error handler is not raised through
				// OnError again, because that would call the same handler a second time.
				try { if((invoker != null) && (invoker != SynchronizationContext.Current)) InvokeEvent(OnError, e); else OnError(this, e); } catch (Exception ie) { MailException ce = new MailException(ie, -1, "An unhandled error occurred in the Error event handler: " + ie.Message); obj.ReportError(ce); }
			}
}
		#endregion
		#region OnReadyToSend
		/// <summary>Fired when the component is ready to send data.</summary>
		[DescriptionAttribute("Fired when the component is ready to send data.")]public event System.EventHandler<PipeClientReadyToSendEventArgs> OnReadyToSend;
		/// <summary>This event is used internally to fire the event.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]public void FireReadyToSend() {
			if(OnReadyToSend != null)
			{
				PipeClientReadyToSendEventArgs e = new PipeClientReadyToSendEventArgs();
				e.Charset = obj.GetCharset();
				try { if((invoker != null) && (invoker != SynchronizationContext.Current)) InvokeEvent(OnReadyToSend, e); else OnReadyToSend(this, e); } catch (Exception ie) { MailException ce = new MailException(ie, -1, "An unhandled error occurred in the ReadyToSend event handler: " + ie.Message); ReportEventError(ce); obj.ReportError(ce); }
			}
}
		#endregion

		#region Event Support

		/// <summary>
		/// OnError is called directly, without InvokeEvent. Charset is not set on these args.
		/// </summary>
		void ReportEventError(NamedPipes.MailException ce) {
			if(OnError != null) {
				PipeClientErrorEventArgs e = new PipeClientErrorEventArgs();
				e._ErrorCode = ce.GetCode();
				e._Description = ce.GetText();
				OnError(this, e);
			}
		}

		/// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
		[DefaultValue(null), Browsable(true), DescriptionAttribute("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Threading.SynchronizationContext InvokeThrough {
			// Both accessors always throw on this target framework, so event marshalling cannot be
			// configured through this property.
			get {
				throw new RalsaZaException("InvokeThrough is not supported in net6.0", null, "PipeClient");
			}
			set {
				throw new RalsaZaException("InvokeThrough is not supported in net6.0", null, "PipeClient");
			}
		}

		private SynchronizationContext invoker;

		private
		void InvokeEvent (Delegate onEventDelegate, object onEventArgs) {
			// Post is asynchronous, so the caller blocks until the handler has run. This keeps
			// events ordered and makes their arguments safe to use after the call.
			bool finished;
			lock (this.syncObj) {
				finished = false;

				invoker.Post(delegate (object obj) {
					try {
						onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
					}
					finally {
						// finished is set in finally, so a handler that throws still releases the
						// waiting thread.
						finished = true;
					}
				}, null);

				// The wait polls syncObj in 10 ms steps instead of blocking forever on a single
				// signal.
				while (!finished) { ThreadWaiter.Wait(this.syncObj, 10); }
			}
		}

		#endregion

		#region Unsupported Event Args

		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		[DescriptionAttribute("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[BrowsableAttribute(false)]
		public object SyncRoot { get {
											return this.obj.GetSyncRoot();
										}
					  set {
											this.obj.SetSyncRoot(value);
										} }

		#endregion

		#endregion
		#region Properties

		/// <summary>This property indicates whether data reception is currently enabled.</summary>
		[CategoryAttribute("PipeClient")]
		[DefaultValue(true)]
		[ReadOnly(true)]
		[DescriptionAttribute("This property indicates whether data reception is currently enabled.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]

		public bool AcceptData { 
			get {
				try {
					return this.obj.IsEnabled();
				}
				catch(NamedPipes.MailException ex) {
					throw new RalsaZaException(ex, "PipeClient");
				}
			}
		}

		/// <summary>This property includes the number of bytes actually sent after a call to the SendBytes method.</summary>
		[CategoryAttribute("PipeClient")]
		[DefaultValue(0)]
		[ReadOnly(true)]
		[DescriptionAttribute("This property includes the number of bytes actually sent after a call to the SendBytes method.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]

		public int BytesSent { 
			get {
				try {
					return this.obj.GetBytesWritten();
				}
				catch(NamedPipes.MailException ex) {
					throw new RalsaZaException(ex, "PipeClient");
				}
			}
		}

		/// <summary>Triggers a connection or disconnection.</summary>
		[CategoryAttribute("PipeClient")]
		[DefaultValue(false)]
		[DescriptionAttribute("Triggers a connection or disconnection.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]

		public bool Connected { 
			get {
				try {
					return this.obj.IsConnected();
				}
				catch(NamedPipes.MailException ex) {
					throw new RalsaZaException(ex, "PipeClient");
				}
			}
			set {
				this.RTKCheck();
				try {
					// The true or false value is handed to the inner client, which connects or
					// disconnects. The runtime license is checked first.
					this.obj.ShutdownAsync( value);
				}
				catch(NamedPipes.MailException ex) {
					throw new RalsaZaException(ex, "PipeClient");
				}
			}
		}

		/// <summary>This property is used to break the incoming data stream into chunks separated by EOL .</summary>
		[CategoryAttribute("PipeClient")]
		[DescriptionAttribute("This property is used to break the incoming data stream into chunks separated by EOL .")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]

		public byte[] EOLB { 
			get {
				try {
					return this.obj.GetTerminator();
				}
				catch(NamedPipes.MailException ex) {
					throw new RalsaZaException(ex, "PipeClient");
				}
			}
			set {
				try {
					// The array is cloned so that later changes to the caller's array do not alter
					// the active terminator. Null is passed through unchanged.
					this.obj.SetTerminator(value != null ? (byte[]) value.Clone() : value);
				}
				catch(NamedPipes.MailException ex) {
					throw new RalsaZaException(ex, "PipeClient");
				}
			}
		}



		/// <summary>This property is used to break the incoming data stream into chunks separated by EOL .</summary>
		[CategoryAttribute("PipeClient")]
		[DefaultValue("")]
		[DescriptionAttribute("This property is used to break the incoming data stream into chunks separated by EOL .")]
		[Browsable(true)]


		public string EOL { 
			get {
				try {
					// The terminator is stored as bytes. The string form depends on the current
					// charset, so changing the charset changes what this getter returns.
					return Configuration.EncodingHelper.GetString( this.obj.GetTerminator(), this.obj.GetCharset());
				}
				catch(NamedPipes.MailException ex) {
					throw new RalsaZaException(ex, "PipeClient");
				}
			}
			set {
				try {
					// The string is encoded with the charset in effect at the time of the call.
					// Changing the charset later does not re-encode the terminator.
					this.obj.SetTerminator(Configuration.EncodingHelper.GetBytes( value, this.obj.GetCharset()));
				}
				catch(NamedPipes.MailException ex) {
					throw new RalsaZaException(ex, "PipeClient");
				}
				}
		}

		public void SetEOL(byte[] value, int offset, int length) {
			try {
				// Only the slice from offset with the given length becomes the terminator. For
				// example, offset 2 and length 2 on {0,0,13,10} give {13,10}.
				this.obj.SetTerminator( StringHelper.Slice(value, offset, length));
			}
			catch(NamedPipes.MailException ex) {
				throw new RalsaZaException(ex, "PipeClient");
			}
		}

		/// <summary>The name of the pipe.</summary>
		[CategoryAttribute("PipeClient")]
		[DefaultValue("")]
		[DescriptionAttribute("The name of the pipe.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]

		public string PipeName { 
			get {
				try {
					return this.obj.GetPipeName();
				}
				catch(NamedPipes.MailException ex) {
					throw new RalsaZaException(ex, "PipeClient");
				}
			}
			set {
				try {
					this.obj.SetPipeName( value);
				}
				catch(NamedPipes.MailException ex) {
					throw new RalsaZaException(ex, "PipeClient");
				}
			}
		}

		/// <summary>The length of received data records.</summary>
		[CategoryAttribute("PipeClient")]
		[DefaultValue(0)]
		[DescriptionAttribute("The length of received data records.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]

		public int RecordLength { 
			get {
				try {
					return this.obj.GetChunkSize();
				}
				catch(NamedPipes.MailException ex) {
					throw new RalsaZaException(ex, "PipeClient");
				}
			}
			set {
				try {
					// A record length greater than zero splits incoming data into fixed-size
					// chunks. The default of 0 leaves splitting to EOL.
					this.obj.SetChunkSize(value);
				}
				catch(NamedPipes.MailException ex) {
					throw new RalsaZaException(ex, "PipeClient");
				}
			}
		}

		/// <summary>This property includes a special mode for line-oriented protocols.</summary>
		[CategoryAttribute("PipeClient")]
		[DefaultValue(false)]
		[DescriptionAttribute("This property includes a special mode for line-oriented protocols.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]

		public bool SingleLineMode { 
			get {
				try {
					return this.obj.IsLineMode();
				}
				catch(NamedPipes.MailException ex) {
					throw new RalsaZaException(ex, "PipeClient");
				}
			}
			set {
				try {
					// The setter forwards to SetSingleLineMode and the getter reads IsLineMode. Both go
					// to the inner client, which keeps the line-mode flag.
					this.obj.SetSingleLineMode(value);
				}
				catch(NamedPipes.MailException ex) {
					throw new RalsaZaException(ex, "PipeClient");
				}
			}
		}

		/// <summary>This property includes the timeout for the component.</summary>
		[CategoryAttribute("PipeClient")]
		[DefaultValue(60)]
		[DescriptionAttribute("This property includes the timeout for the component.")]
		[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]

		public int Timeout { 
			get {
				try {
					return this.obj.GetTimeout();
				}
				catch(NamedPipes.MailException ex) {
					throw new RalsaZaException(ex, "PipeClient");
				}
			}
			set {
				try {
					// The value goes to the inner client unchanged. It starts at 60 from the
					// constructor.
					this.obj.SetTimeout(value);
				}
				catch(NamedPipes.MailException ex) {
					throw new RalsaZaException(ex, "PipeClient");
				}
			}
		}


		#endregion
	
		#region Fields

		private object syncObj;
		private NamedPipes.NamedPipeClient obj;
		#endregion
	}
