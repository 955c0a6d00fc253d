/*
 * Keeps a snapshot of the POP3 extensions a client reports, so callers can read them later without
 * querying the client. Update resets every field and then, given a non-null client, copies its
 * extension values and marks the snapshot loaded. Reset alone returns the snapshot to the unloaded
 * defaults. CopyFrom duplicates another snapshot field by field. The public properties only
 * forward to the matching Is/Get methods, which read the stored fields.
 */
namespace App.Events {

    public class Pop3Capabilities : KmipElementBase
    {
        /// <summary>
        /// Each extension has one flag. Each flag starts false after Reset and is set only by
        /// Update from a client or by CopyFrom from another snapshot.
        /// </summary>
        protected internal bool ApopFlag;
        /// <summary>
        /// True only after Update ran with a non-null client, which lets callers tell a real "not
        /// supported" from an empty snapshot.
        /// </summary>
        protected internal bool LoadedFlag;
        /// <summary>
        /// Reset puts -1 here, unlike LoginDelaySeconds, which resets to 0, so readers see -1 until
        /// a client value is copied in.
        /// </summary>
        protected internal int ExpireDays;
        protected internal bool ExpiresFlag;
        protected internal bool ImplementationFlag;
        protected internal int LoginDelaySeconds;
        protected internal bool LoginDelayFlag;
        protected internal bool RespCodesFlag;
        protected internal bool SaslFlag;
        protected internal string ImplementationName;
        protected internal bool TopFlag;
        protected internal bool UidlFlag;
        protected internal bool UserFlag;

        /// <summary>
        /// Restores the unloaded defaults. The constructor, Update and a null CopyFrom all rely on
        /// it, so any new field needs a default here too.
        /// </summary>
        protected internal void Reset()
        {
            ApopFlag = false;
            LoadedFlag = false;
            ExpireDays = -1;
            ExpiresFlag = false;
            ImplementationFlag = false;
            LoginDelaySeconds = 0;
            LoginDelayFlag = false;
            RespCodesFlag = false;
            SaslFlag = false;
            ImplementationName = KmipErrors.EmptyString();
            TopFlag = false;
            UidlFlag = false;
            UserFlag = false;
        }

        protected internal void Update(SBPOP3Client.TElPOP3Client Client)
        {
            var self = this;

            // Resetting before the null check means a null client clears earlier values instead of
            // leaving stale ones behind.
            self.Reset();

            if (Client == null)
            {
                return;
            }

            // Values are read from the client's current state, so calling Update again after login
            // replaces the values taken at connect.
            LoadedFlag = true;
            ApopFlag = Client.ExtAPOPSupported;
            ExpireDays = Client.ExtExpire;
            ExpiresFlag = Client.ExtEXPIRESupported;
            ImplementationFlag = Client.ExtIMPLEMENTATIONSupported;
            LoginDelaySeconds = Client.ExtLoginDelay;
            LoginDelayFlag= Client.ExtLOGIN_DELAYSupported;
            RespCodesFlag= Client.ExtRESP_CODESSupported; 
            SaslFlag=Client.ExtSASLSupported;
            ImplementationName=Client.ExtImplementation;
            TopFlag=Client.ExtTOPSupported;
            UidlFlag=Client.ExtUIDLSupported;
            UserFlag=Client.ExtUSERSupported;
        }

