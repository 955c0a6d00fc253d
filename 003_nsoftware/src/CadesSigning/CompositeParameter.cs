/*
 * Holds five switchable parameter objects and three fixed extra ones, along with four indexes, two
 * flags, a level and a label. Each switchable object has an owned slot instance and an Active
 * reference. The constructor points every Active reference at its slot. The public properties read
 * the Active reference, and their setters go through the Set methods, which either pass a new
 * source to the slot's _pTB and point Active back at the slot, or set Active to null.
 * DetachChildren sends each owned instance through ErrorUtils._0RA before handing on to the base
 * class.
 */
namespace CadesSigning
{
    public class CompositeParameter : ParameterBase
    {
        /// <summary>
        /// Owned instance behind PrimaryAlgorithm; it is created once in the constructor and reused
        /// by every non-null assignment, while ActivePrimary decides whether the property exposes
        /// it or null.
        /// </summary>
        protected internal CertificateCollection PrimarySlot;

        protected internal CertificateCollection SecondarySlot;

        protected internal ChainSettings KeyDerivationSlot;

        protected internal CipherNode CipherSlot;

        protected internal CertificateCollection TertiarySlot;

        /// <summary>
        /// Reference the PrimaryAlgorithm getter returns; the Set methods only ever assign it
        /// PrimarySlot or null, never the object a caller passed in.
        /// </summary>
        protected internal CertificateCollection ActivePrimary;

        protected internal CertificateCollection ActiveSecondary;

        protected internal ChainSettings ActiveKeyDerivation;

        protected internal CipherNode ActiveCipher;

        protected internal CertificateCollection ActiveTertiary;

        protected internal int FirstIndexValue;

        protected internal int SecondIndexValue;

        protected internal int ThirdIndexValue;

        protected internal int FourthIndexValue;

        protected internal bool LockedFlag;

        protected internal bool EnabledFlag;

        protected internal int LevelValue;

        protected internal string LabelText;

        /// <summary>
        /// The extra stores are created in the constructor and only exposed through getters, so
        /// they have no Active counterpart and cannot be replaced or nulled through this class's
        /// public members.
        /// </summary>
        protected internal CertificateCollection ExtraAlgorithmStore;

        protected internal ChainSettings ExtraKeyDerivationStore;

        protected internal CipherNode ExtraCipherStore;

        /// <summary>
        /// Each Active reference starts aliased to its slot, so a fresh instance's getters return
        /// non-null owned objects; the defaults are enabled, unlocked, level 1, an empty label and
        /// all indexes 0.
        /// </summary>
        public CompositeParameter() : base()
        {
            PrimarySlot = new CertificateCollection();
            SecondarySlot = new CertificateCollection();
            KeyDerivationSlot = new ChainSettings();
            CipherSlot = new CipherNode();
            TertiarySlot = new CertificateCollection();
            ActivePrimary = PrimarySlot;
            ActiveSecondary = SecondarySlot;
            ActiveKeyDerivation = KeyDerivationSlot;
            ActiveCipher = CipherSlot;
            ActiveTertiary = TertiarySlot;
            ExtraAlgorithmStore = new CertificateCollection();
            ExtraKeyDerivationStore = new ChainSettings();
            ExtraCipherStore = new CipherNode();
            FirstIndexValue = 0;
            SecondIndexValue = 0;
            ThirdIndexValue = 0;
            FourthIndexValue = 0;
            LockedFlag = false;
            EnabledFlag = true;
            LabelText = "";
            LevelValue = 1;
        }

        /// <summary>
        /// Each owned instance is boxed into a local object, passed by reference to ErrorUtils._0RA
        /// and cast back, so whatever that call leaves in the variable, including null, becomes the
        /// field's new value; the base class runs only after all eight fields are handled.
        /// </summary>
        public override void DetachChildren()
        {
            object o = PrimarySlot;
            ErrorUtils._0RA(ref o);
            PrimarySlot = (CertificateCollection)o;
            o = SecondarySlot;
            ErrorUtils._0RA(ref o);
            SecondarySlot = (CertificateCollection)o;
            o = KeyDerivationSlot;
            ErrorUtils._0RA(ref o);
            KeyDerivationSlot = (ChainSettings)o;
            o = CipherSlot;
            ErrorUtils._0RA(ref o);
            CipherSlot = (CipherNode)o;
            o = TertiarySlot;
            ErrorUtils._0RA(ref o);
            TertiarySlot = (CertificateCollection)o;
            o = ExtraAlgorithmStore;
            ErrorUtils._0RA(ref o);
            ExtraAlgorithmStore = (CertificateCollection)o;
            o = ExtraKeyDerivationStore;
            ErrorUtils._0RA(ref o);
            ExtraKeyDerivationStore = (ChainSettings)o;
            o = ExtraCipherStore;
            ErrorUtils._0RA(ref o);
            ExtraCipherStore = (CipherNode)o;
            base.DetachChildren();
        }

