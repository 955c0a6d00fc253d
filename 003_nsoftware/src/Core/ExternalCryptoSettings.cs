/*
 * Stores one external crypto configuration as ten public fields and exposes them again through
 * Get/Set method pairs and through properties that wrap those methods, so the field, the method
 * and the property all read and write the same state. Most accessors pass values through
 * unchanged. Charset and Algorithm instead translate between names and the integer CodePage and
 * Code fields through CryptoHelpers. The constructor applies ResetDefaults, so a fresh instance
 * starts with empty strings, false for Active, zero for Level and Build, and the fixed CodePage
 * and Code values.
 */
using System;

namespace Core {
    [ParamInfoAttribute("ExternalCrypto", 286, "")]
    public class ExternalCryptoSettings : CloneableItem {
        public string Name;
        public string Location;
        public int CodePage;
        public int Code;
        public int Level;
        public string Comment;
        public string Tag;
        public bool Active;
        public int Build;
        public string Remarks;

        /// <summary>
        /// Returns a new object that holds only the ResetDefaults values; CopyFrom is what moves
        /// field values across.
        /// </summary>
        public override CloneableItem NewInstance() {
            CloneableItem instance = new ExternalCryptoSettings();
            return instance;
        }
        /// <summary>
        /// Only an ExternalCryptoSettings is accepted as a source. The assignments below copy every
        /// field.
        /// </summary>
        public override void CopyFrom(CloneableItem source) {
            if (!(source is ExternalCryptoSettings)) {
                ValueUtilities.ThrowInvalidObjectType();
            }
            Name = (source as ExternalCryptoSettings).Name;
            Location = (source as ExternalCryptoSettings).Location;
            CodePage = (source as ExternalCryptoSettings).CodePage;
            Level = (source as ExternalCryptoSettings).Level;
            Code = (source as ExternalCryptoSettings).Code;
            Comment = (source as ExternalCryptoSettings).Comment;
            Tag = (source as ExternalCryptoSettings).Tag;
            Active = (source as ExternalCryptoSettings).Active;
            Build = (source as ExternalCryptoSettings).Build;
            Remarks = (source as ExternalCryptoSettings).Remarks;
        }
        /// <summary>
        /// Strings are set to empty rather than null, so getters such as Title and Notes return
        /// empty text on a fresh object.
        /// </summary>
        public void ResetDefaults() { 
            Name = "";
            Location = "";
            CodePage = 28932;
            Code = 32767;
            Level = 0;
            Comment = "";
            Tag = "";
            Active = false;
            Build = 0;
            Remarks = ""; 
        }
        public string GetTitle() {
            string result = Name;
            return result;
        }
        public string GetUrl() {
            string result = Location;
            return result;
        }
        public void SetTitle(string value) {
            Name = value; 
        }
        public void SetUrl(string value) {
            Location = value;
        }
        /// <summary>
        /// The name is produced from CodePage through CryptoHelpers and is not stored, so the text
        /// read back depends on what that helper maps the number to.
        /// </summary>
        public string GetCharset() {
            string result = CryptoHelpers.GetHashAlgorithmName(CodePage);
            return result;
        }
        public void SetCharset(string value) {
            // Null or empty input falls back to the same CodePage that ResetDefaults sets; any
            // other text is converted to a number by CryptoHelpers.
            if (ValueUtilities.IsNullOrEmptyString(value)) {
                CodePage = 28932;
            }
            else {
                CodePage = CryptoHelpers.GetHashAlgorithmId(value);
            }
        }
        public int GetPriority() {
            int result = Level;
            return result;
        }
        public void SetPriority(int value) {
            Level = value;
        }
        public string GetDescription4() {
            string result = Comment;
            return result;
        }
        public void SetDescription(string value) {
            Comment = value;
        }
        /// <summary>
        /// Unlike the other fields, Tag has no wrapping property; the public field itself carries
        /// that name.
        /// </summary>
        public string GetTag() {
            string result = Tag;
            return result;
        }
        public void SetTag(string value) {
            Tag = value;
        }
        public string GetAlgorithm() {
            // Converts Code back to an algorithm name through CryptoHelpers. SetAlgorithm does the
            // reverse and, unlike SetCharset, has no fallback for empty input.
            string result = CryptoHelpers.FindPublicKeyAlgorithmName(Code);
            return result;
        }
        public void SetAlgorithm(string value) {
            Code = CryptoHelpers.FindPublicKeyAlgorithmId(value);
        }
        public bool IsEnabled() {
            bool result = Active;
            return result;
        }
        public void SetEnabled(bool value) {
            Active = value;
        }
        public int GetVersion() {
            int result = Build;
            return result;
        }
        public void SetVersion(int value) {
            Build = value;
        }
        public string GetNotes() {
            string result = Remarks;
            return result;
        }
        public void SetNotes(string value) {
            Remarks = value;
        }
        /// <summary>
        /// Calling ResetDefaults here means no field is left at its language default; the string
        /// fields start empty, not null.
        /// </summary>
        public ExternalCryptoSettings() {
            ExternalCryptoSettings settings = this;
            settings.ResetDefaults();
        }
        public override void DisposeManaged() {
            base.DisposeManaged();
        }

        /// <summary>
        /// Title reads and writes the Name field, and Url reads and writes the Location field,
        /// through the Get/Set pairs above.
        /// </summary>
        public string Title {
            get { 
                ExternalCryptoSettings settings = this;
                return settings.GetTitle();
            }
            set { 
                ExternalCryptoSettings settings = this;
                settings.SetTitle(value);
            }
        }

        public string Url {
            get { 
                ExternalCryptoSettings settings = this;
                return settings.GetUrl();
            }
            set { 
                ExternalCryptoSettings settings = this;
                settings.SetUrl(value);
            }
        }

        public string Charset {
            get { 
                ExternalCryptoSettings settings = this;
                return settings.GetCharset();
            }
            set { 
                ExternalCryptoSettings settings = this;
                settings.SetCharset(value);
            }
        }

        /// <summary>
        /// Priority maps to Level, Description to Comment, Enabled to Active, Version to Build and
        /// Notes to Remarks, each passed through unchanged.
        /// </summary>
        public int Priority {
            get { 
                ExternalCryptoSettings settings = this;
                return settings.GetPriority();
            }
            set { 
                ExternalCryptoSettings settings = this;
                settings.SetPriority(value);
            }
        }

        public string Description {
            get { 
                ExternalCryptoSettings settings = this;
                return settings.GetDescription4();
            }
            set { 
                ExternalCryptoSettings settings = this;
                settings.SetDescription(value);
            }
        }

        /// <summary>
        /// Goes through GetAlgorithm and SetAlgorithm, so the value assigned is kept only as the
        /// integer Code.
        /// </summary>
        public string Algorithm {
            get { 
                ExternalCryptoSettings settings = this;
                return settings.GetAlgorithm();
            }
            set { 
                ExternalCryptoSettings settings = this;
                settings.SetAlgorithm(value);
            }
        }

        public bool Enabled {
            get { 
                ExternalCryptoSettings settings = this;
                return settings.IsEnabled();
            }
            set { 
                ExternalCryptoSettings settings = this;
                settings.SetEnabled(value);
            }
        }

        public int Version {
            get { 
                ExternalCryptoSettings settings = this;
                return settings.GetVersion();
            }
            set { 
                ExternalCryptoSettings settings = this;
                settings.SetVersion(value);
            }
        }

        public string Notes {
            get { 
                ExternalCryptoSettings settings = this;
                return settings.GetNotes();
            }
            set { 
                ExternalCryptoSettings settings = this;
                settings.SetNotes(value);
            }
        }
    }
}
