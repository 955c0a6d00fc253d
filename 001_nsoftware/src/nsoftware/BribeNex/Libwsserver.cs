/*
 * Provides a .NET license provider for WSServer and a set of event-argument classes that carry XML
 * parse data. At runtime, GetLicense takes the saved license key from the license context, copies
 * it onto the WSServer instance and wraps it in a ComponentLicense. Otherwise it asks
 * LicenseHelper for a key and saves it into the context. Each event-args class exposes read-only
 * properties backed by internal fields that the raising code fills in.
 */
using nsoftware.IPWorks;
using System;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.IO.Compression;
using System.IO.Pipes;
using System.Text;
using Microsoft.Win32;

using CertificateTools;

namespace nsoftware.BribeNex {
using System.Security.Cryptography.X509Certificates;

class WSServerExtraValues : LicenseProvider
{
   /// <summary>
   /// Returns null only when there is no context; in every other case it returns a license object,
   /// either built from a saved runtime key or empty.
   /// </summary>
   public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      {
      CertificateTools.ComponentLicense licenseContext = null;
      if(context == null)
         {
         return null;
        }
      // A saved key is only looked up in runtime mode; in design mode control goes straight to the
      // key-generation branch below.
      if(context.UsageMode == LicenseUsageMode.Runtime) {
          string rtkey = null;
          try 
             {
             // Any exception from the lookup is swallowed, so a missing or unreadable key just
             // leaves rtkey null.
             rtkey = context.GetSavedLicenseKey(type, null);
             }
          catch(Exception)
             {
             }
      
          if(rtkey != null) 
             {
             // The key is encoded with the system default encoding plus a trailing NUL byte. The
             // cast assumes the licensed instance is a WSServer; any other type would throw here.
             licenseContext = new CertificateTools.ComponentLicense(System.Text.Encoding.Default.GetBytes(rtkey + "\0"));
             ((WSServer)instance).RuntimeLicense = rtkey;
             }
       
          if(licenseContext != null)
             return licenseContext;
          }
       
       // Reached in design mode, or at runtime when no saved key was found.
       if(licenseContext == null)
          {
          string licenseKey = null;
          int options = 0;
          try {
             licenseKey = CertificateTools.LicenseHelper._4Th(10, type, ref options);
             }
          catch(Exception)
             {
             }
          // Saving the key into the context is what lets a later runtime call find it through
          // GetSavedLicenseKey.
          if(licenseKey != null)
             context.SetSavedLicenseKey(type, licenseKey);
          }
      
          // Reached whenever no runtime key was returned, whether or not a new key was saved.
          return new CertificateTools.ComponentLicense(null);
         }
      }
}

public class XMLCharactersEventArgs : EventArgs {
    /// <summary>
    /// Charset is internal and not exposed to handlers.
    /// </summary>
    internal String Charset;
    public string Text { get { return _Text; } } internal string _Text;
}

public class XMLCommentEventArgs : EventArgs {
    internal String Charset;
    public string Text { get { return _Text; } } internal string _Text;
}

public class XMLEndElementEventArgs : EventArgs {
    internal String Charset;
    public string Namespace { get { return _Namespace; } } internal string _Namespace;
    public string Element { get { return _Element; } } internal string _Element;
    public string QName { get { return _QName; } } internal string _QName;
    public bool IsEmpty { get { return _IsEmpty; } } internal bool _IsEmpty;
}

public class XMLEndPrefixMappingEventArgs : EventArgs {
    internal String Charset;
    public string Prefix { get { return _Prefix; } } internal string _Prefix;
}

public class XMLErrorEventArgs : EventArgs {
    internal String Charset;
    public int ErrorCode { get { return _ErrorCode; } } internal int _ErrorCode;
    public string Description { get { return _Description; } } internal string _Description;
}

public class XMLEvalEntityEventArgs : EventArgs {
    internal String Charset;
    public string Entity { get { return _Entity; } } internal string _Entity;
    /// <summary>
    /// Value is the only settable property in these classes, so a handler can supply the
    /// replacement text for the named entity.
    /// </summary>
    public string Value { get { return _Value; } set { _Value = value;  } } internal string _Value;
}

public class XMLIgnorableWhitespaceEventArgs : EventArgs {
    internal String Charset;
    public string Text { get { return _Text; } } internal string _Text;
}

public class XMLMetaEventArgs : EventArgs {
    internal String Charset;
    public string Text { get { return _Text; } } internal string _Text;
}

public class XMLPIEventArgs : EventArgs {
    internal String Charset;
    public string Text { get { return _Text; } } internal string _Text;
}

public class XMLSpecialSectionEventArgs : EventArgs {
    internal String Charset;
    public string SectionId { get { return _SectionId; } } internal string _SectionId;
    public string Text { get { return _Text; } } internal string _Text;
}

public class XMLStartElementEventArgs : EventArgs {
    internal String Charset;
    public string Namespace { get { return _Namespace; } } internal string _Namespace;
    public string Element { get { return _Element; } } internal string _Element;
    public string QName { get { return _QName; } } internal string _QName;
    public bool IsEmpty { get { return _IsEmpty; } } internal bool _IsEmpty;
}

public class XMLStartPrefixMappingEventArgs : EventArgs {
    internal String Charset;
    public string Prefix { get { return _Prefix; } } internal string _Prefix;
    public string URI { get { return _URI; } } internal string _URI;
}

public class XMLXMLEventArgs : EventArgs {
    internal String Charset;
    public string Text { get { return _Text; } } internal string _Text;
}

}
