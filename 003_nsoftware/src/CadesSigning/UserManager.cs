/*
 * Keeps a list of user accounts and moves their data to and from files and streams, either one
 * account at a time or the whole list as a password-protected set. MasterList always holds the
 * accounts; ActiveList either points at MasterList or is null, and every save action and the
 * single-user loads raise an error first when it is null. Single-user actions export or overwrite
 * the native user data of an existing entry. Whole-list actions build a temporary
 * TElUniversalUsers collection, fill it or read it, and free it in a finally block. A nested
 * descriptor singleton creates instances, converts the TempPath setting and exports user data.
 */
using System;

namespace CadesSigning {
    [ComponentAttribute("UserManager", 285, "")]
    public class UserManager : ProviderSettings {
        /// <summary>
        /// Owns the accounts for the life of the manager; freed in ReleaseResources.
        /// </summary>
        protected internal UserCollection MasterList;
        /// <summary>
        /// Either the same object as MasterList or null; null means the list is empty.
        /// </summary>
        protected internal UserCollection ActiveList;
        /// <summary>
        /// Set only when the owner implements IErrorAlerts, otherwise left null.
        /// </summary>
        protected internal IErrorAlerts Context;
        protected internal string TempFolder;
        public UserCollection GetActiveList() {
            UserCollection list = ActiveList;
            return list;
        }
        /// <summary>
        /// Does nothing when given the list already active. A non-null list has its contents handed
        /// to MasterList through Assign, and ActiveList then points at MasterList, not at the
        /// caller's object. Null clears MasterList and sets ActiveList to null, so later save
        /// actions raise an error until Load or LoadFromStream restore ActiveList.
        /// </summary>
        public void SetActiveList(UserCollection list) {
            if ( (object)list != (object)ActiveList ) {
                if ( list != null ) {
                    MasterList.Assign((KeyListBase)list);
                    ActiveList = MasterList;
                }
                else {
                    MasterList.Clear();
                    ActiveList = null;
                }
            }
        }
        /// <summary>
        /// Exports through the descriptor singleton, the same path SaveUser takes through
        /// GetFactory.
        /// </summary>
        public static byte[] InternalExportToBuffer( SBUsers.TElUniversalUser User ) {
            return ExportUserData(UserManager.UserManagerDescriptor.Instance5, User);
        }
        /// <summary>
        /// TempPath is matched through StringEquals with its flag set and read back through the
        /// factory's FormatString; any other name goes to the base settings.
        /// </summary>
        protected internal override string GetSetting( string name ) {
            string result;
            if ( SBStrUtils.__Global.StringEquals(name, "TempPath", true) ) {
                result = GetFactory().FormatString(TempFolder);
            }
            else {
                result = base.GetSetting(name);
            }
            return result;
        }
        /// <summary>
        /// Mirrors GetSetting: TempPath is parsed with the factory's ParseString before it is
        /// stored, other names go to the base.
        /// </summary>
        protected internal override void SetSetting( string name, string value ) {
            if ( SBStrUtils.__Global.StringEquals(name, "TempPath", true) ) {
                TempFolder = GetFactory().ParseString(value);
            }
            else {
                base.SetSetting(name, value);
            }
        }
        public UserManager( object owner, object parameter ) : base(owner, parameter) {
            if ( owner is IErrorAlerts ) {
                Context = (IErrorAlerts)owner;
            }
            MasterList = new UserCollection();
            // A new manager starts with an empty but active list, so the save actions do not raise
            // the empty-list error until the list is set to null.
            ActiveList = MasterList;
            TempFolder = "";
        }
        /// <summary>
        /// The MasterList is freed before the base class releases its own resources.
        /// </summary>
        public override void ReleaseResources() {
            object list = MasterList;
            ErrorUtils.FreeAndNil(ref list);
            MasterList = (UserCollection)list;
            base.ReleaseResources();
        }
        public static void RegisterDescriptor() {
            RegisterInstance(UserManager.UserManagerDescriptor.Instance5);
        }
        public static void UnregisterDescriptor() {
            UnregisterInstance(UserManager.UserManagerDescriptor.Instance5);
        }
        [ActionAttribute("SaveUser")]
        public void SaveUser( int index, string fileName ) {
            if ( ActiveList == null ) {
                ErrorUtils.RaiseError(1048578, "The user list is empty");
            }
            System.IO.Stream stream;
            // The factory is cast back to the descriptor so its virtual InternalExportToBuffer
            // produces the bytes.
            byte[] data = ((UserManager.UserManagerDescriptor)GetFactory()).InternalExportToBuffer(ActiveList[index].NativeUser);
            stream = ErrorLogger.OpenWrite(fileName);
            try {
                SBStreams.__Global.StreamWrite(stream, data);
            }
            finally {
                // The stream opened here is freed in the finally block, whether or not the write
                // succeeds.
                object streamObject = stream;
                ErrorUtils.FreeAndNil(ref streamObject);
                stream = (System.IO.Stream)streamObject;
            }
        }
        [ActionAttribute("SaveUserToStream")]
        public void SaveUserToStream( int index, System.IO.Stream stream ) {
            if ( ActiveList == null ) {
                ErrorUtils.RaiseError(1048578, "The user list is empty");
            }
            byte[] data = ((UserManager.UserManagerDescriptor)GetFactory()).InternalExportToBuffer(ActiveList[index].NativeUser);
            try {
                SBStreams.__Global.StreamWrite(stream, data);
            }
            finally {
            }
        }
        [ActionAttribute("LoadUser")]
        public void LoadUser( int index, string fileName ) {
            if ( ActiveList == null ) {
                ErrorUtils.RaiseError(1048578, "The user list is empty");
            }
            System.IO.Stream stream = ErrorLogger.OpenRead(fileName);
            try {
                byte[] data = SBStreams.__Global.StreamReadAll(stream);
                SBUsers.TElUniversalUser user = ActiveList.GetItem(index).NativeUser;
                byte[] buffer = data;
                byte[] lengthSource = data;
                int length;
                // A null read result is passed on with length 0 instead of reading the length of a
                // null array.
                if ( data != null ) {
                    length = ((System.Array)lengthSource).Length;
                }
                else {
                    length = 0;
                }
                user.SetData(buffer, length);
            }
            finally {
                object streamObject = stream;
                ErrorUtils.FreeAndNil(ref streamObject);
                stream = (System.IO.Stream)streamObject;
            }
        }
        [ActionAttribute("LoadUserFromStream")]
        public void LoadUserFromStream( int index, System.IO.Stream stream ) {
            if ( ActiveList == null ) {
                ErrorUtils.RaiseError(1048578, "The user list is empty");
            }
            try {
                byte[] data = SBStreams.__Global.StreamReadAll(stream);
                SBUsers.TElUniversalUser user = ActiveList.GetItem(index).NativeUser;
                byte[] buffer = data;
                byte[] lengthSource = data;
                int length;
                if ( data != null ) {
                    length = ((System.Array)lengthSource).Length;
                }
                else {
                    length = 0;
                }
                user.SetData(buffer, length);
            }
            finally {
            }
        }
        [ActionAttribute("Save")]
        public void Save( string fileName, string password ) {
            if ( ActiveList == null ) {
                ErrorUtils.RaiseError(1048578, "The user list is empty");
            }
            int i;
            // The temporary collection gets clones of the native users, so the accounts in
            // MasterList stay apart from it when it is freed below.
            SBUsers.TElUniversalUsers users = new SBUsers.TElUniversalUsers(null);
            try {
                // The bound is raised by one so the do-while runs for indexes 0 to Count-1: with 3
                // accounts it runs for 0, 1 and 2; with 0 accounts the check fails and nothing is
                // added.
                int last = MasterList.Count - 1;
                i = 0;
                if ( i <= last ) {
                    last++;
                    do {
                        users.AddUser(MasterList.GetItem(i).NativeUser.Clone());
                        i++;
                    } while ( i != last );
                }
                // The file name and password must be set on the collection before Save writes it.
                users.FileName = fileName;
                users.FilePassword = password;
                users.Save();
            }
            finally {
                object usersObject = users;
                ErrorUtils.FreeAndNil(ref usersObject);
                users = (SBUsers.TElUniversalUsers)usersObject;
            }
        }
        [ActionAttribute("SaveToStream")]
        public void SaveToStream( System.IO.Stream stream, string password ) {
            if ( ActiveList == null ) {
                ErrorUtils.RaiseError(1048578, "The user list is empty");
            }
            int i;
            SBUsers.TElUniversalUsers users = new SBUsers.TElUniversalUsers(null);
            try {
                int last = MasterList.Count - 1;
                i = 0;
                if ( i <= last ) {
                    last++;
                    do {
                        users.AddUser(MasterList.GetItem(i).NativeUser.Clone());
                        i++;
                    } while ( i != last );
                }
                users.SaveToStream(stream, password);
            }
            finally {
                object usersObject = users;
                ErrorUtils.FreeAndNil(ref usersObject);
                users = (SBUsers.TElUniversalUsers)usersObject;
            }
        }
        [ActionAttribute("Load")]
        public void Load( string fileName, string password ) {
            // The old accounts are cleared before the file is read, so a failed load leaves the
            // list empty. A null ActiveList is pointed back at MasterList, which makes the list
            // usable again after SetActiveList(null).
            MasterList.Clear();
            if ( ActiveList == null ) {
                ActiveList = MasterList;
            }
            int i;
            UserAccount account;
            SBUsers.TElUniversalUser user;
            SBUsers.TElUniversalUsers users = new SBUsers.TElUniversalUsers(null);
            try {
                users.FileName = fileName;
                users.FilePassword = password;
                users.Load();
                int last = users.Count - 1;
                i = 0;
                if ( i <= last ) {
                    last++;
                    do {
                        // Each loaded entry is looked up again by its name; an account is added
                        // only when that lookup returns a user.
                        user = users.FindUniversalUser(users[i].Name);
                        if ( user != null ) {
                            account = new UserAccount();
                            // The new account takes its user from the temporary collection, which
                            // is freed in the finally block below.
                            account.AssignUser(user);
                            MasterList.Add(account);
                        }
                        i++;
                    } while ( i != last );
                }
            }
            finally {
                object usersObject = users;
                ErrorUtils.FreeAndNil(ref usersObject);
                users = (SBUsers.TElUniversalUsers)usersObject;
            }
        }
        [ActionAttribute("LoadFromStream")]
        public void LoadFromStream( System.IO.Stream stream, string password ) {
            MasterList.Clear();
            if ( ActiveList == null ) {
                ActiveList = MasterList;
            }
            int i;
            UserAccount account;
            SBUsers.TElUniversalUser user;
            SBUsers.TElUniversalUsers users = new SBUsers.TElUniversalUsers(null);
            try {
                users.LoadFromStream(stream, password);
                int last = users.Count - 1;
                i = 0;
                if ( i <= last ) {
                    last++;
                    do {
                        user = users.FindUniversalUser(users[i].Name);
                        if ( user != null ) {
                            account = new UserAccount();
                            account.AssignUser(user);
                            MasterList.Add(account);
                        }
                        i++;
                    } while ( i != last );
                }
            }
            finally {
                object usersObject = users;
                ErrorUtils.FreeAndNil(ref usersObject);
                users = (SBUsers.TElUniversalUsers)usersObject;
            }
        }
        /// <summary>
        /// Property form of GetActiveList and SetActiveList; setting it follows the same
        /// copy-into-MasterList rules.
        /// </summary>
        public UserCollection CurrentList {
            get {
                UserManager manager = this; return manager.GetActiveList();
            }
            set {
                UserManager manager = this; manager.SetActiveList(value);
            }
        }
        public override ComponentHost.ValueConverter GetFactory() {
            return UserManager.UserManagerDescriptor.Instance5;
        }
        /// <summary>
        /// The first GetData call starts with an empty buffer and size 0, and the size it writes
        /// back is used to resize the buffer. The second call fills it, the buffer is cut to the
        /// size that call returns, and a copy of it is returned.
        /// </summary>
        public static byte[] ExportUserData( UserManager.UserManagerDescriptor descriptor, SBUsers.TElUniversalUser User ) {
            int size;
            byte[] buffer = null;
            size = 0;
            SBUtils.__Global.SetLength(ref buffer, size);
            User.GetData(ref buffer, ref size);
            SBUtils.__Global.SetLength(ref buffer, size);
            User.GetData(ref buffer, ref size);
            SBUtils.__Global.SetLength(ref buffer, size);
            byte[] result = SBBufferUtils.__Global.CloneArray(buffer);
            return result;
        }
        /// <summary>
        /// Registration goes to the shared settings factory instance.
        /// </summary>
        public static void RegisterInstance( ComponentHost.ValueConverter converter ) {
            ProviderSettings.SettingsFactory.Instance.OnRegister();
        }
        public static void UnregisterInstance( ComponentHost.ValueConverter converter ) {
            ProviderSettings.SettingsFactory.Instance.OnUnregister();
        }
        public class UserManagerDescriptor : ProviderSettings.SettingsFactory {
            /// <summary>
            /// Created once by the static constructor and returned by GetFactory.
            /// </summary>
            public static readonly UserManager.UserManagerDescriptor Instance5;
            protected internal UserManagerDescriptor() {
            }
            static UserManagerDescriptor() {
                Instance5 = new UserManager.UserManagerDescriptor();
            }
            public override System.Type GetManagedType() {
                return typeof(UserManager);
            }
            public virtual byte[] InternalExportToBuffer( SBUsers.TElUniversalUser User ) {
                return UserManager.ExportUserData(this, User);
            }
            /// <summary>
            /// Each call creates a new UserManager for the given owner and parameter.
            /// </summary>
            public override object CreateInstance( object owner, object parameter ) {
                return new UserManager(owner, parameter);
            }
            public override void OnRegister() {
                UserManager.RegisterInstance(this);
            }
            public override void OnUnregister() {
                UserManager.UnregisterInstance(this);
            }
        }
    }
}
