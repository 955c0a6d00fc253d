/*
 * Records which SMTP service extensions a connected client reported, as flags plus a maximum
 * message size, so the result can be kept and copied as a settings item. Update takes the values
 * from a TElSMTPClient, and CopyFrom copies them from another instance. ResetState is shared by
 * the constructor, ResetBase, Update and a CopyFrom from null, and sets every field back to false
 * or zero. The public properties and Get methods only read these fields.
 */
namespace CadesSigning
{ 
    public class SmtpExtensionInfo : SettingsItem
{
        /// <summary>
        /// Within this class these fields are written by ResetState, Update and CopyFrom.
        /// MaxMessageSizeValue is the one non-flag value and rests at zero.
        /// </summary>
        protected internal bool AuthLoginFlag;
        protected internal bool AuthPlainFlag;
        protected internal bool EhloFlag;
        protected internal bool BinaryFlag;
        protected internal bool ChunkingFlag;
        protected internal bool DsnFlag;
        protected internal int MaxMessageSizeValue;
        protected internal bool SaslLoginFlag;
        protected internal bool SizeFlag;
        protected internal bool StatusCodesFlag;
        /// <summary>
        /// Sets all ten fields to their empty values, so no flag from an earlier server survives a
        /// new update or a copy from null.
        /// </summary>
        protected internal void ResetState()
        {
            AuthLoginFlag = false;
            AuthPlainFlag = false;
            EhloFlag = false;
            BinaryFlag = false;
            ChunkingFlag = false;
            DsnFlag = false;
            MaxMessageSizeValue = 0;
            SaslLoginFlag = false;
            SizeFlag = false;
            StatusCodesFlag = false;
        }

        protected internal void Update(SBSMTPClient.TElSMTPClient Client)
        {
            SmtpExtensionInfo self = this;
            // The reset comes first, so a null client or a server without EHLO leaves every value
            // false or zero instead of keeping earlier results.
            self.ResetState();
            
            if (Client == null)
            {
                return;
            }
            
            EhloFlag = Client.ExtensionEHLOSupported;
            // The other extensions are read only when EHLO is supported. For example, a client
            // reporting EHLO false and AUTH LOGIN true still leaves AuthLoginFlag false and
            // MaxMessageSizeValue 0.
            if (EhloFlag)
            {
                AuthLoginFlag = Client.ExtensionAuthLoginSupported;
                AuthPlainFlag = Client.ExtensionAuthPlainSupported;
                BinaryFlag = Client.ExtensionBinarySupported;
                ChunkingFlag = Client.ExtensionChunkingSupported;
                DsnFlag = Client.ExtensionDSNSupported;
                MaxMessageSizeValue = Client.MaxMessageSize;
                SaslLoginFlag = Client.ExtensionSASLLoginSupported;
                SizeFlag = Client.ExtensionSizeSupported;
                StatusCodesFlag = Client.ExtensionStatusCodesSupported;
            }
        }
        public override void CopyFrom(SettingsItem source)
        {
            SmtpExtensionInfo self = this;
            // A null source clears only the fields of this class. base.CopyFrom is not called, so
            // inherited state stays as it was.
            if (source == null)
            {
                self.ResetState();
                return;
            }
            
            // A source of another type is passed to ErrorUtils.RaiseInvalidCast before any field
            // is copied.
            if (!(source is SmtpExtensionInfo))
            {
                ErrorUtils.RaiseInvalidCast();
            }
            
            // The base part is copied first, then each field of the source.
            base.CopyFrom(source);
            AuthLoginFlag = (source as SmtpExtensionInfo).AuthLoginFlag;
            AuthPlainFlag = (source as SmtpExtensionInfo).AuthPlainFlag;
            EhloFlag = (source as SmtpExtensionInfo).EhloFlag;
            BinaryFlag = (source as SmtpExtensionInfo).BinaryFlag;
            ChunkingFlag = (source as SmtpExtensionInfo).ChunkingFlag;
            DsnFlag = (source as SmtpExtensionInfo).DsnFlag;
            MaxMessageSizeValue = (source as SmtpExtensionInfo).MaxMessageSizeValue;
            SaslLoginFlag = (source as SmtpExtensionInfo).SaslLoginFlag;
            // This value is read through the source's SizeSupported property, which returns the
            // source's SizeFlag.
            SizeFlag = (source as SmtpExtensionInfo).SizeSupported;
            StatusCodesFlag = (source as SmtpExtensionInfo).StatusCodesFlag;
        }
        public override SettingsItem CreateEmpty()
        {
            // Returns a new instance whose constructor has already reset every field.
            SettingsItem result = new SmtpExtensionInfo();
            return result;
        }
        public SmtpExtensionInfo()
        {
            SmtpExtensionInfo self = this;
            // Starts with every flag false and the size zero, the same state ResetState gives.
            self.ResetState();
        }
        /// <summary>
        /// Resets the base state and the extension fields.
        /// </summary>
        public override void ResetBase()
        {
            // Base state is reset before the extension fields.
            base.ResetBase();
            ResetState();
        }
        public bool GetAuthLoginSupported()
        {
            bool result = AuthLoginFlag;
            return result;
        }

        public bool GetAuthPlainSupported()
        {
            bool result = AuthPlainFlag;
            return result;
        }

        public bool GetEhloSupported()
        {
            bool result = EhloFlag;
            return result;
        }

        public bool GetBinarySupported()
        {
            bool result = BinaryFlag;
            return result;
        }

        public bool GetChunkingSupported()
        {
            bool result = ChunkingFlag;
            return result;
        }

        public bool GetDsnSupported()
        {
            bool result = DsnFlag;
            return result;
        }

        public int GetMaxMessageSize()
        {
            int result = MaxMessageSizeValue;
            return result;
        }

        public bool GetSaslLoginSupported()
        {
            bool result = SaslLoginFlag;
            return result;
        }

        public bool GetSizeSupported()
        {
            bool result = SizeFlag;
            return result;
        }

        public bool GetStatusCodesSupported()
        {
            bool result = StatusCodesFlag;
            return result;
        }

        /// <summary>
        /// Each property forwards to its Get method, which returns the stored field without asking
        /// the client again.
        /// </summary>
        public bool AuthLoginSupported { get { SmtpExtensionInfo self = this; return self.GetAuthLoginSupported(); } }
        public bool AuthPlainSupported { get { SmtpExtensionInfo self = this; return self.GetAuthPlainSupported(); } }
        public bool EhloSupported { get { SmtpExtensionInfo self = this; return self.GetEhloSupported(); } }
        public bool BinarySupported { get { SmtpExtensionInfo self = this; return self.GetBinarySupported(); } }
        public bool ChunkingSupported { get { SmtpExtensionInfo self = this; return self.GetChunkingSupported(); } }
        public bool DsnSupported { get { SmtpExtensionInfo self = this; return self.GetDsnSupported(); } }
        public int MaxMessageSize { get { SmtpExtensionInfo self = this; return self.GetMaxMessageSize(); } }
        public bool SaslLoginSupported { get { SmtpExtensionInfo self = this; return self.GetSaslLoginSupported(); } }
        public bool SizeSupported { get { SmtpExtensionInfo self = this; return self.GetSizeSupported(); } }
        public bool StatusCodesSupported { get { SmtpExtensionInfo self = this; return self.GetStatusCodesSupported(); } }
    }
}
