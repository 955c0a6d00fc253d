/*
 * Holds the property types that WebDAV listing and user management use. JdH is a flat record of
 * thirteen values, and JdV is the collection that creates and copies JdH items. Jdk is a user list
 * with an optional name-uniqueness rule and an optional change callback fct. Each JdP wraps one
 * SBUsers.TElUniversalUser and keeps a back-reference to its list, so that field changes can be
 * reported to it. Jdw owns one Jdk and moves its users in and out of TElUniversalUsers to save or
 * load them through a file, a stream or a byte array, and it checks passwords and keys against
 * them.
 */
using System;
using System.IO;

namespace velsaNo {
  [ai("WebDAVDepth")]
  public class Jds {
  }

  [aJ("WebDAVListEntry", 2050, "")]
  public class JdH : aw {
    /// <summary>
    /// Each value has one getter and one setter below. The strings start as "" in the parameterless
    /// constructor, while the flags and the long keep their default values.
    /// </summary>
    private string value1;
    private string value2;
    private string value3;
    private string value4;
    private string value5;
    private bool flag6;
    private string value7;
    private string value8;
    private string value9;
    private long number10;
    private bool flag11;
    private bool flag12;
    private string value13;

    public string R() => this.value1;
    
    public string Y() => this.value2;
    
    public string L() => this.value3;
    
    public string P() => this.value4;
    
    public string e() => this.value5;
    
    public bool f() => this.flag6;

    public string M() => this.value7;

    public string w() => this.value8;

    public string U() => this.value9;

    public long VS() => this.number10;

    public bool VV() => this.flag11;

    public bool Vx() => this.flag12;

    public string VR() => this.value13;

    public void M(string a) => this.value1 = a;

    public void o(string a) => this.value2 = a;

    public void b(string a) => this.value3 = a;

    public void P(string a) => this.value4 = a;

    public void n(string a) => this.value5 = a;

    public void X(bool a) => this.flag6 = a;

    public void R(string a) => this.value7 = a;

    public void Y(string a) => this.value8 = a;

    public void v(string a) => this.value9 = a;

    public void h(long a) => this.number10 = a;

    public void G(bool a) => this.flag11 = a;

    public void z(bool a) => this.flag12 = a;

    public void JC(string a) => this.value13 = a;

    /// <summary>
    /// Every string field is set to "", so a new entry returns no null strings. flag6, flag11,
    /// flag12 and number10 stay false or 0.
    /// </summary>
    public JdH() {
      this.value1 = "";
      this.value2 = "";
      this.value3 = "";
      this.value4 = "";
      this.value5 = "";
      this.value7 = "";
      this.value8 = "";
      this.value9 = "";
      this.value13 = "";
    }

    /// <summary>
    /// Each argument is stored as given, with no checks, so null strings are kept as null.
    /// </summary>
    public JdH(string text1, string text2, string text3, string text4, string text5, bool option6, string text7, string text8, string text9, long size10, bool option11, bool option12, string text13) {
      this.value1 = text1;
      this.value2 = text2;
      this.value3 = text3;
      this.value4 = text4;
      this.value5 = text5;
      this.flag6 = option6;
      this.value7 = text7;
      this.value8 = text8;
      this.value9 = text9;
      this.number10 = size10;
      this.flag11 = option11;
      this.flag12 = option12;
      this.value13 = text13;
    }

    public override void xC() => base.xC();
  }

  [ad("WebDAVListEntryList", "WebDAVListEntry")]
  public class JdV : ac, System.Collections.IList {
    public override ac xy() {
      return new JdV();
    }

    public override aw xg() {
      return new JdH();
    }
    
    public JdV() {
    }

    public override void xC() => base.xC();

    public override void Ep(ac source) {
      if (!(source is JdV)) aT.c();

      base.Ep(source);
    }
  }

  public class Jdi {
    /// <summary>
    /// Member maps to 0, Children to 1 and Infinity to 2. Any other value also gives 0, the same as
    /// Member.
    /// </summary>
    public static int L(SBWebDAVCommon.TSBWebDAVDepth a) {
      switch(a) {
        case SBWebDAVCommon.TSBWebDAVDepth.Member:
          return 0;
        case SBWebDAVCommon.TSBWebDAVDepth.Children:
          return 1;
        case SBWebDAVCommon.TSBWebDAVDepth.Infinity:
          return 2;
        default:
          return 0;
      }
    }
  }

