/*
 * Holds an ordered list of SAML attribute objects and converts it to and from an
 * AttributeStatement XML element. LoadFromXML empties the list, then builds one plain or encrypted
 * attribute object for each matching child element. SaveToXML walks the list in the same order and
 * appends each object's own output under a new element. The list owns its items: Cleanup, reached
 * through Clear and Destroy, passes each item to FreeAndNil before emptying the list.
 */
using System;
using SBUtils;
using SBLists;
using SBXMLCore;
using SBXMLDefs;
using SBConstants;
namespace SBXMLSAMLCore {
public class TElSAMLAttributeStatementElement : TElSAMLStatementAbstractType
{
	
	/// <summary>
	/// Items are TElSAMLAttributeType, and their index order is the order used when writing XML.
	/// </summary>
	protected internal ArrayList FAttributes;

	internal void Cleanup()
	{
		for (int i = 0; i <= FAttributes.Count - 1; i++)
		{
			TElSAMLAttributeType It = ( FAttributes[i] as TElSAMLAttributeType );
			TElSAMLAttributeType LocalIt = It;
			SBUtils.__Global.FreeAndNil(ref LocalIt);
			It = LocalIt;
		}
		FAttributes.Clear();
	}

	/// <summary>
	/// Returns null for any index outside 0..Count-1 instead of throwing, so Attributes[5] on a
	/// three-item list yields null.
	/// </summary>
	protected internal TElSAMLAttributeType GetAttribute(int Index)
	{
		TElSAMLAttributeType result = default(TElSAMLAttributeType);
		if ( Index >= 0 &&  Index < FAttributes.Count )
			result = ( FAttributes[Index] as TElSAMLAttributeType );
		else
			result = null; 
		return result;
	}

	protected internal int GetAttributeCount()
	{
		int result = 0;
		result = FAttributes.Count;
		return result;
	}

	public TElSAMLAttributeStatementElement() : base()
	{
		FAttributes = new ArrayList();
	}

	/// <summary>
	/// Cleanup must run while the list still exists, so it comes before the list itself is
	/// released.
	/// </summary>
	public override void Destroy()
	{
		Cleanup();
		ArrayList LocalFAttributes = FAttributes;
		SBUtils.__Global.FreeAndNil(ref LocalFAttributes);
		FAttributes = LocalFAttributes;
		base.Destroy();
	}


	public override void Clear()
	{
		Cleanup();
		base.Clear();
	}

	
	public override void LoadFromXML(TElXMLDOMElement Element)
	{
		
		if ( Element == null )
			throw new EElSAMLError(725003, "No XML element available.");
		// Only the local name is checked; the element's own namespace is not.
		if ( Element.LocalName != "AttributeStatement" )
			throw new EElSAMLError(725009, "Invalid XML element.");
		// Clear drops items left from any earlier load, so loading twice does not add to the old
		// list.
		Clear();
		FXMLElement = Element;
		TElXMLDOMNode Child = Element.FirstChild;
		while ( Child != null )
		{
			TElSAMLAttributeType Attribute = default(TElSAMLAttributeType);
			// Text, comments and elements from other namespaces are skipped. An element in the
			// SAML 2.0 assertion namespace with any local name other than the two below stops the
			// load with an error.
			if ( (Child is TElXMLDOMElement) && Child.NamespaceURI == "urn:oasis:names:tc:SAML:2.0:assertion" )
			{
				if ( Child.LocalName == "Attribute" )
					Attribute = new TElSAMLAttributeElement();
				else if ( Child.LocalName == "EncryptedAttribute" )
					Attribute = new TElSAMLEncryptedAttributeElement();
				else
					throw new EElSAMLError(725009, "Invalid XML element.");
				(Attribute as TElSAMLElement).LoadFromXML((Child as TElXMLDOMElement));
				// Added only after the child has loaded, so a child whose LoadFromXML throws is
				// not placed in the list.
				FAttributes.Add((Attribute));
			}
			Child = Child.NextSibling;
		}
	}

	
	public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
	{
		TElXMLDOMElement result = default(TElXMLDOMElement);
		
		if ( SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && Document != null )
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAttributeStatementElement", "SaveToXML", "Document: " + Document.InnerXML);
		int i = 0;
		TElXMLDOMElement AttrElement = default(TElXMLDOMElement);
		result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "AttributeStatement", FCustomPrefix);
		int count = FAttributes.Count-1;
		for (i = 0; i <= count; i++)
		{
			((FAttributes[i] as TElSAMLAttributeType)).CustomPrefix = FCustomPrefix;
			AttrElement = (((FAttributes[i] as TElSAMLAttributeType)) as TElSAMLElement).SaveToXML(Document, Formatter);
			result.AppendChild(AttrElement);
		}
		if ( SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone && result != null )
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAttributeStatementElement", "SaveToXML", "Result: " + result.InnerXML);
		return result;
	}

	
	/// <summary>
	/// Returns the new item's index from ArrayList.Add, which equals the count before the call.
	/// </summary>
	public int AddAttribute(TElSAMLAttributeType Attr)
	{
		int result = 0;
		result = FAttributes.Add(Attr);
		return result;
	}

	
	/// <summary>
	/// Indices outside the range are ignored. The item is only dropped from the list and is not
	/// passed to FreeAndNil as Cleanup does.
	/// </summary>
	public void RemoveAttribute(int Index)
	{
		if ( Index >= 0 &&  Index < FAttributes.Count )
			FAttributes.RemoveAt(Index);
	}

	
	[System.Runtime.CompilerServices.IndexerName("Attributes")]
	public TElSAMLAttributeType this[int Index]
	{
		get
		{
			TElSAMLAttributeType result = default(TElSAMLAttributeType);
			result = GetAttribute(Index);
			return result;
		}
	}

	
	
	public int AttributeCount
	{
		get
		{
			int result = 0;
			result = GetAttributeCount();
			return result;
		}
	}

}


}
