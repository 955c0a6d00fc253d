/*
 * Runs a remote command over a connection and collects its output, with an optional second,
 * locally opened listener that receives a separate error stream. `s` clears the buffers, connects,
 * opens the listener when error capture is on, and sends the listener port, the strings in `W` and
 * `f`, and the command, each ended by a zero byte. On the main connection `QD` strips the first
 * byte of the first chunk and keeps the rest as `xnl` when that byte is nonzero. `QD` then appends
 * output to `stdoutBuffer`, and a `StderrConnection` created in `OnStderrAccept` feeds `DB`, which
 * fills `stderrBuffer`. All shared state is guarded by the `xtx` lock, and `Tp` tears down the
 * connection, the error stream and the listener.
 */
namespace ipw240P {
using System;

using System.Net;
using System.Net.Sockets;

internal class eMP : Moo {
	byte[] eol = euP.xtj;

	// Read-only properties.
	private euL stderrBuffer = new euL();
	private euL stdoutBuffer = new euL();

	// Read/Write properties.
	private bool enableStderr = true;
	private int stderrPort = 0;

	// Private properties.
	private StderrConnection stderrConnection = null;
	private bool firstByteRead = false;
	private object stderrListener = null;
	
	protected internal string xnk = "";
	protected internal string W = "";
	protected internal string f = "";
	protected internal string xnl = "";
	protected internal int xnm = -1;
	protected internal int xnn = -1;

	internal eMP(object sync) : base((object)null, sync) {
		HW(eol);
		vnv.rK(true);
	}

	/// <summary>
	/// When `property.h()` is true the current value is returned as a string; otherwise the
	/// matching setter is applied and the empty string returned. Names not handled here go to the
	/// base class.
	/// </summary>
	protected internal override string WB(euk property) {
		if (property.P("EnableStderr")) {
			if (property.h()) {
				return (J().ToString() != null) ? (J().ToString()) : "";
			}
			w(property.J());
		} else if (property.P("StderrPort")) {
			if (property.h()) {
				return (b().ToString() != null) ? (b().ToString()) : "";
			}
			V(property.P());
		} else if (property.P("MaxStdOut")) {
			if (property.h()) {
				return (A().ToString() != null) ? (A().ToString()) : "";
			}
			b(property.P());
		} else if (property.P("MaxStdErr")) {
			if (property.h()) {
				return (g().ToString() != null) ? (g().ToString()) : "";
			}
			J(property.P());
		} else {
			return base.WB(property);
		}
		return "";
	}

	/// <summary>
	/// Caps `stdoutBuffer`: -1 means unlimited, 0 means output is not stored.
	/// </summary>
	public int A() {
		return xnm;
	}
	public void b(int value) {
		xnm = value;
	}

	/// <summary>
	/// Caps `stderrBuffer` with the same -1 and 0 rules as `xnm`.
	/// </summary>
	public int g() {
		return xnn;
	}
	public void J(int value) {
		xnn = value;
	}

	/// <summary>
	/// Turning error capture off also resets the listener port to 0, so a later `s` will not bind a
	/// listener.
	/// </summary>
	internal void w(bool value) {
		enableStderr = value;
		if(!value)
			stderrPort = 0;
	}
	internal bool J() {
		return enableStderr;
	}
	internal void V(int value) {
		stderrPort = value;
	}
	internal int b() {
		return stderrPort;
	}
	
	private eFd CreateListener(int port) { 
		// If SourceIP is not given use hostname.
		string host = SE();
		if (host == null || host.Length == 0) host = System.Net.Dns.GetHostName();
		eFd listener;
		try {
			// Uses a backlog of 10, bound to `SE()` or the local host name; if that constructor
			// throws, the single-argument form is tried.
			listener = new eFd(port, 10, host); // backlog of 10
			
		} catch(Exception) {
			// in case optional arg(s) are unsupported.
			listener = new eFd(port);
		}
		
		// If starting the accept fails, `h()` is called on the listener (the same call `Tp` uses
		// to release an old one) before the exception is rethrown.
		try {
			listener.h(new AsyncCallback(this.OnStderrAccept), listener); // stderrConnection not set yet..
			listener.A(100);
		} catch (Exception e) {
			listener.h();
			throw e;
		}
		
		return listener;
		
	}

	// called in the main thread.
	/// <summary>
	/// finds a free local port for the error stream listener.
	/// </summary>
	/// <returns>a active listener</returns>
	private eFd OpenStderrListener() {

		// A configured port is tried once; if it fails, no other port is tried and error 5001 is
		// thrown. With port 0 the scan tries 512 through 999 and keeps the first that binds.
		if (stderrPort > 0) {
			try {
				return CreateListener(stderrPort);
			} catch(Exception) {
			}
		} else {
			stderrPort = 512;
			while (stderrPort < 1000) {
				try {
					return CreateListener(stderrPort);
				} catch(Exception) {
					stderrPort++;
				}
			}
		}
		throw new euS(5001, "All address are currently in use.");
	}

