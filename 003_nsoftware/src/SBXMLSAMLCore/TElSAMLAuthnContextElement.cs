/*
 * Converts a SAML 2.0 AuthnContext element to and from fields: a list of authenticating authority
 * names, an optional class reference, an optional declaration kept as a raw DOM element, and an
 * optional declaration reference. LoadFromXML sets Choice by whether a class reference is present,
 * and SaveToXML uses Choice, not the string, to decide whether to write it. The authorities list
 * lives as long as the object: Cleanup only empties it, while the declaration wrapper is released
 * on every Clear. The list itself is released only in Destroy.
 */
using System;
using SBUtils;
using SBStringList;
using SBXMLCore;
using SBXMLUtils;
using SBXMLDefs;
using SBConstants;
namespace SBXMLSAMLCore {
public class TElSAMLAuthnContextElement : TElSAMLElement
{
	
	/// <summary>
	/// sacV1 means the class reference is written on save; sacV2 means it is left out.
	/// </summary>
	protected internal TSBSAMLAuthnContextChoice FChoice;
	
	protected internal String FAuthnContextClassRef;
	
	/// <summary>
	/// A generic wrapper around the DOM element; its content is not parsed into fields.
	/// </summary>
	protected internal TElSAMLElement FAuthnContextDecl;
	
	protected internal String FAuthnContextDeclRef;
	
	protected internal TElStringList FAuthenticatingAuthorities;

	internal void Cleanup()
	{
		TElSAMLElement LocalFAuthnContextDecl = FAuthnContextDecl;
		SBUtils.__Global.FreeAndNil(ref LocalFAuthnContextDecl);
		FAuthnContextDecl = LocalFAuthnContextDecl;
		SBUtils.__Global.ReleaseString(ref FAuthnContextClassRef);
		SBUtils.__Global.ReleaseString(ref FAuthnContextDeclRef);
		if ( SBUtils.__Global.IsAlive(FAuthenticatingAuthorities) )
			FAuthenticatingAuthorities.Clear();
	}

	public TElSAMLAuthnContextElement() : base()
	{
		FAuthenticatingAuthorities = new TElStringList();
		// Choice starts at sacV2 and the declaration reference at "", so a new object writes
		// neither reference.
		FChoice = TSBSAMLAuthnContextChoice.sacV2;
		FAuthnContextClassRef = "";
		FAuthnContextDeclRef = "";
	}


	public override void Destroy()
	{
		Cleanup();
		TElStringList LocalFAuthenticatingAuthorities = FAuthenticatingAuthorities;
		SBUtils.__Global.FreeAndNil(ref LocalFAuthenticatingAuthorities);
		FAuthenticatingAuthorities = LocalFAuthenticatingAuthorities;
		base.Destroy();
	}


