/*
 * Wraps one SBUsers.TElUniversalUser (N) as an account, adding a byte array m and an optional
 * owning list fep. Accessors forward to N. The setters for password, e-mail, base path, speed
 * limits, key secret and SSH key call fep.feo when fep is set, fep.oe() is true and a handler is
 * assigned. The setters for comment, hash algorithm, OTP fields, password length and certificate
 * make no such call. The c* methods delegate to the plain accessors, and xg disposes N.
 */
namespace sbx240M {
[Jr("UserAccount", 284, "")]
public class Tvy: Ja {
 protected internal TvT fep ;
 protected internal SBUsers.TElUniversalUser N ;
 protected internal byte[] m ;
 /// <summary>
 /// The user is copied through Wx and m is cloned through We, but fep is shared by reference with
 /// the source. A source that is not a Tvy goes to Jx.C().
 /// </summary>
 public override void ig(Ja source) {
  Tvy self= this;
  if (!(source is Tvy ))
   Jx.C();
  self.Wx((source as Tvy) .A);
  self.We((source as Tvy) .cq());
  fep= (source as Tvy) .fep;
 }
 public override Ja xm() => new Tvy() ;
 /// <summary>
 /// Disposes the current N and builds a fresh copy, so this account never shares the caller's user
 /// object and the caller keeps ownership of it.
 /// </summary>
 public void Wx(SBUsers.TElUniversalUser user) {
  if (N != null)
  {
    object oldUser = N; Jx.xg(ref oldUser); N = (SBUsers.TElUniversalUser)oldUser;
  }
  N = new SBUsers.TElUniversalUser(user.Name);
  N.Assign(user);
 }
 public string S() => N.Name ;
 public void WW(string name) {
  bool canChange= true;
  // A rename is refused only when an owner is set and its oK() is false; with no owner, renaming
  // is always allowed.
  if (fep == null ?false : !fep.oK())
   canChange= false;
  if (canChange)
   N.Name= name;
  else
   Jx.w(1048584,"Cannot change username");
 }
 public string w() {
  // Joins salt and password with a colon, so salt "ab" and password "cd" give "ab:cd". With no
  // salt, only the password is returned.
  if (!SBStrUtils.__Global.StringIsEmpty(N.Salt))
   return N.Salt + ":" + N.Password;
  else
   return N.Password;
 }
 public void Wo(string password) {
  N.Password= password;
  // The notification passes this account, an index of -1 and the account's name.
  if ((fep != null && fep.oe()) && fep.feo != null)
   fep.feo(this, -1, N.Name, 3);
 }
 public string k() => N.Email ;
 public void Ws(string email) {
  N.Email= email;
  if ((fep != null && fep.oe()) && fep.feo != null)
   fep.feo(this, -1, N.Name, 3);
 }
 public string M() => N.BasePath ;
 public void Wr(string basePath) {
  N.BasePath= basePath;
  if ((fep != null && fep.oe()) && fep.feo != null)
   fep.feo(this, -1, N.Name, 3);
 }
 public int q() => N.OutgoingSpeedLimit ;
 public void Wt(int limit) {
  N.OutgoingSpeedLimit= limit;
  if ((fep != null && fep.oe()) && fep.feo != null)
   fep.feo(this, -1, N.Name, 3);
 }
 public int E() => N.IncomingSpeedLimit ;
 public void WA(int limit) {
  N.IncomingSpeedLimit= limit;
  if ((fep != null && fep.oe()) && fep.feo != null)
   fep.feo(this, -1, N.Name, 3);
 }
 public byte[] u() => m ;
 public void We(byte[] data) {
  // A clone is stored, so later changes to the caller's array do not reach this account.
  m= SBBufferUtils.__Global.CloneArray(data);
 }
 public string O() => N.Comment ;
 public void WN(string comment) {
  N.Comment= comment;
 }
 public string J() => TTy.Bm(N.HashAlgorithm) ;
 public void WK(string algorithm) {
  // TTy.BQ and TTy.Bm convert between the algorithm name and the user's stored value.
  N.HashAlgorithm= TTy.BQ(algorithm);
 }
 public int P() => N.OTPValue ;
 public void WD(int value) {
  N.OTPValue= value;
 }
 public int H() => N.PasswordLen ;
 public void Wc(int length) {
  N.PasswordLen= length;
 }
 public byte[] n() => N.Cert ;
 public void WY(byte[] cert) {
  N.Cert= cert;
 }
 public byte[] V() => N.KeySecret ;
 public void Wj(byte[] keySecret) {
  N.KeySecret= keySecret;
  if ((fep != null && fep.oe()) && fep.feo != null)
   fep.feo(this, -1, N.Name, 3);
 }
 public byte[] R() => N.SSHKey ;
 public void WL(byte[] sshKey) {
  N.SSHKey= sshKey;
  if ((fep != null && fep.oe()) && fep.feo != null)
   fep.feo(this, -1, N.Name, 3);
 }
 public int Z() => N.OTPAlgorithm ;
 public void WF(int algorithm) {
  N.OTPAlgorithm= algorithm;
 }
 public bool Wm(string password) => N.IsValidPassword(password) ;
 public Tvy() {
  // A new account is named "anonymous" and has no owner, so none of its setters send
  // notifications.
  N= new SBUsers.TElUniversalUser("anonymous");
  fep= null;
 }
 [JM("",true)]
 public Tvy(string name, bool useSaltedPasswords, string password, int outgoingLimit, int incomingLimit, string basePath, byte[] data) {
  N= new SBUsers.TElUniversalUser(name);
  N.UseSaltedPasswords= useSaltedPasswords;
  N.Password= password;
  N.OutgoingSpeedLimit= outgoingLimit;
  N.IncomingSpeedLimit= incomingLimit;
  N.BasePath= basePath;
  // The data array is cloned, just as in We.
  m= SBBufferUtils.__Global.CloneArray(data);
  fep= null;
 }
 public override void xg() {
  object user = N; Jx.xg(ref user); N = (SBUsers.TElUniversalUser)user;
  base.xg();
 }
 [System.Runtime.CompilerServices.SpecialName]
 public string cS() {
  Tvy self= this;
  return self.S();
 }
 [System.Runtime.CompilerServices.SpecialName]
 public void Wg(string name) {
  Tvy self= this;
  self.WW(name);
 }
 [System.Runtime.CompilerServices.SpecialName]
 public string cc() {
  Tvy self= this;
  return self.w();
 }
 [System.Runtime.CompilerServices.SpecialName]
 public byte[] cw() {
  Tvy self= this;
  return self.V();
 }
 [System.Runtime.CompilerServices.SpecialName]
 public byte[] ck() {
  Tvy self= this;
  return self.R();
 }
 [System.Runtime.CompilerServices.SpecialName]
 public byte[] cM() {
  Tvy self= this;
  return self.n();
 }
 [System.Runtime.CompilerServices.SpecialName]
 public byte[] cq() {
  Tvy self= this;
  return self.u();
 }
 [System.Runtime.CompilerServices.SpecialName]
 public int cA() {
  Tvy self= this;
  return self.Z();
 }
 /// <summary>
 /// Returns N itself rather than a copy, so changes made through A bypass the feo notifications.
 /// </summary>
 [Jg(false)]
 public SBUsers.TElUniversalUser A { get => N ;
 }
}
}
