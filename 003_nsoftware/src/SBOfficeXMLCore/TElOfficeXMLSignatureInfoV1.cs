namespace SBOfficeXMLCore
{
	/// <summary>
	/// The Office signature information (the SignatureInfoV1 element of a signature's Office object, with its
	/// SignatureInfoV2 addresses). Absent from the first commit; written from its callers Core.OfficeSignatureCore and
	/// Core.OfficeSigner3 (settings read, written, cleared and copied between a signature and a handler).
	/// </summary>
	public class TElOfficeXMLSignatureInfoV1
	{
		public bool Included;
		public string SignatureText = "";
		public string SignatureComments = "";
		public string DelegateSuggestedSigner = "";
		public string DelegateSuggestedSigner2 = "";
		public string DelegateSuggestedSignerEmail = "";
		public byte[] SignatureImage = new byte[0];
		public byte[] ValidSignatureLnImage = new byte[0];
		public byte[] InvalidSignatureLnImage = new byte[0];
		public int SignatureType;
		public readonly TElOfficeXMLSignatureInfoV2 SignatureInfoV2 = new TElOfficeXMLSignatureInfoV2();

		public void Clear()
		{
			Included = false;
			SignatureText = SignatureComments = DelegateSuggestedSigner = DelegateSuggestedSigner2 = DelegateSuggestedSignerEmail = "";
			SignatureImage = new byte[0];
			ValidSignatureLnImage = new byte[0];
			InvalidSignatureLnImage = new byte[0];
			SignatureType = 0;
			SignatureInfoV2.Address1 = SignatureInfoV2.Address2 = "";
		}

		public void Assign(TElOfficeXMLSignatureInfoV1 Source)
		{
			Included = Source.Included;
			SignatureText = Source.SignatureText;
			SignatureComments = Source.SignatureComments;
			DelegateSuggestedSigner = Source.DelegateSuggestedSigner;
			DelegateSuggestedSigner2 = Source.DelegateSuggestedSigner2;
			DelegateSuggestedSignerEmail = Source.DelegateSuggestedSignerEmail;
			SignatureImage = SBBufferUtils.__Global.CloneArray(Source.SignatureImage);
			ValidSignatureLnImage = SBBufferUtils.__Global.CloneArray(Source.ValidSignatureLnImage);
			InvalidSignatureLnImage = SBBufferUtils.__Global.CloneArray(Source.InvalidSignatureLnImage);
			SignatureType = Source.SignatureType;
			SignatureInfoV2.Address1 = Source.SignatureInfoV2.Address1;
			SignatureInfoV2.Address2 = Source.SignatureInfoV2.Address2;
		}

		// (office signing) The Office object of a signature, named by the signature handlers (written from
		// their calls): when the settings are included, an Object "idOfficeObject" holding a SignatureProperty
		// (idOfficeV1Details) with the SignatureInfoV1 element, and the reference to it; read back from a loaded
		// signature's objects.
		const string OfficeObjectID = "idOfficeObject";
		const string DigSigNamespace = "http://schemas.microsoft.com/office/2006/digsig";

		public void CreateReferences(SBXMLSec.TElXMLReferenceList Refs, short DigestMethod)
		{
			if (!Included)
				return;
			SBXMLSec.TElXMLReference Ref = new SBXMLSec.TElXMLReference();
			Ref.URI = "#" + OfficeObjectID;
			Ref.RefType = "http://www.w3.org/2000/09/xmldsig#Object";
			Ref.DigestMethod = DigestMethod;
			Refs.Add(Ref);
		}

		/// <summary>With the settings included, the Office object must be among the signed references.</summary>
		public bool CheckReferences(SBXMLSec.TElXMLReferenceList Refs)
		{
			if (!Included)
				return true;
			for (int i = 0; i < Refs.Count; i++)
				if (Refs[i].URI == "#" + OfficeObjectID)
					return true;
			return false;
		}

		public void CreateObjects(SBXMLSig.TElXMLObjectList Objects, string Target, SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			if (!Included)
				return;
			SBXMLSig.TElXMLObject Obj = new SBXMLSig.TElXMLObject();
			Objects.Add(Obj);
			Obj.ID = OfficeObjectID;
			SBXMLSec.TElXMLProperty Prop = new SBXMLSec.TElXMLProperty();
			Prop.ID = "idOfficeV1Details";
			Prop.Target = Target;
			Prop.PropertyNode = Document.CreateElement("dummy");
			Prop.OwnPropertyNode = true;
			SBXMLCore.TElXMLDOMElement Info = Document.CreateElementNS(DigSigNamespace, "SignatureInfoV1");
			AddText(Document, Info, "SignatureText", SignatureText);
			AddText(Document, Info, "SignatureImage", System.Convert.ToBase64String(SignatureImage ?? new byte[0]));
			AddText(Document, Info, "SignatureComments", SignatureComments);
			AddText(Document, Info, "SignatureType", SignatureType.ToString());
			AddText(Document, Info, "DelegateSuggestedSigner", DelegateSuggestedSigner);
			AddText(Document, Info, "DelegateSuggestedSigner2", DelegateSuggestedSigner2);
			AddText(Document, Info, "DelegateSuggestedSignerEmail", DelegateSuggestedSignerEmail);
			Prop.PropertyNode.AppendChild(Info);
			SBXMLSig.TElXMLSignatureProperties Props = new SBXMLSig.TElXMLSignatureProperties();
			Props.Add(Prop);
			Obj.DataList.Add(Props);
		}

		static void AddText(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLDOMElement Parent, string Name, string Value)
		{
			SBXMLCore.TElXMLDOMElement E = Document.CreateElementNS(DigSigNamespace, Name);
			E.AppendChild(Document.CreateTextNode(Value ?? ""));
			Parent.AppendChild(E);
		}

		static string Text(SBXMLCore.TElXMLDOMElement Parent, string Name)
		{
			SBXMLCore.TElXMLDOMElement E = SBXMLUtils.__Global.FindChildElement(Parent, Name, DigSigNamespace, "");
			return E == null ? "" : E.TextContent;
		}

		public void LoadFromObjectList(SBXMLSig.TElXMLObjectList Objects)
		{
			for (int i = 0; i < Objects.Count; i++)
			{
				if (Objects[i].ID != OfficeObjectID)
					continue;
				for (int j = 0; j < Objects[i].DataList.Count; j++)
				{
					SBXMLSig.TElXMLSignatureProperties Props = Objects[i].DataList[j] as SBXMLSig.TElXMLSignatureProperties;
					for (int k = 0; Props != null && k < Props.Count; k++)
					{
						SBXMLCore.TElXMLDOMElement Info = SBXMLUtils.__Global.FindChildElement(Props[k].PropertyNode, "SignatureInfoV1", DigSigNamespace, "");
						if (Info == null)
							continue;
						Included = true;
						SignatureText = Text(Info, "SignatureText");
						SignatureImage = System.Convert.FromBase64String(Text(Info, "SignatureImage"));
						SignatureComments = Text(Info, "SignatureComments");
						int Type;
						int.TryParse(Text(Info, "SignatureType"), out Type);
						SignatureType = Type;
						DelegateSuggestedSigner = Text(Info, "DelegateSuggestedSigner");
						DelegateSuggestedSigner2 = Text(Info, "DelegateSuggestedSigner2");
						DelegateSuggestedSignerEmail = Text(Info, "DelegateSuggestedSignerEmail");
					}
				}
			}
		}
	}

	public class TElOfficeXMLSignatureInfoV2
	{
		public string Address1 = "";
		public string Address2 = "";
	}
}
