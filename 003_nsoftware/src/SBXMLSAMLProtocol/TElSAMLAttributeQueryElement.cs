/*
 * Models a SAML 2.0 AttributeQuery, a subject query that also carries an ordered list of Attribute
 * children. LoadFromXML lets the subject-query base read the common parts, then turns each
 * saml:Attribute child into a TElSAMLAttributeElement. SaveToXML lets the base build the element,
 * appends the attributes in list order and calls DoAfterSave last. The attribute list is created
 * once in the constructor, emptied by Clear and ClearAttributes, and freed only by Destroy.
 */
using System;
using System.Collections;
using SBXMLDefs;
using SBUtils;
using SBXMLCore;
using SBXMLSAMLCore;
using SBTypes;
using SBX509;
using SBRDN;
using SBDumper;


namespace SBXMLSAMLProtocol
{
public class TElSAMLAttributeQueryElement : TElSAMLSubjectQueryAbstractType
{
  
  /// <summary>
  /// Holds TElSAMLAttributeElement entries in document or insertion order. The list object outlives
  /// Clear so it can be refilled.
  /// </summary>
  protected internal SBLists.ArrayList FAttributes;


  internal void Cleanup()
  {
    SBXMLSAMLCore.__Global.FreeList( FAttributes );
  }


  protected internal TElSAMLAttributeElement GetAttribute(int Index)
  {
    TElSAMLAttributeElement __compatPropValue;
    // An out-of-range index gives null; with three attributes, index 3 returns null rather than
    // throwing.
    if (Index >= 0 && Index < FAttributes.Count)
      __compatPropValue = FAttributes[Index] as TElSAMLAttributeElement;
    else
      __compatPropValue = null;
      
    return __compatPropValue;
  }


  protected internal int GetAttributeCount()
  {
    int __compatPropValue;
    __compatPropValue = FAttributes.Count;
    return __compatPropValue;
  }

public TElSAMLAttributeQueryElement() : base()
  {
    FAttributes = new SBLists.ArrayList();
    // This runs after the subject-query constructor, so it replaces the "SubjectQuery" name set
    // there.
    FElementName = "AttributeQuery";
  }


  public override void Destroy()
  {
    Cleanup();
    object tempVar = FAttributes;
    SBUtils.__Global.FreeAndNil(ref tempVar);
    FAttributes = (SBLists.ArrayList) tempVar;
    base.Destroy();
  }


  public override void Clear()
  {
    Cleanup();
    base.Clear();
  }


  public override void LoadFromXML(TElXMLDOMElement Element)
  {
    TElSAMLAttributeElement samlAttr;

    TElXMLNamespaceMap NamespaceMap = null;
    TElXMLNodeSet Nodes = null;
    try
    {
      // The base load sits inside the try, so the finally block still runs if it throws, for
      // example when the Subject is missing.
      base.LoadFromXML(Element);

      NamespaceMap = new TElXMLNamespaceMap();

      NamespaceMap.AddNamespace("saml", "urn:oasis:names:tc:SAML:2.0:assertion");

      // Matches Attribute children in the SAML 2.0 assertion namespace through the "saml" prefix
      // mapped above, whatever prefix the document uses.
      Nodes = Element.SelectNodes("saml:Attribute", NamespaceMap);

      if (Nodes != null)
        for (int __index = 0; __index < Nodes.Count; __index++)
        {
          samlAttr = new TElSAMLAttributeElement();
          samlAttr.LoadFromXML(Nodes[__index] as TElXMLDOMElement);
          FAttributes.Add(samlAttr);
        }
    }
    finally
    {
      object tempVar = Nodes;
      SBUtils.__Global.FreeAndNil(ref tempVar);
      Nodes = (TElXMLNodeSet) tempVar;
      tempVar = NamespaceMap;
      SBUtils.__Global.FreeAndNil(ref tempVar);
      NamespaceMap = (TElXMLNamespaceMap) tempVar;
    }
  }


  public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
  {
    TElXMLDOMElement samlAttributeElem, Result;

    // The base would sign before the attributes are added; signing is left to the DoAfterSave
    // call below, once the element is complete.
    bool SavingCopy = FSavingCopy;
    FSavingCopy = true;
    try
    {
      Result = base.SaveToXML(Document, Formatter);
    }
    finally
    {
      FSavingCopy = SavingCopy;
    }

    // Attributes are appended after whatever the base wrote, such as the Subject, in list order.
    for (int __index = 0; __index < FAttributes.Count; __index++)
    {
      samlAttributeElem = (FAttributes[__index] as TElSAMLAttributeElement).SaveToXML(Document, Formatter);
      Result.AppendChild(samlAttributeElem);
    }

    DoAfterSave(Document, Result);

    if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone && Result != null)
      SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLAttributeQueryElement", "SaveToXML", "Result: " + Result.InnerXML);  //Dumper Trace
    
    return Result;
  }


    /// <summary>
    /// Adds new attribute.
    /// </summary>
  public int AddAttribute()
  {
    TElSAMLAttributeElement newElem;
    int __compatPropValue;

    newElem = new TElSAMLAttributeElement();

    // Adds a new, empty attribute and returns the int that the list's Add reports for it; the
    // Attributes indexer gives access to it for filling in.
    __compatPropValue = FAttributes.Add(newElem);

    return __compatPropValue;
  }


  public void RemoveAttribute(int Index)
  {
    // An out-of-range index is ignored without an error.
    if (Index >= 0 && Index < FAttributes.Count)
      FAttributes.RemoveAt(Index);
  }


    /// <summary>
    /// Clears attributes.
    /// </summary>
  public void ClearAttributes()
  {
    // Shares Cleanup with Clear but, unlike Clear, leaves the inherited parts such as the Subject
    // untouched.
    Cleanup();
  }


    /// <summary>
    /// The nested Object.
    /// </summary>
 [System.Runtime.CompilerServices.IndexerName("Attributes")]
  public TElSAMLAttributeElement this[int Index]
  {
    get
    {
      return GetAttribute(Index);
    }
  }

    /// <summary>
    /// Number of attributes.
    /// </summary>
  public int AttributeCount
  {
    get
    {
      return GetAttributeCount();
    }
  }
}
}
