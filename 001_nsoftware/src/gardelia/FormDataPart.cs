namespace gardelia {
    internal sealed class FormDataPart : MimePart {
        private string name;
        public FormDataPart() : this("", "") {
        }
        /// <summary>
        /// Set only by SetContentType, to whether its argument has a value; SetContentTypeOnly
        /// leaves it unchanged, so HasContentType reflects the last SetContentType call.
        /// </summary>
        private bool bPartNameContentType = false;
        public FormDataPart(string partName, string fieldName) {
            SetPartName(partName);
            SetName(fieldName);
            SetParameterName("form-data");
        }
        /// <summary>
        /// Always empty, so the name is never derived from a filename.
        /// </summary>
        protected internal override string GetParameterNameFromFilename() {
            return "";
        }
        public string GetName() {
            return name;
        }
        public void SetName(string fieldName) {
            name = fieldName;
        }
        public override void SetContentType(string contentType) {
            bPartNameContentType = StringUtils.HasValue(contentType);
            base.SetContentType(contentType);
            // Extra header lines are dropped on each SetContentType call; SetContentTypeOnly keeps
            // them.
            aAdditionalHeaderLines.Clear();
        }
        public void SetContentTypeOnly(string contentType) {
            base.SetContentType(contentType);
        }
        public bool HasContentType() {
            return bPartNameContentType;
        }        
        public override object Clone() {
            // Shallow copy: referenced objects are shared with the original.
            return MemberwiseClone();
        }
    }
}
