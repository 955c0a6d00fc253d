/*
 * Manages a list of user accounts (Tvy) for an owning component, with settings that are read and
 * written by name. Accounts are added one at a time, imported from serialized data, or loaded in
 * bulk from a file, stream or byte array. Saving also goes to any of these three targets, and
 * every load and save passes through a temporary SBUsers.TElUniversalUsers. v is the list this
 * object owns and disposes, and i is either v or null; the export methods treat a null i as an
 * empty list. d and C look users up by name to check a password or a key.
 */
using System;

namespace sbx240M {
[Jv("UserManager", 285, "")]
public class Tvr: iZ {
 /// <summary>
 /// Set only when the owner passed to the constructor is a Tvv.
 /// </summary>
 protected Tvv x;
 /// <summary>
 /// v is the owned list. i points at v or is null, and no other list is ever stored in it.
 /// </summary>
 protected TvT v;
 protected TvT i;
 /// <summary>
 /// Defaults to true and is copied into every user created by k.
 /// </summary>
 protected bool feq;
 protected string S;
 protected string c;
 /// <summary>
 /// Resetting also empties v, so it drops every account as well as restoring salted passwords, an
 /// empty temp path and an empty realm.
 /// </summary>
 private void ResetSettings() {
  this.v.Clear();
  feq= true;
  this.c= "";
  S= "";
 }
 public TvT w() => i ;
 /// <summary>
 /// The reference comparison keeps a call with the current list from copying v into itself. A
 /// non-null list is copied into v with ib, so i never refers to the caller's object. A null list
 /// empties v, and the export methods then report an empty user list.
 /// </summary>
 public void G(TvT users) {
  if ((object)users != (object)i) {
   if (users != null) {
    this.v.ib(users);
    i= this.v;
   }
   else {
    this.v.Clear();
    i= null;
   }
  }
 }
 /// <summary>
 /// Names are matched case-insensitively, values are formatted through the AI.u converter, and any
 /// name not handled here goes to the base class.
 /// </summary>
 protected override string iU(string name) {
  if (SBStrUtils.__Global.StringEquals(name,"UniqueUsernames",true))
   return this.xh() .xe(this.v.oN());
  else if (SBStrUtils.__Global.StringEquals(name,"UseSaltedPasswords",true))
   return this.xh() .xe(feq);
  else if (SBStrUtils.__Global.StringEquals(name,"TempPath",true))
   return this.xh() .xe(this.c);
  else if (SBStrUtils.__Global.StringEquals(name,"AuthRealm",true))
   return this.xh() .xe(S);
  else
   return base.iU(name);
 }
 protected override void b(string name, string value) {
  // The UniqueUsernames rule is stored on v itself, and the loaders read it back through v.oN().
  if (SBStrUtils.__Global.StringEquals(name,"UniqueUsernames",true))
   this.v.u(this.xh() .xK(value));
  else if (SBStrUtils.__Global.StringEquals(name,"UseSaltedPasswords",true))
   feq= this.xh() .xK(value);
  else if (SBStrUtils.__Global.StringEquals(name,"TempPath",true))
   this.c= this.xh() .xN(value);
  else if (SBStrUtils.__Global.StringEquals(name,"AuthRealm",true))
   S= this.xh() .xN(value);
  else
   base.b(name,value);
 }
 protected override void xp() {
  Tvr self= this;
  base.xp();
  self.ResetSettings();
 }
 /// <summary>
 /// The owned list is created before ResetSettings, which clears that list.
 /// </summary>
 public Tvr(object owner, object data): base(owner, data) {
  Tvr self= this;
  if (owner is Tvv)
   this.x= (Tvv)owner;
  this.v= new TvT();
  i= this.v;
  self.ResetSettings();
 }
 public override void xg() {
  object users = this.v; Jx.xg(ref users); this.v = (TvT)users;
  base.xg();
 }
 public void X() {
  this.v.Clear();
  i= this.v;
 }
 /// <summary>
 /// Returns the index that v.n gives the new account. Salting and realm are set before the name,
 /// and a null i is first restored to an emptied v.
 /// </summary>
 public int k(string name) {
  if (i == null) {
   this.v.Clear();
   i= this.v;
  }
  Tvy user= new Tvy();
  user.A .UseSaltedPasswords= feq;
  user.A .AuthRealm= S;
  user.Wg(name);
  return this.v.n(user);
 }
 public string J(int index) {
  byte[] data= default;
  int size;
  if (i == null)
   Jx.w(1048578,"The user list is empty");
  // The index is checked against i, which is v whenever it is non-null.
  if (index < 0 || index >= i.get_Count())
   Jx.X(index, "User index is out of bounds");
  // GetData is called twice: the first call, made with an empty buffer and size 0, reports the
  // length needed in size, and the second call fills the buffer once it has been resized to that
  // length.
  size= 0;
  SBUtils.__Global.SetLength(ref data,size);
  i.V(index) .A .GetData(ref data,ref size);
  SBUtils.__Global.SetLength(ref data,size);
  i.V(index) .A .GetData(ref data,ref size);
  return SBBufferUtils.__Global.BinaryToString(data,0,size);
 }
 /// <summary>
 /// Returns the index of the imported account in v. A null userData payload becomes length 0. Wx
 /// copies the parsed user, so the temporary TElUniversalUser can be disposed in finally.
 /// </summary>
 public int q(string userData) {
  if (i == null)
   i= this.v;
  byte[] data= Jx.WU(userData);
  SBUsers.TElUniversalUser user= new SBUsers.TElUniversalUser();
  try {
   user.AuthRealm= S;
   try {
    user.SetData(data,data != null ? ((System.Array)data).Length : 0);
   } catch (Exception ) {
    // Any exception from SetData is turned into error 1048577.
    Jx.w(1048577,"Invalid user data");
   }
   Tvy account= new Tvy();
   account.Wx(user);
   return this.v.n(account);
  } finally {
   { object disposed = user; Jx.xg(ref disposed); user = (SBUsers.TElUniversalUser)disposed; }
  }
 }
 /// <summary>
 /// The realm is set before v.G copies the accounts into the temporary collection, and that
 /// collection is then saved under the given file name and password.
 /// </summary>
 public void E(string fileName, string password) {
  if (i == null)
   Jx.w(1048578,"The user list is empty");
  SBUsers.TElUniversalUsers users= new SBUsers.TElUniversalUsers(null);
  try {
   users.AuthRealm= S;
   this.v.G(users,true);
   users.FileName= fileName;
   users.FilePassword= password;
   users.Save();
  } finally {
   { object disposed = users; Jx.xg(ref disposed); users = (SBUsers.TElUniversalUsers)disposed; }
  }
 }
 public void G(System.IO.Stream stream, string password) {
  if (i == null)
   Jx.w(1048578,"The user list is empty");
  SBUsers.TElUniversalUsers users= new SBUsers.TElUniversalUsers(null);
  try {
   users.AuthRealm= S;
   this.v.G(users,true);
   users.SaveToStream(stream,password);
  } finally {
   { object disposed = users; Jx.xg(ref disposed); users = (SBUsers.TElUniversalUsers)disposed; }
  }
 }
 /// <summary>
 /// The whole list is serialized into a memory stream, which is rewound to 0 and read back into an
 /// array sized to the stream's length.
 /// </summary>
 public byte[] n(string password) {
  if (i == null)
   Jx.w(1048578,"The user list is empty");
  System.IO.MemoryStream stream;
  byte[] result= default;
  SBUsers.TElUniversalUsers users= new SBUsers.TElUniversalUsers(null);
  try {
   users.AuthRealm= S;
   this.v.G(users,true);
   stream= new System.IO.MemoryStream();
   try {
    users.FilePassword= password;
    users.SaveToStream(stream,password);
    stream.Position= 0;
    SBUtils.__Global.SetLength(ref result,(int) stream.Length );
    stream.Read(result,0,result != null ? ((System.Array)result).Length : 0);
   } finally {
    { object disposed = stream; Jx.xg(ref disposed); stream = (System.IO.MemoryStream)disposed; }
   }
  } finally {
   { object disposed = users; Jx.xg(ref disposed); users = (SBUsers.TElUniversalUsers)disposed; }
  }
  return result;
 }
 /// <summary>
 /// When clear is false, the loaded users are added after the existing ones. The loader is given
 /// v's uniqueness rule and the current realm.
 /// </summary>
 public void T(string fileName, string password, bool clear) {
  if (clear)
   this.v.Clear();
  if (i == null)
   i= this.v;
  SBUsers.TElUniversalUsers users= new SBUsers.TElUniversalUsers(null);
  try {
   users.UniqueUsernames= this.v.oN();
   users.AuthRealm= S;
   users.FileName= fileName;
   users.FilePassword= password;
   users.Load();
   int last;
   int index;
   last= users.Count - 1;
   index= 0;
   if (index <= last) {
    last++;
    do {
     // Only entries that are TElUniversalUser are copied into v, and any other entries are
     // skipped.
     if (users[index] is SBUsers.TElUniversalUser) {
      Tvy account= new Tvy();
      account.Wx(users[index] as SBUsers.TElUniversalUser);
      this.v.n(account);
     }
     index++;
    } while (index != last);
   }
  } finally {
   { object disposed = users; Jx.xg(ref disposed); users = (SBUsers.TElUniversalUsers)disposed; }
  }
 }
 /// <summary>
 /// Works the same way as T, except that it reads from a stream and passes the password straight to
 /// LoadFromStream.
 /// </summary>
 public void p(System.IO.Stream stream, string password, bool clear) {
  if (clear)
   this.v.Clear();
  if (i == null)
   i= this.v;
  SBUsers.TElUniversalUsers users= new SBUsers.TElUniversalUsers(null);
  try {
   users.UniqueUsernames= this.v.oN();
   users.AuthRealm= S;
   users.LoadFromStream(stream,password);
   int last;
   int index;
   last= users.Count - 1;
   index= 0;
   if (index <= last) {
    last++;
    do {
     if (users[index] is SBUsers.TElUniversalUser) {
      Tvy account= new Tvy();
      account.Wx(users[index] as SBUsers.TElUniversalUser);
      this.v.n(account);
     }
     index++;
    } while (index != last);
   }
  } finally {
   { object disposed = users; Jx.xg(ref disposed); users = (SBUsers.TElUniversalUsers)disposed; }
  }
 }
 /// <summary>
 /// Writes the bytes into a memory stream and rewinds it before loading. The password goes through
 /// FilePassword, because this LoadFromStream call takes no password argument.
 /// </summary>
 public void h(byte[] data, string password, bool clear) {
  if (clear)
   this.v.Clear();
  if (i == null)
   i= this.v;
  System.IO.MemoryStream stream= new System.IO.MemoryStream();
  SBUsers.TElUniversalUsers users;
  try {
   stream.Write(data,0,data != null ? ((System.Array)data).Length : 0);
   stream.Position= 0;
   users= new SBUsers.TElUniversalUsers(null);
   try {
    users.UniqueUsernames= this.v.oN();
    users.FilePassword= password;
    users.AuthRealm= S;
    users.LoadFromStream(stream);
    int last;
    int index;
    last= users.Count - 1;
    index= 0;
    if (index <= last) {
     last++;
     do {
      if (users[index] is SBUsers.TElUniversalUser) {
       Tvy account= new Tvy();
       account.Wx(users[index] as SBUsers.TElUniversalUser);
       this.v.n(account);
      }
      index++;
     } while (index != last);
    }
   } finally {
    { object disposed = users; Jx.xg(ref disposed); users = (SBUsers.TElUniversalUsers)disposed; }
   }
  } finally {
   { object disposed = stream; Jx.xg(ref disposed); stream = (System.IO.MemoryStream)disposed; }
  }
 }
 /// <summary>
 /// Performs a linear search of v for the first account whose name matches (compared with Jx.P) and
 /// whose password Wm accepts. An empty list gives false.
 /// </summary>
 public bool d(string userName, string password) {
  bool found;
  int last;
  int index;
  found= false;
  last= this.v.get_Count() - 1;
  index= 0;
  if (index <= last) {
   last++;
   do {
    if ((Jx.P(this.v.w(index) .cS(),userName)) && this.v.w(index) .Wm(password)) {
     found= true;
     break;
    }
    index++;
   } while (index != last);
  }
  return found;
 }
 /// <summary>
 /// For each account with a matching name, the key is compared against its key secret, then its SSH
 /// key, then its certificate. Empty fields are skipped, and the search moves on to later accounts
 /// with the same name when none of them match.
 /// </summary>
 public bool C(string userName, byte[] key) {
  bool found;
  int last;
  int index;
  found= false;
  last= this.v.get_Count() - 1;
  index= 0;
  if (index <= last) {
   last++;
   do {
    if ((Jx.P(this.v.w(index) .cS(),userName))) {
     if ((this.v.w(index) .cw() != null ? ((System.Array)this.v.w(index) .cw()).Length : 0) > 0 && SBBufferUtils.__Global.CompareMem(this.v.w(index) .cw(),key)) {
      found= true;
      break;
     }
     if ((this.v.w(index) .ck() != null ? ((System.Array)this.v.w(index) .ck()).Length : 0) > 0 && SBBufferUtils.__Global.CompareMem(this.v.w(index) .ck(),key)) {
      found= true;
      break;
     }
     if ((this.v.w(index) .cM() != null ? ((System.Array)this.v.w(index) .cM()).Length : 0) > 0 && SBBufferUtils.__Global.CompareMem(this.v.w(index) .cM(),key)) {
      found= true;
      break;
     }
    }
    index++;
   } while (index != last);
  }
  return found;
 }
 public override JP.AX xh() => AI.u ;
 /// <summary>
 /// Factory and descriptor for Tvr: xz reports the type, and Q builds an instance from an owner and
 /// data.
 /// </summary>
 public class AI: iZ.Av {
  internal static readonly AI u;
  public AI() {
  }
  public override Type xz() => typeof(Tvr) ;
  static AI() {
   u= new AI();
  }
  public override object Q(object owner, object data) => new Tvr(owner,data) ;
  public override void Wv() {
   base.Wv();
  }
  public override void Wi() {
   base.Wi();
  }
 }
}
}
