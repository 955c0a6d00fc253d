/*
 * Routes byte traffic for an agent through two socket objects, `primary` (SocketClient) and
 * `secondary` (SocketWrapper), and forwards their callbacks as events to the owner. Outgoing data
 * goes to a `primary` session whose port and host match the agent's target. If no session matches,
 * it goes through `secondary`, which is retargeted and restarted when the target changes. Incoming
 * data from either side is collected per "host:port" key in `buffers` and handed to the agent one
 * message at a time. `ActivateAsync` starts or stops `primary` and clears those buffers.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Records
{
	internal sealed class SecureConnection
	{
		private SnmpAgent agent;

		private SocketClient primary;

		private SocketWrapper secondary;

		private bool active;

		/// <summary>
		/// Maps a "host:port" string to its ChunkBuffer. A new table replaces it on every
		/// `ActivateAsync` call, so bytes buffered before then are dropped.
		/// </summary>
		private Hashtable buffers = new Hashtable();

		/// <summary>
		/// Stays null when the owner does not implement IConnectionStatusEvents; every Raise method
		/// except the server-authentication one then does nothing.
		/// </summary>
		private IConnectionStatusEvents statusEvents;

		/// <summary>
		/// Stays null when the owner does not implement ISslServerEvents, which makes
		/// `RaiseSslServerAuthentication` a no-op.
		/// </summary>
		private ISslServerEvents sslServerEvents;

		public SecureConnection(object owner, object runtime, SnmpAgent snmpAgent)
		{
			agent = snmpAgent;
			// The owner may implement either interface, both, or neither; each is checked on its
			// own.
			if (owner is IConnectionStatusEvents connectionEvents)
			{
				statusEvents = connectionEvents;
			}
			if (owner is ISslServerEvents serverEvents)
			{
				sslServerEvents = serverEvents;
			}
			secondary = new SocketWrapper(this, null, runtime);
			primary = new SocketClient(this, null, runtime);
			// Each setting string goes through the socket's `D` and then `AsyncHelper.T`.
			// `secondary` gets only the first of the three settings.
			AsyncHelper.T<string>(primary.D("ShareLocalPort=true"));
			AsyncHelper.T<string>(primary.D("UseBackgroundThread=true"));
			AsyncHelper.T<string>(secondary.D("ShareLocalPort=true"));
		}

		public bool IsSecondaryActive()
		{
			return secondary.HU();
		}

		public void SetActive(bool value)
		{
			// Compares against `secondary`'s reported state, but the guard below checks the
			// `active` field, which only `ActivateAsync` sets.
			if (IsSecondaryActive() == value)
			{
				return;
			}
			if (IsActive())
			{
				throw new TlsException(104, "Control is already Active.");
			}
			// Both sockets receive the same value, `secondary` first.
			secondary.LR(value);
			primary.LR(value);
		}

		public CertificateData GetPrimaryOptions()
		{
			return primary.ff();
		}

		public void SetPrimaryOptions(CertificateData value)
		{
			primary.Ld(value);
		}

		public CertificateData GetPrimaryFallback()
		{
			return primary.fl();
		}

		public bool IsPrimaryEnabled()
		{
			return primary.ym();
		}

		public void SetPrimaryFlag(bool value)
		{
			primary.ou(value);
		}

		public CertificateData GetSecondaryOptions()
		{
			return secondary.fa();
		}

		public void SetSecondaryOptions(CertificateData value)
		{
			secondary.LC(value);
		}

		public bool IsActive()
		{
			return active;
		}

		public async Task ActivateAsync(bool enable)
		{
			// Uses non-short-circuit `&`, so this throws only when enabling while already active.
			// Disabling is always allowed.
			if (IsActive() & enable)
			{
				throw new TlsException(104, "Control is already Active.");
			}
			if (enable)
			{
				primary.oZ(agent.Wf());
				primary.yN(agent.WJ());
				await primary.cN(true);
				// When the agent's port was 0, the agent takes the value `primary.yD()` reports
				// after starting.
				if (agent.WJ() == 0)
				{
					agent.nv(primary.yD());
				}
				// When `TextHelper.NN` holds for the agent's `Wf()` value, the agent takes
				// `primary.yb()` instead.
				if (TextHelper.NN(agent.Wf()))
				{
					agent.ns(primary.yb());
				}
			}
			else
			{
				await primary.cN(false);
				await ConfigureAsync(false);
			}
			// Set only after the awaited steps finish. If one throws, the flag and the buffers
			// keep their old values.
			active = enable;
			buffers = new Hashtable();
		}

		public async Task SendToConnectionsAsync(byte[] data)
		{
			// Null or empty data is ignored without touching either socket.
			if (data == null || data.Length <= 0)
			{
				return;
			}
			string host = agent.Ws();
			int port = agent.WU();
			ConcurrentDictionary<object, object> connections = primary.HN();
			IEnumerator enumerator = AddressResolver.W(connections);
			// The first session matching both the agent's port and host gets the data, and
			// `secondary` is left untouched.
			while (enumerator.MoveNext())
			{
				ChatSession session = (ChatSession)AddressResolver.y<object, object>(connections, enumerator.Current);
				if (session != null && session.fX() == port && session.fV().Equals(host))
				{
					await session.WriteBytesAsync(data);
					return;
				}
			}
			// When `secondary.fm()` is false, `secondary` is configured with the agent's values
			// and enabled.
			if (!secondary.fm())
			{
				secondary.oZ(agent.Wf());
				secondary.yN(agent.WJ());
				secondary.Ja(host);
				secondary.JR(port);
				await ConfigureAsync(true);
			}
			else if (!(secondary.fV().Equals(host) & (secondary.fX() == port)))
			{
				await ConfigureAsync(false);
				secondary.Ja(host);
				secondary.JR(port);
				await ConfigureAsync(true);
			}
			await secondary.Jd(data);
		}

		public async Task<string> ReadStringAsync(ReadRequest request)
		{
			string secondaryText = "";
			string primaryText = "";
			Exception secondaryError = null;
			Exception primaryError = null;
			try
			{
				// Both reads are attempted even when the first one throws.
				secondaryText = await secondary.D(request);
			}
			catch (Exception error)
			{
				secondaryError = error;
			}
			try
			{
				primaryText = await primary.D(request);
			}
			catch (Exception error)
			{
				primaryError = error;
			}
			// When both reads succeed, `secondary`'s text wins unless it is empty. For example, ""
			// and "ok" give "ok".
			if (secondaryError == null && primaryError == null)
			{
				return (secondaryText.Length == 0) ? primaryText : secondaryText;
			}
			if (secondaryError == null)
			{
				return secondaryText;
			}
			if (primaryError == null)
			{
				return primaryText;
			}
			// When both reads fail, a TlsException is rethrown, with `secondary`'s checked first.
			// Any other pair of errors yields "".
			if (secondaryError is TlsException)
			{
				throw secondaryError;
			}
			if (primaryError is TlsException)
			{
				throw primaryError;
			}
			return "";
		}

		public async Task ResetAsync(int port)
		{
			await secondary.ov(port);
		}

		private async Task ConfigureAsync(bool enable)
		{
			// `ob` holds 60 only around the `Je` call. Afterwards it takes the agent's `h()`
			// value.
			secondary.ob(60);
			await secondary.Je(enable);
			secondary.ob(((ClientBase)agent).h());
		}

		private async Task SendChunkAsync(byte[] data, string host, int port)
		{
			// The key joins host and port, e.g. host "a" and port 25 give "a:25". The same pair
			// always reaches the same buffer.
			string key = host + ":" + port.ToString();
			ChunkBuffer buffer = null;
			if (!buffers.ContainsKey(key))
			{
				buffer = new ChunkBuffer();
				AddressResolver.k(buffers, key, buffer);
			}
			else
			{
				buffer = (ChunkBuffer)AddressResolver.s(buffers, key);
			}
			buffer.s(data);
			byte[] message;
			// Drains every message `buffer.A()` yields until it returns null or an empty array.
			// Each message is awaited in turn, so the agent sees them in order.
			while ((message = buffer.A()) != null && message.Length != 0)
			{
				await agent.a(message, host, port);
				message = null;
			}
		}

		public void NotifyPrimaryConnected(string connectionId, int statusCode, string description)
		{
			// Connection ids are resolved to sessions through `primary.j`. Unknown ids raise no
			// event.
			ChatSession session = primary.j(connectionId);
			if (session != null)
			{
				RaiseConnected(session.fS(), session.fX(), statusCode, description);
			}
		}

		public void IgnoreSslCertificates(string connectionId, int statusCode, bool[] accept)
		{
		}

		public async Task SendToPeerAsync(string connectionId, byte[] data, bool flag)
		{
			ChatSession session = primary.j(connectionId);
			// Incoming bytes from a `primary` session are buffered under that session's `fV`/`fX`
			// pair.
			await SendChunkAsync(data, session.fV(), session.fX());
		}

		public void NotifyPrimaryDisconnected(string connectionId, int statusCode, string description)
		{
			ChatSession session = primary.j(connectionId);
			if (session != null)
			{
				RaiseDisconnected(session.fS(), session.fX(), statusCode, description);
			}
		}

		public void OnStatusIgnored(string connectionId, int statusCode, string description)
		{
		}

		public void OnIdentityIgnored(string connectionId)
		{
		}

		public void NotifySecondaryConnected(int statusCode, string description)
		{
			RaiseConnected(secondary.fS(), secondary.fX(), statusCode, description);
		}

		public void ReportConnectionStatus(string host, int port, string description)
		{
			RaiseConnectionStatus(host, port, description);
		}

		public async Task SendAsync(byte[] data, bool flag)
		{
			// `secondary` data is buffered under `secondary`'s current `fV`/`fX` target, matching
			// the keys `SendChunkAsync` builds.
			await SendChunkAsync(data, secondary.fV(), secondary.fX());
		}

		public void NotifySecondaryDisconnected(int statusCode, string description)
		{
			RaiseDisconnected(secondary.fS(), secondary.fX(), statusCode, description);
		}

		public void OnSecondaryIgnored(int statusCode, string description)
		{
		}

		public void ResetPending()
		{
		}

		public void NotifySecondarySslStatus(string message)
		{
			RaiseSslStatus(secondary.fS(), secondary.fX(), message);
		}

		public void OnSecondaryClientIgnored(string distinguishedNames, string certStoreType, string certStore, int[] ids, string[] subjects, string[] issuers, string[] stores)
		{
		}

		public void NotifySecondarySslServerAuth(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			RaiseSslServerAuthentication(secondary.fV(), secondary.fX(), certEncoded, certSubject, certIssuer, status, accept);
		}

		public void NotifyPrimarySslClientAuth(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			ChatSession session = primary.j(connectionId);
			if (session != null)
			{
				RaiseSslClientAuthentication(session.fS(), session.fX(), certEncoded, certSubject, certIssuer, status, accept);
			}
		}

		public void NotifyPrimarySslStatus(string connectionId, string message)
		{
			ChatSession session = primary.j(connectionId);
			if (session != null)
			{
				RaiseSslStatus(session.fS(), session.fX(), message);
			}
		}

		/// <summary>
		/// Each Raise method forwards its arguments unchanged, and only when the matching owner
		/// interface was captured in the constructor.
		/// </summary>
		public void RaiseConnected(string host, int port, int statusCode, string description)
		{
			if (statusEvents != null)
			{
				statusEvents.FireConnected(host, port, statusCode, description);
			}
		}

		public void RaiseDisconnected(string host, int port, int statusCode, string description)
		{
			if (statusEvents != null)
			{
				statusEvents.FireDisconnected(host, port, statusCode, description);
			}
		}

		public void RaiseConnectionStatus(string host, int port, string description)
		{
			if (statusEvents != null)
			{
				statusEvents.FireConnectionStatus(host, port, description);
			}
		}

		public void RaiseSslClientAuthentication(string host, int port, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (statusEvents != null)
			{
				statusEvents.FireSSLClientAuthentication(host, port, certEncoded, certSubject, certIssuer, status, accept);
			}
		}

		/// <summary>
		/// The only Raise method that goes through `sslServerEvents` rather than `statusEvents`.
		/// </summary>
		public void RaiseSslServerAuthentication(string host, int port, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (sslServerEvents != null)
			{
				sslServerEvents.FireSSLServerAuthentication(host, port, certEncoded, certSubject, certIssuer, status, accept);
			}
		}

		public void RaiseSslStatus(string host, int port, string message)
		{
			if (statusEvents != null)
			{
				statusEvents.FireSSLStatus(host, port, message);
			}
		}
	}
}
