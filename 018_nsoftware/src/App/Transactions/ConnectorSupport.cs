// Written from their callers (absent from the part): what the Web Connector engine (QbwcSoapHandler in
// ZenviRio.cs) uses to read a SOAP call and write its answer: the event interface its component
// implements, the HTTP body stream, the byte buffer, the SOAP reader and the .qwc file stream.
using System;
using System.IO;

namespace App.Transactions {
	/// <summary>Events the Web Connector engine raises on its component, one per SOAP operation.</summary>
	internal interface IConnectorEvents {
		void FireError(int errorCode, string description);
		void FireAuthenticate(string strUserName, string strPassword, bool[] cancel, bool[] authEventBuzy, bool[] authEventNone, string[] ticket, string[] webPage, int[] percentageCompleted, int[] warningCode);
		void FireClientVersion(string lowestSupportedVersion, string[] currentVersion, string[] suggestedURL, string[] supportedVersions);
		void FireCloseConnection(string ticket, string[] result);
		void FireConnectionError(string ticket, string hresult, string message, string[] retVal);
		void FireGetInteractiveURL(string ticket, string[] retVal);
		void FireGetLastError(string ticket, bool[] noOp, bool[] interactiveMode, string[] lastError);
		void FireInteractiveDone(string ticket, string[] retVal);
		void FireInteractiveRejected(string ticket, string reason, string[] retVal);
		void FireReceiveResponse(string ticket, string strHCPResponse, string strHRESULT, string strMessage, bool holdMessageState, int[] percentageCompleted);
		void FireSendRequest(string ticket, string hostRet, string compRet, string prefRet, string strCompanyFileName, string qbXMLCountry, int qbXMLMajorVers, int qbXMLMinorVers, string[] requestXML);
		void FireServerVersion(string[] version);
	}

	/// <summary>An HTTP request or response body: reads give -1 at its end.</summary>
	internal class HttpStream : Stream {
		private readonly Stream inner;

		public HttpStream(Stream inner) {
			this.inner = inner;
		}

		/// <summary>Reads into buffer; -1 at the end of the body.</summary>
		public int Nl(byte[] buffer) {
			int count = inner.Read(buffer, 0, buffer.Length);
			return count == 0 ? -1 : count;
		}

		/// <summary>Writes all of data.</summary>
		public void NN(byte[] data) { inner.Write(data, 0, data.Length); }

		/// <summary>Flushes what was written.</summary>
		public void H() { inner.Flush(); }

		public override bool CanRead { get { return inner.CanRead; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return inner.CanWrite; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public override void Flush() { inner.Flush(); }
		public override int Read(byte[] buffer, int offset, int count) { return inner.Read(buffer, offset, count); }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
		public override void Write(byte[] buffer, int offset, int count) { inner.Write(buffer, offset, count); }
	}

	/// <summary>A growing byte buffer.</summary>
	internal sealed class MemoryBuffer : MemoryStream {
		public void A(byte[] buffer, int offset, int count) { Write(buffer, offset, count); }
		public int s() { return (int) Length; }
		public byte[] D() { return ToArray(); }
	}

	/// <summary>Reads a SOAP message by element paths such as "/Envelope/Body/[1]" (namespace prefixes are not part of a path).</summary>
	internal sealed class SoapXmlReader : QbXmlRequest {
		public SoapXmlReader(object owner, object syncRoot) { }

		/// <summary>Whether the path exists (the cursor stays).</summary>
		public bool s(string path) { return hN(path); }
	}

	/// <summary>The path of the .qwc file to write.</summary>
	internal sealed class QwcFileHandle {
		internal readonly string Path;

		public QwcFileHandle(string path) {
			Path = path;
		}

		/// <summary>Whether the file exists.</summary>
		public bool V() { return File.Exists(Path); }

		/// <summary>Creates the file when it does not exist yet; true when it was created.</summary>
		public bool P() {
			if (File.Exists(Path)) return false;
			File.Create(Path).Close();
			return true;
		}
	}

	/// <summary>Writes the .qwc file: over its content, or after it when append is set.</summary>
	internal sealed class QwcFileStream : FileStream {
		public QwcFileStream(QwcFileHandle file, bool append) : base(file.Path, append ? FileMode.Append : FileMode.Truncate, FileAccess.Write) { }
	}
}
