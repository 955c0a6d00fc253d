/*
 * Holds one calendar event's text properties, an enabled flag and a numeric event type, with plain
 * getters and setters. SetEventType is the only setter that checks its input. ParseParameters
 * turns the comma-separated parameter text into two index-aligned lists, so SetParameterText must
 * be called before it for the lists to reflect new text.
 */
using System;
using Asn1Support;

namespace CertificateTools {
    internal class CalendarEventItem {
        /// <summary>
        /// Error code passed to NativeException when SetEventType gets a value outside its accepted
        /// range.
        /// </summary>
        public const int InvalidEventTypeCode = 222;
        public const int TypeNone = 0;
        public const int TypeOne = 1;
        public const int TypeTwo = 2;
        public const int TypeThree = 3;
        public const int TypeFour = 4;
        public const int TypeFive = 5;

        public CalendarEventItem() {
            eventType = 0;
            enabled = true;
        }

        public void SetEnabled(bool value) {
            enabled = value;
        }
        public void SetSummary(string value) {
            summary = value;
        }
        public void SetDescription(string value) {
            description = value;
        }
        public void SetLocation(string value) {
            location = value;
        }
        public void SetOrganizer(string value) {
            organizer = value;
        }
        public void SetUrl(string value) {
            url = value;
        }
        public void SetStatus(string value) {
            status = value;
        }
        public void SetParameterText(string value) {
            parameterText = value;
        }
        public void SetRrule(string value) {
            rrule = value;
        }
        public void SetTags(string value) {
            tags = value;
        }
        public void SetEventType(int newEventType) {
            // Accepts 0 through 4; for example -1 or 5 throws with code 222 and leaves the current
            // type unchanged.
            if (newEventType < 0 || newEventType >= 5)
                throw new NativeException(222, "Invalid EventType enumeration.");
            eventType = newEventType;
        }

        public bool IsEnabled() {
            return enabled;
        }
        public string GetSummary() {
            return summary;
        }
        public string GetDescription() {
            return description;
        }
        public string GetLocation() {
            return location;
        }
        public string GetOrganizer() {
            return organizer;
        }
        public string GetUrl() {
            return url;
        }
        public string GetStatus() {
            return status;
        }
        public string GetParameterText() {
            return parameterText;
        }
        public string GetRrule() {
            return rrule;
        }
        public string GetTags() {
            return tags;
        }
        public int GetEventType() {
            return eventType;
        }

        /// <summary>
        /// Replaces both lists on every call, so earlier results are discarded. Each
        /// comma-separated token is split at its first '=' only, and both sides are trimmed; a
        /// token with no '=' becomes a name with an empty value. For example "a=1, b ,c=x=y" gives
        /// names a, b, c and values 1, empty, x=y.
        /// </summary>
        public void ParseParameters() {
            ParameterNames = new ObjectList();
            ParameterValues = new ObjectList();

            StringTokenizer tokenizer = new StringTokenizer(parameterText, ",", false);
            while(tokenizer.HasMoreTokens()) {
                string token = tokenizer.NextToken();
                int index = token.IndexOf("=", StringComparison.Ordinal);
                if (index == -1) {
                    ParameterNames.Add(token.Trim());
                    ParameterValues.Add("");
                } else {
                    ParameterNames.Add(StringUtil.Substring(token, 0, index).Trim());
                    ParameterValues.Add(StringUtil.SubstringFrom(token, index + 1).Trim());
                }
            }
        }
        /// <summary>
        /// Shallow copy: the clone shares the ParameterNames and ParameterValues list objects with
        /// the original, so changing one list's contents affects both.
        /// </summary>
        public object Clone() {
            return MemberwiseClone();
        }
        
        /// <summary>
        /// Filled only by ParseParameters and null until it first runs; entry i of each list comes
        /// from the same token.
        /// </summary>
        public ObjectList ParameterNames;
        public ObjectList ParameterValues;
        private int eventType;
        private string summary = "";
        private string description = "";
        private string location = "";
        private string organizer = "";
        private string url = "";
        private string status = "";
        private string parameterText = "";
        private string rrule = "";
        private string tags = "";
        private bool enabled = true;
    }
}
