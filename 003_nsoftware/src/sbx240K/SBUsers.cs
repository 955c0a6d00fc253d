/*
 * UserAccount keeps its own copy of a TElUniversalUser, plus a separate custom-data buffer, and
 * passes most getters and setters through to that user. Several setters also report the change to
 * the owning dHd through its B callback. UserManager holds a dHd of accounts in users and an
 * activeUsers reference that either points at users or is null. Accounts are added one at a time,
 * imported from exported strings, or merged from file, stream or byte storage through a temporary
 * TElUniversalUsers, and the same kind of list is used to save them. Logins are checked by a
 * linear scan over users, matching the name first and then a password or a stored key.
 */
using System;

namespace sbx240K {
using SBUsers;
using SBUtils;
using SBStrUtils;
using SBBufferUtils;
using System.IO;
using QH;

[ap("UserAccount",284,"")]
public class UserAccount
 : Qm
{
  /// <summary>
  /// When set, X() decides whether the username may change, and J() together with a non-null B
  /// decides whether setters send change notifications.
  /// </summary>
  protected internal dHd owner;
  protected internal SBUsers.TElUniversalUser user;
  /// <summary>
  /// Kept outside the wrapped user, so ExportUser, which serializes only User, never includes it,
  /// and accounts created by ImportUser or the Load methods start with none.
  /// </summary>
  protected internal byte[] customData;

  /// <summary>
  /// The type check comes before the casts. The user is copied through SetUser, custom data goes
  /// through CloneArray, and owner is shared by reference rather than copied.
  /// </summary>
  public override void YB(Qm source)
  {
    if (!(source is UserAccount))
      Qe.Q();
    this.SetUser(((UserAccount) source).User);
    this.SetCustomData(((UserAccount) source).GetCustomData());
    this.owner = ((UserAccount) source).owner;
  }

  public override Qm vS()
  {
    return new UserAccount();
  }

  [aL(false)]
  public SBUsers.TElUniversalUser User
  {
    get{ return user;}
  }

  /// <summary>
  /// The account never keeps the caller's instance: a new user is built from source.Name and filled
  /// by Assign. ImportUser relies on this, because it hands its temporary user to Qe.G right after
  /// this call. If source is null, the old user has already been replaced when source.Name throws.
  /// </summary>
  public void SetUser(SBUsers.TElUniversalUser source)
  {
    if (user != null)
    {
      object t;
      t = user;
      Qe.G(ref t);
      user = (SBUsers.TElUniversalUser) t;
    }
    user = new SBUsers.TElUniversalUser(source.Name);
    user.Assign(source);
  }

  public string GetUsername()
  {
    return this.GetUsernameValue();
  }

  public void SetUsername(string value)
  {
    this.SetUsernameValue(value);
  }

  public string GetUsernameValue()
  {
    return user.Name;
  }

  /// <summary>
  /// A username with no owner can always be set, so accounts built by AddUser and by the
  /// constructors are never refused. A refusal goes to Qe.y with 1048584.
  /// </summary>
  public void SetUsernameValue(string value)
  {
    bool allowed;
    allowed = true;
    if ((this.owner != null) && !this.owner.X())
      allowed = false;
    if (allowed)
      user.Name = value;
    else
      Qe.y(1048584, "Cannot change username");
  }

  public string GetPassword()
  {
    return this.GetPasswordValue();
  }

  /// <summary>
  /// With Salt "ab" and Password "xy" this returns "ab:xy". With an empty salt it returns just
  /// "xy".
  /// </summary>
  public string GetPasswordValue()
  {
    if (!SBStrUtils.__Global.StringIsEmpty(user.Salt))
      return user.Salt + ":" + user.Password;
    else
      return user.Password;
  }

  public void SetPassword(string value)
  {
    user.Password = value;
    // The same owner call, with -1, the user name and 3, follows SetEmail, SetBasePath, both speed
    // limits, SetKeySecret and SetSSHKey. SetComment, SetHashAlgorithm, the OTP setters,
    // SetPasswordLen and SetCert send no notification.
    if ((this.owner != null) && this.owner.J() && (this.owner.B != null))
      this.owner.B(this, - 1, user.Name, 3);
  }

  public string GetEmail()
  {
    return user.Email;
  }

  public void SetEmail(string value)
  {
    user.Email = value;
    if ((this.owner != null) && this.owner.J() && (this.owner.B != null))
      this.owner.B(this, - 1, user.Name, 3);
  }

  public string GetBasePath()
  {
    return user.BasePath;
  }

  public void SetBasePath(string value)
  {
    user.BasePath = value;
    if ((this.owner != null) && this.owner.J() && (this.owner.B != null))
      this.owner.B(this, - 1, user.Name, 3);
  }

  public int GetOutgoingSpeedLimit()
  {
    return user.OutgoingSpeedLimit;
  }

  public void SetOutgoingSpeedLimit(int value)
  {
    user.OutgoingSpeedLimit = value;
    if ((this.owner != null) && this.owner.J() && (this.owner.B != null))
      this.owner.B(this, - 1, user.Name, 3);
  }

  public int GetIncomingSpeedLimit()
  {
    return user.IncomingSpeedLimit;
  }

  public void SetIncomingSpeedLimit(int value)
  {
    user.IncomingSpeedLimit = value;
    if ((this.owner != null) && this.owner.J() && (this.owner.B != null))
      this.owner.B(this, - 1, user.Name, 3);
  }

  public byte[] GetKeySecret()
  {
    return this.GetKeySecretValue();
  }

  public byte[] GetSSHKey()
  {
    return this.GetSSHKeyValue();
  }

  public byte[] GetCert()
  {
    return this.GetCertValue();
  }

  public byte[] GetCustomData()
  {
    return this.GetCustomDataValue();
  }

  public byte[] GetCustomDataValue()
  {
    return customData;
  }

  /// <summary>
  /// The constructor and YB also store through CloneArray. GetCustomDataValue hands back the stored
  /// array itself.
  /// </summary>
  public void SetCustomData(byte[] value)
  {
    customData = SBBufferUtils.__Global.CloneArray(value);
  }

  public string GetComment()
  {
    return user.Comment;
  }

  public void SetComment(string value)
  {
    user.Comment = value;
  }

  public string GetHashAlgorithm()
  {
    // The user stores the algorithm in the form dda.LB produces, and it is converted back with
    // dda.Ly on read.
    return dda.Ly(user.HashAlgorithm);
  }

  public void SetHashAlgorithm(string value)
  {
    user.HashAlgorithm = dda.LB(value);
  }

  public int GetOTPValue()
  {
    return user.OTPValue;
  }

  public void SetOTPValue(int value)
  {
    user.OTPValue = value;
  }

  public int GetPasswordLen()
  {
    return user.PasswordLen;
  }

  public void SetPasswordLen(int value)
  {
    user.PasswordLen = value;
  }

  public byte[] GetCertValue()
  {
    return user.Cert;
  }

  /// <summary>
  /// Stored as given, with no CloneArray and no owner notification.
  /// </summary>
  public void SetCert(byte[] value)
  {
    user.Cert = value;
  }

  public byte[] GetKeySecretValue()
  {
    return user.KeySecret;
  }

  public void SetKeySecret(byte[] value)
  {
    user.KeySecret = value;
    if ((this.owner != null) && this.owner.J() && (this.owner.B != null))
      this.owner.B(this, - 1, user.Name, 3);
  }

  public byte[] GetSSHKeyValue()
  {
    return user.SSHKey;
  }

  public void SetSSHKey(byte[] value)
  {
    user.SSHKey = value;
    if ((this.owner != null) && this.owner.J() && (this.owner.B != null))
      this.owner.B(this, - 1, user.Name, 3);
  }

  public int GetOTPAlgorithm()
  {
    return this.GetOTPAlgorithmValue();
  }

  public int GetOTPAlgorithmValue()
  {
    return user.OTPAlgorithm;
  }

  public void SetOTPAlgorithm(int value)
  {
    user.OTPAlgorithm = value;
  }

  public bool IsValidPassword(string password)
  {
    return user.IsValidPassword(password);
  }

  /// <summary>
  /// The name "anonymous" is only a placeholder. AddUser renames the account, and SetUser replaces
  /// the user entirely.
  /// </summary>
  public UserAccount()
  {
    user = new SBUsers.TElUniversalUser("anonymous");
    this.owner = null;
  }

  /// <summary>
  /// Unlike AddUser, this constructor does not copy an AuthRealm into the user.
  /// </summary>
  [aJ("", true)]
  public UserAccount(string username, bool useSaltedPasswords, string password, int outgoingSpeedLimit, int incomingSpeedLimit, string basePath, byte[] data)
  {
    user = new SBUsers.TElUniversalUser(username);
    user.UseSaltedPasswords = useSaltedPasswords;
    user.Password = password;
    user.OutgoingSpeedLimit = outgoingSpeedLimit;
    user.IncomingSpeedLimit = incomingSpeedLimit;
    user.BasePath = basePath;
    customData = SBBufferUtils.__Global.CloneArray(data);
    this.owner = null;
  }

  /// <summary>
  /// The wrapped user goes to Qe.G before base.vo runs.
  /// </summary>
  public override void vo()
  {
    object t;
    t = user;
    Qe.G(ref t);
    user = (SBUsers.TElUniversalUser) t;
    base.vo();
  }
}


[an("UserManager",285,"")]
public class UserManager
 : zw
{
  /// <summary>
  /// Set only when the owner passed to the constructor is a dHH; otherwise it stays null.
  /// </summary>
  protected dHH parent;
  protected dHd users;
  /// <summary>
  /// Either the same object as users or null. Only SetUsers, given a value that fails zs.dB, sets
  /// it to null. While it is null, SaveToFile, SaveToStream, SaveToBytes and ExportUser stop at
  /// Qe.y with 1048578, and ClearUsers, AddUser, ImportUser and the Load methods point it back at
  /// users.
  /// </summary>
  protected dHd activeUsers;
  protected bool useSaltedPasswords;
  protected string authRealm;
  protected string tempPath;

  /// <summary>
  /// This needs users to exist, which is why the constructor creates the collection first.
  /// </summary>
  private void ResetDefaults()
  {
    users.Clear();
    useSaltedPasswords = true;
    tempPath = "";
    authRealm = "";
  }

  public dHd GetUsers()
  {
    return activeUsers;
  }

  /// <summary>
  /// Passing the current activeUsers does nothing. Otherwise the entries are copied into users with
  /// Ya and the caller's collection is not kept. A value failing zs.dB clears users and leaves
  /// activeUsers null.
  /// </summary>
  public void SetUsers(dHd value)
  {
    if (!ReferenceEquals(value, activeUsers))
    if (zs.dB(value))
    {
      users.Ya(value);
      activeUsers = users;
    }
    else
    {
      users.Clear();
      activeUsers = null;
    }
  }

  /// <summary>
  /// UniqueUsernames lives on the users collection through y and h, not in a field here. Names not
  /// listed fall back to the base class.
  /// </summary>
  protected override string Yi(string name)
  {
    if (SBStrUtils.__Global.StringEquals(name, "UniqueUsernames", true))
      return this.vl().vo(users.y());
    else if (SBStrUtils.__Global.StringEquals(name, "UseSaltedPasswords", true))
      return this.vl().vo(useSaltedPasswords);
    else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
      return this.vl().vo(tempPath);
    else if (SBStrUtils.__Global.StringEquals(name, "AuthRealm", true))
      return this.vl().vo(authRealm);
    else
      return base.Yi(name);
  }

  /// <summary>
  /// This mirrors Yi: booleans are parsed with V and strings with E, both through vl().
  /// </summary>
  protected override void q(string name, string value)
  {
    if (SBStrUtils.__Global.StringEquals(name, "UniqueUsernames", true))
      users.h(this.vl().V(value));
    else if (SBStrUtils.__Global.StringEquals(name, "UseSaltedPasswords", true))
      useSaltedPasswords = this.vl().V(value);
    else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
      tempPath = this.vl().E(value);
    else if (SBStrUtils.__Global.StringEquals(name, "AuthRealm", true))
      authRealm = this.vl().E(value);
    else
      base.q(name, value);
  }

  /// <summary>
  /// The base reset runs first and then the manager's own defaults, which also empties the user
  /// list.
  /// </summary>
  protected override void ve()
  {
    base.ve();
    this.ResetDefaults();
  }

  public UserManager(object owner, object context)
   : base(owner, context)
  {
    if (owner is dHH) parent = (dHH) owner;
    users = new dHd();
    activeUsers = users;
    this.ResetDefaults();
  }

  public override void vo()
  {
    object t;
    t = users;
    Qe.G(ref t);
    users = (dHd) t;
    base.vo();
  }

  /// <summary>
  /// Besides emptying the list, this makes activeUsers usable again after SetUsers set it to null.
  /// </summary>
  public void ClearUsers()
  {
    users.Clear();
    activeUsers = users;
  }

  /// <summary>
  /// The salted-password flag and the realm are copied when the account is created. Changing them
  /// later on the manager does not touch accounts already added.
  /// </summary>
  public int AddUser(string username)
  {
    int result;
    UserAccount account;
    if (activeUsers == null)
    {
      users.Clear();
      activeUsers = users;
    }
    account = new UserAccount();
    account.User.UseSaltedPasswords = useSaltedPasswords;
    account.User.AuthRealm = authRealm;
    account.SetUsername(username);
    result = users.df(account);
    return result;
  }

  /// <summary>
  /// size is passed by reference, and whatever the first GetData call leaves in it sizes the buffer
  /// for the second call. Only the first size bytes are turned into the returned string.
  /// </summary>
  public string ExportUser(int index)
  {
    byte[] data = null;
    string result;
    int size;
    if (activeUsers == null)
      Qe.y(1048578, "The user list is empty");
    // The bounds check uses activeUsers, which is the same collection as users whenever it is
    // non-null.
    if ((index < 0) || (index >= activeUsers.get_Count()))
      Qe.X(index, "User index is out of bounds");
    size = 0;
    SBUtils.__Global.SetLength(ref data, size);
    activeUsers.s(index).User.GetData(ref data, ref size);
    SBUtils.__Global.SetLength(ref data, size);
    activeUsers.s(index).User.GetData(ref data, ref size);
    result = SBBufferUtils.__Global.BinaryToString(data, 0, size);
    return result;
  }

  /// <summary>
  /// Unlike ExportUser, an empty (null) activeUsers is not an error here; it is pointed back at
  /// users. The temporary user goes to Qe.G in the finally block whether or not the import
  /// succeeds, and the account keeps its own copy made by SetUser.
  /// </summary>
  public int ImportUser(string userData)
  {
    int result;
    byte[] data;
    UserAccount account;
    SBUsers.TElUniversalUser user;
    if (activeUsers == null)
      activeUsers = users;
    data = Qe.WS(userData);
    user = new SBUsers.TElUniversalUser();
    try
    {
      user.AuthRealm = authRealm;
      try
      {
        // Any exception from SetData is replaced by a Qe.y report with 1048577. A null string from
        // WS is passed with length 0.
        user.SetData(data, data != null ? data.Length : 0);
      }
      catch (System.Exception)
      {
        Qe.y(1048577, "Invalid user data");
      }
      account = new UserAccount();
      account.SetUser(user);
      result = users.df(account);
      return result;
    }
    finally
    {
      object t;
      t = user;
      Qe.G(ref t);
      user = (SBUsers.TElUniversalUser) t;
    }
  }

  public void SaveToFile(string fileName, string password)
  {
    SBUsers.TElUniversalUsers list;
    if (activeUsers == null)
      Qe.y(1048578, "The user list is empty");
    list = new SBUsers.TElUniversalUsers(null);
    try
    {
      list.AuthRealm = authRealm;
      // This fills the temporary list from users. The same step is repeated in SaveToStream and
      // SaveToBytes.
      users.J(list, true);
      list.FileName = fileName;
      list.FilePassword = password;
      list.Save();
    }
    finally
    {
      object t;
      t = list;
      Qe.G(ref t);
      list = (SBUsers.TElUniversalUsers) t;
    }
  }

  public void SaveToStream(Stream stream, string password)
  {
    SBUsers.TElUniversalUsers list;
    if (activeUsers == null)
      Qe.y(1048578, "The user list is empty");
    list = new SBUsers.TElUniversalUsers(null);
    try
    {
      list.AuthRealm = authRealm;
      users.J(list, true);
      list.SaveToStream(stream, password);
    }
    finally
    {
      object t;
      t = list;
      Qe.G(ref t);
      list = (SBUsers.TElUniversalUsers) t;
    }
  }

  /// <summary>
  /// The password is set as FilePassword and is also passed to SaveToStream. The stream is rewound,
  /// and its whole length, cast to int, sizes the result.
  /// </summary>
  public byte[] SaveToBytes(string password)
  {
    byte[] result = null;
    MemoryStream stream;
    SBUsers.TElUniversalUsers list;
    if (activeUsers == null)
      Qe.y(1048578, "The user list is empty");
    list = new SBUsers.TElUniversalUsers(null);
    try
    {
      list.AuthRealm = authRealm;
      users.J(list, true);
      stream = new MemoryStream();
      try
      {
        list.FilePassword = password;
        list.SaveToStream(stream, password);
        stream.Position = 0L;
        SBUtils.__Global.SetLength(ref result, (int) stream.Length);
        // The whole buffer is filled with a single Read from the start of the in-memory stream.
        stream.Read(result, 0, result != null ? result.Length : 0);
      }
      finally
      {
        object t;
        t = stream;
        Qe.G(ref t);
        stream = (MemoryStream) t;
      }
    }
    finally
    {
      object t;
      t = list;
      Qe.G(ref t);
      list = (SBUsers.TElUniversalUsers) t;
    }
    return result;
  }

  public void LoadFromFile(string fileName, string password, bool clear)
  {
    SBUsers.TElUniversalUsers list;
    int count;
    int index;
    // Without clear, the loaded accounts are appended to the existing ones.
    if (clear)
      users.Clear();
    if (activeUsers == null)
      activeUsers = users;
    list = new SBUsers.TElUniversalUsers(null);
    try
    {
      // The uniqueness setting is copied to the temporary list before Load, so duplicate handling
      // during the load follows the manager's setting.
      list.UniqueUsernames = users.y();
      list.AuthRealm = authRealm;
      list.FileName = fileName;
      list.FilePassword = password;
      list.Load();
      // This is a counted loop: with Count 3, count goes 2 then 3 and the indexes visited are 0, 1
      // and 2. With Count 0, count is -1 and the body is skipped. Entries that are not
      // TElUniversalUser are passed over, and each one kept is copied through SetUser before the
      // list is released.
      count = list.Count - 1;
      index = 0;
      if (index <= count)
      {
        count++;
        do
        {
          if (list[index] is SBUsers.TElUniversalUser)
          {
            UserAccount account = new UserAccount();
            account.SetUser((SBUsers.TElUniversalUser) list[index]);
            users.df(account);
          }
          index++;
        } while (!(index == count));
      }
    }
    finally
    {
      object t;
      t = list;
      Qe.G(ref t);
      list = (SBUsers.TElUniversalUsers) t;
    }
  }

  /// <summary>
  /// This works like LoadFromFile, except the password goes straight to LoadFromStream and reading
  /// starts at the stream's current position.
  /// </summary>
  public void LoadFromStream(Stream stream, string password, bool clear)
  {
    SBUsers.TElUniversalUsers list;
    int count;
    int index;
    if (clear)
      users.Clear();
    if (activeUsers == null)
      activeUsers = users;
    list = new SBUsers.TElUniversalUsers(null);
    try
    {
      list.UniqueUsernames = users.y();
      list.AuthRealm = authRealm;
      list.LoadFromStream(stream, password);
      count = list.Count - 1;
      index = 0;
      if (index <= count)
      {
        count++;
        do
        {
          if (list[index] is SBUsers.TElUniversalUser)
          {
            UserAccount account = new UserAccount();
            account.SetUser((SBUsers.TElUniversalUser) list[index]);
            users.df(account);
          }
          index++;
        } while (!(index == count));
      }
    }
    finally
    {
      object t;
      t = list;
      Qe.G(ref t);
      list = (SBUsers.TElUniversalUsers) t;
    }
  }

  /// <summary>
  /// The bytes are copied into a MemoryStream and rewound to position 0. Here the password is given
  /// as FilePassword instead of as an argument to LoadFromStream.
  /// </summary>
  public void LoadFromBytes(byte[] data, string password, bool clear)
  {
    MemoryStream stream;
    SBUsers.TElUniversalUsers list;
    int count, index;
    UserAccount account;
    if (clear)
      users.Clear();
    if (activeUsers == null)
      activeUsers = users;
    stream = new MemoryStream();
    try
    {
      stream.Write(data, 0, data != null ? data.Length : 0);
      stream.Position = 0L;
      list = new SBUsers.TElUniversalUsers(null);
      try
      {
        list.UniqueUsernames = users.y();
        list.FilePassword = password;
        list.AuthRealm = authRealm;
        list.LoadFromStream(stream);
        count = list.Count - 1;
        index = 0;
        if (index <= count)
        {
          count++;
          do
          {
            if (list[index] is SBUsers.TElUniversalUser)
            {
              account = new UserAccount();
              account.SetUser((SBUsers.TElUniversalUser) list[index]);
              users.df(account);
            }
            index++;
          } while (!(index == count));
        }
      }
      finally
      {
        object t;
        t = list;
        Qe.G(ref t);
        list = (SBUsers.TElUniversalUsers) t;
      }
    }
    finally
    {
      object t;
      t = stream;
      Qe.G(ref t);
      stream = (MemoryStream) t;
    }
  }

  /// <summary>
  /// The scan covers users in order, and the first account whose name matches under Qe.d and whose
  /// password validates wins. With duplicate names, a failed password moves on to later entries. An
  /// empty list returns false.
  /// </summary>
  public bool AuthenticateUser(string username, string password)
  {
    bool result;
    int count, index;
    count = users.get_Count() - 1;
    index = 0;
    if (index <= count)
    {
      count++;
      do
      {
        if (Qe.d(users.c(index).GetUsername(), username) && users.c(index).IsValidPassword(password))
        {
          result = true;
          return result;
        }
        index++;
      } while (!(index == count));
    }
    result = false;
    return result;
  }

  /// <summary>
  /// For each account whose name matches, KeySecret, SSHKey and Cert are compared with key in that
  /// order. A stored value that is null or empty is skipped, so an empty key cannot match an empty
  /// field. The scan continues to later accounts with the same name.
  /// </summary>
  public bool AuthenticateUserKey(string username, byte[] key)
  {
    bool result;
    int count, index;
    count = users.get_Count() - 1;
    index = 0;
    if (index <= count)
    {
      count++;
      do
      {
        if (Qe.d(users.c(index).GetUsername(), username))
        {
        {
          byte[] t = users.c(index).GetKeySecret();
          if ((t != null ? t.Length : 0) > 0 && SBBufferUtils.__Global.CompareMem(users.c(index).GetKeySecret(), key))
          {
            result = true;
            return result;
          }
        }
        {
          byte[] u = users.c(index).GetSSHKey();
          if ((u != null ? u.Length : 0) > 0 && SBBufferUtils.__Global.CompareMem(users.c(index).GetSSHKey(), key))
          {
            result = true;
            return result;
          }
        }
        {
          byte[] v = users.c(index).GetCert();
          if ((v != null ? v.Length : 0) > 0 && SBBufferUtils.__Global.CompareMem(users.c(index).GetCert(), key))
          {
            result = true;
            return result;
          }
        }
        }
        index++;
      } while (!(index == count));
    }
    result = false;
    return result;
  }

  /// <summary>
  /// This single shared instance supplies the value conversions (vo, V, E) that Yi and q use.
  /// </summary>
  public override QH.Xe vl()
  {
    return UserManager.UserManagerClass.Instance;
  }

  /// <summary>
  /// Its w method builds a UserManager from an owner and a context, and vf reports
  /// typeof(UserManager).
  /// </summary>
  public class UserManagerClass
   : zw.Xd
  {
    internal static readonly UserManager.UserManagerClass Instance;

    public UserManagerClass()
    {
    }

    public override System.Type vf()
    {
      return typeof(UserManager);
    }

    /// <summary>
    /// This creates the one Instance that vl returns.
    /// </summary>
    static UserManagerClass()
    {
      Instance = new UserManager.UserManagerClass();
    }

    public override object w(object owner, object context)
    {
      return new UserManager(owner, context);
    }

    public override void vr()
    {
      base.vr();
    }

    public override void vq()
    {
      base.vq();
    }
  }
}


/// <summary>
/// This class carries only its attribute and an empty constructor, with no members.
/// </summary>
[aQ("WebDAVLockScope")]
public class WebDAVLockScope
{
  public WebDAVLockScope()
  {
  }
}


/// <summary>
/// Like WebDAVLockScope, this has only an attribute and an empty constructor.
/// </summary>
[aQ("WebDAVLockDepth")]
public class WebDAVLockDepth
{
  public WebDAVLockDepth()
  {
  }
}

}
