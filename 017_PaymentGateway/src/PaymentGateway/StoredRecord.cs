/*
 * Holds a record's label, byte payload and enabled flag, with getters, setters and a shallow copy
 * through Clone.
 */
namespace PaymentGateway {
    sealed class StoredRecord : RecordBase {
        private string label = "";
        private byte[] payload = new byte[0];
        private bool enabled = false;
        public StoredRecord() {
        }
        /// <summary>
        /// Stores the payload exactly as given, without the ByteTransform.C step that SetPayload
        /// applies.
        /// </summary>
        public StoredRecord(string label, byte[] payload, bool enabled) {
            this.label = label;
            this.payload = payload;
            this.enabled = enabled;
        }
        public string GetLabel() {
            return this.label;
        }
        public byte[] GetPayload() {
            return this.payload;
        }
        public bool IsActive() {
            return this.enabled;
        }
        public void SetPayload(byte[] value) {
            // Stores what ByteTransform.C returns for value, not value as passed.
            this.payload = ByteTransform.C(value);
        }
        public void SetEnabled(bool value) {
            this.enabled = value;
        }
        public void SetLabel(string value) {
            this.label = value;
        }
        public override object Clone() {
            // MemberwiseClone copies fields shallowly, so the clone and original share one payload
            // array until either calls SetPayload.
            return this.MemberwiseClone();
        }
    }
}
