using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	// The engine the asynchronous MIME component calls, written from its calls. The shipped MimeMessage
	// stands on a second MimePart dialect and on stream, filter and codec classes that are absent, so this
	// drives the built CertificateTools.MimeEngine (the sync MIME's engine; each call below is the one the
	// sync component makes for the same property or method) and relays its events to IMultipartEvents.
	internal class AsyncMimeEngine : LicenseChecker, CertificateTools.IMimePartListener {
		private readonly IMultipartEvents component;
		private readonly CertificateTools.MimeEngine mime;

		internal AsyncMimeEngine(object owner, object context) : base(owner) {
			component = owner as IMultipartEvents;
			mime = new CertificateTools.MimeEngine(this, context);
		}

		public new string GetCharset() { return mime._gEb(); }
		public new object GetSyncRoot() { return mime._1IC(); }
		public new void SetSyncRoot(object value) { mime._aZI(value); }
		public string GetBoundary() { return mime._KxG(); }
		public void SetBoundary(string value) { Run(() => mime._vHb(value)); }
		public string GetRootContentType() { return mime._Zui(); }
		public void SetRootContentType(string value) { Run(() => mime._yyj(value)); }
		public string GetRootContentLocation() { return mime._jvj(); }
		public void SetRootContentLocation(string value) { mime._GSc(value); }
		public byte[] GetRootBody() { return mime._oC(); }
		public void SetRootBody(byte[] value) { mime._Oli(value); }
		public string GetRootCharset() { return Run(() => mime._zxE()); }
		public void SetRootCharset(string value) { Run(() => mime._YaG(value)); }
		public Asn1Support.ObjectList GetRootHeaders() { return mime._LMD(); }
		public Asn1Support.ObjectList GetParts() { return mime._cJc(); }
		// An exception of an event handler ends the running call, as in the sync engine.
		public new void ReportError(MailException error) { mime._N0G(new CertificateTools.NativeException(error, error.GetErrorCode(), error.Message)); }

		public async Task LoadFileAsync() { Run(() => mime._Xph()); }
		public async Task LoadMemoryAsync() { Run(() => mime._amc()); }
		public async Task LoadStreamAsync(Common.StreamAdapter stream) { Run(() => mime._neg(ToByteStream(stream))); }
		public async Task SaveFileAsync() { Run(() => mime._KeF()); }
		public async Task SaveMemoryAsync() { Run(() => mime._zde()); }
		public async Task SetPendingStreamAsync(Common.StreamAdapter stream) { Run(() => mime._a3j(ToByteStream(stream))); }
		public async Task<byte[]> GetPartBodyAsync(int index) { return Run(() => mime._MDd(index)); }
		public async Task<string> GetPartContentAsync(int index) { return Run(() => mime._FoB(index)); }
		public async Task DecodePartAsync(int index, Common.StreamAdapter stream) { Run(() => mime._oki(index, ToByteStream(stream))); }
		public async Task ResetAsync() { Run(() => mime._wqD()); }
		public async Task ClearAsync() { Run(() => mime._rqb()); }
		protected internal override async Task<string> ProcessOptionAsync(ConfigEntry entry) {
			return Run(() => mime._sjA(entry.IsFlag() ? entry.GetKey() : entry.GetKey() + "=" + entry.GetRawValue()));
		}
		public override void Dispose(bool disposing) { mime.Dispose(); base.Dispose(disposing); }

		private static Asn1Support.ByteStream ToByteStream(Common.StreamAdapter stream) {
			return Asn1Support.ByteStream.FromStream(Common.StreamAdapter.GetStream(stream));
		}
		// The engine's errors carry its codes; they reach the caller as this engine's own.
		private static void Run(Action action) { Run(() => { action(); return 0; }); }
		private static T Run<T>(Func<T> action) {
			try { return action(); }
			catch (CertificateTools.NativeException e) { throw new MailException(e, e.GetErrorCode(), e.Message); }
		}

		public void FireProgress(int percentDone) { Relay(component?.FireProgress(percentDone, Token)); }
		public void FireError(int errorCode, string description) { Relay(component?.FireError(errorCode, description, Token)); }
		public void FireHeader(int partIndex, string field, byte[] value) { Relay(component?.FireHeader(partIndex, field, value, Token)); }
		private static void Relay(Task fired) { if (fired != null) fired.GetAwaiter().GetResult(); }
	}
}
