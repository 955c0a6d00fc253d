/*
 * Models two SAML 2.0 protocol requests. TElSAMLAuthzDecisionQueryElement extends the subject
 * query with a required Resource attribute, an ordered list of Action children and an optional
 * Evidence child. TElSAMLAssertionIDRequestElement holds an ordered list of AssertionIDRef
 * children. Each LoadFromXML runs the base loader first, then collects its children through a
 * namespace-mapped "saml:" XPath lookup, creating one child object per matched node. Each
 * SaveToXML lets the base build the element, appends the children in list order and finishes with
 * DoAfterSave.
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
  public class TElSAMLAuthzDecisionQueryElement : TElSAMLSubjectQueryAbstractType
  {
  
    protected internal string FResource;
    /// <summary>
    /// The action list is created in the constructor and survives Clear, so actions can be added
    /// again after a reset; only Destroy frees the list object itself.
    /// </summary>
    protected internal SBLists.ArrayList FActions;
    /// <summary>
    /// Optional Evidence child. It is set only when the loaded XML has one, and it is saved only
    /// when non-null.
    /// </summary>
    protected internal TElSAMLEvidenceElement FEvidence;

    internal void Cleanup()
    {
      SBUtils.__Global.ReleaseString(ref FResource); 
      
      SBXMLSAMLCore.__Global.FreeList( FActions );
      object tempVar = FEvidence;
      SBUtils.__Global.FreeAndNil(ref tempVar);
      FEvidence = (TElSAMLEvidenceElement) tempVar;
    }
    
    
    protected internal TElSAMLActionElement GetAction(int Index)
    {
      TElSAMLActionElement __compatPropValue;
      // Out-of-range indexes give null instead of throwing. With two actions, indexes 0 and 1
      // return entries, while -1 and 2 return null.
      if (Index >= 0 && Index < FActions.Count)
        __compatPropValue = FActions[Index] as TElSAMLActionElement;
      else
        __compatPropValue = null;
        
      return __compatPropValue;
    }


    protected internal int GetActionCount()
    {
      int __compatPropValue;
      __compatPropValue = FActions.Count;
      return __compatPropValue;
    }
    
    public TElSAMLAuthzDecisionQueryElement() : base()
    {
      FActions = new SBLists.ArrayList();
      // This runs after the base constructor, so it overrides the "SubjectQuery" name assigned
      // there.
      FElementName = "AuthzDecisionQuery";
    }
    
    
    public override void Destroy()
    {
      // Cleanup first empties the list and releases the owned strings and evidence, then the list
      // object itself is freed, and only then does the base class tear down.
      Cleanup();
      object tempVar = FActions;
      SBUtils.__Global.FreeAndNil(ref tempVar);
      FActions = (SBLists.ArrayList) tempVar;
      base.Destroy();
    }
    
    
    public override void Clear()
    {
      Cleanup();
      base.Clear();
    }
    
    
    public override void LoadFromXML(TElXMLDOMElement Element)
    {
      TElSAMLActionElement __action;

      // The base reads the inherited parts, including the required Subject, before any
      // query-specific part is read.
      base.LoadFromXML(Element);

      TElXMLDOMNode ResNode;
      // Resource is mandatory: a missing attribute raises EElSAMLError, and nothing after this
      // point is loaded.
      if ((ResNode = Element.Attributes.GetNamedItem("Resource")) != null)
        FResource = (ResNode as TElXMLDOMAttr).Value;
      else
        throw new EElSAMLError("Missing required attribute: Resource");

      TElXMLNamespaceMap NamespaceMap = null;
      TElXMLNodeSet Nodes = null;
      try
      {
        NamespaceMap = new TElXMLNamespaceMap();

        // Maps the "saml" prefix used in the XPath below to the SAML 2.0 assertion namespace, so a
        // match depends on the namespace and not on the prefix written in the document.
        NamespaceMap.AddNamespace("saml", "urn:oasis:names:tc:SAML:2.0:assertion");

        // Selects Action children in document order. Each one becomes a new action appended after
        // any actions already in the list.
        Nodes = Element.SelectNodes("saml:Action", NamespaceMap);

        if (Nodes != null)
          for (int __index = 0; __index < Nodes.Count; __index++)
          {
            __action = new TElSAMLActionElement();
            __action.LoadFromXML(Nodes[__index] as TElXMLDOMElement);
            FActions.Add(__action);
          }
      }
      finally
      {
        // The node set and namespace map are temporary and are released even when loading an
        // action throws.
        object tempVar = Nodes;
        SBUtils.__Global.FreeAndNil(ref tempVar);
        Nodes = (TElXMLNodeSet) tempVar;
        tempVar = NamespaceMap;
        SBUtils.__Global.FreeAndNil(ref tempVar);
        NamespaceMap = (TElXMLNamespaceMap) tempVar;
      }


      // Evidence is optional. With no Evidence child, this step leaves FEvidence as it was.
      TElXMLDOMElement EvidenceElem = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Evidence", "urn:oasis:names:tc:SAML:2.0:assertion");
      if (EvidenceElem != null)
      {
        FEvidence = new TElSAMLEvidenceElement();
        FEvidence.LoadFromXML(EvidenceElem);
      }
    }


    public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
    {
      TElXMLDOMElement actionElem, EvidenceElem, Result;

      // The base would sign before Resource, actions and evidence are added; signing is left to
      // the DoAfterSave call below, once the element is complete.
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

      // Resource becomes an attribute on the element the base produced. The actions follow as
      // children in list order, then the evidence.
      Result.SetAttribute("Resource", FResource);

      for (int __index = 0; __index < FActions.Count; __index++)
      {
        actionElem = (FActions[__index] as TElSAMLActionElement).SaveToXML(Document, Formatter);
        Result.AppendChild(actionElem);
      }

      if (FEvidence != null)
      {
        EvidenceElem = FEvidence.SaveToXML(Document, Formatter);
        Result.AppendChild(EvidenceElem);
      }

      DoAfterSave(Document, Result);

      if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone && Result != null)
        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLAuthzDecisionQueryElement", "SaveToXML", "Result: " + Result.InnerXML);  //Dumper Trace
      
      return Result;
    }


    /// <summary>
    /// Adds new action.
    /// </summary>
    public int AddAction()
    {
      TElSAMLActionElement newElem;
      int __compatPropValue;

      newElem = new TElSAMLActionElement();

      // Adds a new, empty action and returns the int that the list's Add reports for it; the
      // caller can use that index with the Actions indexer to fill the action in.
      __compatPropValue = FActions.Add(newElem);

      return __compatPropValue;
    }


    public void RemoveAction(int Index)
    {
      // An out-of-range index is ignored without an error.
      if (Index >= 0 && Index < FActions.Count)
        FActions.RemoveAt(Index);
    }


    /// <summary>
    /// Clears actions.
    /// </summary>
    public void ClearActions()
    {
      SBXMLSAMLCore.__Global.FreeList(FActions);
    }

    public string Resource
    {
      get
      {
        return FResource;
      }
      set
      {
        FResource = value;
      }
    }


    public TElSAMLEvidenceElement Evidence
    {
      get
      {
        return FEvidence;
      }
      set
      {
        FEvidence = value;
      }
    }


    /// <summary>
    /// The nested Object.
    /// </summary>
   [System.Runtime.CompilerServices.IndexerName("Actions")]
    public TElSAMLActionElement this[int Index]
    {
      get
      {
        return GetAction(Index);
      }
    }


    /// <summary>
    /// Number of actions.
    /// </summary>
    public int ActionCount
    {
      get
      {
        return GetActionCount();
      }
    }
  }


  /// <summary>
  /// Sent by an entity acting as a SAML requester to another SAML protocol
  /// element to specify a set of assertions individually by their unique sssertion
  /// identifier.
  /// </summary>
  public class TElSAMLAssertionIDRequestElement : TElSAMLRequestAbstractType
  {
  
    /// <summary>
    /// Holds the AssertionIDRef entries in document order. Like the action list, it survives Clear
    /// and is freed only in Destroy.
    /// </summary>
    protected internal SBLists.ArrayList FReferences;

    internal void Cleanup()
    {
      TElSAMLAssertionIDRefElement __ref;

      // Frees every entry. FreeAndNil only nils the local variable, so the list still holds the
      // old references until the Clear call below drops them.
      for (int __index = 0, __stop = FReferences.Count - 1; __index <= __stop; __index++)
      {
        __ref = FReferences[__index] as TElSAMLAssertionIDRefElement;
        object tempVar = __ref;
        SBUtils.__Global.FreeAndNil(ref tempVar);
        __ref = (TElSAMLAssertionIDRefElement) tempVar;
      }

      FReferences.Clear();
    }


    protected internal TElSAMLAssertionIDRefElement GetReference(int Index)
    {
      TElSAMLAssertionIDRefElement __compatPropValue;
      // Same bounds rule as the action lookup: an out-of-range index gives null.
      if (Index >= 0 && Index < FReferences.Count)
        __compatPropValue = FReferences[Index] as TElSAMLAssertionIDRefElement;
      else
        __compatPropValue = null;
        
      return __compatPropValue;
    }
    
    
    protected internal int GetReferenceCount()
    {
      int __compatPropValue;
      __compatPropValue = FReferences.Count;
      return __compatPropValue;
    }
    
    public TElSAMLAssertionIDRequestElement() : base()
    {
      FReferences = new SBLists.ArrayList();
      // Replaces whatever element name the request base constructor assigned.
      FElementName = "AssertionIDRequest";
    }
    
    
    public override void Destroy()
    {
      Cleanup();
      object tempVar = FReferences;
      SBUtils.__Global.FreeAndNil(ref tempVar);
      FReferences = (SBLists.ArrayList) tempVar;
      base.Destroy();
    }
    
    
    public override void Clear()
    {
      Cleanup();
      base.Clear();
    }
    
    
    public override void LoadFromXML(TElXMLDOMElement Element)
    {
      TElSAMLAssertionIDRefElement AssertionIDRefElem;

      // This request has no Subject or Resource; the base reads only the common request parts.
      base.LoadFromXML(Element);

      TElXMLNamespaceMap NamespaceMap = null;
      TElXMLNodeSet Nodes = null;
      try
      {
        NamespaceMap = new TElXMLNamespaceMap();

        NamespaceMap.AddNamespace("saml", "urn:oasis:names:tc:SAML:2.0:assertion");

        // Each matched AssertionIDRef child becomes a TElSAMLAssertionIDRefElement, whose own
        // LoadFromXML checks the local name again.
        Nodes = Element.SelectNodes("saml:AssertionIDRef", NamespaceMap);

        if (Nodes != null)
          for (int __index = 0; __index < Nodes.Count; __index++)
          {
            AssertionIDRefElem = new TElSAMLAssertionIDRefElement();
            AssertionIDRefElem.LoadFromXML(Nodes[__index] as TElXMLDOMElement);
            FReferences.Add(AssertionIDRefElem);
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
      TElXMLDOMElement AssertionIDRefelem, Result;

      Result = base.SaveToXML(Document, Formatter);

      // References are appended after the common request content, in list order.
      for (int __index = 0; __index < FReferences.Count; __index++)
      {
        AssertionIDRefelem = (FReferences[__index] as TElSAMLAssertionIDRefElement).SaveToXML(Document, Formatter);
        Result.AppendChild(AssertionIDRefelem);
      }

      DoAfterSave(Document, Result);

      if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone && Result != null)
        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLAssertionIDRequestElement", "SaveToXML", "Result: " + Result.InnerXML);  //Dumper Trace
      
      return Result;
    }


    /// <summary>
    /// Adds new Assertion ID reference to the end of the list.
    /// </summary>
    public int AddReference()
    {
      TElSAMLAssertionIDRefElement newRef;
      int __compatPropValue;

      newRef = new TElSAMLAssertionIDRefElement();

      // The new reference starts with no value; fill it in through the References indexer using
      // the returned index.
      __compatPropValue = FReferences.Add(newRef);

      return __compatPropValue;
    }


    /// <summary>
    /// Removes Assertion ID reference.
    /// </summary>
    public void RemoveReference(int Index)
    {
      if (Index >= 0 && Index < FReferences.Count)
        FReferences.RemoveAt(Index);
    }


    /// <summary>
    /// The nested Object.
    /// </summary>
  [System.Runtime.CompilerServices.IndexerName("References")]
    public TElSAMLAssertionIDRefElement this[int Index]
    {
      get
      {
        return GetReference(Index);
      }
    }


    /// <summary>
    /// Number of references.
    /// </summary>
    public int ReferenceCount
    {
      get
      {
        return GetReferenceCount();
      }
    }
  }
}
