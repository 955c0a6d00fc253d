using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace CertificateTools {
	// The internal TLS session of the socket channel (IClientSession): the record layer and handshake are
	// carried by the platform SslStream over a pipe fed with the channel's raw bytes (WriteRange) and
	// sending through the channel (SendData); decrypted data goes back to the channel (ReceiveData).
	// Also the TLS name tables the DTLS/hello code reads (signature schemes, groups, suites).
	internal class TlsConnection : IClientSession {
		public static readonly int[] pskModes = { 0 }; // EC point formats offered: uncompressed

		public NativeException lastError;

		private readonly bool isClient;
		private readonly int securityFlags;
		private ISocketChannel channel;
		private ISslEventListener listener;
		private Certificate2 certificate;
		private object state;
		private bool verifyCertificate = true;
		private int enabledProtocols = 4032;
		private string targetHost = "";
		private string cipherFilter = "*";
		private string host = "";
		private SslOptions options;
		private Hashtable properties = new Hashtable();
		private string negotiated = "";
		private RawPipe pipe;
		private SslStream ssl;
		private readonly object readLock = new object();
		private byte[] plain = new byte[0];
		private int plainCount;

		// settings passed on by the socket control
		private bool useDefaultGroups, allowWeakDh, traceRecords, checkChain = true;
		private string tls12SignatureAlgorithms = "", tls12Groups = "", tls13SignatureAlgorithms = "", tls13Groups = "", keyShareGroups = "";
		private string applicationProtocols = "", expectedHostName = "", clientCertChainPath = "", keyLogFile = "";
		private byte[] extraExtensions = new byte[0];
		private int dhKeyBits = 2048;

		public TlsConnection(bool clientMode, int securityFlags) {
			isClient = clientMode;
			this.securityFlags = securityFlags;
		}

		public void SetUseDefaultGroups(bool value) { useDefaultGroups = value; }
		public void SetTls12SignatureAlgorithms(string value) { tls12SignatureAlgorithms = value; }
		public void SetSupportedGroups(string value) { tls12Groups = value; }
		public void SetTls13SignatureAlgorithms(string value) { tls13SignatureAlgorithms = value; }
		public void SetTls13Groups(string value) { tls13Groups = value; }
		public void SetDefaultKeyShareGroups(string value) { keyShareGroups = value; }
		public void SetApplicationProtocols(string value) { applicationProtocols = value; }
		public void SetExtraExtensions(byte[] value) { extraExtensions = value; }
		public void SetAllowWeakDh(bool value) { allowWeakDh = value; }
		public void SetDhKeyBits(int value) { dhKeyBits = value; }
		public void SetExpectedHostName(string value) { expectedHostName = value; }
		public void SetTraceRecords(bool value) { traceRecords = value; }
		public void SetClientCertChainPath(string value) { clientCertChainPath = value; }
		public void SetOptions(SslOptions value) { options = value; }
		public void SetCheckChain(bool value) { checkChain = value; }
		public void SetKeyLogFile(string value) { keyLogFile = value; }
		public string GetCipherFilter() { return cipherFilter; }
		public string GetNegotiatedProtocols() { return negotiated; }

		// ---- IClientSession settings ----
		public void SetUser(string user) { cipherFilter = user; }
		public void SetPassword(string password) { targetHost = password ?? ""; } // server name (client) / local host (server)
		public void SetSecure(bool secure) { verifyCertificate = secure; }
		public void SetSource(Certificate2 cert) { certificate = cert; }
		public void SetState(object value) { state = value; }
		public object GetState() { return state; }
		public void SetTimeoutValue(int protocols) { enabledProtocols = protocols; }
		public void SetHandler(SessionCache cache) { }
		public void SetCompression(bool reuse) { }
		public void SetDebugMode(bool debug) { }
		public void SetHost(string value) { host = value; }
		public void SetTag(object tag) { listener = tag as ISslEventListener; }
		public void SetRequireTls(bool value) { }
		public object GetContext() { return ssl; }
		public Hashtable GetOptions() { return properties; }

		private void Status(string message) { if (listener != null) listener.FireSSLStatus(message); }

		public void SetCallback(ISocketChannel value) {
			channel = value;
			pipe = new RawPipe(SendRaw);
			ssl = new SslStream(pipe, false, ValidatePeer);
			lastError = null;
			Thread t = new Thread(Handshake);
			t.IsBackground = true;
			t.Start();
		}

		private SslProtocols Protocols() {
			SslProtocols p = (SslProtocols)(enabledProtocols & (int)(SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12 | (SslProtocols)12288));
			return p == SslProtocols.None ? SslProtocols.Tls12 : p;
		}

		private X509Certificate2 LocalCertificate() {
			if (certificate == null || certificate.GetNativeHandle() == IntPtr.Zero) return null;
			return new X509Certificate2(certificate.GetNativeHandle());
		}

		private void Handshake() {
			NativeException error = null;
			try {
				Status("Starting secure channel handshake.");
				X509Certificate2 local = LocalCertificate();
				if (isClient) {
					X509CertificateCollection certs = new X509CertificateCollection();
					if (local != null) certs.Add(local);
					ssl.AuthenticateAsClient(targetHost, certs, Protocols(), false);
				} else {
					ssl.AuthenticateAsServer(local, false, Protocols(), false);
				}
				negotiated = ssl.SslProtocol.ToString().ToUpperInvariant();
				properties["SSLNegotiatedVersion"] = negotiated;
				properties["SSLNegotiatedCipher"] = ssl.CipherAlgorithm.ToString();
				properties["SSLNegotiatedCipherStrength"] = ssl.CipherStrength.ToString();
				properties["SSLNegotiatedHash"] = ssl.HashAlgorithm.ToString();
				properties["SSLNegotiatedKeyExchange"] = ssl.KeyExchangeAlgorithm.ToString();
				Status("Secure channel established: " + negotiated + ", " + ssl.CipherAlgorithm + " " + ssl.CipherStrength + " bits.");
			} catch (Exception ex) {
				error = ex is NativeException ? (NativeException)ex : new NativeException(ex, 273, "SSL handshake failed: " + (ex.InnerException != null ? ex.InnerException.Message : ex.Message));
				lastError = error;
			}
			TcpClientControl client = listener as TcpClientControl;
			if (client != null) client.OnSslHandshakeComplete(error);
			if (error != null) return;
			channel.Connect();
			Pump();
		}

		private bool ValidatePeer(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors errors) {
			if (cert == null) return !isClient;
			bool[] accept = { errors == SslPolicyErrors.None || !verifyCertificate };
			string status = errors == SslPolicyErrors.None ? "OK" : errors.ToString();
			if (listener != null) listener.FireSSLServerAuthentication(cert.GetRawCertData(), cert.Subject, cert.Issuer, status, accept);
			return accept[0];
		}

		// Decrypted data: kept here and offered to the channel as it arrives.
		private void Pump() {
			byte[] buf = new byte[16384];
			while (true) {
				int n;
				try { n = ssl.Read(buf, 0, buf.Length); } catch (Exception ex) { lastError = new NativeException(ex); n = 0; }
				lock (readLock) {
					if (n > 0) {
						if (plainCount + n > plain.Length) Array.Resize(ref plain, plainCount + n);
						Buffer.BlockCopy(buf, 0, plain, plainCount, n);
						plainCount += n;
					}
					int taken = channel.ReceiveData(plain, 0, plainCount);
					Consume(taken);
				}
				if (n <= 0) { channel.SetBlocking(true); return; }
			}
		}

		private void Consume(int count) {
			Buffer.BlockCopy(plain, count, plain, 0, plainCount - count);
			plainCount -= count;
		}

		public bool IsOpen() { lock (readLock) return plainCount > 0; }

		public int ReadBytes(byte[] buffer, int offset, int count) {
			lock (readLock) {
				count = Math.Min(Math.Min(buffer.Length - offset, count), plainCount);
				Buffer.BlockCopy(plain, 0, buffer, offset, count);
				Consume(count);
				return count;
			}
		}

		/// <summary>Raw bytes from the network; 0 bytes = the peer closed.</summary>
		public void WriteRange(byte[] buffer, int offset, int count) { pipe.Push(buffer, offset, count); }

		/// <summary>Application data to encrypt and send.</summary>
		public void WriteBlock(byte[] buffer, int offset, int count, int flags) {
			if (ssl == null || !ssl.IsAuthenticated) throw new System.Net.Sockets.SocketException(10035);
			ssl.Write(buffer, offset, count);
		}

		public void ResetSession() {
			if (pipe != null) pipe.Push(null, 0, 0);
			if (ssl != null) ssl.Dispose();
			ssl = null;
			lock (readLock) plainCount = 0;
		}

		private void SendRaw(byte[] data, int offset, int count) { channel.SendData(data, offset, count, 1, count); }

		// The stream SslStream reads the channel's raw bytes from and writes records to (also the async channel's
		// SslStreamReader's).
		internal class RawPipe : Stream {
			private readonly Action<byte[], int, int> write;
			private readonly Queue<byte[]> chunks = new Queue<byte[]>();
			private byte[] current;
			private int pos;
			private bool closed;

			public RawPipe(Action<byte[], int, int> write) { this.write = write; }

			public void Push(byte[] data, int offset, int count) {
				lock (chunks) {
					if (count == 0) closed = true;
					else { byte[] c = new byte[count]; Buffer.BlockCopy(data, offset, c, 0, count); chunks.Enqueue(c); }
					Monitor.PulseAll(chunks);
				}
			}

			public override int Read(byte[] buffer, int offset, int count) {
				lock (chunks) {
					while ((current == null || pos == current.Length) && chunks.Count == 0 && !closed) Monitor.Wait(chunks);
					if (current == null || pos == current.Length) {
						if (chunks.Count == 0) return 0;
						current = chunks.Dequeue();
						pos = 0;
					}
					int n = Math.Min(count, current.Length - pos);
					Buffer.BlockCopy(current, pos, buffer, offset, n);
					pos += n;
					return n;
				}
			}

			public override void Write(byte[] buffer, int offset, int count) { write(buffer, offset, count); }
			public override void Flush() { }
			public override bool CanRead { get { return true; } }
			public override bool CanWrite { get { return true; } }
			public override bool CanSeek { get { return false; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
		}

		// ---- TLS name tables ----

		/// <summary>The signature_algorithms list ("sha256-rsa,ecdsa_secp256r1_sha256,…") as 2-byte scheme codes.</summary>
		public static byte[] EncodeSignatureAlgorithms(string names) {
			List<byte> r = new List<byte>();
			foreach (string n in StringUtil.Split(names ?? "", ",", true, true)) {
				if (n.Trim().Length == 0) continue;
				int code = BitLength._mQc(n);
				r.Add((byte)(code >> 8));
				r.Add((byte)code);
			}
			return r.ToArray();
		}

		/// <summary>"hash-signature" name of a TLS 1.2 scheme code (sha256-rsa), the IANA name otherwise.</summary>
		public static string GetHashNameFromScheme(int scheme) {
			string[] hashes = { "", "md5", "sha1", "sha224", "sha256", "sha384", "sha512" };
			string[] sigs = { "", "rsa", "dsa", "ecdsa" };
			int h = scheme >> 8, s = scheme & 0xFF;
			if (h >= 1 && h <= 6 && s >= 1 && s <= 3) return hashes[h] + "-" + sigs[s];
			return BitLength.GetSignatureSchemeName(scheme);
		}

		public static string FormatCipherSuites(int[] suites) {
			StringBuilder sb = new StringBuilder("Cipher suites:");
			foreach (int s in suites) sb.Append(" 0x").Append(s.ToString("X4"));
			return sb.ToString();
		}

		public static bool IsIpAddress(string host) {
			IPAddress ip;
			return host != null && IPAddress.TryParse(host, out ip);
		}

		private static string ValidateSchemes(string value) {
			foreach (string n in StringUtil.Split(value ?? "", ",", true, true))
				if (n.Trim().Length > 0) BitLength._mQc(n); // throws on an unknown name
			return value;
		}
		public static string ValidateTls12SignatureAlgorithms(string value) { return ValidateSchemes(value); }
		public static string ValidateTls13SignatureAlgorithms(string value) { return ValidateSchemes(value); }

		/// <summary>Checks each group name (ecdhe_secp256r1, x25519, ffdhe2048, …); the legacy curves
		/// below secp256r1 (23) are refused in TLS 1.3 lists.</summary>
		public static string ValidateSupportedGroups(string value, bool tls13) {
			foreach (string n in StringUtil.Split(value ?? "", ",", true, true)) {
				string g = n.Trim();
				if (g.Length == 0) continue;
				if (g.StartsWith("ecdhe_", StringComparison.OrdinalIgnoreCase)) g = g.Substring(6);
				else if (g.StartsWith("dhe_", StringComparison.OrdinalIgnoreCase)) g = g.Substring(4);
				int id = BitLength.ParseGroupName(g);
				if (tls13 && id < 23) throw new NativeException(202, "Group not allowed in TLS 1.3: " + n);
			}
			return value;
		}
	}
}
