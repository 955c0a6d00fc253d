/*
 * Reads one association end from the element the parser has selected. It keeps the Role and Type
 * attributes and turns Multiplicity and an optional OnDelete Action into integer codes.
 */
using System;
using Asn1Support;

namespace CertificateTools {
internal class AssociationEnd : SchemaElement
{
  public string GetRole()
  {
    return _role;
  }

  public string GetTypeName()
  {
    return StripNamespacePrefix(_typeName);
  }

  public int GetMultiplicity()
  {
    return _multiplicity;
  }

  public int GetDeleteAction()
  {
    return _deleteAction;
  }

  private string _role = "";
  private string _typeName = "";
  private int _multiplicity;
  private int _deleteAction;

  public AssociationEnd(string name, XmlParser parser) : base(name, parser, 1){
    string path = parser.GetSelectedValue();
    _role = parser.GetAttributeValueByName("Role");
    _typeName = parser.GetAttributeValueByName("Type");
    string multiplicity = parser.GetAttributeValueByName("Multiplicity");
    // Matching ignores case. "1" gives 1, "*" gives 2, and any other text, such as "0..1" or an
    // absent attribute, gives 0.
    if(ODataServiceClient.EqualsIgnoreCase(multiplicity, "1")) {
      _multiplicity = 1;
    } else if(ODataServiceClient.EqualsIgnoreCase(multiplicity, "*")) {
      _multiplicity = 2;
    } else {
      _multiplicity = 0;
    }
    // Without an OnDelete child the delete action keeps its default 0; only Action "Cascade" gives
    // 1.
    if(parser.SetXPath(parser.GetSelectedValue() + "/OnDelete")) {
      if(ODataServiceClient.EqualsIgnoreCase(parser.GetAttributeValueByName("Action"), "Cascade")) {
        _deleteAction = 1;
      } else {
        _deleteAction = 0;
      }
    }
    // Re-selects the starting element, because a successful SetXPath moved the parser onto
    // OnDelete.
    parser.ValidateXPath(path);
  }
}
}
