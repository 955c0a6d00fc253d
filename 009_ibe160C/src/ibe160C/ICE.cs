/*
 * Parses the text form of a message schema from an EdiStringTokenizer into schema objects. It
 * handles elements with their code lists, composite and segment definitions with their component
 * lists, rules and notes, and sets built from segment references and nested loops. Each parse
 * method consumes tokens in a fixed order and hands failure messages to the tokenizer when an
 * expected piece is absent. One-element arrays thread state between helpers: token carries the
 * last token read back to the caller, and ordinal, position and step are counters shared by a
 * whole list, nested groups and loops included. Two further static entry points turn usage strings
 * and located text notes into objects.
 */
using System;
namespace ibe160C {
#region ICE
internal sealed class ICE {
public ICE() {
}
/// <summary>
/// Reads the element number, data type, minimum and maximum length in that order, with ',' literals
/// expected between type and minimum and between minimum and maximum, and builds an IJd from the
/// four values.
/// </summary>
public static IJd y(EdiStringTokenizer reader) {
string number;
string dataType;
string minText, maxText;
int minLength, maxLength;
number = reader.H('=');
reader.S(number, "Element number");
dataType = reader.v();
reader.S(dataType, "Element data type");
reader.i(reader.v(), ",");
minText = reader.v();
minLength = Iul.v(minText);
reader.S(minText, "Element min length");
reader.i(reader.v(), ",");
maxText = reader.v();
maxLength = Iul.v(maxText);
reader.S(maxText, "Element max length");
return (new IJd(number, dataType, minLength, maxLength));
}
/// <summary>
/// Parses an element entry: number, '=', a list of plain values ended by an empty token or '%',
/// then bracketed code sets until the tokens run out. A value followed by ':' is joined with the
/// token after it into one 'a:b' value, and one further token after that pair is consumed.
/// </summary>
public static IJK S(EdiStringTokenizer reader) {
string number, next;
IJK element;
IJr codeSet;
string[] token = new string[1];
int position;
number = reader.v();
reader.S(number, "Element number");
reader.i(reader.v(), "=");
next = null;
element = new IJK(number);
while (true) {
token[0] = reader.v();
if (!(token[0].Length > 0 && token[0].Equals("%") == false)) {
break;
}
next = reader.v();
// An empty or '%' token after a value ends the value list, but that value is still added first.
if (Iul.w(next) || Iul.T(next, "%")) {
element.e(token[0]);
break;
} else if (Iul.T(next, ":")) {
next = reader.v();
element.e(token[0] + ":" + next);
reader.v();
} else {
element.e(token[0]);
}
}
token[0] = reader.v();
position = 1;
// A set whose w() is 0 receives the running position through m and advances it; any other set
// restarts the counter at w() + 1. Example: sets with w() values 0, 5, 0 get m(1), no call, then
// m(6).
while (token[0].Length > 0) {
codeSet = T(reader, token);
if (codeSet.w() == 0) {
codeSet.m(position++);
} else {
position = codeSet.w() + 1;
}
element.o(codeSet);
}
return (element);
}
/// <summary>
/// Parses one bracketed code set starting at token[0], which is expected to be '['. An optional
/// '(n)' right after the bracket passes n to m. Inside, '{' and '}' switch the group flag passed
/// with each value, '*' calls F(true), '#' passes the next number to o, ',' is skipped and '|' is
/// refused. On return token[0] holds the first token after the set's '+' list, which the caller's
/// loop then inspects.
/// </summary>
public static IJr T(EdiStringTokenizer reader, string[] token) {
bool inGroup, isRange;
string peek, rangeEnd;
IJr codeSet = new IJr();
reader.i(token[0], "[");
token[0] = reader.v();
if (reader.x(token[0], "(")) {
token[0] = reader.v();
codeSet.m(Iul.v(token[0]));
token[0] = reader.v();
reader.i(token[0], ")");
token[0] = reader.v();
}
inGroup = false;
isRange = false;
while (token[0].Length > 0) {
if (reader.x(token[0], "]")) {
break;
}
if (reader.x(token[0], "{")) {
inGroup = true;
} else if (reader.x(token[0], "}")) {
inGroup = false;
} else if (reader.x(token[0], "*")) {
codeSet.F(true);
peek = reader.r();
// The token returned by r() after '*' must not be '-', '[' or '#'.
if ("-[#".Contains(peek)) {
reader.j("Failed to parse CodeSet.");
}
} else if (reader.x(token[0], "-")) {
// Once a '-' token is seen, every later value in this set goes to n instead of y; the flag is not
// cleared within the set.
isRange = true;
peek = reader.r();
if (!reader.P(peek)) {
reader.j("Failed to parse CodeSet.");
}
} else if (reader.x(token[0], ",")) {
} else if (reader.x(token[0], "#")) {
token[0] = reader.v();
codeSet.o(Iul.v(token[0]));
} else if (reader.x(token[0], "|")) {
reader.j("Failed to parse CodeSet.'|' is not supported.");
} else {
peek = reader.r();
// A value directly followed by '-' or ':' is merged with the value after it, so 'A', '-', 'Z'
// becomes the single value 'A-Z' and is then stored like any other value.
if (reader.x(peek, "-") || reader.x(peek, ":")) {
reader.v();
rangeEnd = reader.v();
if (!reader.P(rangeEnd)) {
reader.j("Failed to parse CodeSet.");
}
token[0] = token[0] + peek + rangeEnd;
}
if (isRange) {
codeSet.n(token[0]);
} else {
codeSet.y(token[0], inGroup);
}
}
token[0] = reader.v();
}
token[0] = reader.v();
// After ']', each '+' starts one used place; b leaves token[0] on the token after that place,
// which keeps this loop going while places follow.
while (token[0].Length > 0 && reader.x(token[0], "+")) {
codeSet.v(b(reader, token));
}
return (codeSet);
}
public static IJt b(EdiStringTokenizer reader, string[] token) {
IJt place = new IJt();
reader.i(token[0], "+");
token[0] = reader.v();
if (reader.x(token[0], "/")) {
place.f = 1;
token[0] = reader.v();
reader.i(token[0], "/");
token[0] = reader.v();
if (!reader.P(token[0])) {
reader.j("Failed to parse CodeSetUsedPlace.");
}
place.c = token[0];
token[0] = reader.v();
reader.i(token[0], "/");
token[0] = reader.v();
reader.i(token[0], "/");
token[0] = reader.v();
place.I = Iul.v(token[0]);
token[0] = reader.v();
if (reader.x(token[0], "-")) {
token[0] = reader.v();
place.A = Iul.v(token[0]);
token[0] = reader.v();
}
} else {
if (!reader.P(token[0])) {
reader.j("Failed to parse CodeSetUsedPlace.");
}
place.s = token[0];
token[0] = reader.v();
reader.i(token[0], "/");
token[0] = reader.v();
place.b = Iul.v(token[0]);
token[0] = reader.v();
reader.i(token[0], "/");
token[0] = reader.v();
reader.i(token[0], "/");
token[0] = reader.v();
reader.i(token[0], "/");
token[0] = reader.v();
place.I = Iul.v(token[0]);
token[0] = reader.v();
// Without a trailing '-', token[0] already holds the next token and is left for the caller.
if (reader.x(token[0], "-")) {
token[0] = reader.v();
place.A = Iul.v(token[0]);
token[0] = reader.v();
}
}
return (place);
}
/// <summary>
/// Parses one component reference, optionally opened by '[', and returns null on an empty token or
/// when input ends before ']'. Inside, '@' sets an explicit ordinal, ';' passes a number to F, ':'
/// passes one to y, and ',' first gives a requirement character to S and on later occurrences a
/// number to o.
/// </summary>
public static IJz C(EdiStringTokenizer reader, int[] ordinal) {
IJz component = new IJz();
bool hasRequirement, hasOrdinal;
string token = reader.v();
if (reader.x(token, "[")) {
token = reader.v();
}
if (Iul.w(token)) {
return null;
}
if (reader.w(token)) {
component.b(token[0]);
token = reader.v();
reader.S(token, "ID");
}
component.n(token);
token = reader.v();
hasRequirement = false;
hasOrdinal = false;
// The continue branches skip the read at the loop end, so a token that failed the check is
// examined again as the next marker. A ',' followed by such a token still marks the requirement
// slot as used.
while (reader.x(token, "]") == false && !Iul.w(token)) {
if (reader.x(token, "@")) {
token = reader.v();
reader.S(token, "Ordinal");
ordinal[0] = Iul.v(token);
component.T(ordinal[0]);
hasOrdinal = true;
} else if (reader.x(token, ";")) {
token = reader.v();
if (!reader.w(token)) {
continue;
}
component.F(Iul.v(token));
} else if (reader.x(token, ":")) {
token = reader.v();
if (!reader.w(token)) {
continue;
}
component.y(Iul.v(token));
} else if (reader.x(token, ",")) {
token = reader.v();
if (!reader.w(token)) {
hasRequirement = true;
continue;
}
if (!hasRequirement) {
component.S(token[0]);
hasRequirement = true;
} else {
component.o(Iul.v(token));
}
}
token = reader.v();
}
if (reader.x(token, "]")) {
// Without an explicit '@', the shared counter is incremented, so ordinals run on from the last
// one: after a component with '@5', the next one without '@' gets 6.
if (!hasOrdinal) {
ordinal[0]++;
component.T(ordinal[0]);
}
return component;
}
return null;
}
/// <summary>
/// Fills list with components until a token other than '[' or '{' appears; that token stays in
/// token[0] for the caller. A '{' is followed by a repeat count and a nested list, whose items are
/// then added count times.
/// </summary>
public static void x(EdiStringTokenizer reader, EngineArrayList list, string[] token, int[] ordinal) {
EngineArrayList repeated;
int count, i, k;
while (true) {
token[0] = reader.v();
if (reader.x(token[0], "[")) {
list.Add(C(reader, ordinal));
} else if (reader.x(token[0], "{")) {
repeated = new EngineArrayList();
token[0] = reader.v();
count = Iul.v(token[0]);
// The nested call shares the ordinal counter, and ordinals are assigned only while C parses, so
// repeats add entries without new ordinals. Example: count 3 over a group of 2 components adds 6
// entries carrying 2 ordinals.
x(reader, repeated, token, ordinal);
for (i = 0; i < count; ++i) {
for (k = 0; k < repeated.j(); ++k) {
list.Add(repeated.T(k));
}
}
} else {
break;
}
}
}
/// <summary>
/// Parses a composite definition: number, '=', its component list, then optional rules after '+'
/// and optional notes after ','. The token that ended the component list decides which optional
/// parts follow.
/// </summary>
public static IJS b(EdiStringTokenizer reader) {
string number;
IJS composite;
EngineArrayList components;
string[] token = new string[1];
int[] ordinal, buffer;
EdiQualifier rule;
string note;
number = reader.v();
reader.S(number, "Composite Number");
composite = new IJS(number);
reader.i(reader.v(), "=");
components = composite.x();
buffer = new int[1];
ordinal = buffer;
x(reader, components, token, ordinal);
if (reader.x(token[0], "+")) {
while (true) {
rule = l(reader);
if (rule == null) {
break;
}
composite.U(rule);
}
token[0] = reader.v();
}
if (reader.x(token[0], ",")) {
while (true) {
note = reader.H(',');
// The note loop stops only when an empty note coincides with U() being true; an empty note before
// that point is still added.
if (Iul.w(note) && reader.U()) {
break;
}
composite.m(note);
}
}
return (composite);
}
/// <summary>
/// Builds a rule for kind 'D' from a name and a text read with ')' as argument, or for any kind
/// accepted by m with the kind character as name. Any other kind returns null, which ends the
/// caller's rule loop.
/// </summary>
public static EdiQualifier l(EdiStringTokenizer reader) {
EdiQualifier rule = new EdiQualifier();
char kind = reader.e();
string name, text;
if (kind == 'D') {
name = reader.v();
text = reader.H(')');
rule.P(name, text);
return (rule);
} else if (reader.m(kind)) {
text = reader.y(1);
rule.P("" + kind, text);
return (rule);
}
return null;
}
/// <summary>
/// Parses a segment definition exactly like the composite path, storing components in U(), rules
/// through A and notes through w.
/// </summary>
public static EdiContainer i(EdiStringTokenizer reader) {
string number;
EdiContainer segment;
EngineArrayList components;
string[] token = new string[1];
int[] ordinal, buffer;
EdiQualifier rule;
string note;
number = reader.v();
reader.S(number, "Composite Number");
segment = new EdiContainer(number);
reader.i(reader.v(), "=");
components = segment.U();
buffer = new int[1];
ordinal = buffer;
x(reader, components, token, ordinal);
// As in the composite path, the token after the rules is read here, so a ',' note list can follow
// the rules.
if (reader.x(token[0], "+")) {
while (true) {
rule = l(reader);
if (rule == null) {
break;
}
segment.A(rule);
}
token[0] = reader.v();
}
if (reader.x(token[0], ",")) {
while (true) {
note = reader.H(',');
if (Iul.w(note) && reader.U()) {
break;
}
segment.w(note);
}
}
return (segment);
}
/// <summary>
/// Parses one segment reference in a set. Besides the markers shared with C, '*' passes a number to
/// H, and after the requirement character a ',' value passes a number to T, with '&gt;' stored as
/// 200000.
/// </summary>
public static SegmentContainer m(EdiStringTokenizer reader, int[] ordinal) {
bool hasRequirement, hasOrdinal;
string token;
SegmentContainer segment = new SegmentContainer();
token = reader.v();
if (reader.x(token, "[")) {
token = reader.v();
}
if (Iul.w(token)) {
return null;
}
if (reader.w(token)) {
segment.U(token[0]);
token = reader.v();
reader.S(token, "ID");
}
segment.d(token);
token = reader.v();
hasRequirement = false;
hasOrdinal = false;
while (reader.x(token, "]") == false && !Iul.w(token)) {
if (reader.x(token, "*")) {
token = reader.v();
reader.S(token, "Mask");
segment.H(Iul.v(token));
} else if (reader.x(token, "@")) {
token = reader.v();
reader.S(token, "Ordinal");
ordinal[0] = Iul.v(token);
segment.q(ordinal[0]);
hasOrdinal = true;
} else if (reader.x(token, ",")) {
token = reader.v();
// Two commas in a row mark the requirement slot as filled and re-examine the second ',' without
// reading past it, so ',,5' passes 5 to T and no requirement character.
if (reader.x(token, ",")) {
hasRequirement = true;
continue;
}
if (!hasRequirement) {
segment.K(token[0]);
hasRequirement = true;
} else if (reader.x(token, ">")) {
token = reader.v();
segment.T(200000);
} else {
segment.T(Iul.v(token));
}
}
token = reader.v();
}
// Ordinals follow the same rule as in C: without '@' the shared counter is incremented.
if (reader.x(token, "]")) {
if (!hasOrdinal) {
ordinal[0]++;
segment.q(ordinal[0]);
}
return segment;
}
return null;
}
/// <summary>
/// Reads a set body into list until '}' or U() is true. '+n' and '-n' set the position step, '^' is
/// ignored, '{' opens a nested loop with an optional name and an optional ':' limit where '&gt;'
/// means int.MaxValue, and other tokens start a segment reference. position, step and ordinal are
/// shared with every nested call, so numbering continues across loop boundaries.
/// </summary>
public static void W(EdiStringTokenizer reader, EngineArrayList list, string[] token, int[] position, int[] step, int[] ordinal) {
ICf loop;
SegmentContainer segment;
while (true) {
token[0] = reader.v();
if (reader.x(token[0], "^")) {
} else if (reader.x(token[0], "+")) {
token[0] = reader.v();
step[0] = Iul.v(token[0]);
} else if (reader.x(token[0], "-")) {
token[0] = reader.v();
step[0] = -1 * Iul.v(token[0]);
} else if (reader.x(token[0], "{")) {
loop = new ICf();
token[0] = reader.r();
if (!reader.w(token[0])) {
loop.d(reader.v());
token[0] = reader.r();
}
if (reader.x(token[0], ":")) {
token[0] = reader.v();
token[0] = reader.v();
if (reader.x(token[0], ">")) {
token[0] = reader.v();
loop.x(int.MaxValue);
} else {
loop.x(Iul.v(token[0]));
}
token[0] = reader.r();
}
W(reader, loop.j(), token, position, step, ordinal);
// loop.v() runs only after the whole nested body has been parsed, just before the loop is added.
loop.v();
list.Add(loop);
} else {
if (reader.x(token[0], "}") || reader.U()) {
break;
}
segment = m(reader, ordinal);
// The position advances before it is assigned, and also when m returns null. Example: with the
// default step of 10 three segments get 10, 20 and 30; after '+5' the next gets 35.
position[0] += step[0];
if (segment != null) {
segment.m(position[0]);
list.Add(segment);
}
}
}
}
/// <summary>
/// Parses a named set: name, '=', then its body with the position counter at 0 and a step of 10, so
/// the first segment gets position 10.
/// </summary>
public static EdiLoop m(EdiStringTokenizer reader) {
string name;
EdiLoop set;
int[] position, step, ordinal;
EngineArrayList list;
string[] token;
name = reader.v();
reader.S(name, "Set Name");
set = new EdiLoop(name);
reader.i(reader.v(), "=");
position = new int[1];
step = new int[1];
step[0] = 10;
ordinal = new int[1];
list = set.x();
token = new string[1];
W(reader, list, token, position, step, ordinal);
return (set);
}
/// <summary>
/// Turns a usage string into a list with one ICv per ParseUsage call, stopping when ParseUsage
/// returns null at the end of the text.
/// </summary>
public static EngineArrayList H(string text) {
EngineArrayList list = new EngineArrayList();
EdiStringTokenizer reader = new EdiStringTokenizer(text);
while (true) {
ICv usage = ParseUsage(reader);
if (usage == null) break;
list.Add(usage);
}
return (list);
}
/// <summary>
/// Each entry is a kind character, an optional requirement character, then either a bracketed
/// 'min:max:repeat' text or '*' with a usage index. Fields left out or empty keep -2, which
/// ApplyUsage treats as not given. Example: split values '1', '', '3' give min 1, max -2 and repeat
/// 3.
/// </summary>
private static ICv ParseUsage(EdiStringTokenizer reader) {
string token = reader.v();
char kind = '\0', requirement = '\0';
int minLength, maxLength, repeat, usageIndex;
string[] values;
minLength = -2;
maxLength = -2;
repeat = -2;
usageIndex = -2;
if (Iul.w(token)) {
return null;
}
kind = token[0];
token = reader.r();
if (!Iul.w(token) && token.Length > 0 && Iul.wP(token[0])) {
requirement = token[0];
reader.v();
token = reader.r();
}
if (reader.x(token, "[")) {
reader.v();
token = reader.H(']');
values = Iul.x(token, ':');
if (values.Length > 0 && values[0].Length > 0) {
minLength = Iul.v(values[0]);
}
if (values.Length > 1 && values[1].Length > 0) {
maxLength = Iul.v(values[1]);
}
if (values.Length > 2 && values[2].Length > 0) {
repeat = Iul.v(values[2]);
}
} else if (reader.x(token, "*")) {
reader.v();
usageIndex = Iul.v(reader.v());
}
return (new ICv(kind, requirement, minLength, maxLength, repeat, usageIndex));
}
/// <summary>
/// Parses a note: a '~'-separated location, an integer value, and text in which the escaped
/// sequences \r and \n become real line breaks. kind picks the leading location fields (0 reads
/// three, 1 two, 2 and 3 one); after them an integer field goes to q and shifts the rest, otherwise
/// the next field goes straight to n, followed by numbers for S and w. Kinds outside 0 to 3 set no
/// location fields.
/// </summary>
public static ICI P(EdiStringTokenizer reader, int kind) {
string location = reader.H(',');
reader.S(location, "WHERE the text is");
string value = reader.H(',').Trim();
reader.S(value, "WHAT the text is");
if (IsInteger(value) == false) {
reader.j(value + " can not be parsed as integer");
}
string text = reader.H('\0').Replace("\\r", "\r").Replace("\\n", "\n");
ICI note = new ICI();
note.T(kind);
note.o(text);
note.j(Iul.v(value));
EngineArrayList parts = new EngineArrayList();
Split(location, "~", parts);
int count = parts.j();
switch (kind) {
case 0:
if (count > 0) {
note.K((string) parts.T(0));
}
if (count > 1) {
note.v(Iul.v((string) parts.T(1)));
}
if (count > 2) {
note.P(Iul.v((string) parts.T(2)));
}
if (count > 3 && IsInteger((string) parts.T(3))) {
note.q(Iul.v((string) parts.T(3)));
if (count > 4) {
note.n((string) parts.T(4));
}
if (count > 5) {
note.S(Iul.v((string) parts.T(5)));
}
if (count > 6) {
note.w(Iul.v((string) parts.T(6)));
}
} else if (count > 3) {
note.n((string) parts.T(3));
if (count > 4) {
note.S(Iul.v((string) parts.T(4)));
}
if (count > 5) {
note.w(Iul.v((string) parts.T(5)));
}
}
break;
case 1:
if (count > 0) {
note.d((string) parts.T(0));
}
if (count > 1) {
note.P(Iul.v((string) parts.T(1)));
}
if (count > 2 && IsInteger((string) parts.T(2))) {
note.q(Iul.v((string) parts.T(2)));
if (count > 3) {
note.n((string) parts.T(3));
}
if (count > 4) {
note.S(Iul.v((string) parts.T(4)));
}
if (count > 5) {
note.w(Iul.v((string) parts.T(5)));
}
} else if (count > 2) {
note.n((string) parts.T(2));
if (count > 3) {
note.S(Iul.v((string) parts.T(3)));
}
if (count > 4) {
note.w(Iul.v((string) parts.T(4)));
}
}
break;
case 2:
if (count > 0) {
note.A((string) parts.T(0));
}
// Example for kind 2: parts 'A', '4', 'B', '1', '2' call A('A'), q(4), n('B'), S(1), w(2); parts
// 'A', 'B', '1' call A('A'), n('B'), S(1).
if (count > 1 && IsInteger((string) parts.T(1))) {
note.q(Iul.v((string) parts.T(1)));
if (count > 2) {
note.n((string) parts.T(2));
}
if (count > 3) {
note.S(Iul.v((string) parts.T(3)));
}
if (count > 4) {
note.w(Iul.v((string) parts.T(4)));
}
} else if (count > 1) {
note.n((string) parts.T(1));
if (count > 2) {
note.S(Iul.v((string) parts.T(2)));
}
if (count > 3) {
note.w(Iul.v((string) parts.T(3)));
}
}
break;
case 3:
if (count > 0) {
note.C((string) parts.T(0));
}
if (count > 1 && IsInteger((string) parts.T(1))) {
note.q(Iul.v((string) parts.T(1)));
if (count > 2) {
note.n((string) parts.T(2));
}
if (count > 3) {
note.S(Iul.v((string) parts.T(3)));
}
if (count > 4) {
note.w(Iul.v((string) parts.T(4)));
}
} else if (count > 1) {
note.n((string) parts.T(1));
if (count > 2) {
note.S(Iul.v((string) parts.T(2)));
}
if (count > 3) {
note.w(Iul.v((string) parts.T(3)));
}
}
break;
}
return (note);
}
/// <summary>
/// Adds each result of S(), trimmed, while T() is true, so spaces around '~' never reach the
/// integer checks.
/// </summary>
private static void Split(string text, string separator, EngineArrayList parts) {
Jb tokenizer = new Jb(text, separator, (false));
while (tokenizer.T() == true) parts.Add(tokenizer.S().Trim());
}
/// <summary>
/// Any exception from int.Parse, including null input, overflow and non-digit text, yields false.
/// </summary>
private static bool IsInteger(string text) {
try {
int.Parse(text);
return true;
} catch (Exception) {
return false;
}
}
}
#endregion ICE
}
