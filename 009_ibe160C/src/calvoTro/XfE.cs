/*
 * Turns parsed definitions (Xfk) into runtime schemas, one Xaf per entry of definitions.b(), made
 * of loops (Xfu) and segments (Xaw) with simple Xfp or composite Xuu elements. Building recurses
 * from BuildSchema through BuildLoop and BuildSegment to BuildComposite and BuildElement, and
 * conditions are built last. currentSchema, currentSegment and currentComposite are set on the way
 * down so ApplyConstraints can match by schema name, segment tag and positions. loopNames is
 * cleared per schema and names each loop and segment through XHJ.a.
 */
namespace calvoTro {
	using System.IO;
	using System.Collections;
	using nsoftware.System;
	using nsoftware.System.IO;
	using nsoftware.System.Collections;
	using nsoftware.System.Text;
	using nsoftware.System.Runtime.CompilerServices;

internal sealed class XfE : fC {	// Schema
  private Hashtable loopNames = new Hashtable();
  private Xfz currentSchema;
  private XfJ currentSegment;
  private Xfm currentComposite;

  private static aB emptyMetadata = new aB();
  
  public XfE() {
    this.currentSchema = null;
    currentSegment = null;
    currentComposite = null;
  }

#region schema building
  public Xaf[] e(string fileName) {
    Xfk definitions;
    try {
      Xfd reader = new Xfd();
      definitions = reader.x(fileName);
    }
    catch (IOException ex)	{ throw new VC(ex);	}	// file error
		
    return T(definitions);
  }

  public Xaf[] l(pX source) {
    Xfk definitions = null;
    try {
      Xfd reader = new Xfd();
      definitions = reader.c(source);
    }
    catch (IOException ex)	{ throw new VC(ex);	}	

    return T(definitions);
  }

  /// <summary>
  /// The result array is sized from the hashtable count. An empty table ends in VC 1044.
  /// </summary>
  public Xaf[] T(Xfk definitions) {
    Hashtable schemas = definitions.b();
    Xaf[] result = new Xaf[St.a(schemas)];
    loopNames.Clear();
		
    int count = 0;
    IEnumerator keys = St.Q(schemas);
    for ( ; keys.MoveNext(); ) {
      string key = (string)keys.Current;
      Xfz schemaDef = (Xfz)St.f(schemas, key);
      result[count++] = BuildSchema(schemaDef, definitions);
    }

    if (result.Length == 0)	throw new VC(1044, "Error while reading schema file."); // no schemas
    return result;
  }

  private Xaf BuildSchema(Xfz schemaDef, Xfk definitions) {
    this.currentSchema = schemaDef;
    Xaf schema = new Xaf();
    loopNames.Clear();
    fg name = new fg();

    // The schema name joins b(), O() and k() with underscores; parts P, Q and R give "P_Q_R".
    schema.gJ(this.GetStandardName(definitions.x()));
    schema.gt(schemaDef.Q());
    schema.gn(definitions.Y());
    name.N(schema.b());
    name.b("_");
    name.b(schema.O());
    name.b("_");
    name.b(schema.k());
    schema.Y(name.e());

    aB items = schemaDef.a();
    for(int idx = 0; idx < items.Q(); idx++) {
      object item = items.M(idx);
      if (item is XfL)	schema.u(BuildLoop((XfL)item, definitions));
      else if (item is XfJ)	schema.u(BuildSegment((XfJ)item, definitions));
    }
    return schema;
  }

  private XfX BuildLoop(XfL loopDef, Xfk definitions) {
    Xfu loop = new Xfu();
    loop.O(loopDef.gU());
    loop.H(1);
    aB children = loopDef.gC();
    for (int idx = 0; idx < children.Q(); idx++) {
      object child = children.M(idx);		
      if (child is XfL)	loop.u(BuildLoop((XfL)child, definitions));
      else if (child is XfJ)	loop.u(BuildSegment((XfJ)child, definitions));

      // The loop starts with H(1), then copies Y(), r() and d() from its first child into H, S and
      // j. A loop with no children keeps H(1).
      if (idx == 0) {			// take loop definition from the first child
	XfX first = loop.F(loop.k()-1);
	loop.H(first.Y());
	loop.S(first.r());
	loop.j(first.d());
      }
    }
    // The name is gE() plus "Loop", passed through XHJ.a with loopNames.
    loop.Y(XHJ.a(loopNames, loop.gE()+"Loop", true));
    return loop;
  }