  [ai("OTPAlgorithm")]
  public class Jdr {
  }

  [ad("UserList", "UserAccount")]
  public class Jdk : ac, System.Collections.IList {
    /// <summary>
    /// When true, list changes are reported through fct. It is off by default.
    /// </summary>
    protected internal bool U = false;

    /// <summary>
    /// When true, user names must be unique. The rule is checked when it is turned on in M and on
    /// each insert through xC and EN.
    /// </summary>
    protected internal bool J = false;

    /// <summary>
    /// JdP.Y reads this through I() and refuses a rename while it is false.
    /// </summary>
    protected internal bool f = true;

    /// <summary>
    /// Called as (sender, index, name, code). Code 0 (index -1, empty name) follows xV and kN. Code
    /// 1 carries the index from EC or ET. Code 2 carries the removed user's name. Code 3 comes from
    /// JdP setters, with the JdP itself as sender.
    /// </summary>
    protected internal JdM fct;

    /// <summary>
    /// Turning uniqueness on compares every pair i &lt; j, which costs about n²/2 comparisons. With
    /// names "ann" and "bob", for example, one pair is checked. The loop runs before J is assigned,
    /// and turning the rule off runs no check.
    /// </summary>
    protected internal void M(bool value) {
      if (J != value) {
        if (value) {
          for (int i = 0; i <= get_Count() - 2; i++)
            for (int j = i + 1; j <= get_Count() - 1; j++)
              if (SBStrUtils.__Global.StringEquals(o(i).ka(), o(j).ka(), true)) aT.Ed(1048580, "Collection already contains non-unique names");
        }
          
        J = value;
      }
    }

    /// <summary>
    /// Every item's fcu is pointed back at this list, so that JdP setters report code 3 here after
    /// a bulk change.
    /// </summary>
    protected internal override void xV(ac source) {
      for (int i = 0; i <= get_Count() - 1; i++)
        o(i).fcu = this;
      
      if (U && fct != null) fct(this, -1, "", 0);
    }

    protected internal override void kN() {
      if (U && fct != null) fct(this, -1, "", 0);
    }

    /// <summary>
    /// Checks the new item's name against every current item, and only while J is on.
    /// </summary>
    protected internal override void xC(object item) {
      if (J)
        for (int i = 0; i <= M() - 1; i++)
          if (SBStrUtils.__Global.StringEquals((item as JdP).ka(), o(i).ka(), true)) aT.Ed(1048580, "The user with this name already exists");
    }

    /// <summary>
    /// The inserted item is linked to this list before code 1 is reported.
    /// </summary>
    protected internal override void EC(int index, object item) {
      o(index).fcu = this;
      
      if (U && fct != null) fct(this, index, "", 1);
    }

    /// <summary>
    /// Runs the same name check as xC, comparing against every current item, including the one at
    /// index.
    /// </summary>
    protected internal override void EN(int index, object item) {
      if (J)
        for (int i = 0; i <= M() - 1; i++)
          if (SBStrUtils.__Global.StringEquals((item as JdP).ka(), o(i).ka(), true)) aT.Ed(1048580, "The user with this name already exists");
    }

    protected internal override void ET(int index, object item) {
      o(index).fcu = this;
      
      if (U && fct != null) fct(this, index, "", 1);
    }

    /// <summary>
    /// Items that are not a JdP report nothing. The name is read before the item leaves the list.
    /// </summary>
    protected internal override void xy(object item) {
      if (U && (item as JdP) != null) {
        string name = (item as JdP).ka();
        
        if (fct != null) fct(this, -1, name, 2);
      }
    }

    protected internal override void xg(int index) {
      if (U) {
        string name = o(index).ka();
        
        if (fct != null) fct(this, -1, name, 2);
      }
    }
    
    public override ac xy() {
      return new Jdk();
    }
    
    public override aw xg() {
      return new JdP();
    }
    
    public JdP o(int index) {
      return (JdP) c(index);
    }
    
