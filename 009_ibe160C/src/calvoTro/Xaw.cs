/*
 * Describes one segment: a tag, an ordered list of simple (Xfp) and composite (Xuu) elements, and
 * conditions. XfE fills it while building a schema, and XaH attaches it to each parsed segment. gq
 * turns it into a "seg" node, with elements listed before conditions.
 */
namespace calvoTro {
	using nsoftware.System;
	using nsoftware.System.IO;
	using nsoftware.System.Collections;
	using nsoftware.System.Text;
	using nsoftware.System.Runtime.CompilerServices;

internal sealed class Xaw : XfX {
  internal static char[] YF;
  private fg tag = new fg();
  private aB elements = new aB();
  private aB conditions = new aB();

  public Xaw():base() {
    this.N(1);
  }
  
  /// <summary>
  /// Clears tag, elements and conditions and restores N(1) as the constructor sets it, so an
  /// instance can be reused.
  /// </summary>
  public void l() {
    this.N(1);
    this.tag.I();
    this.elements.Clear();
    conditions.Clear();
  }
  /// <summary>
  /// Falls back to u() when no tag was set; gq uses this for the tag attribute and u() for name.
  /// </summary>
  public override string gE() {
    if(this.tag.a() > 0)	return this.tag.e();
    return this.u();
  }

  public void O(string value) {
    this.tag.N(value);
  }

  public int e() {
    return this.elements.Q();
  }

  /// <summary>
  /// An index at or past the count gives null rather than throwing.
  /// </summary>
  public XuX S(int index) {
    if(index < this.elements.Q())	return (XuX)this.elements.M(index);
    return null;
  }

  public Xuu l(int index) {
    return (Xuu)S(index);
  }

  public void d(XuX element) {
    this.elements.Add(element);
  }

  public void d(string name, int dataType, int minLength, int maxLength) {
    v(name, dataType, minLength, maxLength, false);
  }

  public void v(string name, int dataType, int minLength, int maxLength, bool optional) {
    e(name, dataType, minLength, maxLength, optional, "");	// desc not used here
  }

  /// <summary>
  /// The new Xfp is read back from the last index, so element order matches call order. Optional
  /// elements get l(0).
  /// </summary>
  public void e(string name, int dataType, int minLength, int maxLength, bool optional, string description) {
    Xfp created = new Xfp();
    this.d(created);
    Xfp element = (Xfp)this.elements.M(this.elements.Q() - 1);
    element.x(name);
    element.M(dataType);
    element.I(minLength);
    element.l(maxLength);
    element.e(description);
    if(optional)	((XuX)element).l(0);
  }

  public void G(string name, bool optional) {
    EU(name, optional, "");	// desc not used here
  }

  public void EU(string name, bool optional, string description) {
    Xuu created = new Xuu();
    this.d(created);
    Xuu composite = (Xuu)this.elements.M(this.elements.Q() - 1);
    composite.x(name);
    composite.e(description);
    if(optional)	composite.l(0);
  }

  public void a(Xfw condition) {
    conditions.Add(condition);
  }

  /// <summary>
  /// Every condition runs in the order it was added, each given the same document, index, name,
  /// position and handler.
  /// </summary>
  public void N(XuC document, int index, string name, int position, XuS handler) {
    for(int idx = 0; idx < conditions.Q(); idx++){
      Xfw condition = (Xfw)conditions.M(idx);
      condition.r(document, index, name, position, handler);
    }
  }

  public override Vp gq() {
    aB attributes = new aB();
    attributes.Add(XXQ.H("tag", this.gE()));
    attributes.Add(XXQ.H("name", this.u()));
    attributes.Add(XXQ.b("minOccurs", Y()));
    attributes.Add(XXQ.b("maxOccurs", b()));

    Vp node = XXQ.b("seg", attributes, "");
    for(int idx = 0; idx < e(); idx++){
      XuX element = S(idx);
      node.M(element.RU());
    }
    Xfw condition;
    for(int idx = 0; idx < conditions.Q(); idx++){
      condition = (Xfw)conditions.M(idx);
      node.M(condition.P());
    }
    return node;
  }
}
}