  private XfX BuildSegment(XfJ segmentRef, Xfk definitions) {
    currentSegment = segmentRef;
    Xaw segment = new Xaw();
    segment.O(segmentRef.T());
    segment.Y(XHJ.a(loopNames, segmentRef.T(), false));
    XfB segmentDef = definitions.c(segmentRef.T());	// segment

    if (segmentDef == null) {
      fg message = new fg();
      message.N("Could not find segment ");
      message.b(segmentRef.T());
      throw XHJ.Z(message.e());	// segment not found
    }
    segment.H(I(segmentRef, segmentDef) ? 1 : 0);

    // O is called a second time, now with the integer c(); the first call set the tag string.
    segment.O(segmentRef.c());
    segment.j(IsOptional(segmentRef));	// required or optional
    ((XfX)segment).S(segmentRef.x());

    // segmentRef.j() is a 1-based index into the definition's metadata strings. 0 gives the empty
    // list, so ApplyMetadata changes nothing.
    aB metadata = GetMetadata(segmentDef.c(), segmentRef.j());	// gets metadata
    aB components = segmentDef.d();
    for (int idx = 0; idx < components.Q(); idx++) {
      Xfm component = (Xfm)components.M(idx);
      fg elementName = new fg();
      // Element names come from the segment tag and the 1-based component position. BuildCondition
      // uses the same scheme, so conditions name the elements built here.
      XHJ.k(segment.gE(), idx+1, elementName);
      XfY elementDef = definitions.b(component.P());
      XuX element;
      // A component whose code has no element definition is treated as a composite. BuildComposite
      // throws if there is no composite definition either.
      if (elementDef == null) 	element = BuildComposite(component, definitions);	// composite
      else	element = BuildElement(elementName.e(), elementDef, component, definitions);
      this.ApplyMetadata(element, component, metadata, idx, definitions);	// add metadata here
      segment.d(element);
    }
    aB conditions = segmentDef.j();
    for (int idx = 0; idx < conditions.Q(); idx++) {
      XaQ conditionDef = (XaQ)conditions.M(idx);
      Xfw condition = this.BuildCondition(conditionDef, definitions, segment.gE());
      segment.a(condition);
    }
    return segment;
  }

  /// <summary>
  /// Index i uses the i-th metadata entry, and missing entries leave the element as built. The P()
  /// checks run after the e() checks and override them: e '@' with P 'X' ends at l(0). A value of
  /// -2 leaves that setting unchanged.
  /// </summary>
  private void ApplyMetadata(XuX element, Xfm component, aB metadata, int index, Xfk definitions) {
    if (index >= metadata.Q())	return;
    XfO entry = (XfO)metadata.M(index);
    if (entry.e() == '#' || entry.e() == '-')	element.l(0);
    if (entry.e() == '@')	element.l(1);

    if (entry.P() == 'M')	element.l(1);
    if (entry.P() == 'C' || entry.P() == 'X')	element.l(0);

    if (element.Rq() == 1){	// is Element
      Xfp simple = (Xfp)element;
      if (entry.I() != -2)	simple.I(entry.I());
      if (entry.a() != -2)	simple.l(entry.a());
      if (entry.S() != -2)	simple.G(entry.S());
    } 
    else {	// is Composite
      // Applies only when entry.b() is positive. It is another 1-based index, into the composite
      // definition's own metadata strings.
      Xuu composite = (Xuu)element;
      if (entry.b() > 0)	this.ApplyCompositeMetadata(composite, component, entry.b(), definitions);	// composite metadata
    }
  }

  private void ApplyCompositeMetadata(Xuu composite, Xfm component, int metadataIndex, Xfk definitions) {
    if (component == null)	return;

    XfV compositeDef = definitions.N(component.P());
    aB metadata = GetMetadata(compositeDef.b(), metadataIndex);
    if (metadata != null)
      for (int idx = 0; idx < composite.l(); idx++) {
	Xfp part = composite.d(idx);		// component data
	this.ApplyMetadata(part, null, metadata, idx, definitions);	// no composite on a composite
      }
  }

  private void ApplyConstraints(Xfp element, Xfm component, XfN elementDef) {
    aB constraints = elementDef.S();	// constraints
    if(constraints.Q() == 0)	return;

    string schemaName = this.currentSchema == null ? "" : this.currentSchema.Q();
    string segmentTag = currentSegment == null ? "" : currentSegment.T();
    int segmentPosition = currentSegment == null ? 0 : currentSegment.I();

    for (int idx = 0; idx < constraints.Q(); idx++) {
      XfS constraint = (XfS)constraints.M(idx);
      
      // Inside a composite, the element position is the composite's and the component position is
      // the part's; outside, the component position is 0. Only the first matching constraint
      // applies, and a copy of its codes replaces the list BuildElement set.
      int elementPosition = component.l();
      int componentPosition = 0;
      if (currentComposite != null) {	// compares laterals for composites with constraints
        elementPosition = currentComposite.l();
	componentPosition = component.l();
      }
      if (constraint.e(schemaName, segmentTag, segmentPosition, elementPosition, componentPosition)) {

	fO source = constraint.O();
	fO codes = new fO();
	for (int codeIndex = 0; codeIndex < source.w(); codeIndex++)
	  codes.b(source.x(codeIndex));
	element.Y(codes);
	return;
      }
    }
  }

