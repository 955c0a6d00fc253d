/*
 * Holds the state shared by CMS properties: whether the property is included, whether it is
 * signed, whether its value should be recalculated, and a raw value buffer. GetObjectID and
 * GetValue are virtual and return empty arrays at this level. SetValue fills the buffer that
 * RawValue exposes and Destroy releases.
 */
namespace SBCMS
{
    public class TElCMSProperty : SBBaseClasses.TSBDisposableBase
    {
        protected internal bool FIncluded;
        protected internal bool FSigned;
        protected internal byte[] FValue;
        protected internal bool FRecalculateValue;
        // OID of the property type
        protected internal virtual byte[] GetObjectID()
        {
            byte[] result = SBUtils.__Global.EmptyArray();

            return result;
        }

        protected internal virtual byte[] GetValue()
        {
            byte[] result = SBUtils.__Global.EmptyArray();

            return result;
        }

        protected internal virtual void SetValue(byte[] Value)
        {
            // Writes FValue, the buffer that RawValue returns and Destroy releases. The base
            // GetValue never reads it.
            FValue = SBBufferUtils.__Global.CloneArray(Value);
        }

        /// <summary>
        /// A new property starts neither included nor signed, with RecalculateValue true. FValue
        /// stays unset until SetValue runs.
        /// </summary>
        public TElCMSProperty() : base()
        {
            FIncluded = false;
            FSigned = false;
            FRecalculateValue = true;
        }

        public override void Destroy()
        {
            // Releases the value buffer before the base teardown runs.
            SBUtils.__Global.ReleaseArray(ref FValue);

            base.Destroy();
        }

        public bool Included
        {
            get { return FIncluded; }
            set { FIncluded = value; }
        }

        public bool Signed
        {
            get { return FSigned; }
            set { FSigned = value; }
        }

        public bool RecalculateValue
        {
            get { return FRecalculateValue; }
            set { FRecalculateValue = value; }
        }

        /// <summary>
        /// Returns FValue directly rather than calling GetValue. It may be null if SetValue was
        /// never called.
        /// </summary>
        public byte[] RawValue
        {
            get { return FValue; }
        }
    }
}
