namespace ibe160C {
    // The short names the engines call EdifactSegment (the segment schema) by, on its members in EdifactSegment.cs.
    internal sealed partial class EdifactSegment {
        /// <summary>Starts the schema over.</summary>
        public new void o() { Reset(); }
        /// <summary>Width of a fixed-width record of the segment.</summary>
        public new int v() { return GetTotalLength(); }
        public void F(string tag) { SetTag(tag); }
        public void F(Ivh segment, int position, string tag, int index, Ivw validator) { ApplyRules(segment, position, tag, index, validator); }
        public int j() { return GetElementCount(); }
        public IvA G(int index) { return GetElement(index); }
        public Ivf P(int index) { return GetComposite(index); }
        public void X(string name, int type, int minLength, int maxLength, bool optional, string description) { AddSimpleElement(name, type, minLength, maxLength, optional, description); }
        public void x(string name, bool optional, string description) { AddCompositeElement(name, optional, description); }
        public void d(IvA element) { AddElement(element); }
        public void m(IJP rule) { AddRule(rule); }
    }

    // The short name the engines call EdifactMessageDescriptor (the message schema) by.
    internal sealed partial class EdifactMessageDescriptor {
        public EdifactSegment F(string path) { return FindSegment(path); }
        public void m(string standard) { SetSpecName(standard); }
        public void w(string documentType) { SetDocType(documentType); }
        public void o(string version) { SetVersion(version); }
        public XmlDocumentReader e() { return ToSchema(); }
        /// <summary>The key of the message schema: version and document type.</summary>
        public new string T() { return GetFullName(); }
        /// <summary>The standard's name.</summary>
        public new string C() { return GetSpecName(); }
        /// <summary>The version.</summary>
        public new string o() { return GetVersion(); }
    }

    // The short names of the XML node factory.
    internal sealed partial class XmlNodeFactory {
        public static XmlAttributeNode r(string name, string value) { return CreateAttribute(name, value); }
        public static XmlAttributeNode P(string name, int value) { return CreateAttribute(name, value); }
        public static XmlElementNode K(string name, EngineArrayList attributes, string text) { return CreateElement(name, attributes, text); }
    }

    // The short name of the crypto helpers' AppendHex.
    internal sealed partial class CryptoUtil {
        public static void d(byte[] data, int length, TextValue result) { AppendHex(data, length, result); }
    }
}
