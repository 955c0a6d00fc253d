using System.Collections;

namespace FtpClient {
	/// <summary>
	/// HttpEngine as the SOAP engine (SoapClient) uses it: operations by number (as SendMessage), the request
	/// body and content type, the SOAPAction header step, and the error an operation keeps until it is no
	/// longer busy.
	/// </summary>
	internal partial class HttpEngine {
		public virtual void RunOperation(int operation) { SendMessage(operation); }
		/// <summary>The operation running (0: none).</summary>
		public virtual int GetStatus() { return idle ? 0 : 1; }
		public virtual void Cancel() { interrupt(); }
		/// <summary>Stops the request under way (its own connection) as well as the shared one.</summary>
		public override void Interrupt() { interrupt(); base.Interrupt(); }
		/// <summary>Headers the subclass adds to every request.</summary>
		protected internal virtual void AppendSoapAction(HeaderBuilder headers) { }
		// The settings chain: ReadOption -> GetOptionValue (SoapClient) -> GetServerProperty (DavClient) -> ProcessOption.
		protected internal virtual string GetOptionValue(SettingAccessor setting) { return GetServerProperty(setting); }
		protected internal virtual string GetServerProperty(SettingAccessor setting) { return ProcessOption(setting); }

		public byte[] GetPostData() { return getPostDataB(); }
		public void SetPostData(byte[] value) { setPostDataB(value); }
		public byte[] GetTransferredData() { return getTransferredDataB(); }
		public string GetRequestContentType() { return getContentType(); }
		public void SetRequestContentType(string value) { setContentType(value); }
		public string GetResponseContentType() { return GetContentType(); }
		public string GetPragma() { return getPragma(); }
		public void SetPragma(string value) { setPragma(value); }

		/// <summary>Nothing to check before a request: the URL is checked when it is sent.</summary>
		protected internal void ValidateState() { }
		protected internal void ResetConnection() { CloseConnection(); }

		/// <summary>The error of the last operation, raised by FireLastError once the operation has ended.</summary>
		protected internal EngineException2 lastError;
		protected internal void StoreError(EngineException2 error) { lastError = error; }
		protected internal void FireLastError() {
			EngineException2 error = lastError;
			lastError = null;
			if (error != null) throw error;
		}

		/// <summary>Per direction: the byte count a transfer will have, for the percentage done.</summary>
		protected internal TransferSize[] transferBuffers = { new TransferSize(), new TransferSize() };
		protected internal void InitializeOffset(long offset) { transferBuffers[0].Start = transferBuffers[1].Start = offset; }
		/// <summary>Transfers are kept in TransferredData (the engine always does so).</summary>
		protected internal void SetBufferTransfers(bool value) { }
	}

	internal sealed partial class TransferSize {
		public long Start, Total;
		/// <summary>Percent done after the given byte count (0 while the size is unknown).</summary>
		public int GetBytes(long done) { return Total <= 0 ? 0 : (int) ((Start + done) * 100 / Total); }
	}

	internal sealed partial class HeaderBuilder {
		public string Build() { return o(); }
	}

	internal sealed partial class SettingAccessor {
		public bool IsRead() { return IsQuery(); }
		public string GetText() { return GetString(); }
	}

	internal sealed partial class BodyEncoder {
		public void SetText(string text) { SetString(text); }
		public byte[] Slice(int begin, int end) { return ByteArrayHelper.u(ToArray(), begin, end - begin); }
		public int GetLength() { return T(); }
	}

	internal partial class DirEntryList2 {
		/// <summary>Cuts the list to the count (only shortening: entries are records the caller adds).</summary>
		public void SetCount(int count) { if (count < Count) RemoveRange(count, Count - count); }
	}
}
