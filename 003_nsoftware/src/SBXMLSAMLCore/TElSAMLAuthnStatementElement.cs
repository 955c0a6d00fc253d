/*
 * Converts an authentication statement element to and from its instant, session index, session end
 * time, optional subject locality, subject and authentication context. Loading accepts either the
 * AuthnStatement name or the AuthenticationStatement name with AuthenticationInstant. Saving
 * always writes an AuthnStatement in the SAML 2.0 namespace. The context and subject objects exist
 * from the constructor on and are emptied, not released, by Clear. The subject locality is
 * released on every Clear and recreated only when the loaded element has one. SaveToXML writes the
 * context but no Subject element.
 */
using System;
using SBUtils;
using SBXMLCore;
using SBXMLUtils;
using SBXMLDefs;
using SBConstants;
namespace SBXMLSAMLCore {
public class TElSAMLAuthnStatementElement : TElSAMLStatementAbstractType
{
	
	/// <summary>
	/// Not reset by Cleanup; LoadFromXML either overwrites it or throws.
	/// </summary>
	protected internal DateTime FAuthnInstant;
	
	protected internal String FSessionIndex;
	
	/// <summary>
	/// Cleanup resets it to default(DateTime), and SaveToXML leaves the attribute out whenever
	/// IsEmptyDateTime reports the value empty.
	/// </summary>
	protected internal DateTime FSessionNotOnOrAfter;
	
	protected internal TElSAMLSubjectLocalityElement FSubjectLocality;
	
	protected internal TElSAMLAuthnContextElement FAuthnContext;
	
	protected internal TElSAMLSubjectElement FSubject;

	internal void Cleanup()
	{
		if ( SBUtils.__Global.IsAlive(FAuthnContext) )
			FAuthnContext.Clear();
		if ( SBUtils.__Global.IsAlive(FSubject) )
			FSubject.Clear();
		TElSAMLSubjectLocalityElement LocalFSubjectLocality = FSubjectLocality;
		SBUtils.__Global.FreeAndNil(ref LocalFSubjectLocality);
		FSubjectLocality = LocalFSubjectLocality;
		SBUtils.__Global.ReleaseString(ref FSessionIndex);
		FSessionNotOnOrAfter = default(DateTime);
	}

	public TElSAMLAuthnStatementElement() : base()
	{
		FAuthnContext = new TElSAMLAuthnContextElement();
		FSubject = new TElSAMLSubjectElement();
	}

