/*
 * Exposes SAML signature and encryption options as a public settings object whose properties all
 * forward to an internal SettingsData that holds them as plain fields. Each public accessor calls
 * the matching Get or Set method on that instance and rethrows any SecureBlackboxErrorBase it
 * raises as a SecureBlackboxException, so callers see only the public exception type. SettingsData
 * starts with empty method strings, flags of 33 and a signature policy of 0, and copies all six
 * fields in CopyFrom. The wrapper either creates its own SettingsData or adopts one passed in
 * internally, and Dispose disposes that instance and drops the reference.
 */
using System;
using System.ComponentModel;
using Core;

namespace nsoftware.SecureBlackbox
{
    /// <summary>
    /// A collection of signature and encryption defaults used by SAML IdPs/SPs.
    /// </summary>
    public class SAMLSecuritySettings : System.ICloneable, IDisposable, IDesignerProperties
    {
        /// <summary>
        /// The single backing store for every property; both constructors set it, Unwrap returns it
        /// and Dispose sets it to null.
        /// </summary>
        private SettingsData instance;

        #region Constructors and Methods

        /// <summary>
        /// Starts with a fresh SettingsData, so a new object's initial values come from that
        /// constructor.
        /// </summary>
        public SAMLSecuritySettings()
        {
            instance = new SettingsData();
        }

        /// <summary>
        /// Adopts the given instance without copying it, so changes made through this wrapper and
        /// through any other holder of the same SettingsData are visible to both.
        /// </summary>
        internal SAMLSecuritySettings(SettingsData instance)
        {
            this.instance = instance;
        }

        /// <summary>
        /// Returns the live backing instance rather than a copy; setting values on the result
        /// changes this object's settings.
        /// </summary>
        internal SettingsData Unwrap()
        {
            return instance;
        }

        #endregion



        #region Configurable Properties

        /// <summary>
        /// Designers and serializers compare the current value with this attribute to decide
        /// whether the property was changed; the attribute itself assigns nothing to the field.
        /// </summary>
        [DefaultValue("")]
        public String CanonicalizationMethod
        {
            get
            {
                // The same try/catch shape wraps every getter and setter in this class: only
                // SecureBlackboxErrorBase is translated, and any other exception propagates
                // unchanged.
                try
                {
                    return instance.GetCanonicalizationMethod();
                }
                catch (SecureBlackboxErrorBase instanceE)
                {
                    throw new SecureBlackboxException(instanceE);
                }
            }
            set
            {
                try
                {
                    instance.SetCanonicalizationMethod(value);
                }
                catch (SecureBlackboxErrorBase instanceE)
                {
                    throw new SecureBlackboxException(instanceE);
                }
            }
        }

        [DefaultValue("")]
        public String DigestMethod
        {
            get
            {
                try
                {
                    return instance.GetDigestMethod();
                }
                catch (SecureBlackboxErrorBase instanceE)
                {
                    throw new SecureBlackboxException(instanceE);
                }
            }
            set
            {
                try
                {
                    instance.SetDigestMethod(value);
                }
                catch (SecureBlackboxErrorBase instanceE)
                {
                    throw new SecureBlackboxException(instanceE);
                }
            }
        }

        [DefaultValue("AES256")]
        public String EncryptionMethod
        {
            get
            {
                try
                {
                    return instance.GetEncryptionMethod();
                }
                catch (SecureBlackboxErrorBase instanceE)
                {
                    throw new SecureBlackboxException(instanceE);
                }
            }
            set
            {
                try
                {
                    instance.SetEncryptionMethod(value);
                }
                catch (SecureBlackboxErrorBase instanceE)
                {
                    throw new SecureBlackboxException(instanceE);
                }
            }
        }

