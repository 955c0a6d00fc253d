using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TlsHandshake;
using Xunit;

// The asynchronous CertMgr component's engine (AsyncCertificateManager, created in the component's constructor
// behind the licence check): a self-signed certificate created into a PFX blob store and listed back from it;
// an Ed25519 self-signed certificate; a malformed certificate request.
public class AsyncCertMgrTests {
	class Sink : CertificateEventSink {
		public readonly List<string> Listed = new List<string>();
		public Task FireCertChain(byte[] c, string s, string i, string n, int ts, int ti, CancellationToken t) { return Task.CompletedTask; }
		public Task FireCertList(byte[] c, string s, string i, string n, bool key, CancellationToken t) { Listed.Add(s + " " + key); return Task.CompletedTask; }
		public Task FireKeyList(string c, int k, string a, int l, CancellationToken t) { return Task.CompletedTask; }
		public Task FireError(int e, string d, CancellationToken t) { return Task.CompletedTask; }
		public Task FireStoreList(string s, CancellationToken t) { return Task.CompletedTask; }
		public Task FireLog(int l, string m, string k, CancellationToken t) { return Task.CompletedTask; }
	}

	[Fact]
	public async Task CreatesCertificateIntoPfxBlobAndListsIt() {
		Sink sink = new Sink();
		AsyncCertificateManager m = new AsyncCertificateManager(sink, new EventCallRunner(new AsyncReentrantLock()));
		m.SetStoreType(3); m.SetPassword("pw");
		await m.CreateCertificateAsync("CN=a9 test", 7);
		Assert.NotNull(m.GetCertificate());
		Assert.True(m.GetStoreContent().Length > 100);
		await m.ListPkcs11SlotsAsync();
		Assert.Equal(new[] { "CN=a9 test True" }, sink.Listed);
	}

	// RFC 5280 4.1.1.2: the outer signatureAlgorithm equals the TBS signature field; RFC 8410 leaves EdDSA
	// parameters absent in both.
	[Fact]
	public async Task CreatesEd25519CertificateWithMatchingSignatureAlgorithms() {
		AsyncCertificateManager m = new AsyncCertificateManager(new Sink(), new EventCallRunner(new AsyncReentrantLock()));
		m.SetStoreType(3); m.SetPassword("pw");
		await m.ConfigAsync("CertPublicKeyAlgorithm=Ed25519");
		await m.CreateCertificateAsync("CN=ed test", 7);
		Org.BouncyCastle.Asn1.X509.X509CertificateStructure c =
			new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(m.GetCertificate().GetCertificateBytes()).CertificateStructure;
		Assert.Equal(c.SignatureAlgorithm.GetEncoded(), c.TbsCertificate.Signature.GetEncoded());
	}

	// A PKCS#7 bundle of two unrelated certificates lists both; the chain sort keeps what is outside the chain.
	[Fact]
	public async Task Pkcs7BlobListsCertificatesOutsideTheChain() {
		Org.BouncyCastle.Asn1.Asn1EncodableVector certs = new Org.BouncyCastle.Asn1.Asn1EncodableVector();
		foreach (string subject in new[] { "CN=p7 one", "CN=p7 two" }) {
			AsyncCertificateManager c = new AsyncCertificateManager(new Sink(), new EventCallRunner(new AsyncReentrantLock()));
			c.SetStoreType(3); c.SetPassword("pw");
			await c.CreateCertificateAsync(subject, 7);
			certs.Add(Org.BouncyCastle.Asn1.Asn1Object.FromByteArray(c.GetCertificate().GetCertificateBytes()));
		}
		Org.BouncyCastle.Asn1.Cms.SignedData signed = new Org.BouncyCastle.Asn1.Cms.SignedData(new Org.BouncyCastle.Asn1.DerSet(),
			new Org.BouncyCastle.Asn1.Cms.ContentInfo(Org.BouncyCastle.Asn1.Cms.CmsObjectIdentifiers.Data, null), new Org.BouncyCastle.Asn1.DerSet(certs), null, new Org.BouncyCastle.Asn1.DerSet());
		Sink sink = new Sink();
		AsyncCertificateManager m = new AsyncCertificateManager(sink, new EventCallRunner(new AsyncReentrantLock()));
		m.SetStoreType(12);
		m.SetStoreContent(new Org.BouncyCastle.Asn1.Cms.ContentInfo(Org.BouncyCastle.Asn1.Cms.CmsObjectIdentifiers.SignedData, signed).GetEncoded());
		await m.ListPkcs11SlotsAsync();
		Assert.Equal(2, sink.Listed.Count);
	}

	[Fact]
	public async Task MalformedRequestFails() {
		AsyncCertificateManager m = new AsyncCertificateManager(new Sink(), null);
		await Assert.ThrowsAsync<MailException>(() => m.ReadCertificateAsync("not a request"));
	}
}
