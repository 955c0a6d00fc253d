/*
 * Holds nine values for one record, eight strings and a long size, all fixed at construction and
 * read back through one getter each; this class offers no setters. The parameterless constructor
 * fills every string with "" and size with 0, so its getters never yield null. The full
 * constructor stores whatever it is given, nulls included.
 */
namespace KerberosClient {
    internal class DetailedRecord : MailEntity {
        private string title;
        private string author;
        private string category;
        private string message;
        private string location;
        private string version;
        private long size;
        private string checksum;
        private string signature;
        /// <summary>
        /// Parameters come in a different order from the fields (message first, title fifth), so
        /// callers must follow this signature rather than the field layout.
        /// </summary>
        public DetailedRecord(string message, long size, string author, string category, string title, string version, string location, string checksum, string signature) {
            this.title = title;
            this.author = author;
            this.category = category;
            this.message = message;
            this.location = location;
            this.version = version;
            this.size = size;
            this.checksum = checksum;
            this.signature = signature;
        }
        public DetailedRecord() {
            this.title = "";
            this.author = "";
            this.category = "";
            this.message = "";
            this.location = "";
            this.version = "";
            this.size = 0L;
            this.checksum = "";
            this.signature = "";
        }
        public string GetTitle() {
            return this.title;
        }
        public string GetAuthor() {
            return this.author;
        }
        public string GetCategory(){
            return this.category;
        }
        public string GetMessage(){
            return this.message;
        }
        public string GetLocation(){
            return this.location;
        }
        public string GetVersion() {
            return this.version;
        }
        public long GetSize() {
            return this.size;
        }
        public string GetChecksum() {
            return this.checksum;
        }
        public string GetSignature() {
            return this.signature;
        }
        /// <summary>
        /// MemberwiseClone copies each field. Strings are immutable and size is a value, so the
        /// copy shares nothing changeable with the original.
        /// </summary>
        public override object Clone() {
            return base.MemberwiseClone();
        }
    }
}
