/*
 * Stores one mail address with an optional display name and group, plus a kind (0 unspecified, 1
 * sender, 2 recipient), and formats it for a header line. Equals2 compares only the address text
 * and the kind.
 */
namespace KerberosClient {
    internal class EmailAddress : MailEntity {
        private string displayName = "";
        private string address = "";
        private string group = "";
        public const int Unspecified = 0;
        public const int Sender = 1;
        public const int Recipient = 2;
        public EmailAddress() : this("", "", "", 0) { }
        public EmailAddress(string address) : this("", address, "", 0){}
        public EmailAddress(string address, int kind) : this("", address, "", kind) { }
        /// <summary>
        /// Arguments are stored as given, nulls included. FormatAddress reads displayName.Length
        /// and Equals2 calls address.Equals, so both fields need non-null values.
        /// </summary>
        public EmailAddress(string displayName, string address, string group, int kind){
            this.displayName = displayName;
            this.address = address;
            this.group = group;
            this.kind = kind;
        }
        public string GetDisplayName2() {
            return this.displayName;
        }
        public string GetAddress() {
            return this.address;
        }
        public string GetGroup() {
            return this.group;
        }
        private int kind;
        public int GetKind() {
            return this.kind;
        }
        public void SetDisplayName(string displayName){
            this.displayName = displayName;
        }
        public void SetAddress(string address) {
            this.address = address;
        }
        public void SetGroup(string group) {
            this.group = group;
        }
        public void SetKind(int kind) {
            this.kind = kind;
        }
        /// <summary>
        /// A display name N with address A gives "N" &lt;A&gt;, the name quoted and the address in
        /// angle brackets. An empty display name gives the bare address A.
        /// </summary>
        public string FormatAddress(){
            if (this.displayName.Length > 0){
                return ("\"" + this.displayName + "\" <" + this.address + ">");
            }
            return this.address;
        }
        /// <summary>
        /// The address comparison is case-sensitive, and displayName and group are ignored, so two
        /// entries that differ only in name count as equal.
        /// </summary>
        public override bool Equals2(object obj) {
            if (obj is EmailAddress) {
                EmailAddress other = (EmailAddress) obj;
                return (this.address.Equals(other.GetAddress()) && (this.kind == other.GetKind()));
            }
            return false;
        }
        public override int GetHashCode(){
            return base.GetHashCode();
        }
        public override object Clone() {
            return base.MemberwiseClone();
        }
    }
}
