/*
 * Wraps one SAML AssertionIDRef element, whose whole content is a single text value held in
 * FValue. LoadFromXML checks the element's local name, resets the object through Clear and copies
 * the element's text. SaveToXML writes the value back as an AssertionIDRef element in the SAML 2.0
 * assertion namespace, using FCustomPrefix. Clear and Destroy both run Cleanup on the string
 * before passing control to the base class.
 */
using SBXMLCore;
using SBXMLDefs;
using SBUtils;
using SBDumper;


namespace SBXMLSAMLCore
{
  public class TElSAMLAssertionIDRefElement : TElSAMLAssertionType
  {
  
    /// <summary>
    /// Holds the element's text content. It is replaced on each load and handed to ReleaseString by
    /// Cleanup, so Clear and Destroy drop the loaded value.
    /// </summary>
    protected internal string FValue;
    
    internal void Cleanup()
    {
      SBUtils.__Global.ReleaseString(ref FValue); 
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
    
    
    public TElSAMLAssertionIDRefElement() : base()
    {
    }

    /// <summary>
    /// Loads AssertionIDRef values from XML.
    /// </summary>
    /// <param name="Element">The element to load from.</param>
    public override void LoadFromXML(TElXMLDOMElement Element)
    {
      // The Element != null test keeps tracing from dereferencing a null argument; the null case
      // itself is reported by the exception just below.
      if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone && Element != null)
        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAssertionIDRefElement", "LoadFromXML", "Element: " + Element.InnerXML);  //Dumper Trace
      
      if (Element == null)
        throw new EElSAMLError(725003, "No XML element available.");
      
      // Only the local name is compared, so an AssertionIDRef element passes this check whatever
      // its namespace or prefix.
      if (Element.LocalName != "AssertionIDRef")
        throw new EElSAMLError(725009, "Invalid XML element.");
      
      // Clearing first drops any value from an earlier load, so a reused instance carries only the
      // new element's text.
      Clear();
      
      // Remembers the source DOM element itself, not a copy of it.
      FXMLElement = Element;

      FValue = Element.TextContent;
    }


    /// <summary>
    /// Save element values to XMLdocument.
    /// </summary>
    /// <param name="Document">The document owning the created element.</param>
    /// <returns>The created XML element.</returns>
    public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
    {
      if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone && Document != null)
        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAssertionIDRefElement", "SaveToXML", "Document: " + Document.InnerXML);  //Dumper Trace
      
      TElXMLDOMElement Result = __Global.CreateElementNS(Document, "urn:oasis:names:tc:SAML:2.0:assertion", "AssertionIDRef", FCustomPrefix);

      Result.TextContent = FValue;
      
      if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone && Result != null)
        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLAssertionIDRefElement", "SaveToXML", "Result: " + Result.InnerXML);  //Dumper Trace
      
      return Result;
    }


    /// <summary>
    /// The AssertionIDRef value.
    /// </summary>
    public string Value
    {
      get
      {
        return FValue;
      }
      set
      {
        FValue = value;
      }
    }
  }
}
