/*
 * A license provider for Xmldecryptor and event-argument classes for the encryptor's events. At
 * runtime the provider reads the license key saved in the license context for the type and, if one
 * exists, wraps it in a K and copies it onto the instance's RuntimeLicense. Otherwise it tries to
 * get a key from f.S and saves it into the context. The event-argument classes expose read-only
 * values to handlers, with a few settable properties.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
  internal sealed class XmldecryptorExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      int ret_code = 0;
      sbx220w.K lic = null;
      if(context != null) {
        if(context.UsageMode == LicenseUsageMode.Runtime) {
          String objKey = null;
          // A SecurityException is swallowed, so the code then behaves as if no key had been
          // saved.
          try { objKey = context.GetSavedLicenseKey(type, null);
          } catch(System.Security.SecurityException) {}
          if(objKey != null) {
            // The key gets a NUL terminator appended and is encoded with the system default code
            // page.
            lic = new sbx220w.K(System.Text.Encoding.Default.GetBytes(objKey + "\0"));
            // The instance must be an Xmldecryptor, or this cast throws.
            Xmldecryptor obj = (Xmldecryptor)instance;
            obj.RuntimeLicense = objKey;
          }
          if(lic != null) {
            return lic;
          }
        }
        // lic is null on every path that reaches here: design-time use, or runtime with no saved
        // key.
        if(lic == null) {
          String usr_key = null;
          // Any exception is swallowed, and a null key is not saved.
          try { usr_key = sbx220w.f.S(786, type, ref ret_code); } catch(System.Exception) {}
          if(usr_key != null) {
            context.SetSavedLicenseKey(type, usr_key);
          }
        }
      } else {
        return null;
      }
      // Callers with a context get a K built from null rather than null.
      return new sbx220w.K(null);
    }

  }

  // Events

  public class XmlencryptorSupercoreInterceptEventArgs : EventArgs {

    internal string _charset = null;

    internal string _id = null;
    public string Id { get { return _id; } }

    internal object _obj = null;
    public object Obj { get { return _obj; } }

    internal int _opId = 0;
    public int OpId { get { return _opId; } }

    /// <summary>
    /// Unlike the other members here, Charset has a setter, so a handler can change it.
    /// </summary>
    public string Charset { get { return _charset; } set { _charset = value; } }

  }

  public class XmlencryptorErrorEventArgs : EventArgs {
    internal string Charset = null;

    internal int _ErrorCode = 0;
      public int ErrorCode { get { return _ErrorCode; } }

    internal string _Description = null;
      public string Description { get { return _Description; } }

  } 

  public class XmlencryptorFormatElementEventArgs : EventArgs {
    internal string Charset = null;

    internal string _StartTagWhitespace = null;
      /// <summary>
      /// The two whitespace properties are settable, so a handler can assign new values.
      /// </summary>
      public string StartTagWhitespace { get { return _StartTagWhitespace; } set { _StartTagWhitespace = value; } }

    internal string _EndTagWhitespace = null;
      public string EndTagWhitespace { get { return _EndTagWhitespace; } set { _EndTagWhitespace = value; } }

    internal int _Level = 0;
      public int Level { get { return _Level; } }

    internal string _Path = null;
      public string Path { get { return _Path; } }

    internal bool _HasChildElements = false;
      public bool HasChildElements { get { return _HasChildElements; } }

  } 

  public class XmlencryptorFormatTextEventArgs : EventArgs {
    internal string Charset = null;

    internal string _Text = null;
      /// <summary>
      /// Text is the only settable member of this class.
      /// </summary>
      public string Text { get { return _Text; } set { _Text = value; } }

    internal int _TextType = 0;
      public int TextType { get { return _TextType; } }

    internal int _Level = 0;
      public int Level { get { return _Level; } }

    internal string _Path = null;
      public string Path { get { return _Path; } }

  } 

  public class XmlencryptorNotificationEventArgs : EventArgs {
    internal string Charset = null;

    internal string _EventID = null;
      public string EventID { get { return _EventID; } }

    internal string _EventParam = null;
      public string EventParam { get { return _EventParam; } }

  }
}