    /// <summary>
    /// Scans from the front and returns the first matching index, or -1 when nothing matches or the
    /// list is empty.
    /// </summary>
    public int b(string name) {
      int result = -1;
      for (int i = 0; i <= get_Count() - 1; i++) 
        if (SBStrUtils.__Global.StringEquals(o(i).ka(), name, true)) {
          result = i;
          break;
        }
      
      return result;
    }
    
    /// <summary>
    /// Adds a Clone() of each wrapped user, so the target holds its own user objects. With clear
    /// false, the users are appended after any already in the target.
    /// </summary>
    public void e(SBUsers.TElUniversalUsers users, bool clear) {
      users.UniqueUsernames = J;
      if (clear) users.Clear();
      for (int i = 0; i <= get_Count() - 1; i++)
        users.AddUser(o(i).J.Clone());
    }
    
    public Jdk() {
    }

    public override void xC() => base.xC();

    public override void Ep(ac source) {
      if (!(source is Jdk)) aT.c();

      base.Ep(source);
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public JdP P(int index) => this.o(index);

    [System.Runtime.CompilerServices.SpecialName]
    public bool e() => this.U;
    
    [System.Runtime.CompilerServices.SpecialName]
    public void n(bool v) => this.U = v;

    [System.Runtime.CompilerServices.SpecialName]
    public bool o() => this.J;
    
    /// <summary>
    /// Goes through M rather than assigning J directly, so turning uniqueness on still runs the
    /// duplicate scan.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public void X(bool v) => this.M(v);
                                                                
    [System.Runtime.CompilerServices.SpecialName]
    public bool I() => this.f;

    /// <summary>
    /// Uses +=, so each call adds another handler and all of them are called. Nothing here removes
    /// a handler.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public void R(JdM v) => fct += v;
  }

  [aJ("UserAccount", 284, "")]
  public class JdP : aw {
    /// <summary>
    /// Back-reference to the owning list. It is null until EC, ET or xV sets it, and while null,
    /// renames are allowed and no code 3 is sent.
    /// </summary>
    protected internal Jdk fcu;

    protected internal SBUsers.TElUniversalUser S;

    /// <summary>
    /// Copied with CloneArray when set through w or the constructor, but P returns the stored array
    /// itself.
    /// </summary>
    protected internal byte[] y;

    /// <summary>
    /// Copies the user through R, which builds a new object, and the bytes through w, which clones
    /// them. The owner fcu is shared rather than copied.
    /// </summary>
    public override void ES(aw a) {
      if (!(a is JdP)) aT.c();

      R((a as JdP).J);
      
      w((a as JdP).kP());

      fcu = (a as JdP).fcu;
    }

    public override aw xV() {
      return new JdP();
    }

    /// <summary>
    /// The previous S goes through aT.j before it is replaced. The new S is a separate object,
    /// named a.Name and filled by Assign, so it is never the same instance as a.
    /// </summary>
    public void R(SBUsers.TElUniversalUser a) {
      if (S != null) {
        object obj = S;
        aT.j(ref obj);
        
        S = (SBUsers.TElUniversalUser) obj;
      }
      S = new SBUsers.TElUniversalUser(a.Name);
      S.Assign(a);
    }

    public string I() => S.Name;

    /// <summary>
    /// A rename is refused only when the account is in a list whose I() is false. There is no
    /// uniqueness check and no notification here.
    /// </summary>
    public void Y(string a) {
      bool canChange = true;
      if (fcu != null && !fcu.I()) canChange = false;

      if (canChange) S.Name = a; else aT.Ed(1048584, "Cannot change username");
    }

    /// <summary>
    /// When Salt is set, the salt and password are joined with a colon: salt "s1" and password "p"
    /// give "s1:p". Otherwise only Password is returned.
    /// </summary>
    public string a() {
      if (!SBStrUtils.__Global.StringIsEmpty(S.Salt)) return S.Salt + ":" + S.Password;
      else return S.Password;
    }
    
    /// <summary>
    /// As in the other notifying setters, code 3 with the user name is sent only when the account
    /// is in a list and that list has U on.
    /// </summary>
    public void L(string a) {
      S.Password = a;
      
      if (fcu != null && fcu.e() && fcu.fct != null) fcu.fct(this, -1, S.Name, 3);
    }
    
    public string X() => S.Email;
    
