// Written from its callers (absent from the first commit): the signature side of the SOAP message the SOAP
// signer/verifier engines and the signature handlers use: the signature handlers attached to the message (added for
// signing, or made on load by the registered handler classes for each ds:Signature they claim), the WS-Security
// headers (wsse:Security blocks in the envelope's Header), removal of a signature, async completion.
using System.Collections.Generic;
using SBXMLCore;
using SBXMLSOAPCore;
using SBXMLWSSCore;

namespace SBXMLSOAP
{
	public partial class TElXMLSOAPMessage
	{
		internal const string DSigNS = "http://www.w3.org/2000/09/xmldsig#";

		private static readonly List<TElXMLSOAPCustomSignatureHandler.MetaClass> FHandlerClasses = new List<TElXMLSOAPCustomSignatureHandler.MetaClass>();
		private readonly List<TElXMLSOAPCustomSignatureHandler> FHandlers = new List<TElXMLSOAPCustomSignatureHandler>();
		private readonly List<bool> FOwnHandlers = new List<bool>();
		private readonly List<TElXMLWSSESecurity> FSecurityHeaders = new List<TElXMLWSSESecurity>();

		// A handler class the message tries, in registration order, for each signature it loads.
		public static void RegisterSignatureHandler(TElXMLSOAPCustomSignatureHandler.MetaClass Handler)
		{
			lock (FHandlerClasses)
				if (!FHandlerClasses.Contains(Handler))
					FHandlerClasses.Add(Handler);
		}

		public int SignatureHandlerCount { get { return FHandlers.Count; } }

		public TElXMLSOAPCustomSignatureHandler this[int Index] { get { return FHandlers[Index]; } }

		public int SecurityHeaderCount { get { return FSecurityHeaders.Count; } }

		public TElXMLWSSESecurity get_SecurityHeaders(int Index) { return FSecurityHeaders[Index]; }

		// Attaches a handler for signing; an owned handler is freed with the message.
		public int AddSignature(TElXMLSOAPCustomSignatureHandler Handler, bool OwnHandler)
		{
			if (FEnvelope == null)
				throw new EElXMLSOAPError(725003, "No XML element available.");
			Handler.FSOAPMessage = this;
			FHandlers.Add(Handler);
			FOwnHandlers.Add(OwnHandler);
			return FHandlers.Count - 1;
		}

		// Removes the handler and its Signature element from the document.
		public void RemoveSignature(int Index)
		{
			TElXMLSOAPCustomSignatureHandler h = FHandlers[Index];
			TElXMLDOMElement e = h.XMLElement;
			if (e != null && e.ParentNode != null)
				e.ParentNode.RemoveChild(e);
			FHandlers.RemoveAt(Index);
			bool own = FOwnHandlers[Index];
			FOwnHandlers.RemoveAt(Index);
			if (own)
				h.Free();
		}

		public void CompleteAsyncSign(TElXMLSOAPCustomSignatureHandler Handler, SBDC.TElDCAsyncState State)
		{
			Handler.CompleteAsyncSign(State);
		}

		// A new wsse:Security block, the last entry of the envelope's Header (made when absent).
		public int AddSecurityHeader()
		{
			if (FEnvelope == null)
				throw new EElXMLSOAPError(725003, "No XML element available.");
			TElXMLDOMElement header = FEnvelope.EnsureHeader();
			TElXMLWSSESecurity security = new TElXMLWSSESecurity(header);
			TElXMLSOAPHeaderBlock block = new TElXMLSOAPHeaderBlock(FEnvelope.NamespaceURI);
			block.LoadFromXML(security.XMLElement);
			security.HeaderBlock = block;
			FSecurityHeaders.Add(security);
			return FSecurityHeaders.Count - 1;
		}

		public void Clear()
		{
			ClearSecurity();
			FEnvelope = null;
			FVersion = 0;
		}

		private void ClearSecurity()
		{
			for (int i = FHandlers.Count - 1; i >= 0; i--)
				if (FOwnHandlers[i])
					FHandlers[i].Free();
			FHandlers.Clear();
			FOwnHandlers.Clear();
			foreach (TElXMLWSSESecurity s in FSecurityHeaders)
				s.Free();
			FSecurityHeaders.Clear();
		}

		// After an envelope is loaded: its wsse:Security blocks, then a handler for each ds:Signature that a
		// registered handler class claims.
		private void LoadSecurity()
		{
			ClearSecurity();
			TElXMLDOMElement header = FEnvelope.HeaderElement;
			if (header != null)
				for (TElXMLDOMNode n = header.FirstChild; n != null; n = n.NextSibling)
					if (n.NodeType == 1 && n.LocalName == "Security" && n.NamespaceURI == TElXMLWSSEElement.SecExtNS)
					{
						TElXMLSOAPHeaderBlock block = new TElXMLSOAPHeaderBlock(FEnvelope.NamespaceURI);
						block.LoadFromXML((TElXMLDOMElement)n);
						TElXMLWSSESecurity security = new TElXMLWSSESecurity();
						security.LoadFromHeaderBlock(block);
						FSecurityHeaders.Add(security);
					}
			LoadSignatures(FEnvelope.XMLElement);
		}

		private void LoadSignatures(TElXMLDOMElement Element)
		{
			for (TElXMLDOMNode n = Element.FirstChild; n != null; n = n.NextSibling)
			{
				if (n.NodeType != 1)
					continue;
				if (n.LocalName == "Signature" && n.NamespaceURI == DSigNS)
				{
					TElXMLSOAPCustomSignatureHandler.MetaClass[] classes;
					lock (FHandlerClasses)
						classes = FHandlerClasses.ToArray();
					foreach (TElXMLSOAPCustomSignatureHandler.MetaClass c in classes)
						if (c.IsSignatureSupported((TElXMLDOMElement)n))
						{
							TElXMLSOAPCustomSignatureHandler h = (TElXMLSOAPCustomSignatureHandler)c.CreateWithOwner(null);
							FHandlers.Add(h);
							FOwnHandlers.Add(true);
							h.LoadFromXML((TElXMLDOMElement)n, this);
							break;
						}
				}
				else
					LoadSignatures((TElXMLDOMElement)n);
			}
		}
	}
}

namespace SBXMLSOAPCore
{
	public partial class TElXMLSOAPEnvelope
	{
		public string NamespaceURI { get { return FNamespaceURI; } }

		// The envelope's Header element (the first child element in its namespace named Header), or null.
		public TElXMLDOMElement HeaderElement
		{
			get
			{
				if (FXMLElement == null)
					return null;
				for (TElXMLDOMNode node = FXMLElement.FirstChild; node != null; node = node.NextSibling)
					if (node.NodeType == 1 && node.LocalName == "Header" && node.NamespaceURI == FNamespaceURI)
						return (TElXMLDOMElement)node;
				return null;
			}
		}

		public TElXMLDOMElement EnsureHeader()
		{
			if (HeaderElement == null)
				CreateHeader();
			return HeaderElement;
		}

		public TElXMLSOAPHeader Header
		{
			get
			{
				TElXMLDOMElement e = HeaderElement;
				if (e == null)
					return null;
				TElXMLSOAPHeader h = new TElXMLSOAPHeader(FVersion, FNamespaceURI);
				h.XMLElement = e;
				return h;
			}
		}
	}

	public class TElXMLSOAPHeader : TElXMLSOAPElement
	{
		public TElXMLSOAPHeader(short AVersion, string ANamespaceURI) : base(AVersion, ANamespaceURI, "Header") { }
	}
}
