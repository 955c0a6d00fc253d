namespace ibe160C {
    // The short names the schema loaders call these classes' members by.

    // Segment reference of an SEF set (SegmentContainer.cs).
    internal sealed partial class SegmentContainer {
        public void U(char value) { SetDelimiter(value); }
        public char T() { return GetDelimiter(); }
        public void K(char value) { SetQualifier(value); }
        public new char b() { return GetQualifier(); }
        public void q(int value) { SetOffset(value); }
        public int m() { return GetOffset(); }
        public void H(int value) { SetLength(value); }
        public int C() { return GetLength(); }
        public void T(int value) { SetOccurrences(value); }
        public int P() { return GetOccurrences(); }
        public void P(bool value) { SetOptional(value); }
    }

    // Loop (set) of an SEF schema (EdiLoop.cs).
    internal sealed partial class EdiLoop {
        public string o() { return GetIdentifier(); }
        public EngineArrayList x() { return GetSegments(); }
    }

    // Rule of an SEF segment (EdiQualifier.cs).
    internal sealed partial class EdiQualifier {
        public void P(string code, string data) { Parse(code, data); }
        public int P() { return GetKind(); }
        public int l() { return GetValueCount(); }
        public string r(int index) { return GetValue(index); }
    }

    // Segment definition of an SEF schema (EdiContainer.cs).
    internal sealed partial class EdiContainer {
        public string b() { return GetName(); }
        public void A(EdiQualifier rule) { AddQualifier(rule); }
        public EngineArrayList F() { return GetQualifiers(); }
        public EngineArrayList U() { return GetItems(); }
        public EngineArrayList K() { return GetReferences(); }
        public void w(string note) { AddReference(note); }
    }

    // Tokenizer of SEF text (EdiStringTokenizer.cs).
    internal sealed partial class EdiStringTokenizer {
        public string v() { return NextToken(); }
        public string r() { return PeekToken(); }
        public char e() { return PeekChar(); }
        public string H(char terminator) { return ReadUntil(terminator); }
        public string y(int skip) { return ReadRun(skip); }
        public bool U() { return AtEnd(); }
        public bool m(char c) { return IsDelimiter(c); }
        public bool w(string token) { return IsDelimiterToken(token); }
        public bool P(string token) { return IsWordToken(token); }
        public bool x(string token, string expected) { return Matches(token, expected); }
        public void i(string token, string expected) { Expect(token, expected); }
        public void S(string token, string context) { RequireToken(token, context); }
        public void j(string message) { ThrowError(message); }
    }

    // Code ranges of SEF code sets (EdiUtils.cs).
    internal sealed partial class EdiUtils {
        public static bool x(string value) { return IsRange(value); }
        public static void x(string range, EngineArrayList result) { ExpandRange(range, result); }
    }

    // Loader of XML schemas with Include'd segment and code list files (SchemaCompiler.cs).
    internal sealed partial class SchemaCompiler {
        public EdifactMessageDescriptor P(string fileName) { return Compile(fileName); }
    }

    // Loader of schemas in the specification XML form (SpecificationCompiler.cs).
    internal sealed partial class SpecificationCompiler {
        public EdifactMessageDescriptor b(string input) { return Compile(input); }
        public EdifactMessageDescriptor A(EngineStream input) { return Compile(input); }
    }

    // Settings object the schema XML parsers are created with.
    internal sealed class YY {
    }
}
