/*
 * Builds an OdU spec from XML text or a stream. The root node's name, docType, specName and
 * version attributes go onto the spec, and each child node is read recursively. A "seg" node
 * becomes a segment holding "sde" simple elements, "cde" composites and "relVal" relations, and a
 * "loop" node becomes a loop holding further nodes. All attribute values come from GetAttribute,
 * and numeric ones from GetIntAttribute.
 */
using System;

namespace braranex {
internal sealed class SpecXmlReader : Lz {
  public SpecXmlReader() {
  }

  public OdU LoadFromText(string text) {
    Mb parser = new Mb(null, new object());
    parser.dV(text);
    // Both loaders parse with a fresh Mb and then read the spec from its T value.
    OdU spec = LoadSpec(parser.T);
    return spec;
  }

  public OdU LoadFromStream(fs stream) {
    Mb parser = new Mb(null, new object());
    parser.dd(stream);
    OdU spec = LoadSpec(parser.T);
    return spec;
  }

  private OdU LoadSpec(Mg node) {
    OdU spec = new OdU();
    spec.R(GetAttribute(node, "name"));
    spec.w(GetAttribute(node, "docType"));
    spec.k(GetAttribute(node, "specName"));
    spec.b(GetAttribute(node, "version"));

    Mg child;
    for(child = node.o(); child != null; child = child.g()) {
      spec.c(ReadNode(child));
    }

    return spec;
  }

  private ONz ReadNode(Mg node) {
    dk tag = new dk();
    tag.d(node.t());
    // Tags other than "seg" and "loop" return null, and that null is still passed to the caller's
    // c method.
    if(tag.R("seg")) return ReadSegment(node);
    if(tag.R("loop")) return ReadLoop(node);
    return null;
  }

  private ONz ReadSegment(Mg node) {
    OdO segment = new OdO();
    ((ONz)segment).R(GetAttribute(node, "name"));
    segment.R(GetAttribute(node, "tag"));
    segment.S(GetIntAttribute(node, "minOccurs"));
    segment.u(GetIntAttribute(node, "maxOccurs"));

    for(Mg child = node.o(); child != null; child = child.g()) {
        string tag = child.t();
        // Within a segment, "relVal" children are relations and every other child is read as a
        // data element, with null for unknown tags.
        if("relVal".Equals(tag)) {
            segment.u(ReadRelationValue(child));
        } else {
            segment.v(ReadDataElement(child));
        }
    }

    return segment;
  }

  private OLO ReadRelationValue(Mg node) {
    OLO relation = new OLO();
    relation.w(GetIntAttribute(node, "valType"));
    string qualifier = GetAttribute(node, "qualifier");
    // A non-empty qualifier is added before the subjects. Example: qualifier "q" and subjects
    // "a,b" pass "q", then "a", then "b".
    if(qualifier != null && qualifier.Length > 0) relation.t(qualifier);
    dk subjects = new dk();
    subjects.d(GetAttribute(node, "subjects"));
    // The subjects text and "," go to dN, and each string it yields is added in order.
    dN tokens = new dN(subjects.h(), ",");
    while(tokens.I()) {
      relation.t(tokens.k());
    }
    return relation;
  }

  private OOz ReadDataElement(Mg node) {
    dk tag = new dk();
    tag.d(node.t());
    if(tag.R("sde")) return ReadSimpleElement(node);
    if(tag.R("cde")) return ReadCompositeElement(node);
    return null;
  }

  private OLL ReadSimpleElement(Mg node) {
    OLL element = new OLL();
    dk values = new dk();
    element.b(GetAttribute(node, "name"));
    element.e(GetIntAttribute(node, "type"));
    element.M(GetIntAttribute(node, "minOccurs"));
    element.P(GetIntAttribute(node, "maxOccurs"));
    element.X(GetIntAttribute(node, "minLen"));
    element.v(GetIntAttribute(node, "maxLen"));
    values.d(GetAttribute(node, "enum"));
    element.n(values.h(), values.Q());
    return element;
  }

  private ORk ReadCompositeElement(Mg node) {
    ORk composite = new ORk();
    composite.b(GetAttribute(node, "name"));
    composite.M(GetIntAttribute(node, "minOccurs"));
    composite.P(GetIntAttribute(node, "maxOccurs"));
    // Within a composite, "relVal" children are relations and every other child is read as a
    // simple element without checking its tag.
    for(Mg child = node.o(); child != null; child = child.g()) {
        string tag = child.t();
        if("relVal".Equals(tag)) {
            composite.a(ReadRelationValue(child));
        } else {
            composite.n(ReadSimpleElement(child));
        }
    }
    return composite;
  }

  private ONz ReadLoop(Mg node) {
    OLk loop = new OLk();
    loop.R(GetAttribute(node, "name"));
    loop.S(GetIntAttribute(node, "minOccurs"));
    loop.u(GetIntAttribute(node, "maxOccurs"));

    for(Mg child = node.o(); child != null; child = child.g()) {
        loop.c(ReadNode(child));
    }
    return loop;
  }

  // get the value of an attribute in an xml node - return null if antribute
  //  does not exit
  private string GetAttribute(Mg node, string name) {
    fL attributes = node.R;
    int index = 0;
    while(index < attributes.e()) {
      Mt attribute = (Mt)attributes.g(index);
      // The first attribute whose name matches exactly wins, and the comparison is case-sensitive.
      if(attribute.v().Equals(name)) return attribute.Q();
      index++;
    }
    return null;
  }

  private int GetIntAttribute(Mg node, string name) {
    return OUy.k(GetAttribute(node, name));
  }
}
}
