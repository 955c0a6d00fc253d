/*
 * Represents a SAML identifier carried in encrypted form. It pairs an encrypted container
 * (FEncryptedElement) with the plain identifier (FID) that the container yields once decrypted.
 * LoadFromXML and Decrypt both pass the XML through the container, and only when it reports
 * Decrypted do they build FID from the decrypted element's local name via TElSAMLID.CreateByName.
 * SaveToXML goes the other way: a present FID is saved to a fresh element and handed to the
 * container before the container writes the output. CompareTo looks only at the decrypted
 * identifiers.
 */
using System;
using SBXMLCore;
using SBXMLDefs;
using SBUtils;
using SBDumper;


namespace SBXMLSAMLCore
{
  public class TElSAMLEncryptedIDElement : TElSAMLID
  {
  
    /// <summary>
    /// The plain identifier. It is null until decryption succeeds and the decrypted element's name
    /// produces an identifier object.
    /// </summary>
    protected internal TElSAMLID FID;
    protected internal TElSAMLEncryptedElement FEncryptedElement;

  
    internal void Cleanup()
    {
      // FreeAndNil takes an object by ref, so each field goes through tempVar and is then
      // reassigned from it, which leaves the field null as well.
      object tempVar = FEncryptedElement; 
      SBUtils.__Global.FreeAndNil(ref tempVar); 
      FEncryptedElement = (TElSAMLEncryptedElement) tempVar;

      tempVar = FID; 
      SBUtils.__Global.FreeAndNil(ref tempVar); 
      FID = (TElSAMLID) tempVar;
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
    
    
    public TElSAMLEncryptedIDElement() : base()
    {
    }

    /// <summary>
    /// Compares the decrypted identifier with the one of another element.
    /// </summary>
    /// <param name="Other">The element to compare to.</param>
    /// <returns>true if the element is equal to another element. False if it's not, or can't be decrypted.</returns>
    public override bool CompareTo(TElSAMLID Other)
    {
      bool __compatMethodRes = false;
      if (Other == null)
        return __compatMethodRes;
      
      if (!(Other is TElSAMLEncryptedIDElement))
        return __compatMethodRes;
  
      TElSAMLEncryptedIDElement EncryptedIDElement = Other as TElSAMLEncryptedIDElement;

      // Both sides must be decrypted and hold an identifier before the nested identifiers are
      // compared. For example, two loaded elements that could not be decrypted give false even
      // when their ciphertext is identical.
      __compatMethodRes = FEncryptedElement.Decrypted && EncryptedIDElement.EncryptedElement.Decrypted && FID != null && FID.CompareTo(EncryptedIDElement.FID);

      return __compatMethodRes;
    }


    /// <summary>
    /// Loads attributes from XML.
    /// </summary>
    /// <param name="Element">An XML element.</param>
    public override void LoadFromXML(TElXMLDOMElement Element)
    {
      if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone && Element != null)
        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLEncryptedIDElement", "LoadFromXML", "Element: " + Element.InnerXML);  //Dumper Trace
      
      Clear();

      FXMLElement = Element;

      FEncryptedElement = new TElSAMLEncryptedElement();
      // Tells the container which element name it is reading.
      FEncryptedElement.ElementName = "EncryptedID";
      FEncryptedElement.LoadFromXML(Element);

      // When the container cannot decrypt at load time, FID stays null, and Decrypt can be called
      // later to fill it.
      if (FEncryptedElement.Decrypted)
      {
        FID = TElSAMLID.CreateByName(FEncryptedElement.XMLElement.LocalName);
        // When CreateByName gives null for the decrypted element's name, FID stays null and
        // CompareTo returns false for this element.
        if (FID != null)
          FID.LoadFromXML(FEncryptedElement.XMLElement);
      }

    }


    /// <summary>
    /// Save attributes to XML.
    /// </summary>
    /// <param name="Document">The document owning the created element.</param>
    /// <returns>The created element.</returns>
    public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
    {
      if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone && Document != null)
        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLEncryptedIDElement", "SaveToXML", "Document: " + Document.InnerXML);  //Dumper Trace
      
      // A present FID takes precedence over what was loaded. Its freshly saved element replaces
      // the container's content, and the container is marked decrypted before it writes the
      // output.
      if (FID != null)
      {
        FEncryptedElement.XMLElement = FID.SaveToXML(Document, Formatter);
        FEncryptedElement.Decrypted = true;
      }
      
      TElXMLDOMElement Result = FEncryptedElement.SaveToXML(Document, Formatter);
      
      if (FID != null)
      {
        // The element built from FID is only needed while the container writes its output, so it
        // is released right after.
        object tempVar = FEncryptedElement.XMLElement; 
        SBUtils.__Global.FreeAndNil(ref tempVar); 
      }
      
      if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone && Result != null)
        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLCore", "TElSAMLEncryptedIDElement", "SaveToXML", "Result: " + Result.InnerXML);  //Dumper Trace
      
      return Result;
    }

    public void Encrypt()
    {
    }


    public void Decrypt()
    {
      // Decrypt needs a container supplied by LoadFromXML or by the EncryptedElement setter; on a
      // new or cleared instance it throws.
      if (FEncryptedElement == null)
        throw new EElSAMLError(725009, "Invalid XML element.");
      
      FEncryptedElement.Decrypt();
      if (FEncryptedElement.Decrypted)
      {
        FID = TElSAMLID.CreateByName(FEncryptedElement.XMLElement.LocalName);
        if (FID != null)
          FID.LoadFromXML(FEncryptedElement.XMLElement);
      }
    }

    public TElSAMLEncryptedElement EncryptedElement
    {
      get
      {
        return FEncryptedElement;
      }
      set
      {
        FEncryptedElement = value;
      }
    }


    /// <summary>
    /// The nested Object.
    /// </summary>
    public TElSAMLID ID
    {
      get
      {
        return FID;
      }
      set
      {
        FID = value;
      }
    }
  }
}
