/*
 * Collects the Property children of the selected element as TypeUsage objects by probing
 * Property[1], Property[2] and so on until SetXPath fails. It then re-selects the element so
 * subclasses can read further children from it.
 */
using Asn1Support;

namespace CertificateTools {
internal class ComplexType : SchemaElement
{
  public ObjectList GetProperties()
  {
    return _properties;
  }

  private ObjectList _properties = new ObjectList();

  public ComplexType(string name, XmlParser parser, int version) : base(name, parser, version) {
    string path = parser.GetSelectedValue();
    for(int index = 1; parser.SetXPath(path + "/Property[" + index.ToString() + "]"); index++) {
      _properties.Add(new TypeUsage(GetSchemaNamespace(), parser, version));
    }
    parser.ValidateXPath(path);
  }
}
}