        /// <summary>
        /// Assigning the reference that is already active does nothing, which also covers handing
        /// back the slot object obtained from the getter. Null turns the property off without
        /// discarding PrimarySlot. Any other source is passed to PrimarySlot._pTB, after which the
        /// getter returns PrimarySlot rather than source. Example: set null, then set a collection
        /// c, and the getter yields PrimarySlot again, not c.
        /// </summary>
        protected internal void SetPrimary(CertificateCollection source)
        {
            if ((object)source != (object)ActivePrimary)
            {
                if (source != null)
                {
                    // The PrimarySlot field itself is not reassigned here, so it refers to the
                    // same object before and after this call.
                    PrimarySlot._pTB((KeyListBase)source);
                    ActivePrimary = PrimarySlot;
                }
                else
                {
                    // Only the Active reference is cleared; PrimarySlot keeps its object for a
                    // later non-null assignment.
                    ActivePrimary = null;
                }
            }
        }

        /// <summary>
        /// Follows the same rules as SetPrimary, applied to SecondarySlot and ActiveSecondary.
        /// </summary>
        protected internal void SetSecondary(CertificateCollection source)
        {
            if ((object)source != (object)ActiveSecondary)
            {
                if (source != null)
                {
                    SecondarySlot._pTB((KeyListBase)source);
                    ActiveSecondary = SecondarySlot;
                }
                else
                {
                    ActiveSecondary = null;
                }
            }
        }

        /// <summary>
        /// Follows the same rules as SetPrimary, applied to TertiarySlot and ActiveTertiary.
        /// </summary>
        protected internal void SetTertiary(CertificateCollection source)
        {
            if ((object)source != (object)ActiveTertiary)
            {
                if (source != null)
                {
                    TertiarySlot._pTB((KeyListBase)source);
                    ActiveTertiary = TertiarySlot;
                }
                else
                {
                    ActiveTertiary = null;
                }
            }
        }

        /// <summary>
        /// Follows the same rules as SetPrimary; the ChainSettings source is cast to KeyListBase
        /// for _pTB, as the certificate and cipher sources are.
        /// </summary>
        protected internal void SetKeyDerivation(ChainSettings source)
        {
            if ((object)source != (object)ActiveKeyDerivation)
            {
                if (source != null)
                {
                    KeyDerivationSlot._pTB((KeyListBase)source);
                    ActiveKeyDerivation = KeyDerivationSlot;
                }
                else
                {
                    ActiveKeyDerivation = null;
                }
            }
        }

        /// <summary>
        /// Follows the same rules as SetPrimary, applied to CipherSlot and ActiveCipher.
        /// </summary>
        protected internal void SetCipher(CipherNode source)
        {
            if ((object)source != (object)ActiveCipher)
            {
                if (source != null)
                {
                    CipherSlot._pTB((KeyListBase)source);
                    ActiveCipher = CipherSlot;
                }
                else
                {
                    ActiveCipher = null;
                }
            }
        }

        /// <summary>
        /// Reads the Active reference, so it can return null after a null assignment; the five
        /// switchable properties all work this way.
        /// </summary>
        public CertificateCollection TertiaryAlgorithm
        {
            get
            {
                return ActiveTertiary;
            }
            set
            {
                SetTertiary(value);
            }
        }

        public CertificateCollection SecondaryAlgorithm
        {
            get
            {
                return ActiveSecondary;
            }
            set
            {
                SetSecondary(value);
            }
        }

        public CertificateCollection PrimaryAlgorithm
        {
            get
            {
                return ActivePrimary;
            }
            set
            {
                SetPrimary(value);
            }
        }

        public ChainSettings KeyDerivation
        {
            get
            {
                return ActiveKeyDerivation;
            }
            set
            {
                SetKeyDerivation(value);
            }
        }

        public CipherNode Cipher
        {
            get
            {
                return ActiveCipher;
            }
            set
            {
                SetCipher(value);
            }
        }

        /// <summary>
        /// Returns the store object created in the constructor unless DetachChildren has changed
        /// the field.
        /// </summary>
        public CertificateCollection ExtraAlgorithm
        {
            get
            {
                return ExtraAlgorithmStore;
            }
        }

        public ChainSettings ExtraKeyDerivation
        {
            get
            {
                return ExtraKeyDerivationStore;
            }
        }

        public CipherNode ExtraCipher
        {
            get
            {
                return ExtraCipherStore;
            }
        }

        /// <summary>
        /// This property and the index, flag, label and level properties after it store and return
        /// values unchanged, with no range or null checks.
        /// </summary>
        public int FirstIndex
        {
            get
            {
                return FirstIndexValue;
            }
            set
            {
                FirstIndexValue = value;
            }
        }

        public int SecondIndex
        {
            get
            {
                return SecondIndexValue;
            }
            set
            {
                SecondIndexValue = value;
            }
        }

        public int ThirdIndex
        {
            get
            {
                return ThirdIndexValue;
            }
            set
            {
                ThirdIndexValue = value;
            }
        }

        public int FourthIndex
        {
            get
            {
                return FourthIndexValue;
            }
            set
            {
                FourthIndexValue = value;
            }
        }

        public bool IsLocked
        {
            get
            {
                return LockedFlag;
            }
            set
            {
                LockedFlag = value;
            }
        }

        public bool IsEnabled
        {
            get
            {
                return EnabledFlag;
            }
            set
            {
                EnabledFlag = value;
            }
        }

        public string Label
        {
            get
            {
                return LabelText;
            }
            set
            {
                LabelText = value;
            }
        }

        public int Level
        {
            get
            {
                return LevelValue;
            }
            set
            {
                LevelValue = value;
            }
        }
    }
}
