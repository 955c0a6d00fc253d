/*
 * Holds the fields of a timestamp record: nonce, serial number, time, an accuracy split into
 * seconds, milliseconds and microseconds, and a TSA name. The accuracy and the TSA name each have
 * a separate flag that says whether they are in use. Byte arrays are cloned when set and when
 * copied, so the instance never shares a buffer with the caller. A new instance starts with a
 * random 8-byte nonce. Reset empties everything instead, and Assign deep-copies from another
 * instance.
 */
namespace SBTSPCommon
{

    public class TElTSPInfo : SBBaseClasses.TSBDisposableBase
    {
        protected internal byte[] FNonce;
        protected internal byte[] FSerialNumber;
        protected internal System.DateTime FTime;
        protected internal bool FAccuracySet;
        protected internal int FAccuracySec;
        protected internal int FAccuracyMilli;
        protected internal int FAccuracyMicro;
        protected internal SBX509Ext.TElGeneralName FTSAName;
        protected internal bool FTSANameSet;

        protected internal virtual void SetNonce(byte[] Nonce)
        {
            FNonce = SBBufferUtils.__Global.CloneArray(Nonce);
        }

        protected internal void SetSerialNumber(byte[] SN)
        {
            FSerialNumber = SBBufferUtils.__Global.CloneArray(SN);
        }

        public TElTSPInfo() : base()
        {
            FTSAName = new SBX509Ext.TElGeneralName();
            SBUtils.__Global.SetLength(ref FNonce, 8);
            // Fills all 8 bytes. The null guard gives a length of 0 if SetLength left no buffer.
            SBRandom.__Global.SBRndGenerate(FNonce, 0, (FNonce != null) ? ((System.Array)FNonce).Length : 0);
            // Forces the first byte into 1..127 by setting bit 0 and clearing bit 7, so read as a
            // big-endian signed integer the nonce is positive and has no leading zero byte. For
            // example, 0x80 becomes 0x81, then 0x01.
            FNonce[0] = (byte)((FNonce[0] | 1) & 127);
        }

        public override void Destroy()
        {
            // FreeAndNil takes an object by ref, so the field goes through an object-typed
            // temporary and the result is copied back.
            object tmpFNonceTSAName__ = FTSAName;
            SBUtils.__Global.FreeAndNil(ref tmpFNonceTSAName__);
            FTSAName = (SBX509Ext.TElGeneralName)tmpFNonceTSAName__;
            SBUtils.__Global.ReleaseArray(ref FNonce);
            SBUtils.__Global.ReleaseArray(ref FSerialNumber);
            // Owned resources are released before the base class tears itself down.
            base.Destroy();
        }

        public virtual void Assign(TElTSPInfo Source)
        {
            // A null Source also fails this test, so null raises EConvertError rather than a null
            // dereference below.
            if (!(Source is TElTSPInfo))
            {
                throw new SBBaseClasses.EConvertError("Invalid object type");
            }
            FNonce = SBBufferUtils.__Global.CloneArray(Source.FNonce);
            FSerialNumber = SBBufferUtils.__Global.CloneArray(Source.FSerialNumber);
            FTime = Source.FTime;
            FAccuracySet = Source.FAccuracySet;
            FAccuracySec = Source.FAccuracySec;
            FAccuracyMilli = Source.FAccuracyMilli;
            FAccuracyMicro = Source.FAccuracyMicro;
            // Copies into the existing name object instead of replacing it, so references already
            // obtained through TSAName stay valid.
            FTSAName.Assign(Source.FTSAName);
            FTSANameSet = Source.FTSANameSet;
        }

        public virtual void Reset()
        {
            // Leaves the nonce empty; unlike the constructor, Reset does not generate a new random
            // one.
            FNonce = SBUtils.__Global.EmptyArray();
            FSerialNumber = SBUtils.__Global.EmptyArray();
            FTime = SBDateUtils.__Global.EmptyDateTime();
            FAccuracySet = false;
            FAccuracySec = 0;
            FAccuracyMilli = 0;
            FAccuracyMicro = 0;
            // The name object is kept and only its type is cleared, so TSAName stays non-null
            // after Reset.
            FTSAName.NameType = SBX509Ext.TSBGeneralName.gnUnknown;
            FTSANameSet = false;
        }
        public byte[] SerialNumber
        {
            get
            {
                return FSerialNumber;
            }
            set
            {
                SetSerialNumber(value);
            }
        } //property SerialNumber

        public virtual byte[] Nonce
        {
            get
            {
                return FNonce;
            }
            set
            {
                SetNonce(value);
            }
        } //property Nonce

        public virtual System.DateTime Time
        {
            get
            {
                return FTime;
            }
            set
            {
                FTime = value;
            }
        } //property Time

        public virtual int AccuracySec
        {
            get
            {
                return FAccuracySec;
            }
            set
            {
                FAccuracySec = value;
            }
        } //property AccuracySec

        public virtual int AccuracyMilli
        {
            get
            {
                return FAccuracyMilli;
            }
            set
            {
                FAccuracyMilli = value;
            }
        } //property AccuracyMilli

        public virtual int AccuracyMicro
        {
            get
            {
                return FAccuracyMicro;
            }
            set
            {
                FAccuracyMicro = value;
            }
        } //property AccuracyMicro

        public virtual bool AccuracySet
        {
            get
            {
                return FAccuracySet;
            }
            set
            {
                FAccuracySet = value;
            }
        } //property AccuracySet

        /// <summary>
        /// Read-only: callers edit the returned object in place, and must set TSANameSet themselves
        /// for the name to count as present.
        /// </summary>
        public virtual SBX509Ext.TElGeneralName TSAName
        {
            get
            {
                return FTSAName;
            }
        } //property TSAName

        public virtual bool TSANameSet
        {
            get
            {
                return FTSANameSet;
            }
            set
            {
                FTSANameSet = value;
            }
        } //property TSANameSet

        public virtual MetaClass GetMetaClass()
        {
            return MetaClass.Instance;
        }

        public class MetaClass
        {
            public static readonly MetaClass Instance;
            protected internal MetaClass()
            {
            }
            static MetaClass()
            {
                Instance = new MetaClass();
            }

            public virtual System.Type ActualType()
            {
                return typeof(TElTSPInfo);
            }

            /// <summary>
            /// Lets the metaclass singleton be used wherever a System.Type is expected. It yields
            /// typeof(TElTSPInfo), or whatever a subclass's ActualType override returns.
            /// </summary>
            public static implicit operator System.Type(MetaClass aInst)
            {
                return aInst.ActualType();
            }

            /// <summary>
            /// Runs the public constructor, so each instance made here gets its own fresh random
            /// nonce.
            /// </summary>
            public virtual object CreateInstance()
            {
                return new TElTSPInfo();
            }
        }
    } //class TElTSPInfo
}
