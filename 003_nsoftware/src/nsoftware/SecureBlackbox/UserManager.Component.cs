/*
 * UserManager is a public component over a UserManagerCore that holds a collection of user
 * accounts. Accounts can be added, checked by password or key, and exported or imported as single
 * records, files, streams or byte arrays under a password. Each operation method runs a pending
 * runtime-key check through RuntimeKeyStore once, unless the constructor already passed it. It
 * then forwards to the core and rethrows SecureBlackboxErrorBase as a public exception type. The
 * core reports back by calling the Fire methods on this object, which raise the public events and
 * record handler failures on the core. The core keeps ownedUserList as the collection every change
 * goes through, and userList as either that same object or null, meaning no list is attached.
 */
namespace nsoftware.SecureBlackbox {
  using System;
  using System.ComponentModel;
  using System.IO;
  using Core;
  using IStatusEvents2 = App.Events.IStatusEvents2;

  /// <summary>
  /// Passed as the owner of its core, which keeps it as an IStatusEvents2, so the core's callbacks
  /// arrive on the Fire methods below. The instance owns the core and the license object and
  /// releases both in Dispose.
  /// </summary>
  public class UserManager: System.IDisposable, IStatusEvents2, ISupercoreEvents {
    private static readonly object licenseManagerLock = new object();
    /// <summary>
    /// License object that MyDispose disposes and clears.
    /// </summary>
    private System.ComponentModel.License lob;
    private static object httpCtx = null;

    private static object GetHttpContextBase()
    {
      return null;
    }

    /// <summary>
    /// Returns httpCtx when it is set, otherwise the result of GetHttpContextBase, which is null
    /// here; any exception also yields null.
    /// </summary>
    private static object GetHttpContext()
    {
      try
      {
        return httpCtx ?? GetHttpContextBase();
      }
      catch
      {
        return null;
      }
    }

    public delegate void OnSupercoreInterceptHandler(object sender, UserManagerSupercoreInterceptEventArgs e);
    public delegate void OnErrorHandler(object sender, UserManagerErrorEventArgs e);
    public delegate void OnNotificationHandler(object sender, UserManagerNotificationEventArgs e);

    #region Class UserManagerCore Declaration

    /// <summary>
    /// Created in the constructor with this instance as owner and syncObj as its sync root; every
    /// property, Fire method and operation reads it.
    /// </summary>
    private UserManagerCore obj;
    /// <summary>
    /// Sync object handed to the core at construction; SyncRoot reads and replaces the core's
    /// context, not this field.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// True once the runtime-key check has run or been waived, so later operation calls skip it; if
    /// _I4A throws, the flag stays false and the next call repeats the check.
    /// </summary>
    private bool rtk_pass;

    /// <summary>
    /// Disposes and clears the license object first, then disposes the core.
    /// </summary>
    private void MyDispose() {
          if(lob != null) {
            lob.Dispose();
            lob = null;
          }
      if (obj != null) obj.Dispose();
    }

    #endregion

    #region Type UserManagerCore Descriptor

    // This is the default Constructor.
    public UserManager ()
      : this(null, null)
    {
    }

    /// If you want to do runtime license validation, you need to pass your
    /// installation and project-specific unlock key to the constructor of the
    /// control class.
    public UserManager (string rtk)
      : this(null, rtk)
    {
    }

    public UserManager(System.ComponentModel.IContainer container) : this (container, null) {
    }

    /// <summary>
    /// The container handle is added and NeoOuterLayerEndpoint.ConnectToSupercore runs before the
    /// core is built, and key handling comes last. When FeatureFlags.IsSupported() is true the
    /// check is waived. When a key is passed it is cached, checked with _I4A and sent to SetRtk.
    /// With neither, rtk_pass stays false and the first operation call checks whatever rtk holds by
    /// then.
    /// </summary>
    public UserManager(System.ComponentModel.IContainer container, string rtk) {
      if (container != null) container.Add(new ContainerHandle(this));

      Neo.NeoOuterLayerEndpoint.ConnectToSupercore();

      // A SecureBlackboxErrorBase thrown while building the core is caught, and construction
      // continues with the key handling.
      try {
        syncObj = new object();

        obj = new UserManagerCore(this, syncObj);

        // Clears the core's dirty flag, which FIPSMode reads and writes, so a new instance reports
        // FIPSMode as false, matching its DefaultValue.
        obj.SetDirty(false);

      } catch (SecureBlackboxErrorBase) {
      }

      if (FeatureFlags.IsSupported()) {
        rtk_pass = true;
      } else if (rtk != null) {
        this.rtk = rtk;
        RuntimeKeyStore._I4A(606, typeof(UserManager), rtk);
        rtk_pass = true;
        Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
      }
    }

