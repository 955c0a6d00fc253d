/*
 * Builds an association from its first two End children, parsing each with AssociationEnd while
 * the parser points at it, then re-selects the association element. FindEnd picks an end by role,
 * ignoring case, and checks the first end before the second. It returns null when neither matches.
 */
using Asn1Support;

namespace CertificateTools {
internal class AssociationType : SchemaElement
{
  private AssociationEnd _firstEnd;
  private AssociationEnd _secondEnd;

  public AssociationType(string name, XmlParser parser) : base(name, parser, 1) {
    string path = parser.GetSelectedValue();
    parser.ValidateXPath(path + "/End[1]");
    _firstEnd = new AssociationEnd(GetSchemaNamespace(), parser);
    parser.ValidateXPath(path + "/End[2]");
    _secondEnd = new AssociationEnd(GetSchemaNamespace(), parser);
    parser.ValidateXPath(path);
  }

  public AssociationEnd FindEnd(string role)
  {
    if(ODataServiceClient.EqualsIgnoreCase(role, _firstEnd.GetRole())) {
      return _firstEnd;
    } else if(ODataServiceClient.EqualsIgnoreCase(role, _secondEnd.GetRole())) {
      return _secondEnd;
    }
    return null;
  }
}
}
