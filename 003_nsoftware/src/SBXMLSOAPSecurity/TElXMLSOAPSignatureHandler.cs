// Written from its callers (absent from the first commit): the SOAP-SEC (SOAP Security Extensions,
// 2000-12) signature handler the SOAP signer engine makes for non-WSS signatures: the ds:Signature goes into a
// SOAP-SEC:Signature header entry (mustUnderstand 1) and references carry SOAP-SEC:id; and the unit's
// initialization, which registers both handler classes with the SOAP message for loading.
using SBXMLCore;
using SBXMLSOAP;
using SBXMLSOAPCore;

namespace SBXMLSOAPSecurity
{
	public class TElXMLSOAPSignatureHandler : TElXMLSOAPBaseSignatureHandler
	{
		internal const string SOAPSecNS = "http://schemas.xmlsoap.org/soap/security/2000-12";

		public TElXMLSOAPSignatureHandler() : base() { }

		public TElXMLSOAPSignatureHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner) { }

		protected internal override string GetStandardElementId(TElXMLDOMElement Element)
		{
			return SBXMLSOAPCore.__Global.SOAPSecGetElementId(Element);
		}

		protected internal override void SetStandardElementId(TElXMLDOMElement Element, string Value)
		{
			SBXMLSOAPCore.__Global.SOAPSecSetElementId(Element, Value);
		}

		// The SOAP-SEC:Signature header entry the signature is written into.
		protected internal TElXMLDOMElement CreateSignatureHeaderEntry()
		{
			if (FSOAPMessage == null || FSOAPMessage.Envelope == null)
				throw new EElXMLSOAPSecurityError(729602, "The signature handler is not attached to the envelope");
			TElXMLDOMElement header = FSOAPMessage.Envelope.EnsureHeader();
			TElXMLDOMElement entry = header.OwnerDocument.CreateElementNS(SOAPSecNS, "SOAP-SEC:Signature");
			header.AppendChild(entry);
			entry.SetAttributeNS(FSOAPMessage.Envelope.NamespaceURI, SBXMLSOAPCore.__Global.Qualify(FSOAPMessage.Envelope.XMLElement, "mustUnderstand"), "1");
			return entry;
		}

		public void Sign(SBCustomCertStorage.TElCustomCertStorage CertStorage, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams)
		{
			Sign(CreateSignatureHeaderEntry(), CertStorage, IncludeKey, IncludeKeyValue, IncludeDataParams);
		}

		public SBDC.TElDCAsyncState InitiateAsyncSign(SBDCSec.TElDCParameters Pars, SBCustomCertStorage.TElCustomCertStorage CertStorage, bool IncludeKey, bool IncludeKeyValue, short IncludeDataParams, byte[] AdditionalData)
		{
			SBDC.TElDCAsyncState result;
			BeginAsyncOperation(Pars, AdditionalData);
			try
			{
				Sign(CertStorage, IncludeKey, IncludeKeyValue, IncludeDataParams);
			}
			finally
			{
				result = EndAsyncOperation();
			}
			return result;
		}

		public override TElXMLSOAPCustomSignatureHandler.MetaClass GetMetaClass()
		{
			return TElXMLSOAPSignatureHandler.MetaClass.Instance;
		}

		public new class MetaClass : TElXMLSOAPBaseSignatureHandler.MetaClass
		{
			public static readonly new TElXMLSOAPSignatureHandler.MetaClass Instance = new TElXMLSOAPSignatureHandler.MetaClass();

			protected internal MetaClass() { }

			public override System.Type ActualType() { return typeof(TElXMLSOAPSignatureHandler); }

			// A signature whose parent is a SOAP-SEC:Signature header entry.
			protected internal override bool IsSignatureSupported(TElXMLDOMElement SignatureElement)
			{
				return SignatureElement != null && SignatureElement.ParentNode != null && SignatureElement.ParentNode.LocalName == "Signature" && SignatureElement.ParentNode.NamespaceURI == SOAPSecNS;
			}

			public override string GetName() { return "SOAP Signature Handler"; }

			public override object CreateWithOwner(SBBaseClasses.TSBComponentBase Owner) { return new TElXMLSOAPSignatureHandler(Owner); }

			public override object Create() { return new TElXMLSOAPSignatureHandler(); }
		}
	}

	public static class __Global
	{
		public static void Initialize()
		{
			TElXMLSOAPMessage.RegisterSignatureHandler(TElXMLWSSSignatureHandler.MetaClass.Instance);
			TElXMLSOAPMessage.RegisterSignatureHandler(TElXMLSOAPSignatureHandler.MetaClass.Instance);
		}
	}
}
