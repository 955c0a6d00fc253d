using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Asn1Support;

namespace CertificateTools {
	// Absent platform helper, written from its callers: monitors (wait/notify), the current thread,
	// hashtable access (a null value removes the key), array copies, socket and host helpers.
	internal static class ThreadWaiter {
		public static void Wait(object o, int milliseconds) { lock (o) Monitor.Wait(o, milliseconds); }
		// Wakes the waiters without blocking: an event handler on the receive thread holds the socket's lock, and the
		// thread holding o may be waiting for that lock (a send). Every wait here is timed (at most 100 ms), so a wake
		// missed while o is busy costs at most one slice.
		public static void NotifyAll(object o) { if (!Monitor.TryEnter(o)) return; try { Monitor.PulseAll(o); } finally { Monitor.Exit(o); } }
		public static void PulseAll(object o) { NotifyAll(o); }
		public static long CurrentTimeMillis() { return Asn1Support.ArrayUtil.CurrentTimeMillis(); }
		public static void ArrayCopy(Array source, int sourceIndex, Array target, int targetIndex, int length) { Array.Copy(source, sourceIndex, target, targetIndex, length); }
		public static void _G0c(object o) { NotifyAll(o); }
		public static void Pulse(object o) { if (!Monitor.TryEnter(o)) return; try { Monitor.Pulse(o); } finally { Monitor.Exit(o); } }
		public static Thread CurrentThread() { return Thread.CurrentThread; }
		public static Thread _0JH() { return Thread.CurrentThread; }
		public static void Notify(object o) { Pulse(o); }
		public static void _4me(object o, int milliseconds) { Wait(o, milliseconds); }
		public static void WaitForIdle(object o, int milliseconds) { Wait(o, milliseconds); }
		public static void Sleep(object o, int milliseconds) { Wait(o, milliseconds); }
		public static void Pause(object o, int milliseconds) { Wait(o, milliseconds); }
		public static string GetHostName() { return System.Net.Dns.GetHostName(); }

		public static void Put(IDictionary d, object key, object value) {
			if (value == null) d.Remove(key); else d[key] = value;
		}
		public static void Set(IDictionary d, object key, object value) { Put(d, key, value); }
		public static void SetValue(IDictionary d, object key, object value) { Put(d, key, value); }
		public static void _oFI(IDictionary d, object key, object value) { Put(d, key, value); }
		public static void PutValue(IDictionary d, object key, object value) { Put(d, key, value); }
		public static object Get(IDictionary d, object key) { return d[key]; }
		public static object GetValue(IDictionary d, object key) { return d[key]; }
		public static object _d4g(IDictionary d, object key) { return d[key]; }
		public static bool ContainsKey(IDictionary d, object key) { return d.Contains(key); }
		public static bool _PV(IDictionary d, object key) { return d.Contains(key); }
		public static int Count(IDictionary d) { return d.Count; }
		public static int _FWg(IDictionary d) { return d.Count; }
		public static IEnumerator GetKeys(IDictionary d) { return d.Keys.GetEnumerator(); }
		public static IEnumerator GetKeyEnumerator(IDictionary d) { return d.Keys.GetEnumerator(); }
		public static IEnumerator _eqD(IDictionary d) { return d.Keys.GetEnumerator(); }

		public static void CopyArray(Array src, int srcOffset, Array dst, int dstOffset, int length) { Array.Copy(src, srcOffset, dst, dstOffset, length); }
		public static void CopyBytes(Array src, int srcOffset, Array dst, int dstOffset, int length) { Array.Copy(src, srcOffset, dst, dstOffset, length); }
		public static void Copy(Array src, int srcOffset, Array dst, int dstOffset, int length) { Array.Copy(src, srcOffset, dst, dstOffset, length); }
		public static void _bob(Array src, int srcOffset, Array dst, int dstOffset, int length) { Array.Copy(src, srcOffset, dst, dstOffset, length); }

		public static bool FileExists(string path) { return File.Exists(path); }
		public static TextReader CreateReader(ByteStream stream, Encoding encoding) { return new StreamReader(ByteStream.ToStream(stream), encoding, false); }
		// The HTML mailer's reader of its source in a charset (UTF-8 while none is set).
		public static TextReader _0ec(ByteStream stream, string charset) { return CreateReader(stream, string.IsNullOrEmpty(charset) ? new UTF8Encoding(false) : Encoding.GetEncoding(charset)); }

		public static string GetRemoteAddress(Socket socket) { return ((IPEndPoint)socket.RemoteEndPoint).Address.ToString(); }
		public static int GetRemotePort(Socket socket) { return ((IPEndPoint)socket.RemoteEndPoint).Port; }
		public static string GetSocketAddress(Socket socket) { return ((IPEndPoint)socket.LocalEndPoint).Address.ToString(); }
		public static int GetSocketPort(Socket socket) { return ((IPEndPoint)socket.LocalEndPoint).Port; }
		public static string GetDefaultHost() {
			foreach (IPAddress a in Dns.GetHostAddresses(Dns.GetHostName())) {
				if (a.AddressFamily == AddressFamily.InterNetwork) return a.ToString();
			}
			return "127.0.0.1";
		}
		public static bool IsIPv6(IPAddress address) { return address.AddressFamily == AddressFamily.InterNetworkV6; }
		public static bool IsIPv6Literal(string host) {
			IPAddress a;
			return host != null && IPAddress.TryParse(host.Trim('[', ']'), out a) && IsIPv6(a);
		}
		// Resolves a host name to an address text, IPv6 first when asked for, else IPv4 first.
		public static string _chJ(string host, bool preferIPv6) { return ResolveHost(host, preferIPv6); }
		public static string ResolveHost(string host, bool preferIPv6) {
			IPAddress a;
			if (IPAddress.TryParse(host, out a)) return a.ToString();
			IPAddress[] all = Dns.GetHostAddresses(host);
			AddressFamily first = preferIPv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork;
			foreach (IPAddress x in all) if (x.AddressFamily == first) return x.ToString();
			if (all.Length == 0) throw new SocketException((int)SocketError.HostNotFound);
			return all[0].ToString();
		}
	}
}