    public void P(string a) {
      S.Email = a;
      
      if (fcu != null && fcu.e() && fcu.fct != null) fcu.fct(this, -1, S.Name, 3);
    }
    
    public string w() => S.BasePath;
    
    public void e(string a) {
      S.BasePath = a;
      
      if (fcu != null && fcu.e() && fcu.fct != null) fcu.fct(this, -1, S.Name, 3);
    }
    
    public int M() => S.OutgoingSpeedLimit;
    
    public void f(int a) {
      S.OutgoingSpeedLimit = a;
      
      if (fcu != null && fcu.e() && fcu.fct != null) fcu.fct(this, -1, S.Name, 3);
    }

    public int c() => S.IncomingSpeedLimit;
    
    public void M(int a) {
      S.IncomingSpeedLimit = a;
      
      if (fcu != null && fcu.e() && fcu.fct != null) fcu.fct(this, -1, S.Name, 3);
    }
    
    public byte[] P() => y;
    
    public void w(byte[] a) => y = SBBufferUtils.__Global.CloneArray(a);

    public string j() => S.Comment;

    /// <summary>
    /// Comment, HashAlgorithm, the OTP values, PasswordLen and Cert are set without any
    /// notification.
    /// </summary>
    public void U(string a) => S.Comment = a;

    public string U() => JfV.kU(S.HashAlgorithm);

    public void VS(string a) => S.HashAlgorithm = JfV.kj(a);

    public int v() => S.OTPValue;

    public void VV(int a) => S.OTPValue = a;

    public int Y() => S.PasswordLen;

    public void Vx(int a) => S.PasswordLen = a;

    /// <summary>
    /// Cert, KeySecret and SSHKey are stored and returned as given, not cloned the way y is.
    /// </summary>
    public byte[] D() => S.Cert;

    public void VR(byte[] a) => S.Cert = a;

    public byte[] L() => S.KeySecret;

    public void VJ(byte[] a) {
      S.KeySecret = a;
      
      if (fcu != null && fcu.e() && fcu.fct != null) fcu.fct(this, -1, S.Name, 3);
    }

    public byte[] z() => S.SSHKey;

    public void VT(byte[] a) {
      S.SSHKey = a;
      
      if (fcu != null && fcu.e() && fcu.fct != null) fcu.fct(this, -1, S.Name, 3);
    }

    public int kI() => S.OTPAlgorithm;

    public void VY(int a) => S.OTPAlgorithm = a;

    public bool VL(string a) => S.IsValidPassword(a);

    /// <summary>
    /// A new account is named "anonymous" and belongs to no list.
    /// </summary>
    public JdP() {
      S = new SBUsers.TElUniversalUser("anonymous");
      fcu = null;
    }

    [ae("", true)]
    public JdP(string name, bool useSaltedPasswords, string password, int outgoingSpeedLimit, int incomingSpeedLimit, string basePath, byte[] data) {
      S = new SBUsers.TElUniversalUser(name);
      S.UseSaltedPasswords = useSaltedPasswords;
      S.Password = password;
      S.OutgoingSpeedLimit = outgoingSpeedLimit;
      S.IncomingSpeedLimit = incomingSpeedLimit;
      S.BasePath = basePath;
      y = SBBufferUtils.__Global.CloneArray(data);
      fcu = null;
    }

    /// <summary>
    /// S goes through aT.j before the base cleanup runs.
    /// </summary>
    public override void xC() {
      object obj = S;
      aT.j(ref obj);
      
      S = (SBUsers.TElUniversalUser) obj;
      
      base.xC();
    }
    
    [System.Runtime.CompilerServices.SpecialName]
    public string ka() => this.I();
    
    [System.Runtime.CompilerServices.SpecialName]
    public void VB(string v) => this.Y(v);

    [System.Runtime.CompilerServices.SpecialName]
    public string kX() => this.a();

    [System.Runtime.CompilerServices.SpecialName]
    public byte[] kw() => this.L();
    
    [System.Runtime.CompilerServices.SpecialName]
    public byte[] kM() => this.z();
    
    [System.Runtime.CompilerServices.SpecialName]
    public byte[] kc() => this.D();
    
    [System.Runtime.CompilerServices.SpecialName]
    public byte[] kP() => this.P();

