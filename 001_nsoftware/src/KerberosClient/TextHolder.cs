/*
 * Wraps one string that can be changed and starts as "" unless one is given. Clone copies it, and
 * a later SetValue on either object leaves the other unchanged.
 */
namespace KerberosClient {
    internal class TextHolder : MailEntity {
        private string value;
        public TextHolder(string value) {
            this.value = value;
        }
        public TextHolder() {
            this.value = "";
        }

        public string GetValue() {
            return this.value;
        }

        public void SetValue(string value) {
            this.value = value;
        }

        public override object Clone() {
            return base.MemberwiseClone();
        }

    }
}
