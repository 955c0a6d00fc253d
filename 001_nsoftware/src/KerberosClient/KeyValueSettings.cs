/*
 * Holds a comma-separated raw parameter string with a section name, a label and an enabled flag,
 * and ParseParameters turns the raw text into parallel Keys and Values lists. Keys and Values stay
 * null until ParseParameters runs, and each call replaces both lists, so changes to the raw text
 * only show after reparsing.
 */
using System;

namespace KerberosClient {
    internal class KeyValueSettings {
        public IPWorks.KeyChecks.ObjectList Keys;
        public IPWorks.KeyChecks.ObjectList Values;
        private string rawText = "";
        private string sectionName = "";
        private string sectionLabel = "";
        private bool enabled = true;
        // Constructors
        public KeyValueSettings() {
            enabled = true;
        }
        // Methods
        public void SetEnabled(bool e) {
            enabled = e;
        }
        public void SetRawText(string e) {
            rawText = e;
        }
        public void SetSectionName(string e) {
            sectionName = e;
        }
        public void SetSectionLabel(string e) {
            sectionLabel = e;
        }
        public bool GetEnabled() {
            return enabled;
        }
        public string GetRawText() {
            return rawText;
        }
        public string GetSectionName() {
            return sectionName;
        }
        public string GetSectionLabel() {
            return sectionLabel;
        }
        public void ParseParameters() {
            Keys = new IPWorks.KeyChecks.ObjectList();
            Values = new IPWorks.KeyChecks.ObjectList();
            // Tokens are split on commas, and each one yields exactly one key and one value, so
            // the same index in Keys and Values always refers to the same pair.
            IPWorks.KeyChecks.StringTokenizer tokenizer = new IPWorks.KeyChecks.StringTokenizer(rawText, ",", false);
            while (tokenizer._Qkd()) {
                string token = tokenizer._VYe();
                // IndexOf finds the first '=' only, so a token like "a=b=c" is split at the first
                // '=' and any later '=' stays on the value side.
                int index = token.IndexOf("=", StringComparison.Ordinal);
                // A token with no '=' still counts as a key, paired with an empty value; for
                // example "x=1,flag" gives keys "x" and "flag", with the value of "flag" set to
                // "".
                if (index == -1) {
                    Keys.Add(token.Trim());
                    Values.Add("");
                }
                else {
                    Keys.Add(TextUtil._2QC(token, 0, index).Trim());
                    Values.Add(TextUtil._0aD(token, index + 1).Trim());
                }
            }
        }
        public object ShallowCopy() {
            // MemberwiseClone copies field references, so the copy shares the same Keys and Values
            // list objects with the original.
            return MemberwiseClone();
        }
    }
}
