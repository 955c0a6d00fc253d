/*
 * Holds mail data as plain objects. JdY stores one address with a display name and a group name,
 * and JdG stores one attachment's content and metadata. JdX gathers a message's header values,
 * address lists and attachments, while Jdl, Jdo and Jda are ac-based lists of these and Jdz holds
 * message preparation settings. Each aw subclass resets its fields in one helper that the default
 * constructor, xC and ES(null) all call, and ES copies another instance of the same type field by
 * field. JdX turns address text into Jdl lists through library parsers in L and a, and turns them
 * back into header text through kk and kx.
 */
using System;
namespace velsaNo {
/// <summary>
/// Keeps one address as three trimmed strings: fdj is the address, O the display name, and fdk the
/// group name that JdX.kk uses to gather addresses under a shared group label.
/// </summary>
public class JdY : aw {
protected internal string fdj;
protected internal string O;
protected internal string fdk;
// end class variables
protected internal void U() {
// Shared reset, called by both value constructors before they fill fields, by ES(null) and by xC,
// so all three fields start from the same aT.e() value.
fdj = aT.e();
O = aT.e();
fdk = aT.e();
}
/// <summary>
/// Copies all three strings from another JdY. A null source resets this instance instead, and a
/// source of another type leads to a call to aT.c() before the cast.
/// </summary>
public override void ES(aw source) {
JdY self = this;
if ( source == null ) {
self.U(); return;
}
if ( !((source as JdY) != null) ) aT.c();
fdj = (source as JdY).fdj; O = (source as JdY).O; fdk = (source as JdY).fdk;
}
public override aw xV() {
return new JdY();
}
public JdY() {
JdY self = this;
self.U(); // default constructor
}
public JdY(string address) {
JdY self = this;
self.U(); // constructor
// The address is trimmed, passed through JTa.ke, then trimmed again. Unlike R, this constructor
// stores the result without the required-address check.
fdj = SBStrUtils.__Global.StringTrim(JTa.ke(SBStrUtils.__Global.StringTrim(address)));

}
public JdY(string name, string address) {
JdY self = this;
self.U(); // constructor
// Names go through JTa.kd rather than JTa.ke, the same path that Y and L use for names and groups.
O = SBStrUtils.__Global.StringTrim(JTa.kd(SBStrUtils.__Global.StringTrim(name)));
fdj = SBStrUtils.__Global.StringTrim(JTa.ke(SBStrUtils.__Global.StringTrim(address)));

}
public override void xC() {
JdY self = this;
self.U();
base.xC();
}
/// <summary>
/// True only when both the address and the name test true under aT.a. JdX.kx formats such an
/// instance as aT.e().
/// </summary>
public bool X() {
return aT.a(fdj) && aT.a(O);
}
public string e() {
return fdj;
}
public string h() {
return O;
}
public string f() {
return fdk;
}
public void R(string address) {
// Normalises the address the same way the constructors do. The required-address check runs on the
// trimmed result, so text made only of spaces is judged after trimming and before fdj changes.
string trimmed = SBStrUtils.__Global.StringTrim(JTa.ke(SBStrUtils.__Global.StringTrim(address)));
if ( aT.a(trimmed) ) aT.Ed(1048577, "A mail address is required");
fdj = trimmed;
}
public void Y(string name) {
O = SBStrUtils.__Global.StringTrim(JTa.kd(SBStrUtils.__Global.StringTrim(name)));
}
public void L(string group) {
fdk = SBStrUtils.__Global.StringTrim(JTa.kd(SBStrUtils.__Global.StringTrim(group)));
}
/// <summary>
/// The SpecialName methods below form property-style getter and setter pairs that forward to e/R,
/// h/Y and f/L, so the setters keep their normalisation and check.
/// </summary>
[System.Runtime.CompilerServices.SpecialName]
public string v() {
JdY self = this;
return self.e();
}
[System.Runtime.CompilerServices.SpecialName]
public void P(string value) {
JdY self = this;
self.R(value);
}
[System.Runtime.CompilerServices.SpecialName]
public string c() {
JdY self = this;
return self.h();
}
[System.Runtime.CompilerServices.SpecialName]
public void e(string value) {
JdY self = this;
self.Y(value);
}
[System.Runtime.CompilerServices.SpecialName]
public string P() {
JdY self = this;
return self.f();
}
[System.Runtime.CompilerServices.SpecialName]
public void f(string value) {
JdY self = this;
self.L(value);
}
}
/// <summary>
/// List of JdY entries. f casts the ac element at index to JdY, which matches xg supplying new JdY
/// instances to the base class.
/// </summary>
public class Jdl : ac, System.Collections.IList {
protected internal JdY f(int index) {
Jdl self = this;
return (JdY)self.c(index);
}
public override ac xy() {
return new Jdl();
}
public override aw xg() {
return new JdY();
}
public Jdl() {
}
// end class constructor
public override void xC() {
base.xC();
}
[System.Runtime.CompilerServices.SpecialName]
public JdY s(int index) {
Jdl self = this;
return self.f(index);
}
}
/// <summary>
/// Holds one attachment. kE splits the type into V (the part before the slash) and S (the part
/// after it). L holds the content bytes, x, fdm and J are strings, C comes from the embedded
/// constructor argument, and there are three DateTime stamps and a size in fdo.
/// </summary>
public class JdG : aw {
protected internal string S;
protected internal string V;
protected internal System.DateTime fdl;
protected internal byte[] L;
protected internal string x;
protected internal string fdm;
protected internal string J;
protected internal bool C;
protected internal System.DateTime G;
protected internal System.DateTime fdn;
/// <summary>
/// Size in bytes. It is -1 after reset until U, kC or kl assigns it, so it can be told apart from
/// the 0 that U stores for null data.
/// </summary>
protected internal long fdo;
// end class variables
protected internal void K() {
// Reset: fdo starts at -1 and C at false, while every other field takes its aT default.
S = aT.e(); V = aT.e(); fdl = aT.a(); L = aT.P(); x = aT.e(); fdm = aT.e(); J = aT.e(); C = false; G = aT.a(); fdn = aT.a(); fdo = -1;
}
protected internal void U(string fileName, byte[] data) {
// Stores fdm from aT.qe(fileName) and keeps the caller's array in L without going through kk, then
// records its length. For example, a 1500-byte array gives fdo 1500 and null data gives 0.
fdm = aT.qe(fileName); L = data; JdG self = this;
byte[] content = L;
int size;
if ( content != null ) size = content.Length; else {
size = 0;
}
self.fdo = size;
}
public override void ES(aw source) {
JdG self = this;
if ( source == null ) {
self.K(); return;
}
if ( !((source as JdG) != null) ) aT.c();
JdG other = source as JdG;
// DateTime fields go through DateTimeClone and the byte array through aT.qd, while strings, the
// flag and the size are assigned directly. This override does not call base.ES.
S = other.S; V = other.V; fdl = SBDateUtils.__Global.DateTimeClone(other.fdl); L = aT.qd(other.L); x = other.x; fdm = other.fdm; J = other.J; C = other.C; G = SBDateUtils.__Global.DateTimeClone(other.G); fdn = SBDateUtils.__Global.DateTimeClone(other.fdn); fdo = other.fdo;
}
public override aw xV() {
return new JdG();
}
public JdG() {
JdG self = this;
self.K(); // default constructor

}
/// <summary>
/// The only constructor that sets C. JdX.K uses it with true when it builds image attachments.
/// </summary>
public JdG(bool embedded) {
JdG self = this;
self.K(); // constructor
C = embedded;

}
/// <summary>
/// Splits the type through kE right after reset, so S keeps its reset value unless the text has
/// exactly one slash.
/// </summary>
public JdG(string contentType) {
JdG self = this;
self.K(); // constructor
self.kE(contentType);

}
public override void xC() {
JdG self = this;
self.K();
base.xC();
}
public bool q() {
return C;
}
public string R() {
return S;
}
public string M() {
return V;
}
public string s() {
return aT.U(fdl);
}
public byte[] I() {
return L;
}
public string Y() {
return x;
}
public string X() {
return fdm;
}
public string t() {
return J;
}
public string n() {
return aT.U(G);
}
public string e() {
return aT.U(fdn);
}
public long D() {
return fdo;
}
public void kJ(string value) {
S = value;
}
public void kE(string value) {
// Uses the split parts only when there are exactly two. For example, "image/png" gives V "image"
// and S "png". Text such as "a/b/c" gives three parts, so V takes the whole text and S is left as
// it was.
string[] parts = SBStrUtils.__Global.StringSplit(value, '/');
string[] items = parts;
int count;
if ( parts != null ) count = items.Length; else {
count = 0;
}
if ( count == 2 ) {
V = parts[0]; S = parts[1];
}
else V = value;
}
public void kx(string value) {
// The date setters kx, kA and kV convert text through aT.e(value), whereas the DateTime overloads
// kN and kW store the value as given.
fdl = aT.e(value);
}
public void kk(byte[] value) {
// Stores the result of aT.qd, the same call ES uses for the array. fdo is not updated here, so the
// size can disagree with the content unless kC or kl is also called.
L = aT.qd(value);
}
public void ku(string value) {
x = value;
}
public void kr(string value) {
fdm = value;
}
public void kO(string value) {
J = value;
}
public void kA(string value) {
G = aT.e(value);
}
public void kV(string value) {
fdn = aT.e(value);
}
public void kC(long value) {
fdo = value;
}
/// <summary>
/// The property-style pairs below forward to the plain accessors. FF/kN, FV/kW and FM read or write
/// the raw DateTime fields, while km, kp and kQ take text.
/// </summary>
[System.Runtime.CompilerServices.SpecialName]
public string P() {
JdG self = this;
return self.R();
}
[System.Runtime.CompilerServices.SpecialName]
public void ky(string value) {
JdG self = this;
self.kJ(value);
}
[System.Runtime.CompilerServices.SpecialName]
public string FK() {
JdG self = this;
return self.M();
}
[System.Runtime.CompilerServices.SpecialName]
public void kg(string value) {
JdG self = this;
self.kE(value);
}
[System.Runtime.CompilerServices.SpecialName]
public void km(string value) {
JdG self = this;
self.kx(value);
}
[System.Runtime.CompilerServices.SpecialName]
public System.DateTime FF() {
return fdl;
}
[System.Runtime.CompilerServices.SpecialName]
public void kN(System.DateTime value) {
fdl = value;
}
[System.Runtime.CompilerServices.SpecialName]
public byte[] Fg() {
JdG self = this;
return self.I();
}
[System.Runtime.CompilerServices.SpecialName]
public void kT(byte[] value) {
JdG self = this;
self.kk(value);
}
[System.Runtime.CompilerServices.SpecialName]
public string Fq() {
JdG self = this;
return self.Y();
}
[System.Runtime.CompilerServices.SpecialName]
public void kH(string value) {
JdG self = this;
self.ku(value);
}
[System.Runtime.CompilerServices.SpecialName]
public string FR() {
JdG self = this;
return self.X();
}
[System.Runtime.CompilerServices.SpecialName]
public void kd(string value) {
JdG self = this;
self.kr(value);
}
[System.Runtime.CompilerServices.SpecialName]
public string FA() {
JdG self = this;
return self.t();
}
[System.Runtime.CompilerServices.SpecialName]
public void kS(string value) {
JdG self = this;
self.kO(value);
}
[System.Runtime.CompilerServices.SpecialName]
public void kp(string value) {
JdG self = this;
self.kA(value);
}
[System.Runtime.CompilerServices.SpecialName]
public System.DateTime FV() {
return G;
}
[System.Runtime.CompilerServices.SpecialName]
public void kW(System.DateTime value) {
G = value;
}
[System.Runtime.CompilerServices.SpecialName]
public void kQ(string value) {
JdG self = this;
self.kV(value);
}
[System.Runtime.CompilerServices.SpecialName]
public System.DateTime FM() {
return fdn;
}
[System.Runtime.CompilerServices.SpecialName]
public long Fs() {
JdG self = this;
return self.D();
}
[System.Runtime.CompilerServices.SpecialName]
public void kl(long value) {
JdG self = this;
self.kC(value);
}
}
/// <summary>
/// List of JdG attachments. kJ casts the element at index, which matches xg supplying new JdG
/// instances.
/// </summary>
public class Jdo : ac, System.Collections.IList {
protected internal JdG kJ(int index) {
Jdo self = this;
return (JdG)self.c(index);
}
public override ac xy() {
return new Jdo();
}
public override aw xg() {
return new JdG();
}
public Jdo() {
}
// end class constructor
public override void xC() {
base.xC();
}
}
public class JdX : aw {
protected internal Jdo c;
protected internal Jdl fdp;
protected internal Jdl F;
protected internal string fdq;
protected internal System.DateTime p;
/// <summary>
/// Set to true whenever ky stores a date, and can also be set directly through uy.
/// </summary>
protected internal bool S;
protected internal bool V;
protected internal Jdl g;
protected internal string q;
protected internal string y;
/// <summary>
/// Set to true whenever kH stores y, and can also be set directly through uH.
/// </summary>
protected internal bool x;
protected internal string fdr;
protected internal string m;
protected internal string fds;
protected internal zo b;
protected internal string R;
/// <summary>
/// kQ limits this to the range 0 to 4, and reset gives 2.
/// </summary>
protected internal int U;
protected internal bool fdt;
protected internal string W;
protected internal Jdl fdu;
protected internal string l;
protected internal JdY I;
protected internal Jdl fdv;
protected internal string fdw;
// end class variables
protected internal int kJ(byte[] data) {
// Adds an attachment from bytes alone. Because content is set through kT, fdo keeps its reset
// value of -1 and no name or type is set. Returns whatever c.h returns for the new item.
JdG attachment = new JdG();
try {
attachment.kT(data);
}
catch (System.Exception) {
// On failure the partly built item is passed to aT.j and the exception is rethrown, so nothing is
// added to c. The same pattern appears in kE and K.
object obj = attachment;
aT.j(ref obj);
attachment = (JdG)obj;
throw;
}
return this.c.h(attachment);
}
protected internal int kE(string fileName) {
// Reads the whole stream opened by zq.f, and the finally block passes the stream to aT.j even when
// the read fails. The attachment is then built through JdG.U, so fdm and the size come from the
// file name and the byte count.
System.IO.Stream stream = zq.f(fileName);
byte[] data;
object obj;
try {
data = SBStreams.__Global.StreamReadAll(stream);
}
finally {
obj = stream;
aT.j(ref obj);
stream = (System.IO.Stream)obj;
}
JdG attachment = new JdG();
try {
attachment.U(fileName, data);
}
catch (System.Exception) {
obj = attachment;
aT.j(ref obj);
attachment = (JdG)obj;
throw;
}
return this.c.h(attachment);
}
protected internal int K(string id, byte[] data) {
// Builds an embedded image attachment: J comes from id, the content from data and the size from
// the data length (0 for null). The type is set through kg("image"), which has no slash, so V
// becomes "image" and S keeps its reset value.
JdG image = new JdG(true);
try {
image.kS(id);
image.kT(data);
JdG target = image;
byte[] content = data;
int size;
if ( data != null ) size = content.Length; else {
size = 0;
}
target.kl(size);
image.kg("image");
}
catch (System.Exception) {
object obj = image;
aT.j(ref obj);
image = (JdG)obj;
throw;
}
return this.c.h(image);
}
protected internal void kZ() {
fdq = aT.e(); p = aT.a(); S = false; V = false; q = aT.e(); y = aT.e(); x = false; fdr = aT.e(); m = aT.e(); fds = aT.e(); R = aT.e(); U = 2; fdt = false; W = aT.e(); l = aT.e(); fdw = aT.e();
this.c.Clear(); fdp.Clear(); F.Clear(); g.Clear(); b.Clear(); fdu.Clear();
I.U(); fdv.Clear();
}
protected internal string kx(JdY address) {
string result;
// Null or blank input (X true) gives aT.e(), and a name that tests true under aT.a gives the bare
// address. Otherwise the name is quoted before the angle-bracketed address, so name Ann with
// address ann@x gives "Ann" <ann@x>.
if ( address != null ? address.X() : true ) {
result = aT.e(); return result;
}
if ( aT.a(address.c()) ) {
result = address.v(); return result;
}
return "\"" + address.c() + "\" <" + address.v() + ">";
}
/// <summary>
/// Builds the header text for one address list. Entries are grouped by group name, the groups are
/// written in first-seen order, and each group's members are joined with ", ". A null list gives
/// aT.e().
/// </summary>
protected internal string kk(Jdl list) {
JdX self = this;
string result = aT.e();
if ( list == null ) return result;
SBStringList.TElStringList groups = new SBStringList.TElStringList();
int last, index;
JdY item;
int pos;
System.Collections.ArrayList members;
string text;
bool named;
int lastMember;
object obj;
try {
// Because matching is case-insensitive, "Team" and "team" end up in one group, which is labelled
// with whichever spelling was seen first.
groups.CaseSensitive = false;
// The "" entry is added first, so entries whose group equals "" are written before any named
// group.
groups.AddObject("", new System.Collections.ArrayList());
last = list.get_Count() - 1;
index = 0;
if ( index <= last ) {
last++;
do {
item = list.f(index);
// item.P() returns the group name. A match appends the item to that group's member list; otherwise
// a new group with a fresh list is added at the end.
pos = groups.IndexOf(item.P());
if ( !(pos < 0) ) members = groups.get_Objects(pos) as System.Collections.ArrayList; else {
members = new System.Collections.ArrayList(); groups.AddObject(item.P(), members);
}
members.Add(item);
index++;
} while ( index != last );
}
last = groups.Count - 1;
index = 0;
if ( index <= last ) {
last++;
do {
// A ", " goes before each group once result no longer tests true under aT.a. A named group is
// written as its quoted name, a colon, its members and a closing ";". For example, group Team with
// one member Bob <b@x> gives "Team": "Bob" <b@x>;
if ( !aT.a(result) ) result += ", ";
text = groups[index];
named = !aT.a(text);
if ( named ) result = string.Concat(result, "\"", text, "\": ");
members = groups.get_Objects(index) as System.Collections.ArrayList;
text = aT.e();
lastMember = members.Count - 1;
pos = 0;
if ( pos <= lastMember ) {
lastMember++;
do {
if ( !aT.a(text) ) text += ", ";
text += self.kx(members[pos] as JdY);
pos++;
} while ( pos != lastMember );
}
// Each member list is detached from its group entry and passed to aT.j as soon as it has been
// written, and the finally block does the same for the group list itself.
groups.set_Objects(index, null);
obj = members;
aT.j(ref obj);
members = (System.Collections.ArrayList)obj;
result += text;
if ( named ) result += ";";
index++;
} while ( index != last );
}
}
finally
{
obj = groups;
aT.j(ref obj);
groups = (SBStringList.TElStringList)obj;
}
return result;
}
protected internal void L(string text, JdY target) {
// Parses one address with JeV and reports "Invalid mail address" when v returns false. The alias
// goes in through target.e and the address through target.P, which runs R's required-address
// check.
JeV parser = new JeV();
try {
if ( !parser.v(text) ) aT.Ed(1048577, "Invalid mail address");
target.e(parser.Alias);
target.P(parser.Address);
}
finally {
object obj = parser;
aT.j(ref obj);
parser = (JeV)obj;
}
}
protected internal void a(string text, Jdl target) {
SBMIME.TElMailAddressList addresses = new SBMIME.TElMailAddressList();
try {
int parsed = addresses.Parse(text);
// Only parse results of 0 and 1 are accepted; any other count is reported as an invalid address.
if ( parsed == 0 ? false : !(parsed == 1) ) aT.Ed(1048577, "Invalid mail address");
// target is cleared only after the parse check. It is then filled with the plain addresses first
// and the group members after them.
target.Clear();
int last, index;
last = addresses.Count - 1;
index = 0;
SBMIME.TElMailAddress address;
JdY item;
if ( index <= last ) {
last++;
do {
address = addresses.GetAddress(index);
item = new JdY(address.Address);
item.e(address.Alias);
target.h(item);
index++;
} while ( index != last );
}
last = addresses.GroupsCount - 1;
index = 0;
if ( index <= last ) {
last++;
do {
SBMIME.TElMailAddressGroup group = addresses.GetGroup(index);
int lastInGroup = group.AddressesCount - 1;
int member = 0;
if ( member <= lastInGroup ) {
lastInGroup++;
do {
address = group[member];
item = new JdY(address.Address);
item.e(address.Alias);
// Each group member carries its group's name, which kk later uses to write the group back out.
item.f(group.Name);
target.h(item);
member++;
} while ( member != lastInGroup );
}
index++;
} while ( index != last );
}
}
finally
{
object obj = addresses;
aT.j(ref obj);
addresses = (SBMIME.TElMailAddressList)obj;
}
}
public override aw xV() {
return new JdX();
}
public JdX() {
JdX self = this;
// The collections are created before kZ runs, because kZ clears them.
this.c = new Jdo(); fdp = new Jdl(); F = new Jdl(); g = new Jdl(); b = new zo(); fdu = new Jdl(); I = new JdY(); fdv = new Jdl();
self.kZ(); // constructor
}
public override void xC() {
JdX self = this;
// Clears state with kZ first, passes each owned object to aT.j in the reverse of constructor
// order, and calls base.xC last.
self.kZ();
object obj = fdv;
aT.j(ref obj);
fdv = (Jdl)obj;
obj = I;
aT.j(ref obj);
I = (JdY)obj;
obj = fdu;
aT.j(ref obj);
fdu = (Jdl)obj;
obj = b;
aT.j(ref obj);
b = (zo)obj;
obj = g;
aT.j(ref obj);
g = (Jdl)obj;
obj = F;
aT.j(ref obj);
F = (Jdl)obj;
obj = fdp;
aT.j(ref obj);
fdp = (Jdl)obj;
obj = this.c;
aT.j(ref obj);
this.c = (Jdo)obj;
base.xC();
}
public override void ES(aw source) {
JdX self = this;
if ( source == null ) {
self.kZ(); return;
}
if ( !((source as JdX) != null) ) aT.c();
base.ES(source);
JdX other = source as JdX;
fdq = other.fdq; p = SBDateUtils.__Global.DateTimeClone(other.p); S = other.S; V = other.V; q = other.q; y = other.y; x = other.x; fdr = other.fdr; m = other.m; fds = other.fds; R = other.R; U = other.U; fdt = other.fdt; W = other.W; l = other.l; fdw = other.fdw;
// Unlike the JdY and JdG versions, this override also calls base.ES. Each collection is refilled
// through its setter, so this instance keeps its own list objects rather than sharing the
// source's.
self.ku(other.c); self.kO(other.fdp); self.kV(other.F); self.kN(other.g); self.kp(other.b); self.kB(other.fdu); self.uE(other.I); self.uk(other.fdv);
}
public int uJ() {
return this.c.get_Count();
}
public string uE() {
JdX self = this;
return self.kk(fdp);
}
public string ux() {
JdX self = this;
return self.kk(F);
}
public string uk() {
return fdq;
}
public string uu() {
return aT.U(p);
}
public bool ur() {
return V;
}
public string uO() {
JdX self = this;
return self.kk(g);
}
public string uA() {
return q;
}
public string uV() {
return y;
}
public string uC() {
return fdr;
}
public string uy() {
return m;
}
public string ug() {
return fds;
}
public string um() {
return R;
}
public int uN() {
return U;
}
public bool uT() {
return fdt;
}
public string uH() {
return W;
}
public string ud() {
JdX self = this;
return self.kk(fdu);
}
public string uS() {
return l;
}
public string up() {
JdX self = this;
return self.kx(I);
}
public string uW() {
JdX self = this;
return self.kk(fdv);
}
public string uQ() {
return fdw;
}
public bool ul() {
bool result;
// Returns false when there are no attachments. Otherwise it returns true as soon as one attachment
// has q() false, and false when all of them have q() true. For example, two embedded images and
// one file give true.
if ( this.c.get_Count() == 0 ) {
result = false; return result;
}
result = true;
int last, index;
last = this.c.get_Count() - 1;
index = 0;
if ( index <= last ) {
last++;
do {
if ( !this.c.kJ(index).q() ) return result;
index++;
} while ( index != last );
}
return false;
}
public bool uF() {
bool result;
// Mirror of ul: returns true as soon as any attachment has q() true. An empty list, or one where
// every q() is false, gives false.
if ( this.c.get_Count() == 0 ) {
result = false; return result;
}
result = true;
int last, index;
last = this.c.get_Count() - 1;
index = 0;
if ( index <= last ) {
last++;
do {
if ( this.c.kJ(index).q() ) return result;
index++;
} while ( index != last );
}
return false;
}
public void ku(Jdo value) {
// The reference check stops a list from being copied onto itself through Ep, and null clears the
// list instead. Every collection setter below uses the same pattern.
if ( Object.ReferenceEquals(value, this.c) ) return;
if ( value == null ) this.c.Clear(); else this.c.Ep(value);
}
public void kr(string value) {
JdX self = this;
// The string setters for address lists clear the list when aT.a(value) holds. Otherwise they
// reparse the text through a, which replaces the previous entries.
if ( aT.a(value) ) fdp.Clear(); else self.a(value, fdp);
}
public void kO(Jdl value) {
if ( Object.ReferenceEquals(value, fdp) ) return;
if ( value == null ) fdp.Clear(); else fdp.Ep(value);
}
public void kA(string value) {
JdX self = this;
if ( aT.a(value) ) F.Clear(); else self.a(value, F);
}
public void kV(Jdl value) {
if ( Object.ReferenceEquals(value, F) ) return;
if ( value == null ) F.Clear(); else F.Ep(value);
}
public void kC(string value) {
fdq = value;
}
public void ky(string value) {
// Storing the date also sets S.
p = aT.e(value); S = true;
}
public void kg(bool value) {
V = value;
}
public void km(string value) {
JdX self = this;
if ( aT.a(value) ) g.Clear(); else self.a(value, g);
}
public void kN(Jdl value) {
if ( Object.ReferenceEquals(value, g) ) return;
if ( value == null ) g.Clear(); else g.Ep(value);
}
public void kT(string value) {
q = value;
}
public void kH(string value) {
// Storing y also sets x.
y = value; x = true;
}
public void kd(string value) {
fdr = value;
}
public void kS(string value) {
m = value;
}
public void kp(zo value) {
if ( Object.ReferenceEquals(value, b) ) return;
if ( value == null ) b.Clear(); else b.Ep(value);
}
public void kW(string value) {
R = value;
}
public void kQ(int value) {
// Values below 0 or above 4 are reported as "Unsupported mail message priority" before U is
// assigned. For example, 0 and 4 pass, while -1 and 5 are reported.
if ( value >= 0 ? value > 4 : true ) aT.Ed(1048580, "Unsupported mail message priority");
U = value;
}
public void kl(bool value) {
fdt = value;
}
public void kF(string value) {
W = value;
}
public void ki(string value) {
JdX self = this;
if ( aT.a(value) ) fdu.Clear(); else self.a(value, fdu);
}
public void kB(Jdl value) {
if ( Object.ReferenceEquals(value, fdu) ) return;
if ( value == null ) fdu.Clear(); else fdu.Ep(value);
}
public void kZ(string value) {
l = value;
}
public void uJ(string value) {
JdX self = this;
// Single-address setter: blank text resets I, and any other text is parsed through L into I.
if ( aT.a(value) ) I.U(); else self.L(value, I);
}
public void uE(JdY value) {
if ( Object.ReferenceEquals(value, I) ) return;
if ( value == null ) I.U(); else I.ES(value);
}
public void ux(string value) {
JdX self = this;
if ( aT.a(value) ) fdv.Clear(); else self.a(value, fdv);
}
public void uk(Jdl value) {
if ( Object.ReferenceEquals(value, fdv) ) return;
if ( value == null ) fdv.Clear(); else fdv.Ep(value);
}
public void uu(string value) {
fdw = value;
}
/// <summary>
/// The property-style pairs below forward to the plain accessors. The collection getters return the
/// owned objects themselves, so changes made through them show up in formatted getters such as uE.
/// </summary>
[System.Runtime.CompilerServices.SpecialName]
public Jdo ui() {
return this.c;
}
[System.Runtime.CompilerServices.SpecialName]
public void ur(Jdo value) {
JdX self = this;
self.ku(value);
}
[System.Runtime.CompilerServices.SpecialName]
public Jdl uB() {
return fdp;
}
[System.Runtime.CompilerServices.SpecialName]
public void uO(Jdl value) {
JdX self = this;
self.kO(value);
}
[System.Runtime.CompilerServices.SpecialName]
public Jdl uZ() {
return F;
}
[System.Runtime.CompilerServices.SpecialName]
public void uA(Jdl value) {
JdX self = this;
self.kV(value);
}
[System.Runtime.CompilerServices.SpecialName]
public string rJ() {
JdX self = this;
return self.uk();
}
[System.Runtime.CompilerServices.SpecialName]
public void uV(string value) {
JdX self = this;
self.kC(value);
}
[System.Runtime.CompilerServices.SpecialName]
public string rE() {
JdX self = this;
return self.uu();
}
[System.Runtime.CompilerServices.SpecialName]
public void uC(string value) {
JdX self = this;
self.ky(value);
}
[System.Runtime.CompilerServices.SpecialName]
public bool rx() {
return S;
}
[System.Runtime.CompilerServices.SpecialName]
public void uy(bool value) {
S = value;
}
[System.Runtime.CompilerServices.SpecialName]
public bool rk() {
JdX self = this;
return self.ur();
}
[System.Runtime.CompilerServices.SpecialName]
public void ug(bool value) {
JdX self = this;
self.kg(value);
}
[System.Runtime.CompilerServices.SpecialName]
public Jdl ru() {
return g;
}
[System.Runtime.CompilerServices.SpecialName]
public void um(Jdl value) {
JdX self = this;
self.kN(value);
}
[System.Runtime.CompilerServices.SpecialName]
public string rr() {
JdX self = this;
return self.uA();
}
[System.Runtime.CompilerServices.SpecialName]
public void uN(string value) {
JdX self = this;
self.kT(value);
}
[System.Runtime.CompilerServices.SpecialName]
public string rO() {
JdX self = this;
return self.uV();
}
[System.Runtime.CompilerServices.SpecialName]
public void uT(string value) {
JdX self = this;
self.kH(value);
}
[System.Runtime.CompilerServices.SpecialName]
public bool rA() {
return x;
}
[System.Runtime.CompilerServices.SpecialName]
public void uH(bool value) {
x = value;
}
[System.Runtime.CompilerServices.SpecialName]
public string rV() {
JdX self = this;
return self.uC();
}
[System.Runtime.CompilerServices.SpecialName]
public void ud(string value) {
JdX self = this;
self.kd(value);
}
[System.Runtime.CompilerServices.SpecialName]
public string rC() {
JdX self = this;
return self.uy();
}
[System.Runtime.CompilerServices.SpecialName]
public void uS(string value) {
JdX self = this;
self.kS(value);
}
[System.Runtime.CompilerServices.SpecialName]
public string ry() {
JdX self = this;
return self.ug();
}
[System.Runtime.CompilerServices.SpecialName]
public zo rg() {
return b;
}
[System.Runtime.CompilerServices.SpecialName]
public void up(zo value) {
JdX self = this;
self.kp(value);
}
[System.Runtime.CompilerServices.SpecialName]
public string rm() {
JdX self = this;
return self.um();
}
[System.Runtime.CompilerServices.SpecialName]
public void uW(string value) {
JdX self = this;
self.kW(value);
}
[System.Runtime.CompilerServices.SpecialName]
public int rN() {
JdX self = this;
return self.uN();
}
[System.Runtime.CompilerServices.SpecialName]
public void uQ(int value) {
JdX self = this;
self.kQ(value);
}
[System.Runtime.CompilerServices.SpecialName]
public bool rT() {
JdX self = this;
return self.uT();
}
[System.Runtime.CompilerServices.SpecialName]
public void ul(bool value) {
JdX self = this;
self.kl(value);
}
[System.Runtime.CompilerServices.SpecialName]
public string rH() {
JdX self = this;
return self.uH();
}
[System.Runtime.CompilerServices.SpecialName]
public void uF(string value) {
JdX self = this;
self.kF(value);
}
[System.Runtime.CompilerServices.SpecialName]
public Jdl rd() {
return fdu;
}
[System.Runtime.CompilerServices.SpecialName]
public void ui(Jdl value) {
JdX self = this;
self.kB(value);
}
[System.Runtime.CompilerServices.SpecialName]
public string rS() {
JdX self = this;
return self.uS();
}
[System.Runtime.CompilerServices.SpecialName]
public void uB(string value) {
JdX self = this;
self.kZ(value);
}
[System.Runtime.CompilerServices.SpecialName]
public JdY rp() {
return I;
}
[System.Runtime.CompilerServices.SpecialName]
public void uZ(JdY value) {
JdX self = this;
self.uE(value);
}
[System.Runtime.CompilerServices.SpecialName]
public Jdl rW() {
return fdv;
}
[System.Runtime.CompilerServices.SpecialName]
public void rJ(Jdl value) {
JdX self = this;
self.uk(value);
}
[System.Runtime.CompilerServices.SpecialName]
public string rQ() {
JdX self = this;
return self.uQ();
}
[System.Runtime.CompilerServices.SpecialName]
public void rE(string value) {
JdX self = this;
self.uu(value);
}
}
/// <summary>
/// List of JdX messages, with xg supplying new JdX instances.
/// </summary>
public class Jda : ac, System.Collections.IList {
public override ac xy() {
return new Jda();
}
public override aw xg() {
return new JdX();
}
public Jda() {
}
// end class constructor
public override void xC() {
base.xC();
}
}
/// <summary>
/// Encapsulates properties describing how to prepare MIME message.
/// </summary>
public class Jdz : aw {
protected internal int J;
protected internal System.DateTime p;
protected internal bool fdx;
protected internal string fdy;
protected internal string fdz;
protected internal bool fea;
protected internal int feb;
protected internal bool S;
protected internal bool fec;
// end class variables
protected internal void L() {
// Reset defaults: fdy is "AES128", fdz is "SHA256" and S is true, while the other numbers are 0
// and the other flags false.
J = 0; p = aT.a(); fdx = false; fdy = "AES128"; fdz = "SHA256"; fea = false; feb = 0; S = true; fec = false;
}
protected internal bool f(int algorithm) {
// True only for the codes 28673 to 28679 and 29954 to 29956. Each nested conditional adds one more
// code to the accepted set.
return !(!(!(!(!(!(!(!(algorithm != 28673 ? algorithm == 28674 : true) ? algorithm == 28675 : true) ? algorithm == 28676 : true) ? algorithm == 28677 : true) ? algorithm == 28678 : true) ? algorithm == 28679 : true) ? algorithm == 29954 : true) ? algorithm == 29955 : true) ? algorithm == 29956 : true;
}
protected internal bool s(int algorithm) {
// True only for 28929, 28930, 28932 to 28934 and 28944 to 28954, built the same way as f.
return !(!(!(!(!(!(!(!(!(!(!(!(!(!(algorithm != 28930 ? algorithm == 28929 : true) ? algorithm == 28932 : true) ? algorithm == 28933 : true) ? algorithm == 28934 : true) ? algorithm == 28946 : true) ? algorithm == 28944 : true) ? algorithm == 28945 : true) ? algorithm == 28947 : true) ? algorithm == 28948 : true) ? algorithm == 28949 : true) ? algorithm == 28950 : true) ? algorithm == 28951 : true) ? algorithm == 28952 : true) ? algorithm == 28953 : true) ? algorithm == 28954 : true;
}
public override void ES(aw source) {
Jdz self = this;
if ( source == null ) {
self.L(); return;
}
if ( !((source as Jdz) != null) ) aT.c();
base.ES(source);
Jdz other = source as Jdz;
// Runs after base.ES and copies all nine fields, cloning the date.
J = other.J; p = SBDateUtils.__Global.DateTimeClone(other.p); fdx = other.fdx; fdy = other.fdy; fdz = other.fdz; fea = other.fea; feb = other.feb; S = other.S; fec = other.fec;
}
public override aw xV() {
return new Jdz();
}
public Jdz() {
Jdz self = this;
self.L(); // default constructor

}
public override void xC() {
Jdz self = this;
self.L();
base.xC();
}
public string q() {
return aT.U(p);
}
public bool I() {
return fdx;
}
public string Y() {
return fdy;
}
public string b() {
return fdz;
}
public bool K() {
return fea;
}
public int a() {
return feb;
}
public bool w() {
return S;
}
public bool G() {
return fec;
}
public void e(string value) {
p = aT.e(value);
}
public void P(bool value) {
fdx = value;
}
public void a(string value) {
Jdz self = this;
if ( aT.a(value) ) {
fdy = "AES128";
return;
}
// Blank input restores "AES128". Other text is mapped through JfV.kQ and reported as unsupported
// when the code is 32767 or outside f's set. The text is stored as given, not the code.
int algorithm = JfV.kQ(value);
if ( algorithm != 32767 ? !self.f(algorithm) : true ) aT.Ed(1048580, "Unsupported encryption algorithm");
fdy = value;
}
public void U(string value) {
Jdz self = this;
if ( aT.a(value) ) {
fdz = "SHA256";
return;
}
// Same rule as a, using JfV.kj, the set in s and the "SHA256" default.
int algorithm = JfV.kj(value);
if ( algorithm != 32767 ? !self.s(algorithm) : true ) aT.Ed(1048580, "Unsupported hash algorithm");
fdz = value;
}
public void j(bool value) {
fea = value;
}
public void M(int value) {
// Only 0 and 1 pass. Anything else is reported as "Unsupported signature format" before feb
// changes.
if ( value == 0 ? false : !(value == 1) ) aT.Ed(1048580, "Unsupported signature format");
feb = value;
}
public void c(bool value) {
S = value;
}
public void L(bool value) {
fec = value;
}
/// <summary>
/// The property-style getters below forward to the plain ones, while n/X and R give raw access to J
/// and p.
/// </summary>
[System.Runtime.CompilerServices.SpecialName]
public int n() {
return J;
}
[System.Runtime.CompilerServices.SpecialName]
public void X(int value) {
J = value;
}
[System.Runtime.CompilerServices.SpecialName]
public System.DateTime R() {
return p;
}
[System.Runtime.CompilerServices.SpecialName]
public bool v() {
Jdz self = this;
return self.I();
}
[System.Runtime.CompilerServices.SpecialName]
public string f() {
Jdz self = this;
return self.Y();
}
[System.Runtime.CompilerServices.SpecialName]
public string e() {
Jdz self = this;
return self.b();
}
[System.Runtime.CompilerServices.SpecialName]
public bool c() {
Jdz self = this;
return self.K();
}
[System.Runtime.CompilerServices.SpecialName]
public int z() {
Jdz self = this;
return self.a();
}
[System.Runtime.CompilerServices.SpecialName]
public bool JL() {
Jdz self = this;
return self.w();
}
[System.Runtime.CompilerServices.SpecialName]
public bool JJ() {
Jdz self = this;
return self.G();
}
}
}