        /// <summary>
        /// Stored as a plain int with no range check in SetFlags, so any value, including a
        /// negative one, is kept as given.
        /// </summary>
        [DefaultValue(1)]
        public int Flags
        {
            get
            {
                try
                {
                    return instance.GetFlags();
                }
                catch (SecureBlackboxErrorBase instanceE)
                {
                    throw new SecureBlackboxException(instanceE);
                }
            }
            set
            {
                try
                {
                    instance.SetFlags(value);
                }
                catch (SecureBlackboxErrorBase instanceE)
                {
                    throw new SecureBlackboxException(instanceE);
                }
            }
        }

        [DefaultValue("")]
        public String SigMethod
        {
            get
            {
                try
                {
                    return instance.GetSigMethod();
                }
                catch (SecureBlackboxErrorBase instanceE)
                {
                    throw new SecureBlackboxException(instanceE);
                }
            }
            set
            {
                try
                {
                    instance.SetSigMethod(value);
                }
                catch (SecureBlackboxErrorBase instanceE)
                {
                    throw new SecureBlackboxException(instanceE);
                }
            }
        }

        [DefaultValue(SAMLSignaturePolicies.sspAuto)]
        public SAMLSignaturePolicies SignaturePolicy
        {
            get
            {
                try
                {
                    // The stored int is cast straight to the enum; a number with no matching
                    // member still yields an enum value, only an unnamed one, and raises no
                    // exception.
                    return (SAMLSignaturePolicies)instance.GetSignaturePolicy();
                }
                catch (SecureBlackboxErrorBase instanceE)
                {
                    throw new SecureBlackboxException(instanceE);
                }
            }
            set
            {
                try
                {
                    // Only the enum's underlying number is stored, so SettingsData never deals
                    // with the enum type itself.
                    instance.SetSignaturePolicy((int)value);
                }
                catch (SecureBlackboxErrorBase instanceE)
                {
                    throw new SecureBlackboxException(instanceE);
                }
            }
        }

        #endregion

        #region Standard Methods

        /// <summary>
        /// Disposes the wrapped SettingsData through IDisposable and then clears the field, so a
        /// second call finds null and skips the disposal.
        /// </summary>
        public void Dispose()
        {
            if (instance != null)
            {
                // Take care of any orphaned resources...
                if (instance != null)
                    ((IDisposable)instance).Dispose();
            }

            instance = null;
        }

        /// <summary>
        /// Builds a new wrapper around the object returned by CloneObject on the backing instance,
        /// rather than passing this instance along the way the internal constructor would share it.
        /// </summary>
        public Object Clone()
        {
            return new SAMLSecuritySettings((SettingsData)instance.CloneObject());
        }

        // IDesignerProperties implementation
        // (the following is hidden from users of the class)
        [EditorBrowsable(EditorBrowsableState.Never)]
        public String[] GetDescriptiveProps()
        {
            // Delegates to the backing instance only when it implements IDesignerProperties;
            // otherwise it reports no descriptive properties as an empty array, never null.
            if (instance is IDesignerProperties)
                return ((IDesignerProperties)instance).GetDescriptiveProps();
            else
                return new String[]{};
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool GetShouldSerialize()
        {
            // Uses the same delegation, answering false when the backing instance does not
            // implement IDesignerProperties.
            if (instance is IDesignerProperties)
                return ((IDesignerProperties)instance).GetShouldSerialize();
            else
                return false;
        }

        #endregion
    }
}


namespace Core
{
    /// <summary>
    /// Plain value holder behind SAMLSecuritySettings: six fields, each exposed through a Get/Set
    /// method pair and a property that calls that pair.
    /// </summary>
    public class SettingsData : CloneableItem
    {

        protected internal String canonicalizationMethod;
        protected internal String digestMethod;
        protected internal String encryptionMethod;
        protected internal String sigMethod;
        protected internal int flags;
        protected internal int signaturePolicy;

        /// <summary>
        /// Returns a new SettingsData carrying the constructor's starting values, not a copy of
        /// this one's values; CopyFrom is what transfers values.
        /// </summary>
        public override CloneableItem NewInstance()
        {
            CloneableItem result = (CloneableItem)(new SettingsData());
            return result;
        }

