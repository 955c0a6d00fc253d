/*
 * Defines four small internal data holders that each derive from CancellableBase and override
 * Clone with a shallow MemberwiseClone copy. TextFieldSet holds eight strings that can be changed
 * one by one through its setters and cleared with Reset. RecordEntry and TaggedRecord store
 * strings plus a long size, set only through their constructors. NamedTag holds a key, text, url
 * and rank, renders them as text, and compares instances by text and rank. The classes share no
 * state and need no particular call order.
 */
using System;
#pragma warning disable 1591
#pragma warning disable 1587
#pragma warning disable 1570
#pragma warning disable 1574
namespace TlsHandshake {
    #region ServerMessage
    /// <summary>
    /// All eight fields start as empty strings. Each Set method replaces one reference, and the
    /// matching Get returns it unchanged, so a null passed to a setter comes back as null.
    /// </summary>
    internal class TextFieldSet : CancellableBase {
        private string _name = ""; private string _title = ""; private string _owner = "";private string _status = ""; private string _note = ""; private string _code = ""; private string _label = ""; private string _summary = "";
        public TextFieldSet() { }
        /// <summary>
        /// Reads the field written by SetName.
        /// </summary>
        public string GetName9() {
            return _name;
        }
        public string GetTitle() {
            return _title;
        }
        public string GetOwner() {
            return _owner;
        }
        public string GetStatus() {
            return _status;
        }
        public string GetNote() {
            return _note;
        }
        public string GetCode() {
            return _code;
        }
        public string GetLabel() {
            return _label;
        }
        public string GetSummary() {
            return _summary;
        }
        public void SetName(string value) {
            _name = value;
        }
        public void SetTitle(string value) {
            _title = value;
        }
        public void SetOwner(string value) {
            _owner = value;
        }
        public void SetStatus(string value) {
            _status = value;
        }
        public void SetNote(string value) {
            _note = value;
        }
        public void SetCode(string value) {
            _code = value;
        }
        public void SetLabel(string value) {
            _label = value;
        }
        public void SetSummary(string value) {
            _summary = value;
        }
        ///	<summary>
        ///		Resets the state of the TextFieldSet class.
        ///	</summary>
        public void Reset() {
            // Assigns the same empty values as the field initializers, so after Reset every getter
            // returns what a newly built instance would return.
            _name = "";
            _title = "";
            _owner = "";
            _status = "";
            _note = "";
            _code = "";
            _label = "";
            _summary = "";
        }
        /// <summary>
        /// The copy shares the original's string instances. Strings are immutable and the setters
        /// only swap references, so a later Set on either object leaves the other unchanged.
        /// </summary>
        public override object Clone() {
            return MemberwiseClone();
        }
    }
    #endregion
    #region ServerRequest
    /// <summary>
    /// Has no setters, so every value is fixed once a constructor has run.
    /// </summary>
    internal class RecordEntry : CancellableBase {
        private string _destination; private string _description; private string _category; private string _identifier; private long _size; private string _source; private string _comment; private string _reference; private string _extra;
        /// <summary>
        /// Arguments are positional in the order identifier, source, destination, category,
        /// description, size. Comment, reference and extra are filled with empty strings.
        /// </summary>
        public RecordEntry(string identifier, string source, string destination, string category, string description, long size) {
            _identifier = identifier;
            _source = source;
            _destination = destination;
            _category = category;
            _description = description;
            _size = size;
            _comment = "";
            _reference = "";
            _extra = "";
        }
        /// <summary>
        /// Takes the same first six arguments, then sets comment, reference and extra from the last
        /// three.
        /// </summary>
        public RecordEntry(string identifier, string source, string destination, string category, string description, long size, string comment, string reference, string extra) {
            _identifier = identifier;
            _source = source;
            _destination = destination;
            _category = category;
            _description = description;
            _size = size;
            _comment = comment;
            _reference = reference;
            _extra = extra;
        }
        /// <summary>
        /// Gives every string field an empty value and a size of 0.
        /// </summary>
        public RecordEntry() {
            _identifier = "";
            _source = "";
            _destination = "";
            _category = "";
            _description = "";
            _size = 0;
            _comment = "";
            _reference = "";
            _extra = "";
        }
        public string GetIdentifier() {
            return _identifier;
        }
        public string GetSource() {
            return _source;
        }
        public string GetDestination() {
            return _destination;
        }
        public string GetCategory() {
            return _category;
        }
        public string GetDescription() {
            return _description;
        }
        public long GetSize() {
            return _size;
        }
        public string GetComment() {
            return _comment;
        }
        public string GetReference() {
            return _reference;
        }
        public string GetExtra() {
            return _extra;
        }
        /// <summary>
        /// Produces a shallow copy. Since the fields can't be reassigned after construction, the
        /// copy holds the same values for good.
        /// </summary>
        public override object Clone() {
            return MemberwiseClone();
        }
    }
    #endregion
    #region ServerResponse
    /// <summary>
    /// Like RecordEntry, it exposes only getters, so its values are set once by a constructor.
    /// </summary>
    internal class TaggedRecord : CancellableBase {
        private string _title; private string _destination; private string _category; private string _identifier; private string _comment; private string _extra; private long _size; private string _reference; private string _note;
        /// <summary>
        /// The argument order differs from RecordEntry's: size comes second and title fifth,
        /// followed by extra, comment, reference and note. Positional calls copied from RecordEntry
        /// would therefore place values in the wrong fields.
        /// </summary>
        public TaggedRecord(string identifier, long size, string destination, string category, string title, string extra, string comment, string reference, string note) {
            _title = title;
            _destination = destination;
            _category = category;
            _identifier = identifier;
            _comment = comment;
            _extra = extra;
            _size = size;
            _reference = reference;
            _note = note;
        }
        /// <summary>
        /// Sets all string fields to empty strings and size to 0.
        /// </summary>
        public TaggedRecord() {
            _title = "";
            _destination = "";
            _category = "";
            _identifier = "";
            _comment = "";
            _extra = "";
            _size = 0;
            _reference = "";
            _note = "";
        }
        public string GetTitle() {
            return _title;
        }
        public string GetDestination() {
            return _destination;
        }
        public string GetCategory() {
            return _category;
        }
        public string GetIdentifier() {
            return _identifier;
        }
        public string GetComment() {
            return _comment;
        }
        public string GetExtra() {
            return _extra;
        }
        public long GetSize() {
            return _size;
        }
        public string GetReference() {
            return _reference;
        }
        public string GetNote() {
            return _note;
        }
        public override object Clone() {
            return MemberwiseClone();
        }
    }
    #endregion
    #region MailRecipient
    internal class NamedTag : CancellableBase {
        public const int ModeNone = 0;
        public const int ModeLocal = 1;
        public const int ModeRemote = 2;
        /// <summary>
        /// The three shorter constructors all chain into the four-argument one. The field
        /// initializers run first and are then overwritten by the chained body, so this one leaves
        /// key, text and url empty and rank at 0.
        /// </summary>
        private int _rank; public NamedTag() : this("", "", "", 0) {

        }
        /// <summary>
        /// Leaves key empty, so Format returns the text alone.
        /// </summary>
        public NamedTag(string text) : this("", text, "", 0) {


        }
        /// <summary>
        /// Same as the one-argument form, but also sets the rank.
        /// </summary>
        public NamedTag(string text, int rank) : this("", text, "", rank) {

        }
        private string _key = ""; private string _text = ""; private string _url = "";
        public NamedTag(string key, string text, string url, int rank) {
            _key = key;
            _text = text;
            _url = url;
            _rank = rank;
        }
        public string GetKey() {
            return _key;
        }
        public string GetText() {
            return _text;
        }
        public string GetUrl() {
            return _url;
        }
        public int GetRank() {
            return _rank;
        }
        public void SetKey(string value) {
            _key = value;
        }
        public void SetText(string value) {
            _text = value;
        }
        public void SetUrl(string value) {
            _url = value;
        }
        public void SetRank(int value) {
            _rank = value;
        }
        /// <summary>
        /// With a non-empty key, the key is wrapped in double quotes and the text in angle
        /// brackets. For example, key Team and text box give "Team" &lt;box&gt;. With an empty key,
        /// only the text is returned.
        /// </summary>
        public string Format() {
            if (_key.Length > 0) {
                return "\"" + _key + "\" <" + _text + ">";
            }
            return _text;
        }
        /// <summary>
        /// Only text and rank are compared; key and url are ignored. For example, new NamedTag("a",
        /// "x", "u", 1) equals new NamedTag("x", 1). A null or any other type gives false, because
        /// the is test fails.
        /// </summary>
        public override bool Equals(object other) {
            if (other is NamedTag) {
                NamedTag tag = (NamedTag)other;
                return _text.Equals(tag.GetText()) && _rank == tag.GetRank();
            }
            return false;
        }
        public override int GetHashCode() {
            return base.GetHashCode();
        }
        /// <summary>
        /// Returns a shallow copy. The setters only replace references, so changes to the copy
        /// don't reach the original.
        /// </summary>
        public override object Clone() {
            return MemberwiseClone();
        }
    }
    #endregion
}
#pragma warning restore 1591
#pragma warning restore 1587
#pragma warning restore 1570
#pragma warning restore 1574
