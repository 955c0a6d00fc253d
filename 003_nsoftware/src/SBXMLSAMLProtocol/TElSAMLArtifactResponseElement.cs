/*
 * Reads and writes a SAML ArtifactResponse element that carries one extra child element beyond the
 * inherited status-response content. Loading scans the children for the first element not among
 * the base element names and keeps it. Saving appends that element after the base output.
 */
namespace SBXMLSAMLProtocol
{
	using System.CodeDom.Compiler;





	using SBXMLDefs;



	public class TElSAMLArtifactResponseElement : TElSAMLStatusResponseType
	{
		/// <summary>
		/// The single extra child. Loading throws without it, and saving skips it when null.
		/// </summary>
		protected internal SBXMLCore.TElXMLDOMElement FOptional;

		internal void Cleanup()
		{
			FOptional = null;
		}

		public SBXMLCore.TElXMLDOMElement Optional
	{
		get
		{
			return FOptional;
		}

		set
		{
			FOptional = value;
		}
	}

	public TElSAMLArtifactResponseElement() : base()
	{
		FElementName = "ArtifactResponse";
	}

	/// <summary>
	/// Cleanup only drops the reference before base teardown.
	/// </summary>
	public override void Destroy()
	{
		Cleanup();
		base.Destroy();
	}

	public override void Clear()
	{
		Cleanup();
		base.Clear();
	}

	public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
	{
		int i;
		bool isBaseElm;
		base.LoadFromXML(Element);

		// Non-element nodes are skipped. The first element whose local name matches no base name
		// is kept, and any later ones are ignored.
		SBXMLCore.TElXMLDOMNode  n = Element.FirstChild;
		while (n != null)
		{
			if (n is SBXMLCore.TElXMLDOMElement)
			{
				isBaseElm = false;
				for (i = 0; i <= ((FBaseElementNames != null ? FBaseElementNames.Length : 0) - 1); i++)
				{
					if (SBStrUtils.__Global.StringEquals(n.LocalName, FBaseElementNames[i]))
					{
						isBaseElm = true;
						break;
					}
				}
				if (!isBaseElm)
				{
					FOptional = n as SBXMLCore.TElXMLDOMElement;
					break;
				}
			}
			n = n.NextSibling;
		}

		if (FOptional == null)
		{
			throw new SBXMLSAMLCore.EElSAMLError(725009, "Invalid XML element.: Optional element not found");
		}
	}

	public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
	{
		SBXMLCore.TElXMLDOMElement result = base.SaveToXML(Document, Formatter);
		if (FOptional != null)
		{
			// It is appended after the base children, so it follows them in the saved output.
			result.AppendChild(FOptional);
		}

		DoAfterSave(Document, result);
		// The result XML is traced only when a dumper exists and its level is not ddlNone.
		if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone) && (result != null))
		{
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLArtifactResponseElement", "SaveToXML", "Result: " + result.InnerXML);
		}

		return result;
	}

	}

}
