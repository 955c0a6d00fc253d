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
		// The coder under the names the TCP engines use (TransferSession's CRAM-MD5 answer, LDAP's values):
		// format, line wrapping, encoded/decoded data, and the action (1 decodes, 2 encodes).
		public void _fSG(int format) { SetFormat(format); }
		public void _QlE(bool wrap) { coder.SetWrap(wrap); }
		public void _7Nf(byte[] value) { SetEncodedData(value); }
		public void _qSA(byte[] value) { SetDecodedData(value); }
		public byte[] _8BE() { return GetDecodedData(); }
		public byte[] _aPC() { return GetEncodedData(); }
		public void _C1D(int action) { if (action == 1) Run(() => coder.Decode()); else if (action == 2) Run(() => coder.Encode()); }
		// The same under the mail engines' names (ActionRunner's AUTH LOGIN, MimeEncoding's encoded words), as the
		// sync AuthBuffer has them: one input, an action (1 decodes, 2 encodes) and its output.
		public void SetDirection(int format) { SetFormat(format); }
		public void SetWrapLines(bool wrap) { coder.SetWrap(wrap); }
		public void SetInputData(byte[] value) { coder.SetInput(value); }
		public void SetInput(byte[] value) { coder.SetInput(value); }
		public async Task EncodeAsync(int action) { Run(() => coder.Encode(action)); }
		public void SetAction(int action) { Run(() => coder.Encode(action)); }
		public byte[] GetOutputData() { return coder.GetOutput(); }
		public byte[] GetOutput() { return coder.GetOutput(); }
		// DigestAuthenticator2's names for the same coder (the sync AuthBuffer decodes leniently in any case).
		public void SetStrict(bool strict) { }
		public void SetEncodedInput(byte[] value) { SetEncodedData(value); }
		public void SetDecodedInput(byte[] value) { SetDecodedData(value); }
		public byte[] GetDecodedOutput() { return GetDecodedData(); }
		public byte[] GetEncodedOutput() { return GetEncodedData(); }
		// Directive's URL decoding: the byte written as two hex digits at pos ("%41" -> 'A').
		public static byte _1qH(byte[] data, int pos) { return (byte)System.Convert.ToInt32(System.Text.Encoding.ASCII.GetString(data, pos, 2), 16); }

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
