// Minimal declarations (issue 21): the HTTP common unit's multipart and SAML-adapter classes are absent; only what
// TElHTTPSClient names. The multipart writer list holds the parts TElHTTPSClient.PostMultipart writes itself; reading a
// multipart response raises "unsupported"; the SAML adapter base is abstract (its first-commit subclass
// TElSAMLAdapter, SBXMLSAMLCommon, is not in the build).
using System;
using SBBaseClasses;

namespace SBHTTPSCommon
{
	public class TElHTTPMultipartWriterList : TSBDisposableBase
	{
		readonly System.Collections.Generic.List<TElHTTPMultipartWriterPart> FItems = new System.Collections.Generic.List<TElHTTPMultipartWriterPart>();

		public int Count { get { return FItems.Count; } }

		public TElHTTPMultipartWriterPart this[int Index] { get { return FItems[Index]; } }

		public int Add(TElHTTPMultipartWriterPart Part)
		{
			FItems.Add(Part);
			return FItems.Count - 1;
		}

		public void Insert(int Index, TElHTTPMultipartWriterPart Part) { FItems.Insert(Index, Part); }

		// SOAP attachments (Core.SoapClient): declared, raises "unsupported".
		public int AddContentStream(string ContentID, string ContentType, System.IO.Stream Stream, bool CloseStream) { throw new EElHTTPSError("Multipart attachments are not supported"); }
	}

	public class TElHTTPMultipartReaderPart : TSBDisposableBase
	{
		public bool IsMultipart { get { throw new EElHTTPSError("Multipart responses are not supported"); } }
		public byte[] Content { get { throw new EElHTTPSError("Multipart responses are not supported"); } }
		public string FileName { get { throw new EElHTTPSError("Multipart responses are not supported"); } }
		public long ContentStartPos { get { throw new EElHTTPSError("Multipart responses are not supported"); } }
		public long ContentSize { get { throw new EElHTTPSError("Multipart responses are not supported"); } }
	}

	public class TElHTTPMultipartReaderList : TSBDisposableBase
	{
		public int Count { get { return 0; } }

		public TElHTTPMultipartReaderPart get_ValuesByIndex(int Index) { throw new EElHTTPSError("Multipart responses are not supported"); }

		// The HTTP server's request filters (TElSimpleHTTPSServer): declared, raise "unsupported".
		public TElHTTPMultipartReaderPart this[string Name] { get { throw new EElHTTPSError("Multipart responses are not supported"); } }

		public TElHTTPMultipartReaderPart get_ValuesByFileName(string FileName) { throw new EElHTTPSError("Multipart responses are not supported"); }

		public void ParseStream(string ContentType, System.IO.Stream Stream) { throw new EElHTTPSError("Multipart responses are not supported"); }
	}

	public abstract class TElCustomSAMLAdapter : TSBComponentBase
	{
		public abstract void Reset();
		public abstract void HandlePerformExchange(TElHTTPSClientParams Param);
		public abstract void HandleDocumentEnd(TElHTTPSClientParams Param);
		public abstract void HandleRedirection(TElHTTPSClientParams Param);
		public abstract void HandleReadyData(byte[] Buf);
	}
}
