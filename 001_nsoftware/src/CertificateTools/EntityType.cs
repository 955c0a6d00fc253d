/*
 * Adds key names and navigation properties to what the complex-type base already read. The base
 * constructor reads the Property children first. This constructor then probes Key/PropertyRef[n]
 * for key names and NavigationProperty[n] for Association objects, builds each XPath from the
 * saved element path, and finally re-selects that element.
 */
using Asn1Support;

namespace CertificateTools {
internal class EntityType : ComplexType
{
  public string[] GetKeyNames()
  {
    return _keyNames;
  }

  public ObjectList GetNavigationProperties()
  {
    return _navigationProperties;
  }

  private string[] _keyNames;
  private ObjectList _navigationProperties = new ObjectList();

  public EntityType(string name, XmlParser parser, int version) : base(name, parser, version) {
    string path = parser.GetSelectedValue();
    int index = 1;
    ObjectList keys = new ObjectList();
    for(; parser.SetXPath(path + "/Key/PropertyRef[" + index.ToString() + "]"); index++) {
      keys.Add(parser.GetAttributeValueByName("Name"));
    }
    // With no PropertyRef the key array stays null rather than empty, so callers of GetKeyNames
    // must allow for null.
    if(keys.Count > 0) {
      _keyNames = new string[keys.Count];
      for(int keyIndex = 0; keyIndex < keys.Count; keyIndex++) {
        _keyNames[keyIndex] = (string)keys[keyIndex];
      }
    }

    index = 1;
    for(; parser.SetXPath(path + "/NavigationProperty[" + index.ToString() + "]"); index++) {
      _navigationProperties.Add(new Association(GetSchemaNamespace(), parser, version));
    }

    parser.ValidateXPath(path);
  }
}
}
