/*
 * Holds one record of five strings and a long timestamp, plus three optional strings (note, tag,
 * extra), all set at construction and read through getters. The two shorter constructors put ""
 * into every string they are not given, so only values passed in explicitly can be null.
 */
namespace KerberosClient {
    internal class LogRecord : MailEntity {
        private string kind;
        private string target;
        private string source;
        private string recordId;
        private long timestamp;

        private string label;
        private string note;
        private string tag;
        private string extra;

        /// <summary>
        /// Leaves note, tag and extra as "" rather than null, so callers of GetNote, GetTag and
        /// GetExtra need no null check for records built this way.
        /// </summary>
        public LogRecord(string recordId, string label, string kind, string source, string target, long timestamp){
            this.recordId = recordId;
            this.label = label;
            this.kind = kind;
            this.source = source;
            this.target = target;
            this.timestamp = timestamp;
            this.note = "";
            this.tag = "";
            this.extra = "";
        }
        public LogRecord(string recordId, string label, string kind, string source, string target, long timestamp, string note, string tag, string extra){
            this.recordId = recordId;
            this.label = label;
            this.kind = kind;
            this.source = source;
            this.target = target;
            this.timestamp = timestamp;
            this.note = note;
            this.tag = tag;
            this.extra = extra;
        }
        /// <summary>
        /// Every string is "" and the timestamp is 0.
        /// </summary>
        public LogRecord(){
            this.recordId = "";
            this.label = "";
            this.kind = "";
            this.source = "";
            this.target = "";
            this.timestamp = 0L;
            this.note = "";
            this.tag = "";
            this.extra = "";
        }
        public string GetRecordId() {
            return this.recordId;
        }
        public string GetLabel() {
            return this.label;
        }
        public string GetKind() {
            return this.kind;
        }
        public string GetSource() {
            return this.source;
        }
        public string GetTarget() {
            return this.target;
        }
        public long GetTimestamp() {
            return this.timestamp;
        }
        public string GetNote() {
            return this.note;
        }
        public string GetTag() {
            return this.tag;
        }
        public string GetExtra() {
            return this.extra;
        }
        /// <summary>
        /// Every field is a string or a long, so the memberwise copy cannot be changed through the
        /// original.
        /// </summary>
        public override object Clone(){
            return base.MemberwiseClone();
        }
    }
}
