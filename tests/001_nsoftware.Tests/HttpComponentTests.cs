using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using CertificateTools;
using nsoftware.IPWorks;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Xunit;

// HTTP: its engine HttpClient2 with the component as listener, against a peer on 127.0.0.1.
public class HttpComponentTests {
	[Fact]
	public void GetFollowsRedirectAndFiresStatus() {
		using (var peer = new WebTestPeer((path, req) => path == "/old"
				? "HTTP/1.1 302 Found\r\nLocation: /new\r\nContent-Length: 0\r\n\r\n"
				: "HTTP/1.1 200 OK\r\nTransfer-Encoding: chunked\r\n\r\n2\r\npl\r\n3\r\nain\r\n0\r\n\r\n")) {
			HttpClient2 engine = WebWiring.Wire(out HTTP http, (c, sync) => new HttpClient2(c, sync));
			int status = 0;
			http.OnStatus += (s, e) => status = e.StatusCode;
			engine.SetFollowRedirects(1);
			engine.Get(peer.Url + "/old");
			Assert.Equal(200, status);
			Assert.Equal("plain", WebWiring.Raw.GetString(engine.GetResponseBody()));
		}
	}

	[Fact]
	public void ServerErrorAndRefusedConnectionFail() {
		using (var peer = new WebTestPeer((path, req) => WebTestPeer.Response("500 Oops", "text/plain", "no"))) {
			HttpClient2 engine = WebWiring.Wire(out HTTP http, (c, sync) => new HttpClient2(c, sync));
			Assert.Equal(151, Assert.Throws<NativeException>(() => engine.Get(peer.Url + "/")).GetCode());
			Assert.Throws<NativeException>(() => engine.Get("http://127.0.0.1:" + WebWiring.ClosedPort() + "/"));
		}
	}

	[Fact]
	public void NtlmSealedMessageIsCheckedAgainstItsSignature() {
		var ntlm = new NtlmAuthenticator(false, false, false);
		ntlm.CreateToken("NTLM", "user", "DOM", "pw", "host", null, null);
		byte[] challenge = new byte[48];
		Encoding.ASCII.GetBytes("NTLMSSP\0").CopyTo(challenge, 0);
		challenge[8] = 2;
		BitConverter.GetBytes(0x1 | 0x10 | 0x20 | 0x200 | 0x80000 | 0x20000000 | 0x40000000).CopyTo(challenge, 20);
		byte[] auth = ntlm.CreateToken("NTLM", "user", "DOM", "pw", "host", challenge, null);
		Func<int, byte[]> field = ofs => auth.Skip(BitConverter.ToInt32(auth, ofs + 4)).Take(BitConverter.ToUInt16(auth, ofs)).ToArray();
		var md4 = new MD4Digest();
		byte[] pw = Encoding.Unicode.GetBytes("pw"), ntHash = new byte[16];
		md4.BlockUpdate(pw, 0, pw.Length);
		md4.DoFinal(ntHash, 0);
		byte[] v2 = new HMACMD5(ntHash).ComputeHash(Encoding.Unicode.GetBytes("USERDOM"));
		byte[] baseKey = new HMACMD5(v2).ComputeHash(field(20).Take(16).ToArray());
		var rc4 = new RC4Engine();
		Func<byte[], byte[]> crypt = d => { var o = new byte[d.Length]; rc4.ProcessBytes(d, 0, d.Length, o, 0); return o; };
		rc4.Init(true, new KeyParameter(baseKey));
		byte[] key = crypt(field(52));
		Func<string, byte[]> derive = magic => MD5.Create().ComputeHash(key.Concat(Encoding.ASCII.GetBytes("session key to server-to-client " + magic + " key magic constant\0")).ToArray());
		rc4.Init(true, new KeyParameter(derive("sealing")));
		Func<int, byte[], byte[]> seal = (seq, plain) => {
			byte[] seqBytes = BitConverter.GetBytes(seq), body = crypt(plain);
			byte[] mac = crypt(new HMACMD5(derive("signing")).ComputeHash(seqBytes.Concat(plain).ToArray()).Take(8).ToArray());
			return new byte[] { 1, 0, 0, 0 }.Concat(mac).Concat(seqBytes).Concat(body).ToArray();
		};
		Assert.Equal("first", Encoding.ASCII.GetString(ntlm.ProcessChallenge(seal(0, Encoding.ASCII.GetBytes("first")), 0, new bool[1])));
		byte[] altered = seal(1, Encoding.ASCII.GetBytes("second"));
		altered[16] ^= 1;
		Assert.Throws<NativeException>(() => ntlm.ProcessChallenge(altered, 0, new bool[1]));
	}
}
