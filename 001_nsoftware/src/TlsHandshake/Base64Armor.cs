using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	// Absent engine of the asynchronous NetCode component, written from its caller: the async
	// counterpart of CertificateTools.AuthBuffer, whose coder it drives. Progress and errors go to the
	// component's INetCodeComponent events.
	internal class Base64Armor : LicenseChecker, CertificateTools.IProgressErrorListener {
		private readonly INetCodeComponent component;
		private readonly CertificateTools.AuthBuffer coder;

		internal Base64Armor(object owner, object context) : base(owner) {
			component = owner as INetCodeComponent;
			coder = new CertificateTools.AuthBuffer(this, null);
		}

		public void SetProduct(string value) { SetProductName(value); }
		public void SetBuild(string value) { SetBuildNumber(value); }
		public byte[] GetDecodedData() { return coder.GetDecodedData(); }
		public void SetDecodedData(byte[] value) { coder.SetDecodedData(value); }
		public byte[] GetEncodedData() { return coder.GetEncodedData(); }
		public void SetEncodedData(byte[] value) { coder.SetEncodedData(value); }
		public string GetDecodedFile() { return coder.GetDecodedFile(); }
		public void SetDecodedFile(string value) { coder.SetDecodedFile(value); }
		public string GetEncodedFile() { return coder.GetEncodedFile(); }
		public void SetEncodedFile(string value) { coder.SetEncodedFile(value); }
		public string GetFileName() { return coder.GetFileName(); }
		public void SetFileName(string value) { coder.SetFileName(value); }
		public int GetFormat() { return coder.GetFormat(); }
		public void SetFormat(int value) { Run(() => coder.SetFormat(value)); }
		public string GetMode() { return coder.GetMode(); }
		public void SetMode(string value) { coder.SetMode(value); }
		public bool GetOverwrite() { return coder.GetOverwrite(); }
		public void SetOverwrite(bool value) { coder.SetOverwrite(value); }
		public int GetProgressStep() { return coder.GetProgressStep(); }
		public void SetProgressStep(int value) { coder.SetProgressStep(value); }
		public int GetFileCount() { return coder.GetFileCount(); }
		public void HandleEventError(MailException error) { OnError(error); }

		public async Task EncodeAsync() { Run(() => coder.Encode()); }
		public async Task DecodeAsync() { Run(() => coder.Decode()); }
		public async Task ResetAsync() { coder.Reset(); }
		public async Task ResetDataAsync() { coder.ResetData(); }
		public async Task SetInputStreamAsync(Common.StreamAdapter stream) {
			coder.SetInputStream(Asn1Support.ByteStream.FromStream(Common.StreamAdapter.GetStream(stream)));
		}
		public async Task SetOutputStreamAsync(Common.StreamAdapter stream) {
			coder.SetOutputStream(Asn1Support.ByteStream.FromStream(Common.StreamAdapter.GetStream(stream)));
		}

		// The coder's errors carry its codes; they reach the caller as the engine's own.
		private static void Run(Action action) {
			try { action(); }
			catch (CertificateTools.NativeException e) { throw new MailException(e, e.GetErrorCode(), e.Message); }
		}

		public void FireProgress(int percentDone) {
			if (component != null) component.FireProgress(percentDone, Token).GetAwaiter().GetResult();
		}
		public void FireError(int errorCode, string description) {
			if (component != null) component.FireError(errorCode, description, Token).GetAwaiter().GetResult();
		}
	}
}
