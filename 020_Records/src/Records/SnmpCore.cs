namespace Records {
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

// Written from its callers (SNMPMgr, SnmpV2Session; absent from the repo): the manager engine. It sends SNMP v1/v2c
// requests (BER-encoded) over UDP, or over TCP once TS(true) is set, and waits up to the timeout for the response
// that carries the same request id. Member names are the ones the callers use.
internal class SnmpCore {
	private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
	private static readonly string[] ErrorNames = { "noError", "tooBig", "noSuchName", "badValue", "readOnly", "genErr",
		"noAccess", "wrongType", "wrongLength", "wrongEncoding", "wrongValue", "noCreation", "inconsistentValue",
		"resourceUnavailable", "commitFailed", "undoFailed", "authorizationError", "notWritable", "inconsistentName" };

	private object owner;
	private object syncRoot;
	private string remoteHost = "";
	private int remotePort = 161;
	private string localHost = "";
	private int localPort;
	private string community = "public";
	private int messageVersion = 1;
	private int timeout = 60;
	private bool storeWalkObjects = true;
	private int walkLimit;
	private bool tcpEnabled;
	private ConnectionList varBinds = new ConnectionList();
	private int requestId = new Random().Next(1, 0x7fff);
	private int errorStatus;
	private int errorIndex;
	private UdpClient udp;
	private TcpClient tcp;

	public SnmpCore(object owner, object syncRoot) {
		this.owner = owner;
		this.syncRoot = syncRoot;
	}

	public void TS(bool enabled) {
		if (IsActive()) throw new EngineException(307, "You cannot change the enable TCP when control is Active.");
		tcpEnabled = enabled;
	}

	public void SetTrapCommunity(string community) { this.community = community; }
	public void SetCommunity(string host) { remoteHost = host; }
	public void SetPort(int port) { remotePort = port; }
	public void z(string host) { localHost = host; }
	public void Hn(int port) { localPort = port; }
	public void HZ(int seconds) { timeout = seconds; }
	public void U(bool store) { storeWalkObjects = store; }
	public void i(int limit) { walkLimit = limit; }
	public ConnectionList GetVarBinds() { return varBinds; }
	public int GetIncomingErrorStatus() { return errorStatus; }
	public int GetIncomingErrorIndex() { return errorIndex; }
	public string GetIncomingErrorName() { return errorStatus >= 0 && errorStatus < ErrorNames.Length ? ErrorNames[errorStatus] : "unknown"; }

	// Wire version: 0 for v1, 1 for v2c, 3 for v3; unknown codes fall back to v1.
	public void SetSnmpVersionCode(int version) {
		messageVersion = version == 2 ? 1 : version == 3 ? 3 : 0;
	}

	public bool IsActive() {
		return udp != null || tcp != null;
	}

	public void SetEnabledState(bool enabled) {
		if (!enabled) {
			if (udp != null) udp.Close();
			if (tcp != null) tcp.Close();
			udp = null;
			tcp = null;
		} else if (!IsActive()) {
			try {
				IPAddress local = localHost.Length == 0 ? IPAddress.Any : IPAddress.Parse(localHost);
				if (tcpEnabled) {
					tcp = new TcpClient(new IPEndPoint(local, localPort));
					tcp.Connect(remoteHost, remotePort);
				} else {
					udp = new UdpClient(new IPEndPoint(local, localPort));
				}
			} catch (SocketException ex) {
				SetEnabledState(false);
				throw new EngineException(ex.ErrorCode, ex.Message);
			}
		}
	}

	public void Cancel() {
		SetEnabledState(false);
		varBinds.Clear();
		errorStatus = errorIndex = 0;
		HZ(60);
	}

	public void Dispose() {
		SetEnabledState(false);
	}

	public void SendGetRequest() { Request(0xA0, 0, 0); }
	public void SendGetNextRequest() { Request(0xA1, 0, 0); }
	public void SendSetRequest() { Request(0xA3, 0, 0); }
	public void SendGetBulkRequest() { Request(0xA6, 0, 0); }
	public void SendInformRequest(int nonRepeaters, int maxRepetitions) { Request(0xA5, nonRepeaters, maxRepetitions); }

	public string GetOidValue(string oid) {
		foreach (VarBind vb in varBinds) {
			if (oid.Equals(vb.s())) return Latin1.GetString(vb.r());
		}
		throw new EngineException(322, "OID does not exist.");
	}

	// Walk: GETNEXT from tableOid until an OID leaves the table, the agent reports an error or end of view, or
	// WalkLimit objects were returned. With StoreWalkObjects the objects found are left in the var-bind list.
	public void E(string tableOid) {
		if (timeout <= 0) throw new EngineException(312, "Timeout must be positive for the requested operation.");
		ConnectionList found = new ConnectionList();
		string oid = tableOid;
		while (walkLimit == 0 || found.Count < walkLimit) {
			varBinds.Clear();
			VarBind next = new VarBind();
			next.C(oid);
			varBinds.Add(next);
			Request(0xA1, 0, 0);
			if (errorStatus != 0 || varBinds.Count == 0) break;
			VarBind vb = (VarBind) varBinds[0];
			if (vb.X() >= 0x80 || !vb.s().StartsWith(tableOid + ".", StringComparison.Ordinal)) break;
			found.Add(vb);
			oid = vb.s();
		}
		errorStatus = errorIndex = 0;
		varBinds.Clear();
		if (storeWalkObjects) varBinds.AddRange(found);
	}

	private void Request(int pduType, int nonRepeaters, int maxRepetitions) {
		lock (syncRoot) {
			if (messageVersion == 3) throw new EngineException(305, "Unsupported SNMP version (3).");
			if (!IsActive()) SetEnabledState(true);
			int id = ++requestId;
			byte[] packet = EncodeMessage(pduType, id, nonRepeaters, maxRepetitions);
			try {
				if (tcp != null) tcp.GetStream().Write(packet, 0, packet.Length);
				else udp.Send(packet, packet.Length, remoteHost, remotePort);
				if (timeout <= 0) return;
				DateTime end = DateTime.Now.AddSeconds(timeout);
				while (!DecodeResponse(Receive(end), id)) { }
			} catch (IOException ex) {
				throw new EngineException(306, "An I/O exception has occurred: " + ex.Message);
			} catch (SocketException ex) {
				throw new EngineException(ex.ErrorCode, ex.Message);
			}
		}
	}

	private byte[] Receive(DateTime end) {
		int left = (int) (end - DateTime.Now).TotalMilliseconds;
		if (left <= 0) throw new EngineException(301, "Timeout.");
		try {
			if (tcp == null) {
				udp.Client.ReceiveTimeout = left;
				IPEndPoint from = null;
				return udp.Receive(ref from);
			}
			// Over TCP each message is one BER SEQUENCE: read the header, then as many bytes as it announces.
			tcp.ReceiveTimeout = left;
			Stream s = tcp.GetStream();
			MemoryStream head = new MemoryStream();
			head.WriteByte(ReadByte(s));
			int first = ReadByte(s);
			head.WriteByte((byte) first);
			int length = first;
			if (first > 0x80) {
				length = 0;
				for (int n = 0; n < (first & 0x7F); n++) {
					byte b = ReadByte(s);
					head.WriteByte(b);
					length = (length << 8) | b;
				}
			}
			byte[] body = new byte[length];
			for (int got = 0, r; got < length; got += r) {
				r = s.Read(body, got, length - got);
				if (r <= 0) throw new EngineException(306, "Connection closed by the remote host.");
			}
			head.Write(body, 0, length);
			return head.ToArray();
		} catch (Exception ex) when (ex is SocketException || ex is IOException) {
			SocketException se = ex as SocketException ?? ex.InnerException as SocketException;
			if (se != null && se.SocketErrorCode == SocketError.TimedOut) throw new EngineException(301, "Timeout.");
			throw;
		}
	}

	private static byte ReadByte(Stream s) {
		int b = s.ReadByte();
		if (b < 0) throw new EngineException(306, "Connection closed by the remote host.");
		return (byte) b;
	}

	private byte[] EncodeMessage(int pduType, int id, int nonRepeaters, int maxRepetitions) {
		MemoryStream list = new MemoryStream();
		foreach (VarBind vb in varBinds) {
			Write(list, 0x30, Concat(Tlv(6, EncodeOid(vb.s())), Tlv(vb.X(), EncodeValue(vb))));
		}
		byte[] pdu = Concat(Tlv(2, EncodeInteger(id)), Tlv(2, EncodeInteger(pduType == 0xA5 ? nonRepeaters : 0)),
			Tlv(2, EncodeInteger(pduType == 0xA5 ? maxRepetitions : 0)), Tlv(0x30, list.ToArray()));
		return Tlv(0x30, Concat(Tlv(2, EncodeInteger(messageVersion)), Tlv(4, Latin1.GetBytes(community)), Tlv(pduType, pdu)));
	}

	private static byte[] EncodeValue(VarBind vb) {
		string text = Latin1.GetString(vb.r());
		switch (vb.X()) {
			case 2: return EncodeInteger(long.Parse(text));
			case 65: case 66: case 67: case 70: return EncodeUnsigned(ulong.Parse(text));
			case 64: return IPAddress.Parse(text).GetAddressBytes();
			case 6: return EncodeOid(text);
			case 5: case 0x80: case 0x81: case 0x82: return new byte[0];
			default: return vb.r();
		}
	}

	// Returns false for a message that is not the response to request id (a late reply, a trap, another PDU).
	private bool DecodeResponse(byte[] data, int id) {
		try {
			int pos = 0;
			byte[] message = ReadTlv(data, ref pos, out _);
			pos = 0;
			ReadTlv(message, ref pos, out _);
			ReadTlv(message, ref pos, out _);
			byte[] pdu = ReadTlv(message, ref pos, out int pduType);
			pos = 0;
			if (pduType != 0xA2 || DecodeInteger(ReadTlv(pdu, ref pos, out _)) != id) return false;
			errorStatus = (int) DecodeInteger(ReadTlv(pdu, ref pos, out _));
			errorIndex = (int) DecodeInteger(ReadTlv(pdu, ref pos, out _));
			byte[] list = ReadTlv(pdu, ref pos, out _);
			varBinds.Clear();
			for (int lp = 0; lp < list.Length; ) {
				byte[] pair = ReadTlv(list, ref lp, out _);
				int pp = 0;
				VarBind vb = new VarBind();
				vb.C(DecodeOid(ReadTlv(pair, ref pp, out _)));
				byte[] value = ReadTlv(pair, ref pp, out int type);
				vb.l(type);
				vb.j(DecodeValue(type, value));
				varBinds.Add(vb);
			}
			return true;
		} catch (IndexOutOfRangeException) {
			return false;
		}
	}

	private static byte[] DecodeValue(int type, byte[] value) {
		switch (type) {
			case 2: return Latin1.GetBytes(DecodeInteger(value).ToString());
			case 65: case 66: case 67: case 70:
				ulong u = 0;
				foreach (byte b in value) u = (u << 8) | b;
				return Latin1.GetBytes(u.ToString());
			case 64: return Latin1.GetBytes(new IPAddress(value).ToString());
			case 6: return Latin1.GetBytes(DecodeOid(value));
			case 0x80: return Latin1.GetBytes("error: noSuchObject");
			case 0x81: return Latin1.GetBytes("error: noSuchInstance");
			case 0x82: return Latin1.GetBytes("error: endOfMibView");
			default: return value;
		}
	}

	private static byte[] ReadTlv(byte[] data, ref int pos, out int tag) {
		tag = data[pos++];
		int length = data[pos++];
		if (length > 0x80) {
			int n = length & 0x7F;
			length = 0;
			while (n-- > 0) length = (length << 8) | data[pos++];
		}
		if (pos + length > data.Length) throw new IndexOutOfRangeException();
		byte[] content = new byte[length];
		Array.Copy(data, pos, content, 0, length);
		pos += length;
		return content;
	}

	private static byte[] Tlv(int tag, byte[] content) {
		MemoryStream m = new MemoryStream();
		Write(m, tag, content);
		return m.ToArray();
	}

	private static void Write(MemoryStream m, int tag, byte[] content) {
		m.WriteByte((byte) tag);
		if (content.Length < 0x80) {
			m.WriteByte((byte) content.Length);
		} else {
			byte[] len = BitConverter.GetBytes(content.Length);
			Array.Reverse(len);
			int skip = 0;
			while (len[skip] == 0) skip++;
			m.WriteByte((byte) (0x80 | (4 - skip)));
			m.Write(len, skip, 4 - skip);
		}
		m.Write(content, 0, content.Length);
	}

	private static byte[] Concat(params byte[][] parts) {
		MemoryStream m = new MemoryStream();
		foreach (byte[] p in parts) m.Write(p, 0, p.Length);
		return m.ToArray();
	}

	private static byte[] EncodeInteger(long value) {
		byte[] b = BitConverter.GetBytes(value);
		Array.Reverse(b);
		int skip = 0;
		while (skip < 7 && ((b[skip] == 0 && b[skip + 1] < 0x80) || (b[skip] == 0xFF && b[skip + 1] >= 0x80))) skip++;
		byte[] r = new byte[8 - skip];
		Array.Copy(b, skip, r, 0, r.Length);
		return r;
	}

	private static byte[] EncodeUnsigned(ulong value) {
		byte[] b = BitConverter.GetBytes(value);
		Array.Reverse(b);
		int skip = 0;
		while (skip < 7 && b[skip] == 0) skip++;
		return Concat(b[skip] >= 0x80 ? new byte[1] : new byte[0], Sub(b, skip));
	}

	private static byte[] Sub(byte[] b, int from) {
		byte[] r = new byte[b.Length - from];
		Array.Copy(b, from, r, 0, r.Length);
		return r;
	}

	private static long DecodeInteger(byte[] value) {
		long v = value.Length > 0 && value[0] >= 0x80 ? -1 : 0;
		foreach (byte b in value) v = (v << 8) | b;
		return v;
	}

	private static byte[] EncodeOid(string oid) {
		string[] arcs = oid.Trim('.').Split('.');
		MemoryStream m = new MemoryStream();
		m.WriteByte((byte) (int.Parse(arcs[0]) * 40 + (arcs.Length > 1 ? int.Parse(arcs[1]) : 0)));
		for (int n = 2; n < arcs.Length; n++) {
			uint arc = uint.Parse(arcs[n]);
			int shift = 28;
			while (shift > 0 && (arc >> shift) == 0) shift -= 7;
			for (; shift > 0; shift -= 7) m.WriteByte((byte) (0x80 | ((arc >> shift) & 0x7F)));
			m.WriteByte((byte) (arc & 0x7F));
		}
		return m.ToArray();
	}

	private static string DecodeOid(byte[] value) {
		if (value.Length == 0) return "";
		StringBuilder sb = new StringBuilder();
		sb.Append(Math.Min(value[0] / 40, 2)).Append('.').Append(value[0] - 40 * Math.Min(value[0] / 40, 2));
		ulong arc = 0;
		for (int n = 1; n < value.Length; n++) {
			arc = (arc << 7) | (uint) (value[n] & 0x7F);
			if ((value[n] & 0x80) == 0) {
				sb.Append('.').Append(arc);
				arc = 0;
			}
		}
		return sb.ToString();
	}
}
}