  /// <summary>
  /// Example: index 2 reads entries.x(1). Index 0 or less, an index past w(), or a null or empty
  /// string returns the shared static emptyMetadata.
  /// </summary>
  private aB GetMetadata(fO entries, int index) {
    if(index > 0){
      if(entries.w() >= index){
	string value = entries.x(index-1);
	if(value != null && value.Length > 0){
	  return XfR.gW(value);
	}
      }
    }
    return emptyMetadata;
  }

  private Xfw BuildCondition(XaQ conditionDef, Xfk definitions, string parentName) {
    Xfw condition = new Xfw();
    condition.d(this.MapConditionType(conditionDef.Q()));
    fg position = new fg();
    for(int idx = 0; idx < conditionDef.k(); idx++) {
      position.N(conditionDef.c(idx));
      // When definitions.x() is 1, the value GetStandardName maps to "EFACT", position.n(0, 2)
      // runs before position.M() feeds the name builder.
      if (definitions.x() == 1)	position.n(0, 2);
      fg elementName = new fg();
      XHJ.k(parentName, position.M(), elementName);
      condition.c(elementName.e());
    }
    return condition;
  }

  /// <summary>
  /// Codes 1 to 7 pass through and any other value becomes 0, so types from XaQ.ParseType, already
  /// 0 to 7, come out unchanged.
  /// </summary>
  private int MapConditionType(int type) {
    switch(type){
      case 1:		return 1;
      case 2:		return 2;
      case 3:		return 3;
      case 4:		return 4;
      case 5:		return 5;
      case 6:		return 6;
      case 7:		return 7;
      default:	return 0;
    }
  }

  private XuX BuildElement(string name, XfY elementDef, Xfm component, Xfk definitions) {
    Xfp element = new Xfp();
    element.x(name);
    element.M(XHJ.x(elementDef.b()));

    // A negative minimum or maximum on the component means the element definition's value is used
    // instead.
    if (component.O() >= 0)	element.I(component.O());
    else	element.I(elementDef.F());

    if (component.Y() >= 0)	element.l(component.Y());
    else 	element.l(elementDef.Y());

    element.G(component.T());
    ((XuX)element).l(F(component, elementDef) ? 1 : 0);
		
    // for Constraints
    XfN constrained = definitions.x(component.P());	
    if (constrained != null) {
      fO source = null;
      source = constrained.x();
      fO codes = new fO();

      for (int idx=0; idx < source.w(); idx++)	codes.b(source.x(idx));
      element.Y(codes);
      ApplyConstraints(element, component, constrained);	// add constraints at the end
    }
    return element;
  }

  private XuX BuildComposite(Xfm component, Xfk definitions) {
    // Set so ApplyConstraints, reached through BuildElement for each part, uses this composite's
    // position. It is cleared before returning.
    currentComposite = component;
    XfV compositeDef = definitions.N(component.P());	// get the composite definition
    if(compositeDef == null){
      fg message = new fg();
      message.b("Could not find composite ");
      message.b(component.P());
      throw XHJ.Z(message.e());
    }

    Xuu composite = new Xuu();	// returned object
    composite.x(component.P());
    composite.G(component.T());
    composite.l(a(component, compositeDef) ? 1 : 0);
    
    aB parts = compositeDef.u();	// gets the composite components
    fg partName = new fg();
    for (int idx = 0; idx < parts.Q(); idx++) {
      Xfm part = (Xfm)parts.M(idx);
      partName.I();
      XHJ.k(composite.F(), idx + 1, partName);
      composite.O((Xfp)BuildElement(partName.e(), definitions.b(part.P()), part, definitions));
    }
    aB conditions = compositeDef.Y();
    for (int idx = 0; idx < conditions.Q(); idx++) {
      XaQ conditionDef = (XaQ)conditions.M(idx);
      Xfw condition = this.BuildCondition(conditionDef, definitions, component.P());
      composite.T(condition);
    }
    currentComposite = null;
    return composite;
  }
#endregion

#region helpers
  private string GetStandardName(int standard) {
    switch(standard){
      case 1:		return "EFACT";
      case 0:		return "X12";
      default:	return "Unknown";
    }
  }

  private static bool IsOptional(XfJ segmentRef) {
    char requirement = segmentRef.Q();
    return requirement == '.';	// OPTIONAL
  }

  public static bool I(XfJ b, XfB c) {
    char requirement = b.Q();
    char usage = b.k();
    return N(requirement, usage);
  }

  public static bool F(Xfm b, XfY c) {
    char requirement = b.b();
    char usage = b.c();
    return N(requirement, usage);
  }

  public static bool a(Xfm b, XfV c) {
    char requirement = b.b();
    char usage = b.c();
    return N(requirement, usage);
  }

  /// <summary>
  /// A non-zero requirement character decides alone, and only '!' counts as required. Without one,
  /// usage decides: a missing usage counts as 'O', and only 'M' counts as required. Example: ('.',
  /// 'M') gives false and ('\0', 'M') gives true.
  /// </summary>
  public static bool N(char b, char c) {
    if (b != '\0') return b == '!';
    if (c == '\0') {
      c = 'O';
    }
    if (c == 'M') return true;
    return false;
  }
#endregion
 
}
}