    /// <summary>
    /// Only the disposing path releases anything; with disposing false this does nothing.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (disposing) {
        MyDispose();
      }
    }

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion

    #region License Key Property


    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(false)]
    [Category("UserManager")]
    [DefaultValue("")]
    public string RuntimeLicense{
      // A cached non-empty key is returned directly. Otherwise the key is fetched from
      // RuntimeKeyStore._ysA, with any exception ignored. A non-empty result is forwarded to
      // SetRtk and left cached in rtk. A null result gives the empty string, so this getter never
      // returns null.
      get {
        if (rtk != null && rtk.Length > 0) {
          return rtk;
        }
        try {
          // Passed by ref; its value after the call is not read.
          int _zero = 0;
          rtk = RuntimeKeyStore._ysA(606, typeof(UserManager), ref _zero);
        } catch (System.Exception e) {
        }
        if (!String.IsNullOrEmpty(rtk)) {
          Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        }
        if (rtk != null) {
          return rtk;
        }
        return "";
      }
      // The literal "-" drops the cached key and sends an empty key to SetRtk. Null or empty input
      // is ignored and keeps the current key, and any other value is cached and forwarded.
      // rtk_pass is not reset here, so a new key only reaches _I4A if the check has not yet run.
      set {
        if (value == "-") {
          rtk = null;
          Neo.NeoOuterLayerEndpoint.SetRtk("");
        } else
        if (value != null && value.Length > 0) {
          rtk = value;
          Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
        }
      }
    }

    #endregion



    #region License Key private variable
    /// <summary>
    /// Cached runtime key: null until given to the constructor, set through RuntimeLicense, or
    /// fetched by its getter.
    /// </summary>
    private string rtk;
    #endregion

    #region Event handler
    [Description("This event notifies the application about an underlying control flow event.")]
    public event OnNotificationHandler OnNotification = null;

    [Description("Reports error information during its work.")]
    public event OnErrorHandler OnError = null;

    /// <summary>
    /// Raised by FireSupercoreIntercept with the operation id, identifier and object the core
    /// supplies.
    /// </summary>
    [Description("Allows to work with underlying SBB component.")]
    public event OnSupercoreInterceptHandler OnSupercoreIntercept = null;
    #endregion


    #region

    /// <summary>
    /// Forwards to the core's GetContext and SetContext.
    /// </summary>
    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot {
      get {
        return obj.GetContext();
      }
      set {
        obj.SetContext(value);
      }
    }

    #endregion

    #region Other public API members
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSupercoreIntercept(int opId, string id, object sbbObj) {
      if (OnSupercoreIntercept != null) {
        UserManagerSupercoreInterceptEventArgs _e = new UserManagerSupercoreInterceptEventArgs();
        // Charset on each event argument object comes from the core's GetName().
        _e.Charset = obj.GetName();
        _e._opId = opId;
        _e._id = id;
        _e._obj = sbbObj;
        try {
          OnSupercoreIntercept(this, _e);
        } catch(Exception ex) {
          SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the SupercoreIntercept event handler: " + ex.Message);
          if (OnError != null) {
            UserManagerErrorEventArgs _er = new UserManagerErrorEventArgs();
            _er._ErrorCode = _ex.GetErrorCode();
            _er._Description = _ex.GetDescription();
            OnError(this, _er);
          }
          obj.SetError(_ex);
        }

      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      // A failing Error handler is not reported back through OnError, which would call the handler
      // that just threw. The wrapped error is only recorded on the core with SetError.
      if (OnError != null) {
        UserManagerErrorEventArgs _e = new UserManagerErrorEventArgs();
        _e.Charset = obj.GetName();
        _e._ErrorCode = errorCode;
        _e._Description = description;
        try {
          OnError(this, _e);
        } catch(Exception ex) {
          SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.SetError(_ex);
        }

      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireNotification(string eventID, string eventParam) {
      // Follows the FireSupercoreIntercept pattern: a failing Notification handler is wrapped with
      // code -1, reported through OnError if attached, and recorded on the core.
      if (OnNotification != null) {
        UserManagerNotificationEventArgs _e = new UserManagerNotificationEventArgs();
        _e.Charset = obj.GetName();
        _e._EventID = eventID;
        _e._EventParam = eventParam;
        try {
          OnNotification(this, _e);
        } catch(Exception ex) {
          SecureBlackboxErrorBase _ex = new SecureBlackboxErrorBase(ex, -1, "An unhandled error occurred in the Notification event handler: " + ex.Message);
          if (OnError != null) {
            UserManagerErrorEventArgs _er = new UserManagerErrorEventArgs();
            _er._ErrorCode = _ex.GetErrorCode();
            _er._Description = _ex.GetDescription();
            OnError(this, _er);
          }
          obj.SetError(_ex);
        }

      }
    }

    #endregion

    #region Properties
    /// <summary>
    /// The getter wraps the core's collection in a new UserAccountList on every read, or returns
    /// null when no list is attached. The setter passes the wrapper's underlying collection to
    /// SetUserList, and null detaches the list and clears the users. Core errors surface here as
    /// SecureBlackboxException rather than SecureBlackboxUserManagerException.
    /// </summary>
    [Category("UserManager")]
    [Description("A collection of known users along with their connection settings.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public UserAccountList Users{
      get {
        try {
          UserCollection _val = obj.GetUserList();
          return (_val == null) ? null : new UserAccountList(_val, false, 0);
        } catch(SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxException(_ex);
        }
      }
      set {
        try {
          obj.SetUserList((value == null)  ? null : (UserCollection) value.GetUnderlyingObject());
        } catch(SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxException(_ex);
        }
      }
    }

    /// <summary>
    /// Backed by the core's GetDirty and SetDirty.
    /// </summary>
    [Category("UserManager")]
    [Description("Reserved.")]
    [DefaultValue(false)]
    [Browsable(true)]
    public bool FIPSMode {
      get {
        try {
          return obj.GetDirty();
        } catch(SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxUserManagerException(_ex);
        }
      }
      set {
        try {
          obj.SetDirty(value);
        } catch(SecureBlackboxErrorBase _ex) {
          throw new SecureBlackboxUserManagerException(_ex);
        }
      }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Every operation from here on follows one pattern: run the pending runtime-key check, call
    /// the matching core method, and rethrow SecureBlackboxErrorBase as
    /// SecureBlackboxUserManagerException. Exceptions from the key check sit outside the try and
    /// pass through unwrapped.
    /// </summary>
    public int AddUser(string username) {
      if (!rtk_pass) {
        RuntimeKeyStore._I4A(606, typeof(UserManager), rtk);
        rtk_pass = true;
      }
      try {
        return obj.AddUser(username);
      } catch(SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxUserManagerException(_ex);
      }
    }

    public string Config(string configurationString) {
      if (!rtk_pass) {
        RuntimeKeyStore._I4A(606, typeof(UserManager), rtk);
        rtk_pass = true;
      }
      // Only the exact string "NodeID" is answered from NodeInfo.NodeIdentity._Y2B(), without
      // reaching the core; every other string goes to HandleConfig.
      if (configurationString == "NodeID") {
        return NodeInfo.NodeIdentity._Y2B();
      }
      try {
        return obj.HandleConfig(configurationString);
      } catch(SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxUserManagerException(_ex);
      }
    }

    public void CreateNew() {
      if (!rtk_pass) {
        RuntimeKeyStore._I4A(606, typeof(UserManager), rtk);
        rtk_pass = true;
      }
      try {
        obj.CreateNew();
      } catch(SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxUserManagerException(_ex);
      }
    }

    public string DoAction(string actionID, string actionParams) {
      if (!rtk_pass) {
        RuntimeKeyStore._I4A(606, typeof(UserManager), rtk);
        rtk_pass = true;
      }
      try {
        return obj.DoAction(actionID, actionParams);
      } catch(SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxUserManagerException(_ex);
      }
    }

    public byte[] ExportBytes(string password) {
      if (!rtk_pass) {
        RuntimeKeyStore._I4A(606, typeof(UserManager), rtk);
        rtk_pass = true;
      }
      try {
        return obj.ExportBytes(password);
      } catch(SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxUserManagerException(_ex);
      }
    }

    public void ExportToFile(string fileName, string password) {
      if (!rtk_pass) {
        RuntimeKeyStore._I4A(606, typeof(UserManager), rtk);
        rtk_pass = true;
      }
      try {
        obj.ExportToFile(fileName, password);
      } catch(SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxUserManagerException(_ex);
      }
    }

    public void ExportToStream(Stream outputStream, string password) {
      if (!rtk_pass) {
        RuntimeKeyStore._I4A(606, typeof(UserManager), rtk);
        rtk_pass = true;
      }
      try {
        obj.ExportToStream(outputStream, password);
      } catch(SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxUserManagerException(_ex);
      }
    }

    public string ExportUser(int index) {
      if (!rtk_pass) {
        RuntimeKeyStore._I4A(606, typeof(UserManager), rtk);
        rtk_pass = true;
      }
      try {
        return obj.ExportUser(index);
      } catch(SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxUserManagerException(_ex);
      }
    }

    public void ImportBytes(byte[] userBytes, string password, bool clear) {
      if (!rtk_pass) {
        RuntimeKeyStore._I4A(606, typeof(UserManager), rtk);
        rtk_pass = true;
      }
      try {
        obj.ImportBytes(userBytes, password, clear);
      } catch(SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxUserManagerException(_ex);
      }
    }

    public void ImportFromFile(string fileName, string password, bool clear) {
      if (!rtk_pass) {
        RuntimeKeyStore._I4A(606, typeof(UserManager), rtk);
        rtk_pass = true;
      }
      try {
        obj.ImportFromFile(fileName, password, clear);
      } catch(SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxUserManagerException(_ex);
      }
    }

    public void ImportFromStream(Stream inputStream, string password, bool clear) {
      if (!rtk_pass) {
        RuntimeKeyStore._I4A(606, typeof(UserManager), rtk);
        rtk_pass = true;
      }
      try {
        obj.ImportFromStream(inputStream, password, clear);
      } catch(SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxUserManagerException(_ex);
      }
    }

    public int ImportUser(string data) {
      if (!rtk_pass) {
        RuntimeKeyStore._I4A(606, typeof(UserManager), rtk);
        rtk_pass = true;
      }
      try {
        return obj.ImportUser(data);
      } catch(SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxUserManagerException(_ex);
      }
    }

    public void Reset() {
      if (!rtk_pass) {
        RuntimeKeyStore._I4A(606, typeof(UserManager), rtk);
        rtk_pass = true;
      }
      try {
        obj.Reset();
      } catch(SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxUserManagerException(_ex);
      }
    }

    public bool VerifyUser(string username, string password) {
      if (!rtk_pass) {
        RuntimeKeyStore._I4A(606, typeof(UserManager), rtk);
        rtk_pass = true;
      }
      try {
        return obj.VerifyUser(username, password);
      } catch(SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxUserManagerException(_ex);
      }
    }

    public bool VerifyUserKey(string username, byte[] key) {
      if (!rtk_pass) {
        RuntimeKeyStore._I4A(606, typeof(UserManager), rtk);
        rtk_pass = true;
      }
      try {
        return obj.VerifyUserKey(username, key);
      } catch(SecureBlackboxErrorBase _ex) {
        throw new SecureBlackboxUserManagerException(_ex);
      }
    }

    #endregion
  }
}
namespace Core {
  using System;
  using System.IO;
  using IStatusEvents2 = App.Events.IStatusEvents2;

  /// <summary>
  /// Adds the user list and four settings (UniqueUsernames, UseSaltedPasswords, TempPath,
  /// AuthRealm) to ProviderSettings. Operations that need a list either reattach ownedUserList
  /// (CreateNew, AddUser, ImportUser and the bulk imports) or throw when userList is null (all four
  /// exports).
  /// </summary>
  [TypeInfoAttribute("UserManager", 285, "")]
  public class UserManagerCore: ProviderSettings {

    /// <summary>
    /// Set only when the owner object implements IStatusEvents2; otherwise it stays null.
    /// </summary>
    protected internal IStatusEvents2 owner;
    protected internal UserCollection ownedUserList;
    /// <summary>
    /// Either the same object as ownedUserList or null; nothing in this class assigns it a caller's
    /// collection.
    /// </summary>
    protected internal UserCollection userList;
    /// <summary>
    /// Copied onto each account when AddUser creates it; changing it later leaves existing accounts
    /// as they are.
    /// </summary>
    protected internal bool useSaltedPasswords;
    protected internal string authRealm;
    protected internal string tempPath;
    
    /// <summary>
    /// Empties the owned users and restores defaults: salted passwords on, empty temp path and
    /// realm. userList is left alone, so a detached list stays detached.
    /// </summary>
    internal void ResetState() {
      ownedUserList.Clear();
      useSaltedPasswords = true;
      tempPath = "";
      authRealm = "";
    }
    
    /// <summary>
    /// Returns the attached collection object itself, or null, not a copy.
    /// </summary>
    public UserCollection GetUserList() {
      UserCollection list = userList;
      return list;
    }
    
    /// <summary>
    /// Assigning the object already attached does nothing. Any other non-null list is loaded into
    /// ownedUserList with CopyFrom, and that collection becomes attached. Null clears the owned
    /// users and detaches.
    /// </summary>
    public void SetUserList(UserCollection list) {
      if ((object) list != (object) userList) {
        if (StreamUtils.IsNotNull(list)) {
          ownedUserList.CopyFrom((ObjectCollection) list);
          userList = ownedUserList;
        } else {
          ownedUserList.Clear();
          userList = (UserCollection) null;
        }
      }
    }
    
    /// <summary>
    /// Each recognized name is formatted through the converter from GetConverter: booleans with
    /// FormatBool, strings with FormatString. Any other name is left to ProviderSettings.
    /// </summary>
    protected internal override string GetConfig(string name) {
      string result;
      if (SBStrUtils.__Global.StringEquals(name, "UniqueUsernames", true))
        result = GetConverter().FormatBool(ownedUserList.UniqueUsernames);
      else if (SBStrUtils.__Global.StringEquals(name, "UseSaltedPasswords", true))
        result = GetConverter().FormatBool(useSaltedPasswords);
      else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
        result = GetConverter().FormatString(tempPath);
      else if (SBStrUtils.__Global.StringEquals(name, "AuthRealm", true))
        result = GetConverter().FormatString(authRealm);
      else
        result = base.GetConfig(name);
      return result;
    }
    
    /// <summary>
    /// UniqueUsernames is stored on ownedUserList, and the import methods copy it to their loader,
    /// so it also governs loaded files, streams and byte arrays. TempPath and AuthRealm pass
    /// through FormatRaw. A new AuthRealm applies only to users added or imported afterwards.
    /// </summary>
    protected internal override void SetConfig(string name, string value) {
      if (SBStrUtils.__Global.StringEquals(name, "UniqueUsernames", true))
        ownedUserList.UniqueUsernames = GetConverter().ParseBoolValue(value);
      else if (SBStrUtils.__Global.StringEquals(name, "UseSaltedPasswords", true))
        useSaltedPasswords = GetConverter().ParseBoolValue(value);
      else if (SBStrUtils.__Global.StringEquals(name, "TempPath", true))
        tempPath = GetConverter().FormatRaw(value);
      else if (SBStrUtils.__Global.StringEquals(name, "AuthRealm", true))
        authRealm = GetConverter().FormatRaw(value);
      else
        base.SetConfig(name, value);
    }
    
    /// <summary>
    /// Base state is cleared first, then ResetState restores this class's defaults.
    /// </summary>
    protected internal override void ClearState() {
      UserManagerCore self = this;
      base.ClearState();
      self.ResetState();
    }
    
    /// <summary>
    /// ownedUserList has to exist before ResetState runs because ResetState clears it; the list
    /// starts out attached.
    /// </summary>
    public UserManagerCore(object ownerObject, object syncRoot) : base(ownerObject, syncRoot) {
      UserManagerCore self = this;
      if (ownerObject is IStatusEvents2) owner = (IStatusEvents2) ownerObject;
      ownedUserList = new UserCollection();
      userList = ownedUserList;
      self.ResetState();
    }
    
    /// <summary>
    /// Disposes the owned collection and clears the field before the base cleanup runs.
    /// </summary>
    public override void DisposeManaged() {
      object temp = ownedUserList;
      ValueUtilities.DisposeAndNull(ref temp);
      ownedUserList = (UserCollection) temp;
      base.DisposeManaged();
    }
    
    public static void RegisterFactory() {
      Register(UserManagerCore.CoreFactory.Instance78);
    }
    
    public static void UnregisterFactory() {
      Unregister(UserManagerCore.CoreFactory.Instance78);
    }
    
    /// <summary>
    /// Empties the owned list and attaches it again, undoing an earlier SetUserList(null).
    /// </summary>
    public void CreateNew() {
      ownedUserList.Clear();
      userList = ownedUserList;
    }
    
    /// <summary>
    /// After SetUserList(null), a call such as AddUser("a") first clears and reattaches the owned
    /// list. The new account takes the current salted-password flag and realm, and the result is
    /// the index AppendReference reports.
    /// </summary>
    public int AddUser(string name) {
      if (userList == null) {
        ownedUserList.Clear();
        userList = ownedUserList;
      }
      UserAccount2 user = new UserAccount2();
      user.NativeUser.UseSaltedPasswords = useSaltedPasswords;
      user.NativeUser.AuthRealm = authRealm;
      user.Name = name;
      int index = ownedUserList.AppendReference(user);
      return index;
    }
    
    /// <summary>
    /// Throws when no list is attached or when the index falls outside 0 to Count-1.
    /// </summary>
    public string ExportUser(int index) {
      int size;
      byte[] data = null;
      string result;
      if (userList == null)
        ValueUtilities.ThrowWithCode(1048578, "The user list is empty");
      if (index < 0 || index >= userList.Count)
        ValueUtilities.ThrowIndexOutOfBounds(index, "User index is out of bounds");
      // The first GetData call gets an empty buffer and a size of 0. The buffer is then resized to
      // whatever size that call left, and GetData runs again. Only the first size bytes are turned
      // into the result string.
      size = 0;
      SBUtils.__Global.SetLength(ref data, size);
      userList[index].NativeUser.GetData(ref data, ref size);
      SBUtils.__Global.SetLength(ref data, size);
      userList[index].NativeUser.GetData(ref data, ref size);
      result = SBBufferUtils.__Global.BinaryToString(data, 0, size);
      return result;
    }
    
    /// <summary>
    /// A detached list is reattached without clearing. The string is turned into bytes with _VLB
    /// and loaded into a temporary TElUniversalUser that carries the current realm. An account
    /// built from it with AssignUser is then appended, and its index returned.
    /// </summary>
    public int ImportUser(string data) {
      if (userList == null)
        userList = ownedUserList;
      byte[] bytes = ValueUtilities._VLB(data);
      SBUsers.TElUniversalUser user = new SBUsers.TElUniversalUser();
      try {
        user.AuthRealm = authRealm;
        try {
          user.SetData(bytes, bytes == null ? 0 : bytes.Length);
        } catch (Exception) {
          ValueUtilities.ThrowWithCode(1048577, "Invalid user data");
        }
        UserAccount2 account = new UserAccount2();
        account.AssignUser(user);
        return ownedUserList.AppendReference(account);
      } finally {
        object temp = user;
        ValueUtilities.DisposeAndNull(ref temp);
        user = (SBUsers.TElUniversalUser) temp;
      }
    }
    
    /// <summary>
    /// Fails when no list is attached. Otherwise the owned users go into a temporary
    /// TElUniversalUsers with the current realm, which is saved under the given file name and
    /// password. The container is disposed even when saving throws.
    /// </summary>
    public void ExportToFile(string fileName, string password) {
      if (userList == null)
        ValueUtilities.ThrowWithCode(1048578, "The user list is empty");
      SBUsers.TElUniversalUsers users = new SBUsers.TElUniversalUsers(null);
      try {
        users.AuthRealm = authRealm;
        ownedUserList.CopyUsers(users, true);
        users.FileName = fileName;
        users.FilePassword = password;
        users.Save();
      } finally {
        object temp = users;
        ValueUtilities.DisposeAndNull(ref temp);
        users = (SBUsers.TElUniversalUsers) temp;
      }
    }
    
    /// <summary>
    /// Works like ExportToFile but writes to the caller's stream, handing the password to
    /// SaveToStream; the stream is not disposed here.
    /// </summary>
    public void ExportToStream(Stream stream, string password) {
      if (userList == null)
        ValueUtilities.ThrowWithCode(1048578, "The user list is empty");
      SBUsers.TElUniversalUsers users = new SBUsers.TElUniversalUsers(null);
      try {
        users.AuthRealm = authRealm;
        ownedUserList.CopyUsers(users, true);
        users.SaveToStream(stream, password);
      } finally {
        object temp = users;
        ValueUtilities.DisposeAndNull(ref temp);
        users = (SBUsers.TElUniversalUsers) temp;
      }
    }
    
    /// <summary>
    /// Saves into a MemoryStream, rewinds it and reads its whole length into an array sized from
    /// stream.Length. For example, a 300-byte save yields a 300-element array. The stream and the
    /// container are disposed in nested finally blocks.
    /// </summary>
    public byte[] ExportBytes(string password) {
      byte[] result = null;
      if (userList == null)
        ValueUtilities.ThrowWithCode(1048578, "The user list is empty");
      SBUsers.TElUniversalUsers users = new SBUsers.TElUniversalUsers(null);
      MemoryStream stream;
      object temp;
      try {
        users.AuthRealm = authRealm;
        ownedUserList.CopyUsers(users, true);
        stream = new MemoryStream();
        try {
          users.FilePassword = password;
          users.SaveToStream(stream, password);
          stream.Position = 0L;
          SBUtils.__Global.SetLength(ref result, (int) stream.Length);
          stream.Read(result, 0, result == null ? 0 : result.Length);
        } finally {
          temp = stream;
          ValueUtilities.DisposeAndNull(ref temp);
          stream = (MemoryStream) temp;
        }
      } finally {
        temp = users;
        ValueUtilities.DisposeAndNull(ref temp);
        users = (SBUsers.TElUniversalUsers) temp;
      }
      return result;
    }
    
    /// <summary>
    /// With clear true the existing users are dropped first; with clear false loaded users are
    /// added after them. The loader takes UniqueUsernames and the realm. If Load throws, nothing is
    /// appended, though a requested clear has already happened.
    /// </summary>
    public void ImportFromFile(string fileName, string password, bool clear) {
      if (clear)
        ownedUserList.Clear();
      if (userList == null)
        userList = ownedUserList;
      int last;
      UserAccount2 account;
      SBUsers.TElUniversalUsers users = new SBUsers.TElUniversalUsers(null);
      try {
        users.UniqueUsernames = ownedUserList.UniqueUsernames;
        users.AuthRealm = authRealm;
        users.FileName = fileName;
        users.FilePassword = password;
        users.Load();
        // With 3 loaded entries, last is 2 and indexes 0 to 2 are visited; an empty file gives
        // last = -1 and no pass. Entries that are not TElUniversalUser are skipped.
        last = users.Count - 1;
        for (int i = 0; i <= last; i++) if (users[i] is SBUsers.TElUniversalUser) {
          account = new UserAccount2();
          account.AssignUser(users[i] as SBUsers.TElUniversalUser);
          ownedUserList.AppendReference(account);
        }
      } finally {
        object temp = users;
        ValueUtilities.DisposeAndNull(ref temp);
        users = (SBUsers.TElUniversalUsers) temp;
      }
    }
    
    /// <summary>
    /// Same steps as ImportFromFile, with the password handed to LoadFromStream; the caller's
    /// stream is read but not disposed.
    /// </summary>
    public void ImportFromStream(Stream stream, string password, bool clear) {
      if (clear)
        ownedUserList.Clear();
      if (userList == null)
        userList = ownedUserList;
      int last;
      UserAccount2 account;
      SBUsers.TElUniversalUsers users = new SBUsers.TElUniversalUsers(null);
      try {
        users.UniqueUsernames = ownedUserList.UniqueUsernames;
        users.AuthRealm = authRealm;
        users.LoadFromStream(stream, password);
        last = users.Count - 1;
        for (int i = 0; i <= last; i++) if (users[i] is SBUsers.TElUniversalUser) {
          account = new UserAccount2();
          account.AssignUser(users[i] as SBUsers.TElUniversalUser);
          ownedUserList.AppendReference(account);
        }
      } finally {
        object temp = users;
        ValueUtilities.DisposeAndNull(ref temp);
        users = (SBUsers.TElUniversalUsers) temp;
      }
    }
    
    /// <summary>
    /// Copies the bytes into a MemoryStream, rewinds it and loads from it. Here the password is set
    /// through FilePassword and LoadFromStream gets only the stream. Both the loader and the stream
    /// are disposed in nested finally blocks.
    /// </summary>
    public void ImportBytes(byte[] data, string password, bool clear) {
      if (clear)
        ownedUserList.Clear();
      if (userList == null)
        userList = ownedUserList;
      int last;
      UserAccount2 account;
      SBUsers.TElUniversalUsers users;
      MemoryStream stream = new MemoryStream();
      try {
        stream.Write(data, 0, data == null ? 0 : data.Length);
        stream.Position = 0L;
        users = new SBUsers.TElUniversalUsers(null);
        try {
          users.UniqueUsernames = ownedUserList.UniqueUsernames;
          users.FilePassword = password;
          users.AuthRealm = authRealm;
          users.LoadFromStream(stream);
          last = users.Count - 1;
          for (int i = 0; i <= last; i++) if (users[i] is SBUsers.TElUniversalUser) {
            account = new UserAccount2();
            account.AssignUser(users[i] as SBUsers.TElUniversalUser);
            ownedUserList.AppendReference(account);
          }
        } finally {
          object temp = users;
          ValueUtilities.DisposeAndNull(ref temp);
          users = (SBUsers.TElUniversalUsers) temp;
        }
      } finally {
        object temp = stream;
        ValueUtilities.DisposeAndNull(ref temp);
        stream = (MemoryStream) temp;
      }
    }
    
    /// <summary>
    /// Scans the owned users in order and returns true for the first whose name passes
    /// EqualsIgnoreCase and whose password validates. A name match with a wrong password does not
    /// stop the scan, so any of several same-named users can succeed. An empty list returns false.
    /// </summary>
    public bool VerifyUser(string username, string password) {
      bool found = false;
      int last = ownedUserList.Count - 1;
      for (int i = 0; i <= last; i++) {
        if (ValueUtilities.EqualsIgnoreCase(ownedUserList.GetUser(i).Name, username) && ownedUserList.GetUser(i).ValidatePassword(password)) {
          found = true;
          break;
        }
      }
      return found;
    }
    
    /// <summary>
    /// For each user whose name matches, key is compared in turn with KeySecret, SshKey and
    /// Certificate, skipping any that are null or empty. The first equal buffer ends the search
    /// with true. For example, a user with no KeySecret but an SshKey equal to key returns true at
    /// the second test.
    /// </summary>
    public bool VerifyUserKey(string username, byte[] key) {
      bool found = false;
      int last = ownedUserList.Count - 1;
      for (int i = 0; i <= last; i++)
        if (ValueUtilities.EqualsIgnoreCase(ownedUserList.GetUser(i).Name, username)) {
          if ((ownedUserList.GetUser(i).KeySecret == null ? 0 : ownedUserList.GetUser(i).KeySecret.Length) > 0 && SBBufferUtils.__Global.CompareMem(ownedUserList.GetUser(i).KeySecret, key)) {
            found = true;
            break;
          }
          if ((ownedUserList.GetUser(i).SshKey == null ? 0 : ownedUserList.GetUser(i).SshKey.Length) > 0 && SBBufferUtils.__Global.CompareMem(ownedUserList.GetUser(i).SshKey, key)) {
            found = true;
            break;
          }
          if ((ownedUserList.GetUser(i).Certificate == null ? 0 : ownedUserList.GetUser(i).Certificate.Length) > 0 && SBBufferUtils.__Global.CompareMem(ownedUserList.GetUser(i).Certificate, key)) {
            found = true;
            break;
          }
        }
      return found;
    }
    
    public UserCollection UserListProperty{
      get {
        return GetUserList();
      }
      set {
        SetUserList(value);
      }
    }
    
    public string AuthRealm{
      get {
        return authRealm;
      }
      set {
        authRealm = value;
      }
    }
    
    /// <summary>
    /// Every core shares the static CoreFactory.Instance78 as the converter that formats and parses
    /// setting values.
    /// </summary>
    public override ComponentBase.ValueConverter GetConverter() {
      return UserManagerCore.CoreFactory.Instance78;
    }
    
    public static void Register(ComponentBase.ValueConverter converter) {
      ProviderFactory.Instance.Open2();
    }
    
    public static void Unregister(ComponentBase.ValueConverter converter) {
      ProviderFactory.Instance.Close2();
    }
    
    /// <summary>
    /// Reports UserManagerCore as its component type and creates instances with the given owner and
    /// sync root; Open2 and Close2 route back through the static Register and Unregister.
    /// </summary>
    public class CoreFactory: ProviderFactory {

      public static readonly CoreFactory Instance78 = new CoreFactory();

      protected internal CoreFactory() {
      }
      
      public override System.Type GetComponentType() {
        return typeof(UserManagerCore);
      }
      
      public override object CreateComponent(object ownerObject, object syncRoot) {
        return new UserManagerCore(ownerObject, syncRoot);
      }
      
      public override void Open2() {
        Register(this);
      }
      
      public override void Close2() {
        Unregister(this);
      }
    }
  }
}
