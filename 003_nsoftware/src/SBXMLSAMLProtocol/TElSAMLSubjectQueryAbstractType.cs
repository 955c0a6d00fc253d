/*
 * Base for SAML 2.0 subject queries: it adds a Subject child to the common request and sets the
 * version to "2.0". LoadFromXML requires the Subject and throws without it, whereas SaveToXML
 * writes the Subject only when one is set. Derived queries load and save their own children after
 * this class has handled the Subject.
 */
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
  public class TElSAMLSubjectQueryAbstractType : TElSAMLRequestAbstractType
  {
  
    protected internal TElSAMLSubjectElement FSubject;
    
    internal void Cleanup()
    {
      object tempVar = FSubject;
      SBUtils.__Global.FreeAndNil(ref tempVar);
      FSubject = (TElSAMLSubjectElement) tempVar;
    }
    
    public TElSAMLSubjectQueryAbstractType() : base()
    {
      // Derived constructors run after this one and replace the element name with their own.
      FVersion = "2.0";
      FElementName = "SubjectQuery";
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
      base.LoadFromXML(Element);


      // Looks for the Subject child in the SAML 2.0 assertion namespace.
      TElXMLDOMElement SubjNode = SBXMLSAMLCore.__Global.SamlFindChildElement(Element, "Subject", "urn:oasis:names:tc:SAML:2.0:assertion");

      if (SubjNode == null)
      {
        throw new EElSAMLError(725009, "Invalid XML element.: Subject entry not found");
      }

      FSubject = new TElSAMLSubjectElement();
      FSubject.LoadFromXML(SubjNode);
    }


    public override TElXMLDOMElement SaveToXML(TElXMLDOMDocument Document, TElXMLCustomFormatter Formatter)
    {
      TElXMLDOMElement subjElem, Result = base.SaveToXML(Document, Formatter);

      // A query whose Subject was never set saves without one, even though loading XML that lacks
      // it throws above.
      if (FSubject != null)
      {
        subjElem = FSubject.SaveToXML(Document, Formatter);
        Result.AppendChild(subjElem);
      }

      DoAfterSave(Document, Result);

      if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone && Result != null)
        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, "", "SAMLCommon", "SBXMLSAMLProtocol", "TElSAMLSubjectQueryAbstractType", "SaveToXML", "Result: " + Result.InnerXML);  //Dumper Trace
      
      return Result;
    }

    public TElSAMLSubjectElement Subject
    {
      get
      {
        return FSubject;
      }
      set
      {
        FSubject = value;
      }
    }
  }
}