    [System.Runtime.CompilerServices.SpecialName]
    public int kj() => this.kI();

    /// <summary>
    /// Gives direct access to the wrapped user. Changes made through it skip the code-3
    /// notifications that the JdP setters send.
    /// </summary>
    [af(false)]
    public SBUsers.TElUniversalUser J {
      get { return this.S; }
    }
  }

  [aU("UserManager", 285, "")]
  public class Jdw : za {
    /// <summary>
    /// Set only when the owner is a JdN.
    /// </summary>
    protected JdN fcv;

    protected Jdk C;

    protected Jdk J;

    protected bool fcw = true;

    protected string fcx = "";

    protected string O = "";

    /// <summary>
    /// Must run after C exists, because it calls C.Clear().
    /// </summary>
    private void ResetProperties() {
      C.Clear();
      fcw = true;
      O = "";
      fcx = "";
    }

    public Jdk f() => J;

    /// <summary>
    /// Passing the current list does nothing. Otherwise, when zq.ka accepts users, their contents
    /// are copied into C and J points back to C. If zq.ka rejects them, C is cleared and J becomes
    /// null.
    /// </summary>
    public void e(Jdk users) {
      if (users != J) if (zq.ka(users)) {
        C.Ep(users);
        J = C;
      } else {
        C.Clear();
        J = null;
      }
    }
    
    /// <summary>
    /// UniqueUsernames is read from the list C, while the other three settings are fields here. Any
    /// other name is passed to the base.
    /// </summary>
    protected override string EQ(string name) {
      if (SBStrUtils.__Global.StringEquals(name, "UniqueUsernames", true)) return this.xT().xA(C.o()); else
      if (SBStrUtils.__Global.StringEquals(name, "UseSaltedPasswords", true)) return this.xT().xA(fcw); else
      if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) return this.xT().xA(O); else
      if (SBStrUtils.__Global.StringEquals(name, "AuthRealm", true)) return this.xT().xA(fcx);
      else return base.EQ(name);
    }

    /// <summary>
    /// UniqueUsernames goes through C.X, so turning it on scans the existing users for duplicates.
    /// </summary>
    protected override void S(string name, string value) {
      if (SBStrUtils.__Global.StringEquals(name, "UniqueUsernames", true)) C.X(this.xT().q(value)); else
      if (SBStrUtils.__Global.StringEquals(name, "UseSaltedPasswords", true)) fcw = this.xT().q(value); else 
      if (SBStrUtils.__Global.StringEquals(name, "TempPath", true)) O = this.xT().L(value); else
      if (SBStrUtils.__Global.StringEquals(name, "AuthRealm", true)) fcx = this.xT().L(value);
      else base.S(name, value);
    }

    protected override void xN() {
      base.xN();
      ResetProperties();
    }
    
    /// <summary>
    /// C is created before ResetProperties, which calls C.Clear() and would hit a null list if the
    /// order were reversed.
    /// </summary>
    public Jdw(object owner, object context) : base(owner, context) {
      if (owner is JdN) fcv = (JdN) owner;
      C = new Jdk();
      J = C;

      this.ResetProperties();
    }

    public override void xC() {
      object obj = C;
      aT.j(ref obj);

      C = (Jdk) obj;
      
      base.xC();
    }

    public void e() {
      C.Clear();
      J = C;
    }

    /// <summary>
    /// A null J is reset to an empty C first. The new account takes the current salted-password
    /// setting and realm. Its name is set while fcu is null, so the rename check cannot refuse it.
    /// The value returned is whatever C.h returns.
    /// </summary>
    public int o(string userName) {
      if (J == null) {
        C.Clear();
        
        J = C;
      }
      
      JdP user = new JdP();
      user.J.UseSaltedPasswords = fcw;
      user.J.AuthRealm = fcx;
      user.VB(userName);
      return C.h(user);
    }

    /// <summary>
    /// The index must be in [0, Count). GetData is called twice: first with a zero-length buffer
    /// and size 0, then again after data is resized to the size that the first call left.
    /// </summary>
    public string I(int index) {
      byte[] data = null;
      if (J == null) aT.Ed(1048578, "The user list is empty");
      if (index < 0 || index >= J.get_Count()) aT.ES(index, "User index is out of bounds");

      int size = 0;
      SBUtils.__Global.SetLength(ref data, size);
      J.P(index).J.GetData(ref data, ref size);
      SBUtils.__Global.SetLength(ref data, size);
      J.P(index).J.GetData(ref data, ref size);
      return SBBufferUtils.__Global.BinaryToString(data, 0, size);
    }

