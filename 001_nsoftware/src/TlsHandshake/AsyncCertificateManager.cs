using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	// The engine the asynchronous CertMgr component calls, written from its calls. The shipped
	// TlsHandshake.CertificateManager stands on the async certificate/crypto layer, which is absent, so
	// this drives the built CertificateTools.CertificateManager (the same operations under their sync
	// names) and relays its events to the component's CertificateEventSink.
	internal class AsyncCertificateManager : LicenseChecker, CertificateTools.ICertificateEventListener {
		private readonly CertificateEventSink component;
		private readonly CertificateTools.CertificateManager certs;

		internal AsyncCertificateManager(object owner, object context) : base(owner) {
			component = owner as CertificateEventSink;
			certs = new CertificateTools.CertificateManager(this, context);
		}

		public new string GetCharset() { return certs.GetCharset(); }
		public new object GetSyncRoot() { return certs.GetSyncRoot(); }
		public new void SetSyncRoot(object value) { certs.SetSyncRoot(value); }
		// An exception of an event handler ends the running call, as in the sync engine.
		public new void ReportError(MailException error) { certs.RaiseEventError(new CertificateTools.NativeException(error, error.GetErrorCode(), error.Message)); }

		public Certificate2 GetCertificate() { return certs.GetCertificate(); }
		public void SetCertificate(Certificate2 value) { Run(() => certs.SetCertificate(value)); }
		public Asn1Support.ObjectList GetCertificateExtensions() { return certs.GetExtensionList(); }
		public string GetExportFormat() { return certs.GetExportFormat(); }
		public void SetExportFormat(string value) { certs.SetExportFormat(value); }
		public bool GetExportPrivateKey() { return certs.GetExportPrivateKey(); }
		public void SetExportPrivateKey(bool value) { certs.SetExportPrivateKey(value); }
		public byte[] GetExportedData() { return certs.GetExportedData(); }
		public string GetPassword() { return certs.GetStorePassword(); }
		public void SetPassword(string value) { certs.SetStorePassword(value); }
		public byte[] GetStoreContent() { return certs.GetCertData(); }
		public void SetStoreContent(byte[] value) { certs.SetCertData(value); }
		public int GetStoreType() { return certs.GetStoreType(); }
		public void SetStoreType(int value) { certs.SetStoreType(value); }

		public override async Task<string> ConfigAsync(string text) { return Run(() => certs.Config(text)); }
		public async Task AssignCertificateAsync(string fileName) { Run(() => certs.LoadCertificate(fileName)); }
		public async Task WriteCertificateFileAsync(string fileName) { Run(() => certs.SaveCertificate(fileName)); }
		public async Task CreateCertificateAsync(string subject, int serialNumber) { Run(() => certs.CreateCertificate(subject, serialNumber)); }
		public async Task IssueCertificateAsync(string subject, int serialNumber) { Run(() => certs.IssueCertificate(subject, serialNumber)); }
		public async Task DeleteCertificateAsync() { Run(() => certs.ClearCertificate()); }
		public async Task ParseCertificateAsync(string certFile, string password, string subject) { Run(() => certs.ImportPfxCertificate(certFile, password, subject)); }
		public async Task ExportCertificateAsync(string certFile, string password) { Run(() => certs.ExportCertificate(certFile, password)); }
		public async Task CreateKeyAsync(string keyName) { Run(() => certs.GenerateKey(keyName)); }
		public async Task RemoveKeyAsync(string keyName) { Run(() => CertificateTools.NetworkNative.DeleteCngKey(keyName, 0, certs.GetKsp())); }
		public async Task<string> GenerateCsrAsync(string subject, string keyName) { return Run(() => certs.CreateCsr(subject, keyName)); }
		public async Task<string> SignCsrAsync(byte[] csr, int serialNumber) { return Run(() => certs.SignCsr(csr, serialNumber)); }
		public async Task<string> ReadCertificateAsync(string csr) { return Run(() => certs.LoadPkcs12Certificate(csr)); }
		public async Task ImportSignedCsrAsync(byte[] signedCsr, string keyName) { Run(() => certs.ImportSignedCsr(signedCsr, keyName)); }
		public async Task<string> ListSystemStoresAsync() { return Run(() => certs.ListCryptoProviders()); }
		public async Task ResetAsync() { certs.Reset(); }
		public async Task<string> GetCurrentUserStoresAsync() { return Run(() => certs.ListStoresCurrentUser()); }
		public async Task<string> GetLocalMachineStoresAsync() { return Run(() => certs.ListStoresLocalMachine()); }
		public async Task<string> ListPkcs11SlotsAsync() { return Run(() => certs.ListCertificates()); }
		public async Task<string> ListCertificatesAsync() { return Run(() => certs.ListCertificateChain()); }
		public async Task CheckCrlStatusAsync() { Run(() => certs.CheckCrlStatus()); }
		public async Task CheckOcspStatusAsync() { Run(() => certs.CheckOcspStatus()); }
		public override void Dispose(bool disposing) { certs.Dispose(); base.Dispose(disposing); }

		// The engine's errors carry its codes; they reach the caller as this engine's own.
		private static void Run(Action action) { Run(() => { action(); return 0; }); }
		private static T Run<T>(Func<T> action) {
			try { return action(); }
			catch (CertificateTools.NativeException e) { throw new MailException(e, e.GetErrorCode(), e.Message); }
		}

		public void FireCertChain(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, int trustStatus, int trustInfo) { Relay(component?.FireCertChain(certEncoded, certSubject, certIssuer, certSerialNumber, trustStatus, trustInfo, Token)); }
		public void FireCertList(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, bool hasPrivateKey) { Relay(component?.FireCertList(certEncoded, certSubject, certIssuer, certSerialNumber, hasPrivateKey, Token)); }
		public void FireKeyList(string keyContainer, int keyType, string algId, int keyLen) { Relay(component?.FireKeyList(keyContainer, keyType, algId, keyLen, Token)); }
		public void FireError(int errorCode, string description) { Relay(component?.FireError(errorCode, description, Token)); }
		public void FireStoreList(string certStore) { Relay(component?.FireStoreList(certStore, Token)); }
		public void FireLog(int logLevel, string message, string logType) { Relay(component?.FireLog(logLevel, message, logType, Token)); }
		private static void Relay(Task fired) { if (fired != null) fired.GetAwaiter().GetResult(); }
	}
}