	public override void Destroy()
	{
		Cleanup();
		TElSAMLAuthnContextElement LocalFAuthnContext = FAuthnContext;
		SBUtils.__Global.FreeAndNil(ref LocalFAuthnContext);
		FAuthnContext = LocalFAuthnContext;
		TElSAMLSubjectElement LocalFSubject = FSubject;
		SBUtils.__Global.FreeAndNil(ref LocalFSubject);
		FSubject = LocalFSubject;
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
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAuthnStatementElement", "LoadFromXML", "Element: " + Element.InnerXML);
		if ( Element == null )
			throw new EElSAMLError(725003, "No XML element available.");
		// Only the local name is checked, so either statement name passes in any namespace.
		if ( (Element.LocalName != "AuthnStatement") && (Element.LocalName != "AuthenticationStatement") )
			throw new EElSAMLError(725009, "Invalid XML element.");
		Clear();
		FXMLElement = Element;
		// AuthnInstant wins when both are present, and AuthenticationInstant is only a fallback.
		// If neither is present the load throws after Clear has already emptied the object.
		TElXMLDOMNode Attr = Element.Attributes.GetNamedItem("AuthnInstant");
		if ( Attr == null )
			Attr = Element.Attributes.GetNamedItem("AuthenticationInstant");
		if ( Attr != null )
			FAuthnInstant = SBXMLUtils.__Global.XMLStringToDateTime(((Attr as TElXMLDOMAttr)).Value);
		else
			throw new EElSAMLError("Missing required attribute");
		// Optional; when absent the field stays as Cleanup left it.
		Attr = Element.Attributes.GetNamedItem("SessionIndex");
		if ( Attr != null )
			FSessionIndex = (Attr as TElXMLDOMAttr).Value;
		Attr = Element.Attributes.GetNamedItem("SessionNotOnOrAfter");
		if ( Attr != null )
			FSessionNotOnOrAfter = SBXMLUtils.__Global.XMLStringToDateTime((Attr as TElXMLDOMAttr).Value);
		TElXMLDOMElement SubjLocElement = __Global.SamlFindChildElement(Element, "SubjectLocality", "urn:oasis:names:tc:SAML:2.0:assertion");
		if ( SubjLocElement != null )
		{
			// Any locality left from before is released before a new one is loaded.
			TElSAMLSubjectLocalityElement LocalFSubjectLocality = FSubjectLocality;
			SBUtils.__Global.FreeAndNil(ref LocalFSubjectLocality);
			FSubjectLocality = LocalFSubjectLocality;
			FSubjectLocality = new TElSAMLSubjectLocalityElement();
			FSubjectLocality.LoadFromXML(SubjLocElement);
		}
		// Looked up in the SAML 1.0 assertion namespace, unlike the other children, and loaded
		// into the existing subject object.
		TElXMLDOMElement SubjElement = __Global.SamlFindChildElement(Element, "Subject", "urn:oasis:names:tc:SAML:1.0:assertion");
		if ( SubjElement != null )
			FSubject.LoadFromXML(SubjElement);
		// A missing context is an error only for AuthnStatement; an AuthenticationStatement
		// without one keeps the emptied context object.
		TElXMLDOMElement AuthnContextElement = __Global.SamlFindChildElement(Element, "AuthnContext", "urn:oasis:names:tc:SAML:2.0:assertion");
		if ( AuthnContextElement != null )
		{
			// The previous context object is released and replaced, so a reference taken earlier
			// through AuthnContext no longer points at the loaded one.
			TElSAMLAuthnContextElement LocalFAuthnContext = FAuthnContext;
			SBUtils.__Global.FreeAndNil(ref LocalFAuthnContext);
			FAuthnContext = LocalFAuthnContext;
			FAuthnContext = new TElSAMLAuthnContextElement();
			FAuthnContext.LoadFromXML(AuthnContextElement);
		}
		else if ( Element.LocalName != "AuthenticationStatement" )
			throw new EElSAMLError(725009, "Invalid XML element.");
	}

	
	public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
	{
		TElXMLDOMElement result = default(TElXMLDOMElement);
		
		if ( SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Document != null )
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAuthnStatementElement", "SaveToXML", "Document: " + Document.InnerXML);
		TElXMLDOMElement SubjLocElement = default(TElXMLDOMElement);
		TElXMLDOMElement AuthnContextElement = default(TElXMLDOMElement);
		result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "AuthnStatement", FCustomPrefix);
		// Written unconditionally, so an unset instant is written as whatever DateTimeToString
		// gives for default(DateTime).
		result.SetAttribute("AuthnInstant", __Global.DateTimeToString(FAuthnInstant));
		if ( FSessionIndex != SBStrUtils.__Global.EmptyString )
			result.SetAttribute("SessionIndex", FSessionIndex);
		if ( !SBDateUtils.__Global.IsEmptyDateTime(FSessionNotOnOrAfter) )
			result.SetAttribute("SessionNotOnOrAfter", __Global.DateTimeToString(FSessionNotOnOrAfter));
		if ( FSubjectLocality != null )
		{
			FSubjectLocality.CustomPrefix = FCustomPrefix;
			SubjLocElement = FSubjectLocality.SaveToXML(Document, Formatter);
			result.AppendChild(SubjLocElement);
		}
		// The context is always written, even when empty, and takes this statement's prefix just
		// as the locality does.
		FAuthnContext.CustomPrefix = FCustomPrefix;
		AuthnContextElement = FAuthnContext.SaveToXML(Document, Formatter);
		result.AppendChild(AuthnContextElement);
		if ( SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && result != null )
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAuthnStatementElement", "SaveToXML", "Result: " + result.InnerXML);
		return result;
	}

	
	
	public DateTime AuthnInstant
	{
		get { return FAuthnInstant; }
		set { FAuthnInstant = value; }
	}

	
	
	public String SessionIndex
	{
		get { return FSessionIndex; }
		set { FSessionIndex = value; }
	}

	
	
	public DateTime SessionNotOnOrAfter
	{
		get { return FSessionNotOnOrAfter; }
		set { FSessionNotOnOrAfter = value; }
	}

	
	
	public TElSAMLSubjectLocalityElement SubjectLocality
	{
		get { return FSubjectLocality; }
		set { FSubjectLocality = value; }
	}

	
	
	public TElSAMLAuthnContextElement AuthnContext
	{
		get { return FAuthnContext; }
		set { FAuthnContext = value; }
	}

	
	
	public TElSAMLSubjectElement Subject
	{
		get { return FSubject; }
		set { FSubject = value; }
	}

}


}