    /// <summary>
    /// userData is turned into bytes by aT.qs, and a SetData failure is reported as "Invalid user
    /// data". R copies the user into the account, so the temporary user can go through aT.j in the
    /// finally block.
    /// </summary>
    public int j(string userData) {
      if (J == null) J = C;
      
      byte[] data = aT.qs(userData);
      SBUsers.TElUniversalUser user = new SBUsers.TElUniversalUser();
      try {
        user.AuthRealm = fcx;
        
        try {
          user.SetData(data, (int)((data == null) ? 0 : data.Length));
        } catch (Exception) {
          aT.Ed(1048577, "Invalid user data");
        }
        
        JdP account = new JdP();
        
        account.R(user);
        
        return C.h(account);
      } finally {
        object obj = user;
        
        aT.j(ref obj);
        
        user = (SBUsers.TElUniversalUser) obj;
      }
    }

    /// <summary>
    /// The check is made on J, but the users written out come from C, and the target set is cleared
    /// before they are copied in.
    /// </summary>
    public void a(string fileName, string password) {
      if (J == null) aT.Ed(1048578, "The user list is empty");
      
      SBUsers.TElUniversalUsers users = new SBUsers.TElUniversalUsers(null);
      try {
        users.AuthRealm = fcx;
        C.e(users, true);
        users.FileName = fileName;
        users.FilePassword = password;
        
        users.Save();
      } finally {
        object obj = users;
        
        aT.j(ref obj);
        
        users = (SBUsers.TElUniversalUsers) obj;
      }
    }

    public void q(Stream stream, string password) {
      if (J == null) aT.Ed(1048578, "The user list is empty");
      SBUsers.TElUniversalUsers users = new SBUsers.TElUniversalUsers(null);
      try {
        users.AuthRealm = fcx;
        
        C.e(users, true);
        
        users.SaveToStream(stream, password);
      } finally {
        object obj = users;
        
        aT.j(ref obj);
        
        users = (SBUsers.TElUniversalUsers) obj;
      }
    }

    /// <summary>
    /// The users are saved into a MemoryStream, which is rewound and read whole into result. Its
    /// length is cast to int.
    /// </summary>
    public byte[] q(string password) {
      if (J == null) aT.Ed(1048578, "The user list is empty");
      SBUsers.TElUniversalUsers users = new SBUsers.TElUniversalUsers(null);
      byte[] result = null;
      try {
        users.AuthRealm = fcx;
        C.e(users, true);
        
        MemoryStream stream = new MemoryStream();
        try {
          users.FilePassword = password;
          
          users.SaveToStream(stream, password);
          
          stream.Position = 0L;
          SBUtils.__Global.SetLength(ref result, (int) stream.Length);
          stream.Read(result, 0, result == null ? 0 : result.Length);
        } finally {
          object obj = stream;
          aT.j(ref obj);
          stream = (MemoryStream) obj;
        }
      } finally {
        object obj = users;
        aT.j(ref obj);
        users = (SBUsers.TElUniversalUsers) obj;
      }
      
      return result;
    }

    /// <summary>
    /// With clear false, the loaded users are appended to the current ones. UniqueUsernames is
    /// copied into the loader, and each TElUniversalUser it holds is copied into a new JdP. Entries
    /// of any other type are skipped.
    /// </summary>
    public void L(string fileName, string password, bool clear) {
      if (clear) C.Clear();
      
      if (J == null) J = C;
      
      SBUsers.TElUniversalUsers users = new SBUsers.TElUniversalUsers(null);
      try {
        users.UniqueUsernames = C.o();
        users.AuthRealm = fcx;
        users.FileName = fileName;
        users.FilePassword = password;
        users.Load();
        
        for (int i = 0; i <= users.Count - 1; i++) 
          if (users[i] is SBUsers.TElUniversalUser) {
            JdP account = new JdP();
            account.R(users[i] as SBUsers.TElUniversalUser);
            C.h(account);
          }
      } finally {
        object obj = users;
        aT.j(ref obj);
        users = (SBUsers.TElUniversalUsers) obj;
      }
    }

