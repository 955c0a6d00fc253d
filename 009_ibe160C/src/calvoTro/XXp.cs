namespace calvoTro {
using System;

sealed class XXp : fC {
private VH reader;
private fg loopName = new fg();
private fg rootElement = new fg();

internal XXp() {
// Default text that IsLoop tests group names against; l replaces it.
loopName.N("Loop");
}

public void l(string name) {
loopName.N(name);
}

public void e(string name) {
rootElement.N(name);
}

/// <summary>
/// Loads schema text into a new reader, whereas a loads from a pX source; both then build the
/// document the same way.
/// </summary>
public Xaf I(string schema) {
Xaf doc = new Xaf();

reader = new VH(null, new Object());
reader.tg(true);
reader.c(schema);

// FindRootElement may also set the document's version and type fields from schema annotations
// before the name is taken from the root.
Vp root = FindRootElement(doc);
doc.Y(GetAttribute(root, "name"));
ReadChildren(doc, root);
return doc;
}

public Xaf a(pX source) {
reader = new VH(null, new Object());
reader.tg(true);
reader.Y(source);

Xaf doc = new Xaf();

Vp root = FindRootElement(doc);
doc.Y(GetAttribute(root, "name"));
ReadChildren(doc, root);

return doc;
}

private void ReadChildren(XfX parent, Vp node) {
Vp current = node;

// When the node's I() equals "element", its complexType/sequence child becomes the list to walk;
// other nodes are walked directly.
bool skip = !current.I().Equals("element");
if (!skip) node = current.V("complexType/sequence");

// A declaration with no complexType/sequence child, for example one using xs:all or xs:choice,
// ends here with error 1099.
skip = !((object)node == (object)null);
if (!skip) {
throw new VC(1099, "Complex Types with xs:all or xs:choice are not supported at this time.");
}
Vp child = node.r();
while (!((object)child == (object)null)) {
skip = !child.I().Equals("element");
if (!skip) {
// Children carrying a ref attribute are resolved through a global lookup; all others are read in
// place as a loop or segment.
skip = ((object)GetAttribute(child, "ref") == (object)null);
if (!skip) ReadReference(parent, child);
else ReadGroup(parent, child);
}
child = child.T();
}
}

private void ReadReference(XfX parent, Vp node) {
string reference = GetAttribute(node, "ref");

fg path = new fg();
fg notes = new fg();

path.N("/schema/element[@name='");
path.b(reference);
path.b("']");
// Looks up the global element whose name equals the ref value, for example
// /schema/element[@name='N1'] for ref="N1".
reader.tP(path.e());

Vp target = reader.ase;
XfX group = ReadGroup(parent, target);
// Occurrence limits come from the referencing node, so they override whatever ReadGroup read from
// the target declaration.
group.H(GetMinOccurs(node));
group.O(GetMaxOccurs(node));

notes.N(GetNotes(node));
// Notes replace the target's notes only when the a() check gives a value above zero.
if (notes.a() > 0) {
group.Q(notes.e());
}
}

private XfX ReadGroup(XfX parent, Vp node) {
string name = GetAttribute(node, "name");
// Names that pass IsLoop become loops; everything else becomes a segment. Both paths attach the
// result to the parent themselves.
if ((IsLoop(name))) return ReadLoop(parent, node);
else {
Xaw segment = ReadSegment(parent, node);
// The segment is renamed by StripSuffix, so a name with '_' after its first character is cut at
// that point.
segment.O(StripSuffix(segment.u()));
return segment;
}
}

private XfX ReadLoop(XfX parent, Vp node) {
Xfu loop = new Xfu();

fg notes = new fg();
notes.N(GetNotes(node));
loop.Y(GetAttribute(node, "name"));
loop.H(GetMinOccurs(node));
loop.O(GetMaxOccurs(node));
loop.Q(notes.e());

// Recurses so that nested loops and segments attach to this loop, not to the outer parent.
ReadChildren(loop, node);

parent.u(loop);
return loop;
}

private Xaw ReadSegment(XfX parent, Vp node) {
Xaw segment = new Xaw();

segment.Y(GetAttribute(node, "name"));
segment.H(GetMinOccurs(node));
segment.O(GetMaxOccurs(node));
segment.Q(GetNotes(node));

// Only children whose I() equals "element" become segment elements; each is read through
// ReadElement, which resolves ref and type.
Vp sequence = node.V("complexType/sequence");
Vp child = sequence.r();
while (!((object)child == (object)null)) {
bool skip = !child.I().Equals("element");
if (!skip) {
segment.d(ReadElement(child));
}
child = child.T();
}

// Rules are read after the elements, from the same declaration node.
ReadSegmentRules(segment, node);

parent.u(segment);
return segment;
}

private void ReadSegmentRules(Xaw segment, Vp node) {
Vp info = GetRecordInfo(node);
bool missing = ((object)info == (object)null);
if (missing) return;
Vp child = info.r();
while (!((object)child == (object)null)) {
missing = !child.I().Equals("Rule");
if (!missing) {
// Each Rule child under recordInfo adds one rule; any other children are ignored.
segment.a(ReadRule(child));
}
child = child.T();
}
}

private Vp GetRecordInfo(Vp node) {

gL path = new gL("annotation/appinfo/recordInfo", "/");
return node.l(path);
}

private Xfw ReadRule(Vp node) {
Xfw rule = new Xfw();

string subjects = GetAttribute(node, "subjects");
rule.d(this.GetConditionType(subjects));
// The qualifier is passed to c first, and then each Subject child's name in document order.
rule.c(GetAttribute(node, "qualifier"));

Vp child = node.r();
while (!((object)child == (object)null)) {
bool skip = !child.I().Equals("Subject");
if (!skip) {
rule.c(GetAttribute(child, "name"));
}
child = child.T();
}

return rule;
}

private int GetConditionType(string subjects) {

fg value = new fg();
value.N(subjects);

// Tests run in order and the first passing check decides. The X12 designators use F and the EFACT
// notes use O, so Paired returns 2 and EFACT_DependencyNote_D1 returns 1; if no check passes, 0 is
// returned.
bool found = !value.F("X12ConditionDesignatorX_Paired");
if (!found) return 2;

else {
found = !value.F("X12ConditionDesignatorX_Required");
if (!found) return 3;

else {
found = !value.F("X12ConditionDesignatorX_Exclusion");
if (!found) return 1;

else {
found = !value.F("X12ConditionDesignatorX_Conditional");
if (!found) return 5;

else {
found = !value.F("X12ConditionDesignatorX_ListConditional");
if (!found) return 6;

else {
found = !value.O("EFACT_DependencyNote_D1");
if (!found) return 1;

else {
found = !value.O("EFACT_DependencyNote_D2");
if (!found) return 2;
else {
found = !value.O("EFACT_DependencyNote_D3");
if (!found) return 3;
else {
found = !value.O("EFACT_DependencyNote_D4");
if (!found) return 4;
else {
found = !value.O("EFACT_DependencyNote_D5");
if (!found) return 5;
else {
found = !value.O("EFACT_DependencyNote_D6");
if (!found) return 6;
else {
found = !value.O("EFACT_DependencyNote_D7");
if (!found) return 7;
else return 0;
}
}
}
}
}
}
}
}
}
}
}
}

private XuX ReadElement(Vp node) {
// A ref attribute takes priority over type; an element with neither is read from its inline
// complexType or simpleType.
bool missing = ((object)GetAttribute(node, "ref") == (object)null);
if (!missing) return ReadReferencedElement(node);
else {

missing = ((object)GetAttribute(node, "type") == (object)null);
if (!missing) return this.ReadTypedElement(node);
else return this.ReadInlineElement(node);
}
}

private XuX ReadTypedElement(Vp node) {
string type = GetAttribute(node, "type");

XuX element = null;

fg path = new fg();
path.N("/schema/complexType[@name='");
path.b(type);
path.b("']");

// When tQ on the complexType path returns true, the type is read as a composite; otherwise the
// simpleType path is queried with tP.
bool found = !reader.tQ(path.e());
if (!found) {
element = ReadComplexType(reader.ase);
// Composite rules come from the element node that uses the type, not from the named complexType.
this.ReadCompositeRules((Xuu) element, node);
}
else {
path.N("/schema/simpleType[@name='");
path.b(type);
path.b("']");

reader.tP(path.e());
Xfp simple = this.ReadSimpleType(reader.ase, null);

// Overrides the data type that ReadSimpleType derived, using the type name itself, e.g. a type
// name passing only the DT check gives 5.
simple.M(GetDataType(type));
element = simple;
}

element.x(GetAttribute(node, "name"));
element.l(GetMinOccurs(node));
element.G(GetMaxOccurs(node));

fg notes = new fg();
notes.N(GetNotes(node));

found = notes.a() <= 0;
if (!found) {
element.e(notes.e());
}

return element;
}

private XuX ReadInlineElement(Vp node) {
XuX element = null;

Vp complex = node.V("complexType");

bool found = !((object)complex == (object)null);
if (found) {
element = ReadComplexType(complex);
this.ReadCompositeRules((Xuu) element, node);
}

else {
Xfp simple = this.ReadSimpleType(node.V("simpleType"), node.V("annotation"));

element = simple;
}

element.x(GetAttribute(node, "name"));
element.l(GetMinOccurs(node));
element.G(GetMaxOccurs(node));

fg notes = new fg();
notes.N(GetNotes(node));
// Notes are passed here even when the a() check would give zero, unlike the typed and referenced
// readers.
element.e(notes.e());

return element;
}

private XuX ReadReferencedElement(Vp node) {

string reference = GetAttribute(node, "ref");

fg path = new fg();
path.N("/schema/element[@name='");
path.b(reference);
path.b("']");
reader.tP(path.e());

Vp target = reader.ase;
// Recurses through ReadElement, so a ref may point to a typed, inline or further referenced
// declaration.
XuX element = ReadElement(target);
element.l(GetMinOccurs(node));
element.G(GetMaxOccurs(node));

fg notes = new fg();
notes.N(GetNotes(node));
if (notes.a() > 0) {
element.e(notes.e());
}

return element;
}

private Xuu ReadComplexType(Vp node) {
Xuu composite = new Xuu();

composite.x(GetAttribute(node, "name"));
composite.l(GetMinOccurs(node));
composite.G(GetMaxOccurs(node));

Vp sequence = node.V("sequence");

bool missing = ((object)sequence == (object)null);
if (!missing) {
Vp child = sequence.r();
while (!((object)child == (object)null)) {
bool skip = !child.I().Equals("element");
if (!skip) {
// Each sequence child is cast to Xfp before it is added.
composite.O((Xfp) ReadElement(child));
}
child = child.T();
}
}

return composite;
}

private void ReadCompositeRules(Xuu composite, Vp node) {

Vp info = GetRecordInfo(node);
bool missing = ((object)info == (object)null);
if (missing) return;
Vp child = info.r();
while (!((object)child == (object)null)) {
missing = !child.I().Equals("Rule");
if (!missing) {
composite.T(ReadRule(child));
}
child = child.T();
}
}

private Xfp ReadSimpleType(Vp node, Vp annotation) {

Xfp element = new Xfp();

Vp restriction = node.V("restriction");

this.ReadRestriction(element, restriction);

string type = GetAttribute(restriction, "base");
int dataType = GetDataType(type);

// The annotation's STD_Info DataType is consulted only when an annotation is supplied and the
// restriction base gave 0.
bool skip = ((object)annotation == (object)null) || dataType != 0;
if (!skip) {
Vp info = annotation.V("appinfo/STD_Info");

skip = (object)info == (object)null;
if (!skip) {
type = GetAttribute(info, "DataType");

dataType = GetDataType(type);
}
}
element.M(dataType);

((XuX) element).l(GetMinOccurs(node));
element.G(GetMaxOccurs(node));

return element;
}

private string GetNotes(Vp node) {

bool missing = (object)node == (object)null;
if (!missing) {
// recordInfo notes take precedence over fieldInfo notes; with neither, or with a null node, "" is
// returned.
Vp info = node.V("annotation/appinfo/recordInfo");

missing = ((object)info == (object)null);
if (!missing) return GetAttribute(info, "notes");

info = node.V("annotation/appinfo/fieldInfo");

missing = ((object)info == (object)null);
if (!missing) return GetAttribute(info, "notes");
}

return "";
}

private void ReadRestriction(Xfp element, Vp restriction) {

Vp child = restriction.r();
while (!((object)child == (object)null)) {

String name = child.I();

bool skip = !name.Equals("enumeration");
if (!skip) {
element.V(GetAttribute(child, "value"));
}

else {
skip = !name.Equals("minLength");
if (!skip) {
// int.Parse throws if the value attribute is missing or not a whole number, which aborts the whole
// read.
element.I(int.Parse(GetAttribute(child, "value")));
}

else {
skip = !name.Equals("maxLength");
if (!skip) {
element.l(int.Parse(GetAttribute(child, "value")));
}
}
}
child = child.T();
}
}

private bool IsLoop(string name) {
fg value = new fg();
value.N(name);

// Returns true when u gives zero or more for the configured loop text, which is "Loop" by default.
bool found = !(value.u(this.loopName.e()) < 0);
if (found) return true;

else return false;
}

private string StripSuffix(string name) {
fg value = new fg();
value.N(name);

int index = value.V('_');

bool found = index > 0;
if (found) value.n(0, index);

return value.e();
}

private int GetMinOccurs(Vp node) {
fg value = new fg();
value.N(GetAttribute(node, "minOccurs"));

bool empty = value.a() == 0;
// A minOccurs value for which a() gives zero yields 1.
if (empty) return 1;

return value.M();
}

private int GetMaxOccurs(Vp node) {
fg value = new fg();
value.N(GetAttribute(node, "maxOccurs"));

bool empty = value.a() == 0;
if (!empty) {
// Returns -1 for unbounded, the parsed number otherwise, and 1 when the a() check gives zero.
empty = !value.F("unbounded");
if (!empty) return -1;

else return value.M();
}
return 1;
}

private Vp FindRootElement(Xaf doc) {
string path = "";

// The c("") test on the configured root name chooses between a direct lookup by that name and
// discovery through the schemaInfo annotation.
bool isEmpty = this.rootElement.c("");
if (!isEmpty) {
try {
path = "/schema/element[@name='" + this.rootElement.e() + "']";
reader.tP(path);
}
catch (Exception)
{
// Any failure of the lookup is rethrown as error 207 with the path included.
throw new VC(207, "Invalid XPath: " + path + ". Failed to find transaction set root element, try config 'XsdRootElement'");
}
return reader.ase;
}
else {
path = "/xs:schema/xs:annotation/xs:appinfo/schemaInfo[@standard='EDI']";
try {
reader.tP(path);
}
catch (Exception)
{
throw new VC(207, "Invalid XPath: " + path + ". Failed to find transaction set root element, try config 'XsdRootElement'");
}
doc.gn(reader.M("standards_version"));
doc.gt(reader.M("document_type"));

string reference = reader.M("root_reference");

// When k() is null or empty, a type is derived from root_reference. If prefix O() has length 3 and
// sits at index 5, Vm.XY gets start 9, and the result is cut at its first '_' when that index is
// above 0.
bool known = doc.k() != null && doc.k().Length != 0;
if (!known) {
string prefix = doc.O();

int index = reference.IndexOf(prefix);
string type = Vm.XY(reference, index + prefix.Length + 1);

index = type.IndexOf('_');
if (index > 0) type = Vm.a(type, 0, index);
doc.gt(type);
}

path = "/schema/element[@name='" + reference + "']";
// Unlike the earlier lookups, this one is not wrapped, so its failures propagate unchanged.
reader.tP(path);

return reader.ase;
}
}

private string GetAttribute(Vp node, string name) {

aB attributes = node.P;

int index = 0;

// Linear scan; returns the value of the first attribute whose Y() equals the name, or null when
// none does.
while (index < attributes.Q()) {
Vt attribute = (Vt) attributes.k(index);

bool skip = !attribute.Y().Equals(name);
if (!skip) {
return attribute.G();
}
index++;
}

return null;
}

private int GetDataType(string type) {
fg value = new fg();
value.N(type);

// Order matters: a type passing both the AN and A checks gets 3, and one passing ID gets 1 before
// any other check runs.
bool found = value.u("ID") >= 0;
if (found) return 1;
else {
found = value.u("AN") >= 0;
if (found) return 3;
else {
found = value.u("A") >= 0;
if (found) return 2;
else {
found = value.u("DT") >= 0;
if (found) return 5;
else {
found = value.u("TM") >= 0;
if (found) return 6;
else {
found = value.u("N") >= 0;
if (found) return 4;
else {
found = value.u("R") >= 0;
if (found) return 7;
else return 0;
}
}
}
}
}
}
}
}
}