        /// <summary>
        /// Rejects any source that is not a SettingsData through
        /// ValueUtilities.ThrowInvalidObjectType before the casts below.
        /// </summary>
        public override void CopyFrom(CloneableItem source)
        {
            if (!(source is SettingsData))
                ValueUtilities.ThrowInvalidObjectType();
            // Strings are immutable, so copying their references gives the target values that
            // cannot change under it; the two ints are copied by value.
            canonicalizationMethod = ((SettingsData)source).canonicalizationMethod;
            digestMethod = ((SettingsData)source).digestMethod;
            encryptionMethod = ((SettingsData)source).encryptionMethod;
            sigMethod = ((SettingsData)source).sigMethod;
            flags = ((SettingsData)source).flags;
            signaturePolicy = ((SettingsData)source).signaturePolicy;
        }

        public String GetCanonicalizationMethod()
        {
            String result = canonicalizationMethod;
            return result;
        }

        public void SetCanonicalizationMethod(String value)
        {
            canonicalizationMethod = value;
        }

        public String GetDigestMethod()
        {
            String result = digestMethod;
            return result;
        }

        public void SetDigestMethod(String value)
        {
            digestMethod = value;
        }

        public String GetEncryptionMethod()
        {
            String result = encryptionMethod;
            return result;
        }

        public void SetEncryptionMethod(String value)
        {
            encryptionMethod = value;
        }

        public String GetSigMethod()
        {
            String result = sigMethod;
            return result;
        }

        public void SetSigMethod(String value)
        {
            sigMethod = value;
        }

        public int GetFlags()
        {
            int result = flags;
            return result;
        }

        public void SetFlags(int value)
        {
            flags = value;
        }

        public int GetSignaturePolicy()
        {
            int result = signaturePolicy;
            return result;
        }

        public void SetSignaturePolicy(int value)
        {
            signaturePolicy = value;
        }

        /// <summary>
        /// Fixes the starting state: four empty strings, flags of 33 and a signature policy of 0.
        /// </summary>
        public SettingsData()
        {
            canonicalizationMethod = "";
            digestMethod = "";
            encryptionMethod = "";
            sigMethod = "";
            flags = 33;
            signaturePolicy = 0;
        }

        /// <summary>
        /// Adds no cleanup of its own, since every field is a string or an int; it only runs the
        /// base class disposal.
        /// </summary>
        public override void DisposeManaged()
        {
            base.DisposeManaged();
        }

        /// <summary>
        /// Each property below calls the matching Get or Set method instead of touching the field,
        /// so both access paths read and write the same value.
        /// </summary>
        public String CanonicalizationMethod
        {
            get
            {
                SettingsData settings = this;
                return settings.GetCanonicalizationMethod();
            }
            set
            {
                SettingsData settings = this;
                settings.SetCanonicalizationMethod(value);
            }
        }

        public String DigestMethod
        {
            get
            {
                SettingsData settings = this;
                return settings.GetDigestMethod();
            }
            set
            {
                SettingsData settings = this;
                settings.SetDigestMethod(value);
            }
        }

        public String EncryptionMethod
        {
            get
            {
                SettingsData settings = this;
                return settings.GetEncryptionMethod();
            }
            set
            {
                SettingsData settings = this;
                settings.SetEncryptionMethod(value);
            }
        }

        public String SigMethod
        {
            get
            {
                SettingsData settings = this;
                return settings.GetSigMethod();
            }
            set
            {
                SettingsData settings = this;
                settings.SetSigMethod(value);
            }
        }

        public int Flags
        {
            get
            {
                SettingsData settings = this;
                return settings.GetFlags();
            }
            set
            {
                SettingsData settings = this;
                settings.SetFlags(value);
            }
        }

        public int SignaturePolicy
        {
            get
            {
                SettingsData settings = this;
                return settings.GetSignaturePolicy();
            }
            set
            {
                SettingsData settings = this;
                settings.SetSignaturePolicy(value);
            }
        }

    }
}