	internal override void Tp() {
		lock (xtx) {
			base.Tp();
			if (stderrConnection != null) {
				try {
					stderrConnection.q(false, false);
					stderrConnection = null;
				} catch (euS) {}
			}
			xnk = "";
			stderrPort = 0;
			eFd oldListener = stderrListener as eFd;
			stderrListener = null;
			if (oldListener != null) {
				try {
					oldListener.h();
				} catch (Exception) {}
			}
		}
	}

	internal void s(string command, bool wait) {
		lock (xtx) {
			// An empty or null command acts as a reset through `Tp` instead of a send.
			if ((command == null) || (command.Length == 0)) {
				Tp();
				return;
			}

			if (Wv())
				throw new euS(5002, "Busy performing other action.");

			Ty();
			TN();

			xnk = command;
			firstByteRead = false;
			xnl = "";

			// The scan in `OpenStderrListener` overwrites `stderrPort`; the saved value is
			// restored in `finally`, so a configured 0 makes the next call scan again from 512.
			int savedPort = stderrPort;
			stderrBuffer.g();
			stdoutBuffer.g();

			try {

				// called on the main thread.
				q(true, true);
				
				if (enableStderr) {
					eFd listener = OpenStderrListener();
					stderrListener = listener;
				}
				
				Of(true);

				// Sends the port the listener actually bound to, so the peer knows where to
				// connect back for the error stream.
				P(stderrPort + "\0" + W + "\0" + f + "\0" + command + "\0");

				if (wait) {
					X();
					xnk = "";
				}
			} catch (euS ex) {
				Sp(ex);
			} finally {
				lock(xtx) {
					stderrPort = savedPort;
					if (xtt != null) {
						// Error code 201 also tears the session down through `Tp`.
						if (xtt.b() == 201)
							Tp();
						gf();
					}
				}
			}
		}
	}

	internal string V() {
		return W;
	}
	internal void m(string value) {
		W = (value != null) ? value : "";
	}

	internal string e() {
		return f;
	}
	internal void k(string value) {
		f = (value != null) ? value : "";
	}

	public override void QD(byte[] data, bool eol) {
		// Only the first chunk loses its leading byte. An empty first chunk still sets the flag,
		// so the byte is not looked for later.
		if(!firstByteRead) {
			firstByteRead = true;
			int length = data.Length;
			if(length > 0) {
				byte[] original = data;
				data = new byte[length - 1];
				eaJ.F(original, 1, data, 0, length - 1);
				if(original[0] != 0)
					xnl = euT.Jk(data);
			}

		}

		base.QD(data, eol);
		if (xnm != 0) {
			int count = data.Length;
			if (xnm != -1) {
				// Appends only up to the cap. Example: `xnm`=100, 90 bytes stored, 30 arriving
				// gives 10 bytes appended; the line terminator from `vx()` is then clipped the
				// same way.
				count = System.Math.Min(data.Length, xnm - stdoutBuffer.m ());
			}

			stdoutBuffer.V(data, 0, count);

			if (eol) {
				byte[] terminator = vx();
				count = terminator.Length;
				if (xnm != -1) {
					count = System.Math.Min(terminator.Length, xnm - stdoutBuffer.m ());
				}
				stdoutBuffer.V(terminator, 0, count);
			}
		}

		R(data, eol);		
		Of(true);
		}
	/// <summary>
	/// Receives data from the error stream; it uses the field `this.eol`, because the parameter
	/// `eol` shadows it.
	/// </summary>
	public virtual void DB(byte[] data, bool eol) {
		if (xnn != 0) {
			int count = data.Length;
			if (xnn != -1) {
				count = System.Math.Min(data.Length, xnn - stderrBuffer.m ());
			}
			stderrBuffer.V(data, 0, count);
			if (eol) {
				count = this.eol.Length;
				if (xnn != -1) {
					count = System.Math.Min(this.eol.Length, xnn - stderrBuffer.m ());
				}
				stderrBuffer.V(this.eol, 0, count);
			}
		}
	}

	// event sink..
	public virtual void R(byte[] data, bool eol) { }
	private void OnStderrAccept(IAsyncResult result) {		
		try {
			eFd listener = (eFd) result.AsyncState;
			Socket socket = listener.g(result);
			lock (xtx) {
				// The socket is adopted only if this listener is still current; `Tp` nulls it, so
				// late accepts are dropped. The listener is released after one accept.
				if (stderrListener == result.AsyncState) { // will be set to null when the connection is closed.
					stderrConnection = new StderrConnection(socket, xtx, this);
					try {
						stderrConnection.Sy(true);
					} catch (euS) {
					} 
				}
			}
			listener.h();
		} catch (System.IO.IOException) {
		} catch (ObjectDisposedException) {}
	}
	private sealed class StderrConnection : Moy {
		internal eMP owner;
		internal StderrConnection(Socket socket, object sync, eMP owner) : base(null, socket, sync) {
			this.owner = owner;
			HW(owner.eol);
		}
		public override void QD(byte[] data, bool eol) {
			// Data is ignored once the owner has replaced or cleared this connection.
			if (owner.stderrConnection == this)
				owner.DB(data, eol);
		}
	}
	protected static string xng = "\0";
	protected static byte[] u = euT.JL(xng);
}
}
