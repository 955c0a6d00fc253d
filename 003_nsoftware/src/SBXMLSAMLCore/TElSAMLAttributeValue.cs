/*
 * Holds one SAML AttributeValue as raw inner markup plus an optional schema type name, and reads
 * or writes them as an AttributeValue element. Clear and Destroy release both strings through
 * Cleanup before the base class runs.
 */
using System;
using SBUtils;
using SBXMLCore;
using SBXMLDefs;
using SBConstants;
namespace SBXMLSAMLCore {
public class TElSAMLAttributeValue : TElSAMLElement
{
	
	protected internal String FValue;
	
	protected internal String FContentType;

	internal void Cleanup()
	{
		SBUtils.__Global.ReleaseString(ref FValue);
		SBUtils.__Global.ReleaseString(ref FContentType);
	}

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

	
	public override void LoadFromXML(TElXMLDOMElement Element)
	{
		
		if ( SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Element != null )
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAttributeValue", "LoadFromXML", "Element: " + Element.InnerXML);
		if ( Element == null )
			throw new EElSAMLError(725003, "No XML element available.");
		// Only the local name is checked, not the namespace.
		if ( Element.LocalName != "AttributeValue" )
			throw new EElSAMLError(725009, "Invalid XML element.");
		Clear();
		FXMLElement = Element;
		// InnerXML keeps nested markup rather than just text:
		// <AttributeValue><x>1</x></AttributeValue> yields "<x>1</x>", and SaveToXML writes it
		// back unchanged.
		FValue = Element.InnerXML;
		// The type is looked up first under the XML Schema namespace, and only if that gives an
		// empty string under the schema-instance namespace.
		FContentType = Element.GetAttributeNS("http://www.w3.org/2001/XMLSchema", "type");
		if ( SBStrUtils.__Global.StringIsEmpty(FContentType) )
			FContentType = Element.GetAttributeNS("http://www.w3.org/2001/XMLSchema-instance", "type");
	}

	
	public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
	{
		TElXMLDOMElement result = default(TElXMLDOMElement);
		
		if ( SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Document != null )
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAttributeValue", "SaveToXML", "Document: " + Document.InnerXML);
		result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "AttributeValue", FCustomPrefix);
		result.InnerXML = FValue;
		// Null and empty both give 0, and then no type attribute is written.
		int tmpVar = FContentType != null ? FContentType.Length : 0;
		if ( tmpVar > 0 )
			result.SetAttributeNS("http://www.w3.org/2001/XMLSchema-instance", "xsi:type", FContentType);
		if ( SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && result != null )
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAttributeValue", "SaveToXML", "Result: " + result.InnerXML);
		return result;
	}

	
	
	public String Value
	{
		get { return FValue; }
		set { FValue = value; }
	}

	
	
	public String ContentType
	{
		get { return FContentType; }
		set { FContentType = value; }
	}

}


}