	public override void Clear()
	{
		Cleanup();
		base.Clear();
	}

	
	public override void LoadFromXML(TElXMLDOMElement Element)
	{
		
		if ( SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Element != null )
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAuthnContextElement", "LoadFromXML", "Element: " + Element.InnerXML);
		if ( Element == null )
			throw new EElSAMLError(725003, "No XML element available.");
		if ( Element.LocalName != "AuthnContext" )
			throw new EElSAMLError(725009, "Invalid XML element.");
		Clear();
		FXMLElement = Element;
		// The map binds the saml prefix used in the query. Both it and the node set are released
		// in the finally block even if selection throws.
		TElXMLNamespaceMap Map = new TElXMLNamespaceMap();
		TElXMLNodeSet Nodes = default(TElXMLNodeSet);
		try
		{
			Map.AddNamespace("saml", "urn:oasis:names:tc:SAML:2.0:assertion");
			Nodes = Element.SelectNodes("saml:AuthenticatingAuthority", Map);
			if ( Nodes != null )
			{
				for ( int I = 0; I <= Nodes.Count - 1; I++ )
				{
					// Each match's text is appended in the order the node set returns it, and
					// duplicates are kept.
					FAuthenticatingAuthorities.Add((Nodes.get_NodeDefault(I) as TElXMLDOMElement).TextContent);
				}
			}
		}
		finally
		{
			TElXMLNodeSet LocalNodes = Nodes;
			SBUtils.__Global.FreeAndNil(ref LocalNodes);
			Nodes = LocalNodes;
			TElXMLNamespaceMap LocalMap = Map;
			SBUtils.__Global.FreeAndNil(ref LocalMap);
			Map = LocalMap;
		}
		TElXMLDOMElement ChildElement = __Global.SamlFindChildElement(Element, "AuthnContextClassRef", "urn:oasis:names:tc:SAML:2.0:assertion");
		if ( ChildElement != null )
		{
			// The presence of the element, not its text, selects sacV1: an empty
			// AuthnContextClassRef still gives sacV1 with an empty string.
			FChoice = TSBSAMLAuthnContextChoice.sacV1;
			FAuthnContextClassRef = ChildElement.TextContent;
		}
		else
			FChoice = TSBSAMLAuthnContextChoice.sacV2;
		ChildElement = __Global.SamlFindChildElement(Element, "AuthnContextDecl", "urn:oasis:names:tc:SAML:2.0:assertion");
		TElXMLDOMElement ChildElement2 = __Global.SamlFindChildElement(Element, "AuthnContextDeclRef", "urn:oasis:names:tc:SAML:2.0:assertion");
		// The declaration and the declaration reference are read independently, so one element can
		// set both.
		if ( ChildElement != null )
		{
			// Wraps the found element as it is; SaveToXML later deep-clones it through XMLElement.
			FAuthnContextDecl = new TElSAMLElement();
			FAuthnContextDecl.XMLElement = ChildElement;
		}
		if ( ChildElement2 != null )
			FAuthnContextDeclRef = ChildElement2.TextContent;
	}

	
	public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
	{
		TElXMLDOMElement result = default(TElXMLDOMElement);
		
		if ( SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Document != null )
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAuthnContextElement", "SaveToXML", "Document: " + Document.InnerXML);
		int i = 0;
		TElXMLDOMElement AttrElement = default(TElXMLDOMElement);
		result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "AuthnContext", FCustomPrefix);
		int count = FAuthenticatingAuthorities.Count-1;
		// Children are written in a fixed order: authorities, class reference, declaration, then
		// declaration reference.
		for (i = 0; i <= count; i++)
		{
			AttrElement = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "AuthenticatingAuthority", FCustomPrefix);
			AttrElement.TextContent = FAuthenticatingAuthorities[i];
			result.AppendChild(AttrElement);
		}
		if ( FChoice == TSBSAMLAuthnContextChoice.sacV1 )
		{
			AttrElement = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "AuthnContextClassRef", FCustomPrefix);
			AttrElement.TextContent = FAuthnContextClassRef;
			result.AppendChild(AttrElement);
		}
		if ( FAuthnContextDecl != null )
		{
			// A deep clone made in the result's owner document, so it can be appended there even
			// when the declaration came from another document.
			AttrElement = ((FAuthnContextDecl.XMLElement.CloneNode(true, result.OwnerDocument)) as TElXMLDOMElement);
			result.AppendChild(AttrElement);
		}
		if ( FAuthnContextDeclRef != "" )
		{
			AttrElement = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "AuthnContextDeclRef", FCustomPrefix);
			AttrElement.TextContent = FAuthnContextDeclRef;
			result.AppendChild(AttrElement);
		}
		if ( SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && result != null )
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAuthnContextElement", "SaveToXML", "Result: " + result.InnerXML);
		return result;
	}

	
	
	public TSBSAMLAuthnContextChoice Choice
	{
		get { return FChoice; }
		set { FChoice = value; }
	}

	
	
	public String AuthnContextClassRef
	{
		get { return FAuthnContextClassRef; }
		set { FAuthnContextClassRef = value; }
	}

	
	
	public TElSAMLElement AuthnContextDecl
	{
		get { return FAuthnContextDecl; }
		set { FAuthnContextDecl = value; }
	}

	
	
	public String AuthnContextDeclRef
	{
		get { return FAuthnContextDeclRef; }
		set { FAuthnContextDeclRef = value; }
	}

	
	public TElStringList AuthenticatingAuthorities
	{
		get { return FAuthenticatingAuthorities; }
	}

}


}
