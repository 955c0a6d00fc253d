// Written from its callers: the public wrapper XMLReferenceList (SBUtils.cs) hands out over a core reference
// item. Only the members the list calls: wrapping an existing Core.SignedXmlReference,
// handing it back, and cloning it (as XMLSignature clones its item).
namespace nsoftware.SecureBlackbox {
public class XMLReference : System.ICloneable {

  private Core.SignedXmlReference obj;

  internal XMLReference(Core.SignedXmlReference obj) {
    this.obj = obj;
  }

  internal Core.SignedXmlReference Unwrap() {
    return obj;
  }

  public object Clone() {
    return new XMLReference((Core.SignedXmlReference) obj.CloneObject());
  }
}
}
