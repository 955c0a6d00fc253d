/*
 * Turns a loaded schema into EdifactMessageDescriptor objects, one per set. The schema comes from
 * ICl, read from source text or a stream, and each set's items are walked in order: loop
 * references become IJq loops and segment references become EdifactSegment objects. Their elements
 * and composites come from the schema's element, composite and code-list definitions, adjusted by
 * per-position usage strings. While building, currentSet, currentSegment and currentComposite
 * record where an element sits so code-set selection can match it, and requirement characters
 * resolve to a 0 or 1 flag through one shared rule.
 */
using System.Collections;
namespace ibe160C {
#region ICu
internal sealed class ICu : uK {
public ICu() {
currentSet = null;
currentSegment = null;
currentComposite = null;
}
/// <summary>
/// Only IOException during loading is wrapped in EdiEngineException; other exceptions pass through
/// unchanged.
/// </summary>
public EdifactMessageDescriptor[] C(string source) {
ICb schema;
try {
var loader = new ICl();
schema = loader.G(source);
} catch (System.IO.IOException e) {
throw new EdiEngineException(e);
}
return T(schema);
}
public EdifactMessageDescriptor[] F(EngineStream source) {
ICb schema = null;
try {
var loader = new ICl();
schema = loader.y(source);
} catch (System.IO.IOException e) {
throw new EdiEngineException(e);
}
return T(schema);
}
/// <summary>
/// Builds one descriptor per entry of sets and throws error 1044 when the schema has no sets at
/// all.
/// </summary>
public EdifactMessageDescriptor[] T(ICb schema) {
Hashtable sets = schema.Vs();
EdifactMessageDescriptor[] result = new EdifactMessageDescriptor[wx.l(sets)];
usedNames.Clear();
int index = 0;
IEnumerator keys = wx.A(sets);
while (keys.MoveNext() == true) {
string name = (string) keys.Current;
EdiLoop set = (EdiLoop) wx.M(sets, name);
result[index++] = BuildSchema(set, schema);
}
if (result.Length == 0) throw new EdiEngineException(1044, "Error while reading schema file.");
return result;
}
/// <summary>
/// Passed to Iul.e with each loop and segment name and cleared at the start of every message, so
/// names from one message do not affect the next.
/// </summary>
private Hashtable usedNames = new Hashtable();
private EdifactMessageDescriptor BuildSchema(EdiLoop set, ICb schema) {
int index;
string name;
EngineArrayList items;
object item;
usedNames.Clear();
currentSet = set;
EdifactMessageDescriptor result = new EdifactMessageDescriptor();
result.m(this.GetStandardName(schema.pa()));
result.w(set.o());
result.o(schema.pz());
name = (((result.v() + "_") + result.C()) + "_") + result.o();
result.QI(name);
items = set.x();
for (index = 0; index < items.j(); ++index) {
item = items.T(index);
if (item is ICf) {
result.QD(CreateLoop((ICf) item, schema));
} else if (item is SegmentContainer) {
result.QD(CreateSegment((SegmentContainer) item, schema));
}
}
return (result);
}
/// <summary>
/// Builds a loop from its items in order, recursing for nested loops. It starts with QY(1) but then
/// copies QY, Qf and QB from its first child, so these values follow the loop's leading segment or
/// loop.
/// </summary>
private IlP CreateLoop(ICf loopRef, ICb schema) {
int index;
object item;
IJq loop = new IJq();
loop.QN(loopRef.w());
loop.QY(1);
EngineArrayList items = loopRef.j();
for (index = 0; index < items.j(); ++index) {
item = items.T(index);
if (item is ICf) {
loop.QD(CreateLoop((ICf) item, schema));
} else if (item is SegmentContainer) {
loop.QD(CreateSegment((SegmentContainer) item, schema));
}
if (index == 0) {
IlP first = loop.QM(loop.S() - 1);
loop.QY(first.v());
loop.Qf(first.l());
loop.QB(first.K());
}
}
loop.QI(Iul.e(usedNames, loop.ps() + "Loop", true));
return (loop);
}
/// <summary>
/// Sets currentSegment before any element is built so SelectCodeSet sees this segment. A reference
/// whose id has no segment definition throws. Components whose id has no element definition are
/// built as composites, and simple elements are named from the segment name and the 1-based index.
/// </summary>
private IlP CreateSegment(SegmentContainer segmentRef, ICb schema) {
int index;
EngineArrayList usages;
IvA element;
this.currentSegment = segmentRef;
EdifactSegment segment = new EdifactSegment();
segment.F(((ICA) segmentRef).b());
segment.QI(Iul.e(usedNames, ((ICA) segmentRef).b(), false));
EdiContainer definition = schema.S(((ICA) segmentRef).b());
if (definition == null) {
throw Iul.wj("Could not find segment " + ((ICA) segmentRef).b());
}
segment.QY(H(segmentRef, definition) ? 1 : 0);
segment.QN(segmentRef.P());
segment.QB(HasDotRequirement(segmentRef));
segment.Qf(segmentRef.A());
// Usage strings come from the definition's K() list, picked by the reference's 1-based C() index;
// with no usable index every element keeps the settings CreateElement gave it.
usages = GetUsageList(definition.K(), segmentRef.C());
EngineArrayList components = definition.U();
for (index = 0; index < components.j(); ++index) {
IJz component = (IJz) components.T(index);
IJd elementDefinition = schema.n(component.C());
if (elementDefinition == null) {
element = CreateComposite(component, schema);
} else {
element = this.CreateElement(Iul.e(segment.ps(), index + 1), elementDefinition, component, schema);
}
ApplyUsage(element, component, usages, index, schema);
segment.d(element);
}
EngineArrayList rules = definition.F();
for (index = 0; index < rules.j(); ++index) {
EdiQualifier rule = (EdiQualifier) rules.T(index);
IJP condition = this.CreateRule(rule, schema, segment.ps());
segment.m(condition);
}
return (segment);
}
/// <summary>
/// Applies the usage entry at the element's position; positions beyond the list are left untouched.
/// The checks run in order, so the requirement character overrides the kind: kind '#' with
/// requirement 'M' ends with S(1). Values of -2 leave lengths unchanged, and for composites a
/// positive usage index selects nested usage strings for the parts.
/// </summary>
private void ApplyUsage(IvA element, IJz component, EngineArrayList usages, int index, ICb schema) {
if (index >= usages.j()) {
return;
}
ICv usage = (ICv) usages.T(index);
if (usage.e() == '#' || usage.e() == '-') {
element.S(0);
}
if (usage.e() == '@') {
element.S(1);
}
if (usage.o() == 'M') {
element.S(1);
}
if (usage.o() == 'C' || usage.o() == 'X') {
element.S(0);
}
if (element.QR() == 1) {
IJO simple = (IJO) element;
if (usage.U() != -2) {
simple.w(usage.U());
}
if (usage.w() != -2) {
simple.A(usage.w());
}
if (usage.v() != -2) {
simple.y(usage.v());
}
} else {
Ivf composite = (Ivf) element;
if (usage.l() > 0) {
ApplyCompositeUsage(composite, component, usage.l(), schema);
}
}
}
/// <summary>
/// Usage lists for a composite's parts are stored on the composite definition; each part is handled
/// with a null component.
/// </summary>
private void ApplyCompositeUsage(Ivf composite, IJz component, int usageIndex, ICb schema) {
if (component == null) {
return;
}
IJS definition = schema.H(component.C());
EngineArrayList usages = GetUsageList(definition.F(), usageIndex);
if (usages != null) {
for (int index = 0; index < composite.b(); ++index) {
ApplyUsage((IJO) composite.w(index), null, usages, index, schema);
}
}
}
/// <summary>
/// Picks the first code set whose W accepts the current set id, segment id and position, element
/// position and sub position, and passes its m() to element.d; with no match the element keeps its
/// earlier value. Inside a composite the element position is the composite's and the component's
/// own becomes the sub position; outside one the sub position is 0.
/// </summary>
private void SelectCodeSet(IJO element, IJz component, IJK codes) {
EngineArrayList codeSets = codes.v();
if (codeSets.j() == 0) {
return;
}
string setId = currentSet == null ? "" : currentSet.o();
string segmentId = this.currentSegment == null ? "" : ((ICA) this.currentSegment).b();
int segmentPosition = this.currentSegment == null ? 0 : this.currentSegment.m();
for (int index = 0; index < codeSets.j(); ++index) {
IJr codeSet = (IJr) codeSets.T(index);
int elementPosition = component.m();
int subPosition = 0;
if (currentComposite != null) {
elementPosition = currentComposite.m();
subPosition = component.m();
}
if (codeSet.W(setId, segmentId, segmentPosition, elementPosition, subPosition) == true) {
element.d(codeSet.m());
return;
}
}
}
/// <summary>
/// index is 1-based, so index 1 reads lists[0]. Zero, an out-of-range index or an empty string all
/// return the shared emptyUsages list.
/// </summary>
private EngineArrayList GetUsageList(EngineArrayList lists, int index) {
if (index > 0 && lists.j() >= index) {
string text = (string) lists.T(index - 1);
if (text != null && text.Length > 0) {
return ICE.H(text);
}
}
return emptyUsages;
}
/// <summary>
/// Each position text of the rule yields one entry built from prefix and its number; when pa() is 1
/// the text first goes through Pb.W(position, 0, 2).
/// </summary>
private IJP CreateRule(EdiQualifier rule, ICb schema, string prefix) {
IJP condition = new IJP();
condition.A(MapRuleType(rule.P()));
for (int index = 0; index < rule.l(); ++index) {
string position = rule.r(index);
if (schema.pa() == 1) {
position = Pb.W(position, 0, 2);
}
condition.w(Iul.e(prefix, Iul.v(position)));
}
return condition;
}
/// <summary>
/// Values 1 to 7 are kept as they are and anything else becomes 0.
/// </summary>
private int MapRuleType(int type) {
switch (type) {
case 1:
return 1;
case 2:
return 2;
case 3:
return 3;
case 4:
return 4;
case 5:
return 5;
case 6:
return 6;
case 7:
return 7;
default:
return 0;
}
}
/// <summary>
/// The component's P() and S() override the definition's F() and K() when they are 0 or more; a
/// negative value means the definition's value is used. When the schema has a code list for the
/// component's id, its j() is set first and SelectCodeSet may then replace it with a matching set.
/// </summary>
private IvA CreateElement(string name, IJd definition, IJz component, ICb schema) {
IJO element = new IJO();
((IvA) element).b(name);
element.m(Iul.b(definition.U()));
if (component.P() >= 0) {
element.w(component.P());
} else {
element.w(definition.F());
}
if (component.S() >= 0) {
element.A(component.S());
} else {
element.A(definition.K());
}
element.y(component.F());
element.S(x(component, definition) ? 1 : 0);
IJK codes = schema.o(component.C());
if (codes != null) {
element.d(codes.j());
this.SelectCodeSet(element, component, codes);
}
return element;
}
/// <summary>
/// Sets currentComposite while the parts are built so SelectCodeSet uses positions relative to this
/// composite, and clears it once all parts and rules are done.
/// </summary>
private IvA CreateComposite(IJz component, ICb schema) {
int index;
currentComposite = component;
IJS definition = schema.H(component.C());
if (definition == null) {
throw Iul.wj("Could not find composite " + component.C());
}
Ivf composite = new Ivf();
composite.b(component.C());
composite.y(component.F());
composite.S(G(component, definition) ? 1 : 0);
EngineArrayList parts = definition.x();
for (index = 0; index < parts.j(); ++index) {
IJz part = (IJz) parts.T(index);
composite.m((IJO) this.CreateElement(Iul.e(composite.K(), index + 1), schema.n(part.C()), part, schema));
}
EngineArrayList rules = definition.S();
for (index = 0; index < rules.j(); ++index) {
EdiQualifier rule = (EdiQualifier) rules.T(index);
IJP condition = this.CreateRule(rule, schema, component.C());
composite.o(condition);
}
currentComposite = null;
return (composite);
}
/// <summary>
/// Maps 1 to 'EFACT', 0 to 'X12' and any other value to 'Unknown'.
/// </summary>
private string GetStandardName(int standard) {
switch (standard) {
case 1:
return "EFACT";
case 0:
return "X12";
default:
return "Unknown";
}
}
/// <summary>
/// True only for the '.' requirement character; CreateSegment passes the result to QB.
/// </summary>
private static bool HasDotRequirement(SegmentContainer segmentRef) {
char requirement;
requirement = segmentRef.T();
if (requirement == '.') return (true);
return (false);
}
public static bool H(SegmentContainer segmentRef, EdiContainer definition) {
char requirement;
char designator;
requirement = segmentRef.T();
designator = segmentRef.b();
return (i(requirement, designator));
}
public static bool x(IJz component, IJd definition) {
char requirement;
char designator;
requirement = component.T();
designator = component.b();
return (i(requirement, designator));
}
public static bool G(IJz component, IJS definition) {
char requirement;
char designator;
requirement = component.T();
designator = component.b();
return (i(requirement, designator));
}
/// <summary>
/// A non-zero requirement decides alone: '!' means mandatory and any other character means
/// optional, whatever the designator. Without one, a missing designator counts as 'O' and only 'M'
/// is mandatory. Example: ('\0', 'M') gives true, ('C', 'M') gives false.
/// </summary>
public static bool i(char requirement, char designator) {
if (requirement != '\0') {
if (requirement == '!') return (true);
} else {
if (designator == '\0') {
designator = 'O';
}
if (designator == 'M') {
return (true);
}
}
return (false);
}
/// <summary>
/// Context for SelectCodeSet: the set being built, the current segment reference and, only while a
/// composite is built, its component.
/// </summary>
private EdiLoop currentSet;
private SegmentContainer currentSegment;
private IJz currentComposite;
/// <summary>
/// Returned by GetUsageList whenever no usage string applies.
/// </summary>
private static EngineArrayList emptyUsages = new EngineArrayList();
}
#endregion ICu
}
