/*
 * Holds the state of a CMS/CAdES signing and validation session. The state covers the signed-data
 * sources (file name, stream or bytes), the option flags passed to the CAdES processor, and the
 * default and current attribute lists. It also holds the open signed message, a stream that may be
 * owned, and a certificate validator. ResetState puts the flags back to their default values. It
 * disposes the message and the validator, and disposes the stream only when OwnsStream is set. The
 * getters and setters give plain access to these fields.
 */
namespace Core {
    public partial class CadesDocument : ValidationSession {
        /// <summary>
        /// DataFileName, DataStream and DataBytes are alternative sources for detached content. The
        /// open routines reject a file name and a stream given together.
        /// </summary>
        protected internal string DataFileName;
        protected internal System.IO.Stream DataStream;
        protected internal byte[] DataBytes;
        protected internal bool ContentIsHash;
        protected internal bool Detached;
        protected internal bool ExtractContent;
        protected internal bool DeepTimestampValidation;
        protected internal bool DeepCountersignatureValidation;
        protected internal bool AllowPartialValidationInfo;
        protected internal bool SkipValidationTimestampedSignatures;
        protected internal bool ReportInvalidTimestamps;
        protected internal bool AddReferenceToSigningCert;
        protected internal bool AddReferencesToIrrevocableCerts;
        protected internal bool AddReferencesToAllUsedCertsAndRevInfo;
        protected internal bool UseArchivalTimestampV3;
        protected internal bool UseUndefSize;
        protected internal bool SuppressValuesInC;
        protected internal bool OpenReadOnly;
        /// <summary>
        /// The Default lists belong to the document. The Current lists point either to them or to
        /// the lists of the selected signature.
        /// </summary>
        protected internal RawAttributeList DefaultSignedAttributes;
        protected internal RawAttributeList CurrentSignedAttributes;
        protected internal RawAttributeList DefaultUnsignedAttributes;
        protected internal RawAttributeList CurrentUnsignedAttributes;
        /// <summary>
        /// Counts nested opens. The message is loaded only when this goes from 0 to 1, and saved
        /// only when a close brings it back to 0.
        /// </summary>
        protected internal int OpenCount;
        protected internal SBCMS.TElSignedCMSMessage SignedMessage;
        /// <summary>
        /// Either the data stream or the input stream kept alive while the message is open.
        /// </summary>
        protected internal System.IO.Stream OwnedStream;
        /// <summary>
        /// True only when OwnedStream was opened or built here and is not a stream the caller
        /// supplied. Only then may it be disposed.
        /// </summary>
        protected internal bool OwnsStream;
        protected internal SBCertValidator.TElX509CertificateValidator FCertificateValidator;
        internal void ResetState() {
            DefaultSignedAttributes.Clear();
            DefaultUnsignedAttributes.Clear();
            DataFileName = "";
            DataStream = null;
            DataBytes = ValueUtilities.EmptyBytes();
            ContentIsHash = false;
            ExtractContent = false;
            DeepTimestampValidation = true;
            DeepCountersignatureValidation = true;
            AllowPartialValidationInfo = false;
            SkipValidationTimestampedSignatures = true;
            ReportInvalidTimestamps = true;
            AddReferenceToSigningCert = false;
            AddReferencesToIrrevocableCerts = false;
            AddReferencesToAllUsedCertsAndRevInfo = false;
            UseArchivalTimestampV3 = true;
            UseUndefSize = true;
            SuppressValuesInC = false;
            OpenReadOnly = false;
            OpenCount = 0;
            // Going through an object local lets DisposeAndNull dispose the field and null it, and
            // the result is then cast back.
            object disp = SignedMessage;
            ValueUtilities.DisposeAndNull( ref disp);
            SignedMessage = (SBCMS.TElSignedCMSMessage)disp;
            // A stream the caller supplied is left open.
            if (OwnsStream) {
                disp = OwnedStream;
                ValueUtilities.DisposeAndNull( ref disp);
                OwnedStream = (System.IO.Stream)disp;
            }
            // Cleared even when the stream was not disposed, so no stale reference survives the
            // reset.
            OwnedStream = null;
            OwnsStream = false;
            disp = FCertificateValidator;
            ValueUtilities.DisposeAndNull( ref disp);
            FCertificateValidator = (SBCertValidator.TElX509CertificateValidator)disp;
        }
        public string GetDataFileName() {
            string result;
            result = DataFileName;
            return result;
        }
        public void SetDataFileName(string value) {
            DataFileName = value;
        }
        public System.IO.Stream GetDataStream() {
            System.IO.Stream result;
            result = DataStream;
            return result;
        }
        public void SetDataStream(System.IO.Stream value) {
            DataStream = value;
        }
        public byte[] GetDataBytes() {
            byte[] result;
            result = DataBytes;
            return result;
        }
        public void SetDataBytes(byte[] value) {
            // The incoming array goes through CloneBytes before it is stored.
            DataBytes = ValueUtilities.CloneBytes( value);
        }
        public bool GetContentIsHash() {
            bool result;
            result = ContentIsHash;
            return result;
        }
        public void SetContentIsHash(bool value) {
            ContentIsHash = value;
        }
        public bool GetDetached() {
            bool result;
            result = Detached;
            return result;
        }
        public void SetDetached(bool value) {
            Detached = value;
        }
        public bool GetExtractContent() {
            bool result;
            result = ExtractContent;
            return result;
        }
        public void SetExtractContent(bool value) {
            ExtractContent = value;
        }
        public RawAttributeList GetSignedAttributes() {
            RawAttributeList result;
            // Returns the list that is bound now. BindActiveStores and ApplyInfoTypes switch it
            // between the default list and a signature's own list.
            result = CurrentSignedAttributes;
            return result;
        }
        public RawAttributeList GetUnsignedAttributes() {
            RawAttributeList result;
            result = CurrentUnsignedAttributes;
            return result;
        }
        public InternalSignatureList GetSignatureList() {
            InternalSignatureList result;
            // The cast through object works because CreateSignatureList creates an
            // InternalSignatureList.
            result = (InternalSignatureList)(object)ActiveSignatures;
            return result;
        }
    }
}
