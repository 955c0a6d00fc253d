using System;

namespace nsoftware.RalnoLor {
  public class OfficeDocBeginFileEventArgs : EventArgs {
    internal string Charset = null;
    internal int _Index;
    public int Index { get { return _Index; } }
    internal bool _Skip;
    public bool Skip { get { return _Skip; } set { _Skip = value; } }
  }
  public class OfficeDocCharactersEventArgs : EventArgs {
    internal string Charset = null;
    internal string _Text;
    public string Text { get { return _Text; } }
  }
  public class OfficeDocCommentEventArgs : EventArgs {
    internal string Charset = null;
    internal string _Text;
    public string Text { get { return _Text; } }
  }
  public class OfficeDocEndElementEventArgs : EventArgs {
    internal string Charset = null;
    internal string _Namespace;
    public string Namespace { get { return _Namespace; } }
    internal string _Element;
    public string Element { get { return _Element; } }
    internal string _QName;
    public string QName { get { return _QName; } }
    internal bool _IsEmpty;
    public bool IsEmpty { get { return _IsEmpty; } }
  }
  public class OfficeDocEndFileEventArgs : EventArgs {
    internal string Charset = null;
    internal int _Index;
    public int Index { get { return _Index; } }
  }
  public class OfficeDocEndPrefixMappingEventArgs : EventArgs {
    internal string Charset = null;
    internal string _Prefix;
    public string Prefix { get { return _Prefix; } }
  }
  public class OfficeDocErrorEventArgs : EventArgs {
    internal string Charset = null;
    internal int _ErrorCode;
    public int ErrorCode { get { return _ErrorCode; } }
    internal string _Description;
    public string Description { get { return _Description; } }
  }
  public class OfficeDocEvalEntityEventArgs : EventArgs {
    internal string Charset = null;
    internal string _Entity;
    public string Entity { get { return _Entity; } }
    internal string _Value;
    public string Value { get { return _Value; } set { _Value = value; } }
  }
  public class OfficeDocIgnorableWhitespaceEventArgs : EventArgs {
    internal string Charset = null;
    internal string _Text;
    public string Text { get { return _Text; } }
  }
  public class OfficeDocMetaEventArgs : EventArgs {
    internal string Charset = null;
    internal string _Text;
    public string Text { get { return _Text; } }
  }
  public class OfficeDocOverwriteEventArgs : EventArgs {
    internal string Charset = null;
    internal string _Filename;
    public string Filename { get { return _Filename; } set { _Filename = value; } }
    internal bool _Overwrite;
    public bool Overwrite { get { return _Overwrite; } set { _Overwrite = value; } }
  }
  public class OfficeDocPIEventArgs : EventArgs {
    internal string Charset = null;
    internal string _Text;
    public string Text { get { return _Text; } }
  }
  public class OfficeDocProgressEventArgs : EventArgs {
    internal string Charset = null;
    internal byte[] _DataB;
    public byte[] DataB { get { return _DataB; } }
    public string Data { get { return Archiving.TextCodec2.Decode(_DataB, Charset); } }
    internal string _Filename;
    public string Filename { get { return _Filename; } }
    internal long _BytesProcessed;
    public long BytesProcessed { get { return _BytesProcessed; } }
    internal int _PercentProcessed;
    public int PercentProcessed { get { return _PercentProcessed; } }
  }
  public class OfficeDocSpecialSectionEventArgs : EventArgs {
    internal string Charset = null;
    internal string _SectionId;
    public string SectionId { get { return _SectionId; } }
    internal string _Text;
    public string Text { get { return _Text; } }
  }
  public class OfficeDocStartElementEventArgs : EventArgs {
    internal string Charset = null;
    internal string _Namespace;
    public string Namespace { get { return _Namespace; } }
    internal string _Element;
    public string Element { get { return _Element; } }
    internal string _QName;
    public string QName { get { return _QName; } }
    internal bool _IsEmpty;
    public bool IsEmpty { get { return _IsEmpty; } }
  }
  public class OfficeDocStartPrefixMappingEventArgs : EventArgs {
    internal string Charset = null;
    internal string _Prefix;
    public string Prefix { get { return _Prefix; } }
    internal string _URI;
    public string URI { get { return _URI; } }
  }
}