        /// <summary>
        /// Copies every field from another Pop3Capabilities. A null source resets this one instead,
        /// and any other type triggers RaiseInvalidType before anything is copied.
        /// </summary>
        public override void CopyFrom(KmipElementBase source)
        {
            var self = this;
            
            if (source == null)
            {
                self.Reset();
                return;
            }

            if (!(source is Pop3Capabilities))
            {
                KmipErrors.RaiseInvalidType();
            }

            base.CopyFrom(source);
            ApopFlag = (source as Pop3Capabilities).ApopFlag;
            LoadedFlag = (source as Pop3Capabilities).LoadedFlag;
            ExpireDays = (source as Pop3Capabilities).ExpireDays;
            ExpiresFlag = (source as Pop3Capabilities).ExpiresFlag;
            ImplementationFlag = (source as Pop3Capabilities).ImplementationFlag;
            LoginDelaySeconds = (source as Pop3Capabilities).LoginDelaySeconds;
            LoginDelayFlag = (source as Pop3Capabilities).LoginDelayFlag;
            RespCodesFlag = (source as Pop3Capabilities).RespCodesFlag;
            SaslFlag = (source as Pop3Capabilities).SaslFlag;
            ImplementationName = (source as Pop3Capabilities).ImplementationName;
            TopFlag = (source as Pop3Capabilities).TopFlag;
            UidlFlag = (source as Pop3Capabilities).UidlFlag;
            UserFlag = (source as Pop3Capabilities).UserFlag;
        }

        /// <summary>
        /// Returns a fresh snapshot with Reset defaults, not a copy; pair it with CopyFrom to
        /// duplicate one.
        /// </summary>
        public override KmipElementBase CloneEmpty()
        {
            KmipElementBase result = new Pop3Capabilities();
            return result;
        }

        /// <summary>
        /// Calls Reset so a new instance starts unloaded, with ExpireDays at -1 and an empty
        /// implementation name.
        /// </summary>
        public Pop3Capabilities()
        {
            var self = this;

            self.Reset();

        }

        public override void Dispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// The Is/Get accessors return the stored fields as they stand, reflecting the client only
        /// as of the last Update or CopyFrom.
        /// </summary>
        public bool IsApopSupported()
        {
            return ApopFlag;
        }

        public bool IsLoaded()
        {
            return LoadedFlag;
        }

        public int GetExpire()
        {
            return ExpireDays;
        }

        public bool IsExpiresSupported()
        {
            return ExpiresFlag;
        }

        public bool IsImplementationSupported()
        {
            return ImplementationFlag;
        }

        public int GetLoginDelay()
        {
            return LoginDelaySeconds;
        }

        public bool IsLoginDelaySupported()
        {
            return LoginDelayFlag;
        }

        public bool IsRespCodesSupported()
        {
            return RespCodesFlag;
        }

        public bool IsSaslSupported()
        {
            return SaslFlag;
        }

        public string GetImplementation()
        {
            return ImplementationName;
        }

        public bool IsTopSupported()
        {
            return TopFlag;
        }

        public bool IsUidlSupported()
        {
            return UidlFlag;
        }

        public bool IsUserSupported()
        {
            return UserFlag;
        }

        /// <summary>
        /// These read-only properties forward to the Is/Get methods and have no setters, so the
        /// values change only through Update, CopyFrom or Reset.
        /// </summary>
        public bool ApopSupported
        {
            get
            {
                var self = this;
                return self.IsApopSupported();
            }
        }

        public bool Loaded
        {
            get
            {
                var self = this;
                return self.IsLoaded();
            }
        }

        public int Expire
        {
            get
            {
                var self = this;
                return self.GetExpire();
            }
        }

        public bool ExpiresSupported
        {
            get
            {
                var self = this;
                return self.IsExpiresSupported();
            }
        }

        public bool ImplementationSupported
        {
            get
            {
                var self = this;
                return self.IsImplementationSupported();
            }
        }

        public int LoginDelay
        {
            get
            {
                var self = this;
                return self.GetLoginDelay();
            }
        }

        public bool LoginDelaySupported
        {
            get
            {
                var self = this;
                return self.IsLoginDelaySupported();
            }
        }

        public bool RespCodesSupported
        {
            get
            {
                var self = this;
                return self.IsRespCodesSupported();
            }
        }

        public bool SaslSupported
        {
            get
            {
                var self = this;
                return self.IsSaslSupported();
            }
        }

        public bool TopSupported
        {
            get
            {
                var self = this;
                return self.IsTopSupported();
            }
        }

        public bool UidlSupported
        {
            get
            {
                var self = this;
                return self.IsUidlSupported();
            }
        }

        public bool UserSupported
        {
            get
            {
                var self = this;
                return self.IsUserSupported();
            }
        }
    }
}
