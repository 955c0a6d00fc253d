using System.Threading;

namespace FtpClient {
	/// <summary>Waits on and wakes an engine's lock object (the caller holds the lock).</summary>
	internal static class ThreadWaiter2 {
		/// <summary>A text reader over the stream in the charset ("" for UTF-8).</summary>
		public static System.IO.TextReader bZ(System.IO.Stream stream, string charset) {
			return new System.IO.StreamReader(stream, charset == null || charset.Length == 0 ? System.Text.Encoding.UTF8 : System.Text.Encoding.GetEncoding(charset));
		}

		public static void Wait(object syncRoot, int milliseconds) {
			Monitor.Wait(syncRoot, milliseconds);
		}

		/// <summary>Lets other threads run for up to the given time while the caller waits.</summary>
		public static void DoEvents(object syncRoot, int milliseconds) {
			Monitor.Wait(syncRoot, milliseconds);
		}

		/// <summary>This machine's host name (the name a client greets a server with).</summary>
		public static string e() {
			return System.Net.Dns.GetHostName();
		}

		public static void by(object syncRoot, int milliseconds) {
			lock (syncRoot) Monitor.Wait(syncRoot, milliseconds);
		}

		public static void j(object syncRoot) {
			lock (syncRoot) Monitor.PulseAll(syncRoot);
		}

		public static Thread S() {
			return Thread.CurrentThread;
		}

		/// <summary>The address and the port of a socket's peer.</summary>
		public static string h(System.Net.Sockets.Socket socket) {
			return ((System.Net.IPEndPoint) socket.RemoteEndPoint).Address.ToString();
		}

		public static int B(System.Net.Sockets.Socket socket) {
			return ((System.Net.IPEndPoint) socket.RemoteEndPoint).Port;
		}

		public static void NotifyAll(object syncRoot) {
			Monitor.PulseAll(syncRoot);
		}
	}
}
