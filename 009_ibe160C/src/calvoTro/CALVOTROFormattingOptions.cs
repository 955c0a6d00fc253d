/*
 * Defines the delimiter and formatting rules for EDIFACT interchange envelopes. DelimiterSet holds
 * six delimiter characters, with '\0' meaning unset, and uses them to classify characters and to
 * escape values with the release character. FormattingOptions keeps the active delimiters, message
 * version, namespace and validation flag, and six envelope segment tags stored at fixed indices.
 * It uses these to build trailers from headers and to pad formatted values.
 * EdifactFormattingOptions supplies the EDIFACT tags and default delimiters, and reads a UNA
 * service string advice or a UNB header. It keeps syntax 3 and syntax 4 definitions of the service
 * segments and picks between them by the syntax version read from UNB, so a UNA must be applied
 * before the UNB that follows it is parsed.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using nsoftware.InEDI;

namespace calvoTro {
    /// <summary>
    /// Delimiter set in which '\0' marks a delimiter as unset; several checks below give that zero
    /// value its own meaning rather than treating it as an ordinary character.
    /// </summary>
    internal sealed class DelimiterSet : OptionsBase {
        private char segmentTerminator;
        private char elementSeparator;
        private char componentSeparator;
        private char repetitionSeparator;
        private char releaseChar;
        private char tagSeparator;
        /// <summary>
        /// All six fields start at '\0', so a new set reports IsEmpty() as true until defaults or
        /// parsed values are applied.
        /// </summary>
        public DelimiterSet() {
            segmentTerminator = '\0';
            elementSeparator = '\0';
            componentSeparator = '\0';
            repetitionSeparator = '\0';
            releaseChar = '\0';
            tagSeparator = '\0';
        }
        public char ReleaseChar() {
            return releaseChar;
        }
        public void ReleaseChar(char value) {
            releaseChar = value;
        }
        public char RepetitionSeparator() {
            return repetitionSeparator;
        }
        public void RepetitionSeparator(char value) {
            repetitionSeparator = value;
        }
        public char ComponentSeparator() {
            return componentSeparator;
        }
        public void ComponentSeparator(char value) {
            componentSeparator = value;
        }
        public char ElementSeparator() {
            return elementSeparator;
        }
        public void ElementSeparator(char value) {
            elementSeparator = value;
        }
        public char SegmentTerminator() {
            return segmentTerminator;
        }
        public void SegmentTerminator(char value) {
            segmentTerminator = value;
        }
        public char TagSeparator() {
            // Falls back to the element separator when no tag separator is set. With the EDIFACT
            // defaults the tag separator stays unset, so this returns '+'.
            return tagSeparator == 0 ? ElementSeparator() : tagSeparator;
        }
        public void TagSeparator(char value) {
            tagSeparator = value;
        }
        public bool IsElementBoundary(char value) {
            // Covers every delimiter that ends an element, but not the component separator, which
            // only splits inside an element, and not the release character.
            return IsSegmentTerminator(value) || value == ElementSeparator() || value == RepetitionSeparator() || value == TagSeparator();
        }
        public bool IsEmpty() {
            // Reads the raw fields, so an unset tag separator counts as empty here even though
            // TagSeparator() returns the element separator.
            return segmentTerminator == 0 && elementSeparator == 0 && componentSeparator == 0 && repetitionSeparator == 0 && releaseChar == 0 && tagSeparator == 0;
        }
        public bool IsDelimiter(char value) {
            return IsComponentSeparator(value) || IsElementBoundary(value);
        }
        public bool IsSegmentTerminator(char value) {
            // && binds tighter than ||, so carriage return and line feed count as terminators only
            // when no terminator is set. With terminator '\'' a '\n' is not a terminator; with the
            // terminator unset, both '\r' and '\n' are.
            return value == SegmentTerminator() || SegmentTerminator() == 0 && (value == '\r' || value == '\n');
        }
        public bool IsReleaseChar(char value) {
            return value == ReleaseChar();
        }
        public bool IsComponentSeparator(char value) {
            return value == ComponentSeparator();
        }
        public bool IsSpecialChar(char value) {
            // Unlike IsDelimiter, this includes the release character, so AppendEscaped escapes
            // the release character itself.
            return value == SegmentTerminator() || value == ElementSeparator() || value == RepetitionSeparator() || value == ReleaseChar() || value == ComponentSeparator() || value == TagSeparator();
        }
        /// <summary>
        /// Copies value into output and puts the release character before each special character.
        /// With the EDIFACT defaults, "A+B" becomes "A?+B" and "a?b" becomes "a??b". A null value
        /// appends nothing.
        /// </summary>
        public void AppendEscaped(string value, FastString output) {
            if (value == null) return;
            for (int i = 0; i < value.Length; i++) {
                char current = value[i];
                if (IsSpecialChar(current)) {
                    // With no release character a special character cannot be written, so error
                    // 1099 is thrown; any characters before it have already been appended to
                    // output.
                    if (ReleaseChar() == '\0') {
                        FastString message = new FastString();
                        message.Set("A delimiter is present in the document (");
                        message.AppendChar(current);
                        message.Append("), but no release character has been set, or this standard does not support it. If the standard allows for a release character, define it, or remove the delimiter (");
                        message.AppendChar(current);
                        message.Append(") from the values to translate this document.");
                        throw new EDIException(1099, message.Value());
                    }
                    output.AppendChar(ReleaseChar());
                }
                output.AppendChar(current);
            }
        }
        /// <summary>
        /// Copies the raw fields rather than the getters, so an unset tag separator stays unset in
        /// the copy instead of taking the element separator.
        /// </summary>
        public void CopyFrom(DelimiterSet source) {
            base.CopyFrom(source);
            segmentTerminator = source.segmentTerminator;
            elementSeparator = source.elementSeparator;
            componentSeparator = source.componentSeparator;
            repetitionSeparator = source.repetitionSeparator;
            releaseChar = source.releaseChar;
            tagSeparator = source.tagSeparator;
        }
    }
    /// <summary>
    /// Base for standard-specific formatting. A subclass supplies the delimiters, the header and
    /// trailer layouts and the positions of control numbers, and fills segmentTags in the index
    /// order used by the tag getters below.
    /// </summary>
    internal abstract class FormattingOptions : OptionsBase {
        private bool validationEnabled;
        public abstract int Standard();
        public abstract void SetDefaultDelimiters(DelimiterSet delimiters);
        public abstract void AppendMessageType(Segment segment, FastString output);
        public abstract void AppendInterchangeControlNumber(Segment segment, FastString output);
        public abstract void AppendGroupControlNumber(Segment segment, FastString output);
        public abstract void AppendMessageControlNumber(Segment segment, FastString output);
        public abstract void ReadMessageHeader(Segment segment);
        public abstract Segment ParseInterchangeHeader(FastString data);
        public abstract SegmentDefinition GetSegmentDefinition(string tag);
        public abstract void WriteServiceStringAdvice(FastString output);
        public abstract void InitInterchangeHeader(Segment segment);
        public abstract void InitGroupHeader(Segment segment);
        public abstract void InitMessageHeader(MessageSchema schema, string messageType, Segment segment);
        public abstract void ValidateControlNumber(Segment segment);
        /// <summary>
        /// Indices 0 to 5 hold the interchange header, group header, message header, message
        /// trailer, group trailer and interchange trailer tags, in that order.
        /// </summary>
        protected internal FastStringArray segmentTags = new FastStringArray();
        /// <summary>
        /// Never handed out directly: GetDelimiters and SetDelimiters copy in and out, so callers
        /// cannot change the stored set through a reference.
        /// </summary>
        private DelimiterSet delimiters = new DelimiterSet();
        private FastString messageVersion = new FastString();
        private FastString namespaceUri = new FastString();
        /// <summary>
        /// Calls the abstract SetDefaultDelimiters from the base constructor, so the override runs
        /// before the subclass constructor body. The flag is set directly rather than through
        /// SetValidationEnabled, so no override reacts during construction.
        /// </summary>
        public FormattingOptions() {
            this.SetDefaultDelimiters(delimiters);
            namespaceUri.Set("http://www.edivendor.example");
            validationEnabled = false;
        }
        /// <summary>
        /// Restores the same defaults as Initialize. SetValidationEnabled is virtual, so a subclass
        /// may do more work here, such as rebuilding definitions.
        /// </summary>
        public virtual void Reset() {
            this.SetDefaultDelimiters(delimiters);
            messageVersion.Clear();
            namespaceUri.Set("http://www.edivendor.example");
            SetValidationEnabled(false);
        }
        public virtual string MessageVersion() {
            return messageVersion.Value();
        }
        protected internal virtual void SetMessageVersion(string value) {
            messageVersion.Set(value);
        }
        /// <summary>
        /// Fills a caller-owned set by copying; later changes to target do not affect these
        /// options.
        /// </summary>
        public void GetDelimiters(DelimiterSet target) {
            target.CopyFrom(delimiters);
        }
        /// <summary>
        /// Virtual so a subclass can adjust the incoming set before it is copied in.
        /// </summary>
        protected internal virtual void SetDelimiters(DelimiterSet value) {
            delimiters.CopyFrom(value);
        }
        public string NamespaceUri() {
            return namespaceUri.Value();
        }
        public void NamespaceUri(string value) {
            namespaceUri.Set(value);
        }
        public bool ValidationEnabled() {
            return validationEnabled;
        }
        public virtual void SetValidationEnabled(bool value) {
            validationEnabled = value;
        }
        /// <summary>
        /// Each Is...() test compares the given tag with the registered tag through
        /// EdiUtil.SameText, so the result depends on segmentTags having been filled.
        /// </summary>
        public bool IsInterchangeHeader(string tag) {
            return EdiUtil.SameText(this.InterchangeHeaderTag(), tag);
        }
        public bool IsGroupHeader(string tag) {
            return EdiUtil.SameText(this.GroupHeaderTag(), tag);
        }
        public bool IsMessageHeader(string tag) {
            return EdiUtil.SameText(MessageHeaderTag(), tag);
        }
        public bool IsMessageTrailer(string tag) {
            return EdiUtil.SameText(this.MessageTrailerTag(), tag);
        }
        public bool IsGroupTrailer(string tag) {
            return EdiUtil.SameText(GroupTrailerTag(), tag);
        }
        public bool IsInterchangeTrailer(string tag) {
            return EdiUtil.SameText(this.InterchangeTrailerTag(), tag);
        }
        public string InterchangeHeaderTag() {
            // Returns the tag at index 0 of segmentTags; the other tag getters below use indices 1
            // to 5 in the order described for that field.
            return segmentTags.Get(0);
        }
        public string GroupHeaderTag() {
            return segmentTags.Get(1);
        }
        public string MessageHeaderTag() {
            return segmentTags.Get(2);
        }
        public string MessageTrailerTag() {
            return segmentTags.Get(3);
        }
        public string GroupTrailerTag() {
            return segmentTags.Get(4);
        }
        public string InterchangeTrailerTag() {
            return segmentTags.Get(5);
        }
        public virtual void Initialize() {
            this.SetDefaultDelimiters(delimiters);
            messageVersion.Clear();
            namespaceUri.Set("http://www.edivendor.example");
            SetValidationEnabled(false);
        }
        /// <summary>
        /// By default the identifier is the whole value of the element at index 1.
        /// </summary>
        public virtual string GetIdentifierValue(Segment segment) {
            Element element = segment.Element(1);
            return element.Value();
        }
        public virtual bool IsAvailable() {
            return true;
        }
        /// <summary>
        /// Gives the trailer the definition for tag index 5 and copies the header's interchange
        /// control number into trailer element 1. For EDIFACT this puts UNB element 4 into UNZ
        /// element 1; the count at element 0 is not set here.
        /// </summary>
        public virtual void BuildInterchangeTrailer(Segment header, Segment trailer) {
            SegmentDefinition definition = this.GetSegmentDefinition(segmentTags.Get(5));
            FastString controlNumber = new FastString();
            trailer.SetDefinition(definition);
            AppendInterchangeControlNumber(header, controlNumber);
            trailer.SetElement(1, controlNumber.Value());
        }
        /// <summary>
        /// Same pattern as the interchange trailer, using tag index 4: for EDIFACT, UNG element 4
        /// becomes UNE element 1.
        /// </summary>
        public virtual void BuildGroupTrailer(Segment header, Segment trailer) {
            SegmentDefinition definition = this.GetSegmentDefinition(segmentTags.Get(4));
            FastString controlNumber = new FastString();
            trailer.SetDefinition(definition);
            AppendGroupControlNumber(header, controlNumber);
            trailer.SetElement(1, controlNumber.Value());
        }
        /// <summary>
        /// Uses the schema's definition of the message trailer tag when there is one. Otherwise
        /// only the tag is set, so the trailer has no layout. For EDIFACT the UNH element 0
        /// reference is copied into UNT element 1.
        /// </summary>
        public virtual void BuildMessageTrailer(MessageSchema schema, Segment header, Segment trailer) {
            bool found = false;
            FastString controlNumber = new FastString();
            SegmentDefinition definition;
            if (schema != null) {
                definition = schema.FindSegment(segmentTags.Get(3));
                if (definition != null) {
                    trailer.SetDefinition(definition);
                    found = true;
                }
            }
            if (!found) {
                trailer.SetTag(segmentTags.Get(3));
            }
            this.AppendMessageControlNumber(header, controlNumber);
            trailer.SetElement(1, controlNumber.Value());
        }
        public static int PaddingLength(ElementDefinition definition, string value) {
            // Can be zero or negative when the value already meets or passes the minimum;
            // AppendPadding then appends nothing. Example: minimum 6 and "42" gives 4.
            return definition.MinLength() - value.Length;
        }
        /// <summary>
        /// Writes value for its data type. Type 3 is escaped and then padded with trailing spaces,
        /// type 1 is copied without escaping and padded the same way, and type 4 is zero-padded on
        /// the left. Other types are copied unchanged. With no definition the value is only
        /// escaped.
        /// </summary>
        public static void AppendFormattedValue(ElementDefinition definition, string value, DelimiterSet delimiters, FastString output) {
            FastString text;
            if (definition == null) {
                delimiters.AppendEscaped(value, output);
            } else {
                text = new FastString();
                text.Set(value);
                switch (definition.DataType()) {
                case 3:
                    delimiters.AppendEscaped(text.Value(), output);
                    // Padding is computed from the unescaped value, so release characters do not
                    // count. "A+" with minimum 4 becomes "A?+" followed by two spaces.
                    AppendPadding(PaddingLength(definition, value), ' ', output);
                    break;
                case 1:
                    output.Append(text.Value(), text.Length());
                    AppendPadding(PaddingLength(definition, value), ' ', output);
                    break;
                case 4:
                    // The sign is written first and the zeros go between it and the digits. The +1
                    // leaves the sign out of the minimum: "-42" with minimum 5 gives 5-3+1=3
                    // zeros, producing "-00042", while "42" gives "00042".
                    if (text.StartsWith("-")) {
                        output.AppendChar('-');
                        text.RemoveStart(1);
                        AppendPadding(PaddingLength(definition, value) + 1, '0', output);
                        output.Append(text.Value(), text.Length());
                    } else {
                        AppendPadding(PaddingLength(definition, value), '0', output);
                        output.Append(text.Value(), text.Length());
                    }
                    break;
                default:
                    output.Append(text.Value(), text.Length());
                    break;
                }
            }
        }
        /// <summary>
        /// Appends count copies of padding; a count of zero or less appends nothing.
        /// </summary>
        private static void AppendPadding(int count, char padding, FastString output) {
            while (count-- > 0) {
                output.AppendChar(padding);
            }
        }
    }
    /// <summary>
    /// EDIFACT rules for the UNB/UNG/UNH/UNT/UNE/UNZ envelope, with separate syntax 3 and syntax 4
    /// layouts of the interchange and group service segments.
    /// </summary>
    internal sealed class EdifactFormattingOptions : FormattingOptions {
        /// <summary>
        /// Starts at 1 and is overwritten from each parsed UNB. Values below 4 select the syntax 3
        /// definitions; 4 and above select syntax 4.
        /// </summary>
        private int syntaxVersion;
        private FastString controllingAgency = new FastString();
        /// <summary>
        /// Reused for every UNB parse; it is cleared and given fresh delimiters and a definition
        /// each time.
        /// </summary>
        private SegmentParser headerParser = new SegmentParser();
        /// <summary>
        /// The eight definitions are filled by BuildDefinitions and rebuilt whenever the validation
        /// flag changes.
        /// </summary>
        private SegmentDefinition interchangeHeaderSyntax3 = new SegmentDefinition();
        private SegmentDefinition groupHeaderSyntax3 = new SegmentDefinition();
        private SegmentDefinition groupTrailerSyntax3 = new SegmentDefinition();
        private SegmentDefinition interchangeTrailerSyntax3 = new SegmentDefinition();
        private SegmentDefinition interchangeHeaderSyntax4 = new SegmentDefinition();
        private SegmentDefinition groupHeaderSyntax4 = new SegmentDefinition();
        private SegmentDefinition groupTrailerSyntax4 = new SegmentDefinition();
        private SegmentDefinition interchangeTrailerSyntax4 = new SegmentDefinition();
        /// <summary>
        /// Tags must be registered before any tag getter or trailer builder is used.
        /// BuildDefinitions runs with validation off, because the base constructor left the flag
        /// false.
        /// </summary>
        public EdifactFormattingOptions() {
            syntaxVersion = 1;
            controllingAgency.Set("UN");
            headerParser.SetSchema((ParserSchema)null);
            this.RegisterSegmentTags();
            BuildDefinitions();
        }
        /// <summary>
        /// Unlike Initialize, this leaves the controlling agency as last set and clears only the
        /// parser schema rather than resetting the parser.
        /// </summary>
        public override void Reset() {
            syntaxVersion = 1;
            base.Reset();
            headerParser.SetSchema((ParserSchema)null);
        }
        public override int Standard() {
            return 1;
        }
        public int SyntaxVersion() {
            return syntaxVersion;
        }
        public void SetSyntaxVersion(int value) {
            syntaxVersion = value;
        }
        public string ControllingAgency() {
            return controllingAgency.Value();
        }
        public void SetControllingAgency(string value) {
            controllingAgency.Set(value);
        }
        /// <summary>
        /// Converts a space repetition separator to '\0' on the caller's set before copying it, so
        /// a space read from UNA is stored as "no repetition separator".
        /// </summary>
        protected internal override void SetDelimiters(DelimiterSet value) {
            ApplyRepetitionSeparator(value, value.RepetitionSeparator());
            base.SetDelimiters(value);
        }
        public override void SetValidationEnabled(bool value) {
            // Rebuilds only on a real change. AddElement and AddComponent register with
            // BaseValidator only while validation is on, so the definitions must be rebuilt to
            // pick up the new setting.
            if (!(value == ValidationEnabled())) {
                base.SetValidationEnabled(value);
                BuildDefinitions();
            }
        }
        /// <summary>
        /// Sets five delimiters. The tag separator is not touched: on a fresh set it stays '\0', so
        /// TagSeparator() yields '+'.
        /// </summary>
        public override void SetDefaultDelimiters(DelimiterSet delimiters) {
            delimiters.ElementSeparator('+');
            delimiters.SegmentTerminator('\'');
            delimiters.ComponentSeparator(':');
            delimiters.RepetitionSeparator('*');
            delimiters.ReleaseChar('?');
        }
        public override void AppendInterchangeControlNumber(Segment segment, FastString output) {
            // Element 4 of UNB is the interchange control reference; the group control number uses
            // the same position in UNG.
            segment.AppendElement(4, output);
        }
        public override void AppendGroupControlNumber(Segment segment, FastString output) {
            segment.AppendElement(4, output);
        }
        public override void AppendMessageControlNumber(Segment segment, FastString output) {
            // The message control reference is element 0 of UNH, the position
            // ValidateControlNumber also checks.
            segment.AppendElement(0, output);
        }
        /// <summary>
        /// Takes element 1 of the header. If it has components, only the first is used, so
        /// "ORDERS:D:96A:UN" gives "ORDERS"; otherwise the whole element value is used.
        /// </summary>
        public override void AppendMessageType(Segment segment, FastString output) {
            Element element = segment.Element(1);
            if (element.ComponentCount() > 0) {
                Component component = element.Component(0);
                output.Append(component.Value());
            } else {
                output.Append(element.Value());
            }
        }
        /// <summary>
        /// Resets the syntax version and controlling agency before base initialisation, which also
        /// rebuilds definitions if validation was on.
        /// </summary>
        public override void Initialize() {
            syntaxVersion = 1;
            controllingAgency.Set("UN");
            base.Initialize();
            headerParser.Reset();
        }
        /// <summary>
        /// Only a UNH segment is read. The version joins components 1 and 2 of element 1, so
        /// "ORDERS:D:96A:UN" gives "D96A". With fewer than two components the stored version is
        /// left unchanged.
        /// </summary>
        public override void ReadMessageHeader(Segment segment) {
            Element identifier;
            int count;
            FastString version;
            Component component;
            if (EdiUtil.SameText(segment.Tag(), "UNH")) {
                identifier = segment.Element(1);
                count = identifier.ComponentCount();
                if (count >= 2) {
                    version = new FastString();
                    component = identifier.Component(1);
                    version.Set(component.Value());
                    if (count >= 3) {
                        component = identifier.Component(2);
                        version.Append(component.Value());
                    }
                    SetMessageVersion(version.Value());
                }
            }
        }
        /// <summary>
        /// Only the four service segments have built-in definitions; any other tag, including UNH
        /// and UNT, returns null. The choice depends on syntaxVersion at the time of the call.
        /// </summary>
        public override SegmentDefinition GetSegmentDefinition(string tag) {
            FastString name = new FastString();
            name.Set(tag);
            if (name.Matches("UNB")) {
                return syntaxVersion < 4 ? interchangeHeaderSyntax3 : interchangeHeaderSyntax4;
            } else if (name.Matches("UNG")) {
                return syntaxVersion < 4 ? groupHeaderSyntax3 : groupHeaderSyntax4;
            } else if (name.Matches("UNE")) {
                return syntaxVersion < 4 ? groupTrailerSyntax3 : groupTrailerSyntax4;
            } else if (name.Matches("UNZ")) {
                return syntaxVersion < 4 ? interchangeTrailerSyntax3 : interchangeTrailerSyntax4;
            } else {
                return null;
            }
        }
        /// <summary>
        /// A UNA prefix only updates the delimiters and returns null. The UNB must come in a later
        /// call, which then parses with those delimiters.
        /// </summary>
        public override Segment ParseInterchangeHeader(FastString data) {
            if (data.StartsWith("UNA")) {
                return ParseServiceStringAdvice(data);
            } else {
                return this.ParseInterchangeHeaderSegment(data);
            }
        }
        /// <summary>
        /// Writes the six-character advice plus an optional terminator, in the order
        /// ReadServiceStringAdvice reads it. With the defaults this gives "UNA:+.?*'". An unset
        /// repetition separator is written as a space, and an unset terminator is left off.
        /// </summary>
        public override void WriteServiceStringAdvice(FastString output) {
            DelimiterSet delimiters = new DelimiterSet();
            this.GetDelimiters(delimiters);
            output.Set("UNA");
            output.AppendChar(delimiters.ComponentSeparator());
            output.AppendChar(delimiters.ElementSeparator());
            output.AppendChar('.');
            output.AppendChar(delimiters.ReleaseChar());
            output.AppendChar(RepetitionOrSpace(delimiters));
            char terminator = delimiters.SegmentTerminator();
            if (terminator != 0) {
                output.AppendChar(terminator);
            }
        }
        public override void InitInterchangeHeader(Segment segment) {
            // Takes the definition for the current syntaxVersion, so the version must be set
            // before this call.
            SegmentDefinition definition = this.GetSegmentDefinition("UNB");
            segment.SetDefinition(definition);
        }
        public override void InitGroupHeader(Segment segment) {
            segment.SetDefinition(this.GetSegmentDefinition("UNG"));
        }
        /// <summary>
        /// Uses the schema's first segment as the header layout, or just the UNH tag without a
        /// schema. Element 1 then gets the message type, the version parts and the controlling
        /// agency as components 0 to 3.
        /// </summary>
        public override void InitMessageHeader(MessageSchema schema, string messageType, Segment segment) {
            FastString version = new FastString();
            SegmentDefinition definition;
            if (schema != null) {
                definition = schema.SegmentAt(0);
                segment.SetDefinition(definition);
            } else {
                segment.SetTag("UNH");
            }
            segment.SetComponent(1, 0, messageType);
            version.Set(MessageVersion());
            // The first character of the version becomes component 1. For "D96A" from
            // ReadMessageHeader that is "D", and a slice starting at index 1 fills component 2
            // only when the version has at least four characters.
            if (version.Length() >= 1) {
                version.Slice(0, 1);
                segment.SetComponent(1, 1, version.Value());
            }
            version.Set(MessageVersion());
            if (version.Length() >= 4) {
                version.Slice(1, 4);
                segment.SetComponent(1, 2, version.Value());
            }
            segment.SetComponent(1, 3, this.ControllingAgency());
        }
        /// <summary>
        /// Checks the same positions the Append...ControlNumber methods read: element 4 for UNB and
        /// UNG, element 0 for UNH. Other tags pass without a check.
        /// </summary>
        public override void ValidateControlNumber(Segment segment) {
            if (IsInterchangeHeader(segment.Tag())) {
                if (!segment.HasElement(4)) {
                    throw EdiUtil.MissingElement(segment.Location(), "Control Number");
                }
            } else if (this.IsGroupHeader(segment.Tag())) {
                if (!segment.HasElement(4)) {
                    throw EdiUtil.MissingElement(segment.Location(), "Control Number");
                }
            } else if (this.IsMessageHeader(segment.Tag())) {
                if (!segment.HasElement(0)) {
                    throw EdiUtil.MissingElement(segment.Location(), "Control Number");
                }
            }
        }
        /// <summary>
        /// Starts from the current delimiters so fields the advice does not carry, such as the tag
        /// separator, are kept. It then stores the result through SetDelimiters, which turns a
        /// space repetition separator into '\0'.
        /// </summary>
        private Segment ParseServiceStringAdvice(FastString data) {
            DelimiterSet delimiters = new DelimiterSet();
            this.GetDelimiters(delimiters);
            ReadServiceStringAdvice(data, delimiters);
            SetDelimiters(delimiters);
            return null;
        }
        /// <summary>
        /// The syntax version is taken from the single character after the first component
        /// separator (in "UNB+UNOC:3+..." that is '3'). The
        /// version must be set before GetSegmentDefinition("UNB") is called, because it chooses
        /// between the syntax 3 and syntax 4 layouts.
        /// </summary>
        private Segment ParseInterchangeHeaderSegment(FastString data) {
            // Input that does not begin with UNB, including text decoded with the wrong encoding,
            // fails here with error 1099.
            if (!data.StartsWith("UNB")) {
                throw new EDIException(1099, "Could not locate UNB segment. Make sure the Encoding set matches the document encoding.");
            }
            DelimiterSet current = new DelimiterSet();
            this.GetDelimiters(current);
            // Uses the component separator now in effect, so a preceding UNA must already have
            // been applied for the version digit to be found.
            int index = data.IndexOf(current.ComponentSeparator());
            FastString version = new FastString();
            version.AppendRepeated(data.SafeCharAt(index + 1), 1);
            syntaxVersion = EdiUtil.ParseInt(version.Value());
            // The parser gets its own copy of the delimiters and the UNB definition chosen by the
            // version just read.
            headerParser.Clear();
            DelimiterSet delimiters = new DelimiterSet();
            this.GetDelimiters(delimiters);
            headerParser.SetDelimiters(delimiters);
            headerParser.SetDefinition(this.GetSegmentDefinition("UNB"));
            headerParser.SetInput(data);
            headerParser.Parse();
            return headerParser.Result();
        }
        /// <summary>
        /// Starts from the common layout and adds the syntax 4 parts: two components on composite
        /// 0, two more each on the sender and recipient composites, and an 8-character date in the
        /// UNB and UNG date composites instead of the 6-character one.
        /// </summary>
        private void BuildSyntax4Definition(string tag, SegmentDefinition definition) {
            BuildCommonDefinition(tag, definition);
            CompositeDefinition composite = null;
            ElementDefinition element;
            if (EdiUtil.SameText(tag, "UNB")) {
                composite = definition.Composite(0);
                this.AddComponent(composite, 1, 1, 6, true, "Service code list directory version number");
                this.AddComponent(composite, 3, 1, 3, true, "Character encoding, coded");
                composite = definition.Composite(1);
                this.AddComponent(composite, 3, 1, 35, true, "Interchange sender internal identification");
                this.AddComponent(composite, 3, 1, 35, true, "Interchange sender internal sub-identification");
                composite = definition.Composite(2);
                this.AddComponent(composite, 3, 1, 35, true, "Interchange recipient internal identification");
                this.AddComponent(composite, 3, 1, 35, true, "Interchange recipient internal sub-identification");
                composite = definition.Composite(3);
                element = composite.Component(0);
                element.SetMinLength(8);
                element.SetMaxLength(8);
            } else if (EdiUtil.SameText(tag, "UNG")) {
                composite = definition.Composite(3);
                element = composite.Component(0);
                element.SetMinLength(8);
                element.SetMaxLength(8);
            }
        }
        /// <summary>
        /// Adds only the routing address components to the UNB sender and recipient composites; the
        /// other segments keep the common layout.
        /// </summary>
        private void BuildSyntax3Definition(string tag, SegmentDefinition definition) {
            BuildCommonDefinition(tag, definition);
            CompositeDefinition composite = null;
            if (EdiUtil.SameText(tag, "UNB")) {
                composite = definition.Composite(1);
                this.AddComponent(composite, 3, 1, 14, true, "Address for reverse routing");
                composite = definition.Composite(2);
                this.AddComponent(composite, 3, 1, 14, true, "Routing address");
            }
        }
        /// <summary>
        /// Composite(n) addresses the nth item in the order added, so the add calls must stay in
        /// this order. In UNB, element UNB5 takes index 4, which makes UNB6 composite 5; in UNG,
        /// UNG7 is composite 6.
        /// </summary>
        private void BuildCommonDefinition(string tag, SegmentDefinition definition) {
            definition.SetTag(tag);
            definition.SetName(tag);
            CompositeDefinition composite = null;
            if (EdiUtil.SameText(tag, "UNB")) {
                definition.AddComposite("UNB1", false, "SYNTAX IDENTIFIER");
                composite = definition.Composite(0);
                this.AddComponent(composite, 1, 4, 4, false, "Syntax identifier");
                this.AddComponent(composite, 3, 1, 1, false, "Syntax version number");
                definition.AddComposite("UNB2", false, "INTERCHANGE SENDER");
                composite = definition.Composite(1);
                this.AddComponent(composite, 3, 1, 35, false, "Interchange sender identification");
                this.AddComponent(composite, 3, 1, 4, true, "Identification code qualifier");
                definition.AddComposite("UNB3", false, "INTERCHANGE RECIPIENT");
                composite = definition.Composite(2);
                this.AddComponent(composite, 3, 1, 35, false, "Interchange recipient identification");
                this.AddComponent(composite, 3, 1, 4, true, "Identification code qualifier");
                definition.AddComposite("UNB4", false, "DATE AND TIME OF PREPARATION");
                composite = definition.Composite(3);
                this.AddComponent(composite, 5, 6, 6, false, "Date");
                this.AddComponent(composite, 6, 4, 4, false, "Time");
                this.AddElement(definition, "UNB5", 3, 1, 35, false, "Interchange control reference");
                definition.AddComposite("UNB6", true, "RECIPIENT'S REFERENCE/PASSWORD DETAILS");
                composite = definition.Composite(5);
                this.AddComponent(composite, 3, 1, 14, true, "Recipient reference/password");
                this.AddComponent(composite, 3, 2, 2, true, "Recipient reference/password qualifier");
                this.AddElement(definition, "UNB7", 3, 1, 14, true, "Application reference");
                this.AddElement(definition, "UNB8", 3, 0, 1, true, "Processing priority code");
                this.AddElement(definition, "UNB9", 4, 0, 1, true, "Acknowledgement request");
                this.AddElement(definition, "UNB10", 3, 0, 35, true, "Interchange agreement identifier");
                this.AddElement(definition, "UNB11", 4, 0, 1, true, "Test indicator");
            } else if (EdiUtil.SameText(tag, "UNG")) {
                this.AddElement(definition, "UNG1", 3, 1, 6, false, "Message group identification");
                definition.AddComposite("UNG2", false, "APPLICATION SENDER IDENTIFICATION");
                composite = definition.Composite(1);
                this.AddComponent(composite, 3, 1, 35, false, "Application sender identification");
                this.AddComponent(composite, 3, 1, 4, true, "Identification code qualifier");
                definition.AddComposite("UNG3", false, "APPLICATION RECIPIENT IDENTIFICATION");
                composite = definition.Composite(2);
                this.AddComponent(composite, 3, 1, 35, false, "Application recipient identification");
                this.AddComponent(composite, 3, 1, 4, true, "Identification code qualifier");
                definition.AddComposite("UNG4", false, "DATE AND TIME OF PREPARATION");
                composite = definition.Composite(3);
                this.AddComponent(composite, 5, 6, 6, false, "Date");
                this.AddComponent(composite, 6, 4, 4, false, "Time");
                this.AddElement(definition, "UNG5", 3, 1, 14, false, "Group reference number");
                this.AddElement(definition, "UNG6", 3, 1, 3, true, "Controlling agency, coded");
                definition.AddComposite("UNG7", true, "MESSAGE VERSION");
                composite = definition.Composite(6);
                this.AddComponent(composite, 3, 1, 3, false, "Message version number");
                this.AddComponent(composite, 3, 1, 3, false, "Message release number");
                this.AddComponent(composite, 3, 1, 6, true, "Association assigned code");
                this.AddElement(definition, "UNG8", 3, 1, 14, true, "Application password");
            } else if (EdiUtil.SameText(tag, "UNE")) {
                this.AddElement(definition, "UNE1", 4, 1, 6, false, "Group control count");
                this.AddElement(definition, "UNE2", 3, 1, 14, false, "Group reference number");
            } else if (EdiUtil.SameText(tag, "UNZ")) {
                this.AddElement(definition, "UNZ1", 4, 1, 6, false, "Interchange control count");
                this.AddElement(definition, "UNZ2", 3, 1, 14, false, "Interchange control reference");
            }
        }
        /// <summary>
        /// The item just added is the last one, so Count()-1 finds it for registration.
        /// Registration happens only while validation is on when the definitions are built.
        /// </summary>
        private void AddElement(SegmentDefinition definition, string name, int type, int minLength, int maxLength, bool optional, string description) {
            definition.AddElement(name, type, minLength, maxLength, optional, description);
            if (ValidationEnabled()) {
                BaseValidator.Register(1, (ElementDefinition)definition.Item(definition.Count() - 1), description);
            }
        }
        /// <summary>
        /// Same as AddElement, but the new component is the last one of the composite.
        /// </summary>
        private void AddComponent(CompositeDefinition composite, int type, int minLength, int maxLength, bool optional, string description) {
            composite.AddComponent(type, minLength, maxLength, optional, description);
            if (ValidationEnabled()) {
                BaseValidator.Register(1, composite.Component(composite.Count() - 1), description);
            }
        }
        /// <summary>
        /// The add order must match the indices read by the tag getters in FormattingOptions.
        /// </summary>
        private void RegisterSegmentTags() {
            segmentTags.Add("UNB");
            segmentTags.Add("UNG");
            segmentTags.Add("UNH");
            segmentTags.Add("UNT");
            segmentTags.Add("UNE");
            segmentTags.Add("UNZ");
        }
        /// <summary>
        /// Clears every definition first so a rebuild does not append a second copy of each
        /// element.
        /// </summary>
        private void BuildDefinitions() {
            interchangeHeaderSyntax3.Clear();
            groupHeaderSyntax3.Clear();
            groupTrailerSyntax3.Clear();
            interchangeTrailerSyntax3.Clear();
            interchangeHeaderSyntax4.Clear();
            groupHeaderSyntax4.Clear();
            groupTrailerSyntax4.Clear();
            interchangeTrailerSyntax4.Clear();
            BuildSyntax3Definition("UNB", interchangeHeaderSyntax3);
            BuildSyntax3Definition("UNG", groupHeaderSyntax3);
            BuildSyntax3Definition("UNE", groupTrailerSyntax3);
            BuildSyntax3Definition("UNZ", interchangeTrailerSyntax3);
            BuildSyntax4Definition("UNB", interchangeHeaderSyntax4);
            BuildSyntax4Definition("UNG", groupHeaderSyntax4);
            BuildSyntax4Definition("UNE", groupTrailerSyntax4);
            BuildSyntax4Definition("UNZ", interchangeTrailerSyntax4);
        }
        private static char RepetitionOrSpace(DelimiterSet delimiters) {
            // Pairs with ApplyRepetitionSeparator: '\0' is written as a space and a space is read
            // back as '\0', so an unset separator survives a write and read.
            return delimiters.RepetitionSeparator() == 0 ? ' ' : delimiters.RepetitionSeparator();
        }
        private static void ApplyRepetitionSeparator(DelimiterSet delimiters, char value) {
            if (!(value == ' ')) {
                delimiters.RepetitionSeparator(value);
            } else {
                delimiters.RepetitionSeparator('\0');
            }
        }
        /// <summary>
        /// Reads fixed offsets after "UNA": 3 is the component separator, 4 the element separator,
        /// 5 is skipped, 6 the release character, 7 the repetition separator and 8 the optional
        /// terminator. "UNA:+.? '" gives no repetition separator and terminator '\''.
        /// </summary>
        public static void ReadServiceStringAdvice(FastString data, DelimiterSet delimiters) {
            int index = 3;
            delimiters.ComponentSeparator(data.CharAt(index++));
            delimiters.ElementSeparator(data.CharAt(index++));
            index++;
            delimiters.ReleaseChar(data.CharAt(index++));
            ApplyRepetitionSeparator(delimiters, data.CharAt(index++));
            char terminator = '\0';
            if (data.Length() > index) {
                terminator = data.CharAt(index);
                // A line break in the terminator position leaves the terminator unset, so
                // IsSegmentTerminator treats both '\r' and '\n' as terminators.
                if (terminator == '\r' || terminator == '\n') terminator = '\0';
            }
            delimiters.SegmentTerminator(terminator);
        }
    }
}