    public void P(Stream stream, string password, bool clear) {
      if (clear) C.Clear();
      
      if (J == null) J = C;
      
      SBUsers.TElUniversalUsers users = new SBUsers.TElUniversalUsers(null);
      try {
        users.UniqueUsernames = C.o();
        users.AuthRealm = fcx;
        
        users.LoadFromStream(stream, password);
        
        for (int i = 0; i <= users.Count - 1; i++) 
          if (users[i] is SBUsers.TElUniversalUser) {
            JdP account = new JdP();
            account.R(users[i] as SBUsers.TElUniversalUser);
            C.h(account);
          }
      } finally {
        object obj = users;
        aT.j(ref obj);
        users = (SBUsers.TElUniversalUsers) obj;
      }
    }

    /// <summary>
    /// A null data array writes nothing, so the load starts from an empty stream. The password goes
    /// through FilePassword, not as an argument to LoadFromStream.
    /// </summary>
    public void f(byte[] data, string password, bool clear) {
      if (clear) C.Clear();
      
      if (J == null) J = C;
      
      MemoryStream stream = new MemoryStream();
      try {
        stream.Write(data, 0, (int) ((data == null) ? 0 : data.Length));
        stream.Position = 0L;
        
        SBUsers.TElUniversalUsers users = new SBUsers.TElUniversalUsers(null);
        
        try {
          users.UniqueUsernames = C.o();
          users.FilePassword = password;
          users.AuthRealm = fcx;
          
          users.LoadFromStream(stream);
          
          for (int i = 0; i <= users.Count - 1; i++) 
            if (users[i] is SBUsers.TElUniversalUser) {
              JdP account = new JdP();
              account.R(users[i] as SBUsers.TElUniversalUser);
              C.h(account);
            }
        } finally {
          object obj = users;
          aT.j(ref obj);
          users = (SBUsers.TElUniversalUsers) obj;
        }
      } finally {
        object obj = stream;
        aT.j(ref obj);
        stream = (MemoryStream) obj;
      }
    }

    /// <summary>
    /// A user with a matching name but the wrong password does not stop the scan, so a later entry
    /// with the same name can still match.
    /// </summary>
    public bool R(string userName, string password) {
      bool result = false;
      
      for (int i = 0; i <= C.get_Count() - 1; i++)
        if (aT.EW(C.o(i).ka(), userName) && C.o(i).VL(password)) {
          result = true;
          break;
        }
      
      return result;
    }

    /// <summary>
    /// For each user whose name matches, key is compared in order with KeySecret, SSHKey and Cert,
    /// and null or empty fields are skipped. The first exact byte match returns true.
    /// </summary>
    public bool U(string userName, byte[] key) {
      bool result = false;
      
      for (int i = 0; i <= C.get_Count() - 1; i++)
        if (aT.EW(C.o(i).ka(), userName)) {
          byte[] keySecret = C.o(i).kw();
          if (keySecret != null && keySecret.Length > 0 && SBBufferUtils.__Global.CompareMem(C.o(i).kw(), key)) {
            result = true;
            break;
          }
          
          byte[] sshKey = C.o(i).kM();
          if (sshKey != null && sshKey.Length > 0 && SBBufferUtils.__Global.CompareMem(C.o(i).kM(), key)) {
            result = true;
            break;
          }
          
          byte[] cert = C.o(i).kc();
          if (cert != null && cert.Length > 0 && SBBufferUtils.__Global.CompareMem(C.o(i).kc(), key)) {
            result = true;
            break;
          }
        }
      
      return result;
    }

    public override aN.sd xT() {
      return sc.I;
    }

    public new class sc : za.se {
      internal static readonly sc I  = new sc();
      public sc() {
      }

      public override Type xH() => typeof (Jdw);

      public override object p(object owner, object context) => new Jdw(owner, context);

      public override void xd() => base.xd();

      public override void xS() => base.xS();
    }
  }

  [ai("WebDAVLockScope")]
  public class Jdc {
  }

  [ai("WebDAVLockDepth")]
  public class JdT {
  }
}
