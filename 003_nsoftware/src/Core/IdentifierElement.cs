/*
 * Holds the six string parts of a SAML identifier (value, two qualifiers, format, SP-provided ID
 * and the XML element name) and moves them between native SAML ID elements and a flat
 * "Name=value;" string. AssignNative fills the fields from a native element, decrypting encrypted
 * identifiers first with the given handler. ExportNative writes them back into an element the
 * caller has already created. BuildString and Create produce the flat string, and
 * GetPropertyFromString reads one part back out of it. Each instance starts with all fields empty,
 * because the constructor calls ResetFields.
 */
using SBConstants;
using SBStrUtils;
using SBUtils;

namespace Core {
    public class IdentifierElement : CloneableItem {
        protected internal string FormatText;
        protected internal string SpNameQualifierText;
        protected internal string SpProvidedIdText;
        protected internal string ValueText;
        protected internal string NameQualifierText;
        protected internal string IdTypeText;
        /// <summary>
        /// Returns a fresh, empty instance so that the CloneableItem base can create a copy and
        /// then fill it through CopyFrom.
        /// </summary>
        public override CloneableItem NewInstance() { CloneableItem item = new IdentifierElement(); return item; }
        public void ResetFields() {
            // Sets every field to the library's empty value, so that a field the later source does
            // not carry never keeps text from an earlier load.
            ValueText = ValueUtilities.Empty(); NameQualifierText = ValueUtilities.Empty(); SpNameQualifierText = ValueUtilities.Empty(); FormatText = ValueUtilities.Empty(); SpProvidedIdText = ValueUtilities.Empty(); IdTypeText = ValueUtilities.Empty();
        }
        public override void CopyFrom(CloneableItem source) {
            // Any other type, including null, goes to ThrowInvalidObjectType before the casts
            // below can run.
            if (!(source is IdentifierElement)) ValueUtilities.ThrowInvalidObjectType();
            // Reads through the source's public properties, which return the same six fields, so
            // the copy matches the source field for field.
            FormatText = ((IdentifierElement)source).Format; SpNameQualifierText = ((IdentifierElement)source).SPNameQualifier; SpProvidedIdText = ((IdentifierElement)source).SPProvidedID;
            ValueText = ((IdentifierElement)source).Value; NameQualifierText = ((IdentifierElement)source).NameQualifier; IdTypeText = ((IdentifierElement)source).IDType;
        }
        public void AssignNative(SBXMLSAMLCore.TElSAMLID Source, SBXMLSAMLCore.TElSAMLSecurityHandler Handler) {
            // Source is already typed as TElSAMLID, so this test fails only for a null Source.
            if (!(Source is SBXMLSAMLCore.TElSAMLID)) ValueUtilities.ThrowInvalidObjectType();
            ResetFields();
            // The name is taken before any decryption, so for an encrypted identifier IDType
            // records the outer encrypted element's name and not the inner one's.
            IdTypeText = Source.XMLElement.LocalName;
            if (Source is SBXMLSAMLCore.TElSAMLEncryptedIDElement) {
                ((SBXMLSAMLCore.TElSAMLEncryptedIDElement)Source).EncryptedElement.Handler = Handler;
                ((SBXMLSAMLCore.TElSAMLEncryptedIDElement)Source).Decrypt();
                // From here on the decrypted inner identifier replaces the encrypted wrapper, and
                // it is classified by the branches below.
                Source = ((SBXMLSAMLCore.TElSAMLEncryptedIDElement)Source).ID;
            }
            // A base ID element supplies only the two qualifiers, so Value, Format and
            // SPProvidedID keep the empty values set by ResetFields.
            if (Source is SBXMLSAMLCore.TElSAMLBaseIDElement) {
                NameQualifierText = ((SBXMLSAMLCore.TElSAMLBaseIDElement)Source).NameQualifier; SpNameQualifierText = ((SBXMLSAMLCore.TElSAMLBaseIDElement)Source).SPNameQualifier;
            } else if (Source is SBXMLSAMLCore.TElSAMLNameIDElement ||
            Source is SBXMLSAMLCore.TElSAMLIssuerElement) {
                // Issuer elements take the same path as NameID and are read through the NameID
                // type.
                ValueText = (Source as SBXMLSAMLCore.TElSAMLNameIDElement).Value; NameQualifierText = (Source as SBXMLSAMLCore.TElSAMLNameIDElement).NameQualifier; SpNameQualifierText = (Source as SBXMLSAMLCore.TElSAMLNameIDElement).SPNameQualifier;
                FormatText = (Source as SBXMLSAMLCore.TElSAMLNameIDElement).Format; SpProvidedIdText = (Source as SBXMLSAMLCore.TElSAMLNameIDElement).SPProvidedID;
            } else {
                ValueUtilities.ThrowInvalidObjectType();
            }
        }
        /// <summary>
        /// IDType is not written here: the kind of element is fixed by the Dest object the caller
        /// passes in.
        /// </summary>
        public void ExportNative(SBXMLSAMLCore.TElSAMLID Dest, SBXMLSAMLCore.TElSAMLSecurityHandler Handler) {
            if (Dest is SBXMLSAMLCore.TElSAMLBaseIDElement) {
                ((SBXMLSAMLCore.TElSAMLBaseIDElement)Dest).NameQualifier = NameQualifierText; ((SBXMLSAMLCore.TElSAMLBaseIDElement)Dest).SPNameQualifier = SpNameQualifierText;
            } else if (Dest is SBXMLSAMLCore.TElSAMLNameIDElement ||
            Dest is SBXMLSAMLCore.TElSAMLIssuerElement) {
                (Dest as SBXMLSAMLCore.TElSAMLNameIDElement).Value = ValueText; (Dest as SBXMLSAMLCore.TElSAMLNameIDElement).NameQualifier = NameQualifierText; (Dest as SBXMLSAMLCore.TElSAMLNameIDElement).SPNameQualifier = SpNameQualifierText;
                (Dest as SBXMLSAMLCore.TElSAMLNameIDElement).Format = FormatText; (Dest as SBXMLSAMLCore.TElSAMLNameIDElement).SPProvidedID = SpProvidedIdText;
            } else {
                // Dest types other than base ID, NameID and Issuer are rejected.
                ValueUtilities.ThrowInvalidObjectType();
            }
        }
        public virtual string BuildString() {
            // Appends each non-empty field as "Name=value;" in a fixed order: Value,
            // NameQualifier, SPNameQualifier, Format, SPProvidedID, IDType. For example, Value
            // "alice" and Format "f" give "Value=alice;Format=f;" at this point.
            string result; result = ValueUtilities.Empty(); if (!ValueUtilities.IsNullOrEmptyString(ValueText)) result = result + "Value=" + ValueText + ";"; if (!ValueUtilities.IsNullOrEmptyString(NameQualifierText)) result = result + "NameQualifier=" + NameQualifierText + ";"; if (!ValueUtilities.IsNullOrEmptyString(SpNameQualifierText)) result = result + "SPNameQualifier=" + SpNameQualifierText + ";"; if (!ValueUtilities.IsNullOrEmptyString(FormatText)) result = result + "Format=" + FormatText + ";"; if (!ValueUtilities.IsNullOrEmptyString(SpProvidedIdText)) result = result + "SPProvidedID=" + SpProvidedIdText + ";"; if (!ValueUtilities.IsNullOrEmptyString(IdTypeText)) result = result + "IDType=" + IdTypeText + ";";
            // Drops the single trailing semicolon, so the example becomes "Value=alice;Format=f".
            // An element with every field empty yields an empty string.
            if (SBStrUtils.__Global.StringEndsWith(result, new string(';', 1))) result = ValueUtilities.SubstringSafe(result, ValueUtilities.Zero(), (result != null ? result.Length : 0) - 1);
            return result;
        }
        public bool IsEqualTo(object other) {
            bool result = false; if (!(other is IdentifierElement)) return result;

            // The result is true only when all six fields match, compared with the library's
            // StringEquals.
            result = SBStrUtils.__Global.StringEquals(ValueText, ((IdentifierElement)other).Value) &&
            SBStrUtils.__Global.StringEquals(NameQualifierText, ((IdentifierElement)other).NameQualifierText) &&
            SBStrUtils.__Global.StringEquals(SpNameQualifierText, ((IdentifierElement)other).SPNameQualifier) &&
            SBStrUtils.__Global.StringEquals(FormatText, ((IdentifierElement)other).Format) &&
            SBStrUtils.__Global.StringEquals(SpProvidedIdText, ((IdentifierElement)other).SPProvidedID) &&
            SBStrUtils.__Global.StringEquals(IdTypeText, ((IdentifierElement)other).IDType);
            return result;
        }
        public string GetFormat() { string result; result = FormatText; return result; }
        public void SetFormat(string value) { FormatText = value; }
        public string GetSpNameQualifier() { string result; result = SpNameQualifierText; return result; }
        public void SetSpNameQualifier(string value) { SpNameQualifierText = value; }
        public string GetSpProvidedId() { string result; result = SpProvidedIdText; return result; }
        public void SetSpProvidedId(string value) { SpProvidedIdText = value; }
        public string GetValue() { string result; result = ValueText; return result; }
        public void SetValue(string value) { ValueText = value; }
        public string GetNameQualifier() { string result; result = NameQualifierText; return result; }
        public void SetNameQualifier(string value) { NameQualifierText = value; }
        public string GetIdType() { string result; result = IdTypeText; return result; }
        public void SetIdType(string value) { IdTypeText = value; }
        /// <summary>
        /// ResetFields leaves the fields empty rather than null.
        /// </summary>
        public IdentifierElement() { ResetFields(); }
        /// <summary>
        /// Clears nothing: the six fields are reset only by ResetFields.
        /// </summary>
        public virtual void Clear() { }
        public bool IsEmpty() {
            // The result is true only when all six fields are null or empty, which is also the
            // state the constructor leaves.
            bool result = ValueUtilities.IsNullOrEmptyString(ValueText) && ValueUtilities.IsNullOrEmptyString(NameQualifierText) && ValueUtilities.IsNullOrEmptyString(SpNameQualifierText) && ValueUtilities.IsNullOrEmptyString(FormatText) && ValueUtilities.IsNullOrEmptyString(SpProvidedIdText) && ValueUtilities.IsNullOrEmptyString(IdTypeText); return result;
        }
        public static string Create(string value, string idType, string format, string nameQualifier, string spNameQualifier, string spProvidedId) {
            // The temporary instance is disposed in the finally block even if BuildString throws.
            // The output follows BuildString's order, not the order of the parameters.
            string result; IdentifierElement item; object holder = null; item = new IdentifierElement(); try { item.Value = value; item.IDType = idType; item.Format = format; item.NameQualifier = nameQualifier; item.SPNameQualifier = spNameQualifier; item.SPProvidedID = spProvidedId; result = item.BuildString(); return result; } finally { holder = item; ValueUtilities.DisposeAndNull(ref holder); item = (IdentifierElement)holder; }
        }
        public static string GetPropertyFromString(string source, string propertyName) {
            string result = ValueUtilities.Empty(); string[] parts, pair;
            // Property names are matched without regard to case. Any name outside the six known
            // ones throws error 0x100004 before the source is read.
            int index; if (!SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "Format") &&
            !SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "NameQualifier") &&
            !SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "IDType") &&
            !SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "SPNameQualifier") &&
            !SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "SPProvidedID") &&
            !SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "Value")) throw new SecureBlackboxErrorBase(0x100004, "Invalid property name");
            parts = ValueUtilities.SplitByChar(source, ';', true);
            // A source that splits into nothing returns an empty string.
            if ((parts != null ? parts.Length : 0) == 0) return result;
            // Parts are scanned in order, and the first part that matches ends the search.
            if (parts != null) for (index = 0; index < parts.Length; index++) {
                    pair = ValueUtilities.SplitByChar(parts[index], '=', true);
                    // A part without '=' counts as a bare value, but only when the property asked
                    // for is Value.
                    if ((pair != null ? pair.Length : 0) < 2) {
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, "Value")) {
                            result = parts[index];
                            break;
                        }
                    } else if (SBStrUtils.__Global.StringEqualsIgnoreCase(propertyName, pair[0])) {
                        // Takes everything after the first '=', so the part "Value=a=b" yields
                        // "a=b".
                        result = parts[index].Substring(parts[index].IndexOf('=') + 1);
                        break;
                    }
                }
            return result;
        }
        /// <summary>
        /// Each of these properties only forwards to the matching Get or Set method.
        /// </summary>
        public string Format { get { return GetFormat(); } set { SetFormat(value); } }
        public string SPNameQualifier { get { return GetSpNameQualifier(); } set { SetSpNameQualifier(value); } }
        public string SPProvidedID { get { return GetSpProvidedId(); } set { SetSpProvidedId(value); } }
        public string Value { get { return GetValue(); } set { SetValue(value); } }
        public string NameQualifier { get { return GetNameQualifier(); } set { SetNameQualifier(value); } }
        public string IDType { get { return GetIdType(); } set { SetIdType(value); } }
    }
}
