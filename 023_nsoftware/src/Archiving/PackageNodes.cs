using System;

namespace Archiving {
  /// <summary>A [Content_Types].xml entry: a Default (by extension) or an Override (by part name).</summary>
  internal class NativeContentType {
    private bool isOverride = true;
    private string mediaType = "";
    private string target = "";

    public NativeContentType() {}

    public NativeContentType(bool isOverride, string mediaType, string target) {
      this.isOverride = isOverride;
      this.mediaType = mediaType ?? "";
      this.target = target ?? "";
    }

    public bool L() { return isOverride; }
    public string v() { return mediaType; }
    public string X() { return target; }
    public object n() { return MemberwiseClone(); }

    // The same values under the names the async entry classes call.
    public bool GetIsOverride() { return isOverride; }
    public string GetMediaType() { return mediaType; }
    public string GetTarget() { return target; }
    public object Copy() { return MemberwiseClone(); }
  }

  /// <summary>A relationship of a package or part: id, type, the target part and its content type.</summary>
  internal class NativeRelationship {
    private string contentType = "";
    private string id = "";
    private string partName = "";
    private string typeUri = "";

    public NativeRelationship() {}

    public NativeRelationship(string id, string typeUri, string partName, string contentType) {
      this.id = id ?? "";
      this.typeUri = typeUri ?? "";
      this.partName = partName ?? "";
      this.contentType = contentType ?? "";
    }

    public string GetContentType() { return contentType; }
    public string GetId() { return id; }
    public string GetPartName() { return partName; }
    public string GetTypeURI() { return typeUri; }
    public object Clone() { return MemberwiseClone(); }
  }

  /// <summary>A package property (core, extended or custom).</summary>
  internal class NativePackageProperty {
    private string dataType = "";
    private string name = "";
    private string ns = "";
    private string propId = "";
    private string propSet = "";
    private string value = "";

    public NativePackageProperty() {}

    public NativePackageProperty(string name, string ns, string value, string dataType, string propId, string propSet) {
      this.name = name ?? "";
      this.ns = ns ?? "";
      this.value = value ?? "";
      this.dataType = dataType ?? "";
      this.propId = propId ?? "";
      this.propSet = propSet ?? "";
    }

    public string q() { return dataType; }
    public string o() { return name; }
    public string c() { return ns; }
    public string u() { return propId; }
    public string j() { return propSet; }
    public string G() { return value; }
    public object A() { return MemberwiseClone(); }
  }

  /// <summary>A namespace in scope: prefix and URI.</summary>
  internal class NativeXmlNamespace : ICloneable {
    private string prefix = "";
    private string uri = "";

    public NativeXmlNamespace() {}

    public NativeXmlNamespace(string uri, string prefix) {
      this.uri = uri ?? "";
      this.prefix = prefix ?? "";
    }

    public string e() { return prefix; }
    public void t(string value) { prefix = value ?? ""; }
    public string d() { return uri; }
    public void d(string value) { uri = value ?? ""; }
    public string GetPrefix() { return prefix; }
    public void SetPrefix(string value) { t(value); }
    public string GetURI() { return uri; }
    public void SetURI(string value) { d(value); }
    public object Clone() { return MemberwiseClone(); }
  }

  internal class XmlAttributeNode : ICloneable {
    private string name = "", ns = "", prefix = "", value = "";

    public XmlAttributeNode() {}

    public XmlAttributeNode(string name, string ns, string prefix, string value) {
      this.name = name; this.ns = ns; this.prefix = prefix; this.value = value;
    }

    public string GetName() { return name; }
    public string GetNamespace() { return ns; }
    public string GetPrefix() { return prefix; }
    public string GetValue() { return value; }
    public object Clone() { return MemberwiseClone(); }
  }

  internal class XmlElementNode : ICloneable {
    private string name = "", ns = "", prefix = "", text = "";

    public XmlElementNode() {}

    public XmlElementNode(string name, string ns, string prefix, string text) {
      this.name = name; this.ns = ns; this.prefix = prefix; this.text = text;
    }

    public string GetName() { return name; }
    public string GetNamespace() { return ns; }
    public string GetPrefix() { return prefix; }
    public string GetText() { return text; }
    public object Clone() { return MemberwiseClone(); }
  }

  /// <summary>A package property under the names the async PackageProperty calls.</summary>
  internal class NativePackageProperty2 : NativePackageProperty {
    public string GetDataType() { return q(); }
    public string GetName() { return o(); }
    public string GetNamespace() { return c(); }
    public string GetPropId() { return u(); }
    public string GetPropSet() { return j(); }
    public string GetValue() { return G(); }
    public object Copy() { return A(); }
  }

  /// <summary>
  /// A JAR entry of the async entry classes: the archive entry (names, date, sizes, source stream)
  /// with the data to archive from memory and its charset.
  /// </summary>
  internal class NativeJarFile : IEntry {
    private byte[] inputData;
    private readonly string encoding = "UTF-8";

    public NativeJarFile() {}
    public NativeJarFile(string decompressedName) : base(decompressedName) {}
    public NativeJarFile(string compressedName, string decompressedName) : base(compressedName, decompressedName) {}
    public NativeJarFile(string compressedName, StreamWrapper stream) : base(compressedName, stream) {}

    public long GetCompressedDate() { return G(); }
    public void SetCompressedDate(long value) { n(value); }
    public string GetCompressedName() { return K(); }
    public void SetCompressedName(string value) { X(value ?? ""); }
    public long GetCompressedSize() { return L(); }
    public string GetDecompressedName() { return MM(); }
    public void SetDecompressedName(string value) { o(value ?? ""); }
    public long GetDecompressedSize() { return Ms(); }
    public byte[] GetInputData() { return inputData; }
    public void SetInputData(byte[] value) { inputData = value; }
    public void SetInputData(byte[] data, int offset, int length) { inputData = PathHelper.CopyRange(data, offset, length); }
    public StreamWrapper GetInputStream() { return MB(); }
    public void SetInputStream(StreamWrapper value) { SetSource(value); }
    public string GetEncoding() { return encoding; }
  }

  /// <summary>Enumerates a list of native entries, handing out each through the wrap filter.</summary>
  internal class WrappingEnumerator : System.Collections.IEnumerator {
    private readonly System.Collections.IEnumerator inner;
    private readonly ObjectFilter wrap;

    public WrappingEnumerator(System.Collections.IEnumerator inner, ObjectFilter wrap) {
      this.inner = inner;
      this.wrap = wrap;
    }

    public object Current { get { return wrap(inner.Current); } }
    public bool MoveNext() { return inner.MoveNext(); }
    public void Reset() { inner.Reset(); }
  }
}
