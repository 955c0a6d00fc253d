/*
 * Defines the event-argument classes for an XML signer, plus a type editor that COM cannot see.
 * Each argument class keeps its data in internal fields, so code in this assembly fills them in
 * before the event is raised. Handlers then read that data through getter-only properties. A few
 * properties also have setters, so a handler can assign a value: Charset on the intercept
 * arguments, SignedData, both whitespace strings, and formatted Text. Most classes also carry an
 * internal Charset field that handlers cannot see.
 */
using Core;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Permissions;
namespace nsoftware.SecureBlackbox {
  /// <summary>
  /// Marked invisible to COM clients, and its constructor adds nothing beyond calling
  /// TypeEditorBase.
  /// </summary>
  [ComVisible(false)]
  public class AboutXMLEncryptorTypeEditor : TypeEditorBase {
    
    public AboutXMLEncryptorTypeEditor() : base() { }
  }

}

namespace nsoftware.SecureBlackbox {
  public class XMLSignerSupercoreInterceptEventArgs : EventArgs {
    /// <summary>
    /// Unlike the other classes here, the charset is exposed through a public read-write Charset
    /// property further down.
    /// </summary>
    internal string _charset;
    

    
    internal int _opId;
    
    public int OpId { get { return _opId; }}
    
    internal string _id;
    
    public string Id { get { return _id; }}
    
    /// <summary>
    /// Obj is typed only as object, so a handler must cast it to whatever concrete type it expects.
    /// </summary>
    internal object _obj;
    
    public object Obj { get { return _obj; }}
    
    public string Charset { get { return _charset;} set { _charset = value; } }
    
    public XMLSignerSupercoreInterceptEventArgs() {  }
  }

  public class XMLSignerErrorEventArgs : EventArgs {
    /// <summary>
    /// Internal, so it is not part of what a handler can read.
    /// </summary>
    internal string Charset;
    internal int _ErrorCode;
    
    public int ErrorCode { get { return _ErrorCode; }}
    
    internal string _Description;
    
    public string Description { get { return _Description; }}
    
    public XMLSignerErrorEventArgs() {  }
  }

  public class XMLSignerExternalSignEventArgs : EventArgs {
    internal string Charset;
    internal string _OperationId;
    
    public string OperationId { get { return _OperationId; }}
    
    internal string _HashAlgorithm;
    
    public string HashAlgorithm { get { return _HashAlgorithm; }}
    
    internal string _Pars;
    
    public string Pars { get { return _Pars; }}
    
    internal string _Data;
    
    public string Data { get { return _Data; }}
    
    internal string _SignedData;
    
    /// <summary>
    /// SignedData is the only member of this class with a setter, so it is where a handler can put
    /// its result; the other members are inputs to read.
    /// </summary>
    public string SignedData { get { return _SignedData; }
set { _SignedData = value; }}
    
    public XMLSignerExternalSignEventArgs() {  }
  }

  public class XMLSignerFormatElementEventArgs : EventArgs {
    internal string Charset;
    internal string _StartTagWhitespace;
    
    /// <summary>
    /// The start-tag and end-tag whitespace strings are writable, so a handler can change them.
    /// Level, Path and HasChildElements can only be read.
    /// </summary>
    public string StartTagWhitespace { get { return _StartTagWhitespace; } set { _StartTagWhitespace = value; } }
    
    internal string _EndTagWhitespace;
    
    public string EndTagWhitespace { get { return _EndTagWhitespace; } set { _EndTagWhitespace = value; } }
    
    internal int _Level;
    
    public int Level { get { return _Level; }}
    
    internal string _Path;
    
    public string Path { get { return _Path; }}
    
    internal bool _HasChildElements;
    
    public bool HasChildElements { get { return _HasChildElements; }}
    
    public XMLSignerFormatElementEventArgs() {  }
  }

  public class XMLSignerFormatTextEventArgs : EventArgs {
    internal string Charset;
    internal string _Text;
    
    /// <summary>
    /// Text can be replaced by a handler, while TextType, Level and Path can only be read.
    /// </summary>
    public string Text { get { return _Text; } set { _Text = value; } }
    
    internal int _TextType;
    
    public int TextType { get { return _TextType; }}
    
    internal int _Level;
    
    public int Level { get { return _Level; }}
    
    internal string _Path;
    
    public string Path { get { return _Path; }}
    
    public XMLSignerFormatTextEventArgs() {  }
  }

  public class XMLSignerNotificationEventArgs : EventArgs {
    internal string Charset;
    internal string _EventID;
    
    public string EventID { get { return _EventID; }}
    
    internal string _EventParam;
    
    public string EventParam { get { return _EventParam; }}
    
    public XMLSignerNotificationEventArgs() {  }
  }

  public class XMLSignerResolveReferenceEventArgs : EventArgs {
    internal string Charset;
    internal int _ReferenceIndex;
    
    public int ReferenceIndex { get { return _ReferenceIndex; }}
    
    internal string _URI;
    
    public string URI { get { return _URI; }}
    
    public XMLSignerResolveReferenceEventArgs() {  }
  }

  /// <summary>
  /// Unlike the other argument classes, this one has no Charset field; it carries only an error
  /// code and a description.
  /// </summary>
  public class XMLSignerAsyncCompletedEventArgs : EventArgs {
    internal int _ErrorCode;
    
    public int ErrorCode { get { return _ErrorCode; }}
    
    internal string _Description;
    
    public string Description { get { return _Description; }}
    
    public XMLSignerAsyncCompletedEventArgs() {  }
  }

}
