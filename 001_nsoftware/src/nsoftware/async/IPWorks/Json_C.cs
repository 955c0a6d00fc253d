/*
 * Defines the event argument classes for a JSON parser's document, element, text, whitespace and
 * JSON events, plus a component license provider. Each argument class exposes its text or element
 * name through a read-only property over an internal field, so only code in this assembly fills
 * it. Each also carries an internal Charset field that no public member reads. GetLicense first
 * tries a license key saved in the context, then asks norviNor.m.p for a key and saves it.
 */
using System;
using System.Security;
using System.Runtime.CompilerServices;
using System.Text;

namespace nsoftware.@async.IPWorks {
public class JsonStartDocumentEventArgs : System.EventArgs {
  internal String Charset = null;

  public JsonStartDocumentEventArgs() {}
}

public class JsonStartElementEventArgs : System.EventArgs {

  public String Element {
    get { return _Element; }
  }
  internal String Charset = null;

  internal String _Element = null;

  public JsonStartElementEventArgs() {}
}

public class JsonCharactersEventArgs : System.EventArgs {

  /// <summary>
  /// Reports the parsed text.
  /// </summary>
  public String Text {
    get { return _Text; }
  }
  internal String Charset = null;

  internal String _Text = null;

  public JsonCharactersEventArgs() {}
}

public class JsonEndDocumentEventArgs : System.EventArgs {
  internal String Charset = null;

  public JsonEndDocumentEventArgs() {}
}

public class JsonEndElementEventArgs : System.EventArgs {
  /// <summary>
  /// The name of the element being closed.
  /// </summary>
  public String Element {
    get { return _Element; }
  }
  internal String Charset = null;

  internal String _Element = null;

  public JsonEndElementEventArgs() {}
}

public class JsonIgnorableWhitespaceEventArgs : System.EventArgs {

  /// <summary>
  /// Reports the parsed text.
  /// </summary>
  public String Text {
    get { return _Text; }
  }
  internal String Charset = null;

  internal String _Text = null;

  public JsonIgnorableWhitespaceEventArgs() {}
}

public class JsonJSONEventArgs : System.EventArgs {

  /// <summary>
  /// Reports the parsed text.
  /// </summary>
  public String Text {
    get { return _Text; }
  }
  internal String Charset = null;

  internal String _Text = null;

  public JsonJSONEventArgs() {}
}

internal sealed class IpmonitorExtraValues : System.ComponentModel.LicenseProvider {

  public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, Object instance, bool allowExceptions) 
  {
    
    norviNor.n license = null;
    
    // With no context there is nowhere to read or save a key, so no license is returned.
    if (context == null) return null;

    if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) 
    {
      String saved_key = null;

      try 
      {
        // A SecurityException is swallowed, which leaves saved_key null so the code falls through
        // to the key lookup below.
        saved_key = context.GetSavedLicenseKey(type, null);
      }
      catch (SecurityException)
      {
      }

      if (saved_key != null) 
      {
        // The key's bytes get a trailing zero byte appended before they are passed on.
        license = new norviNor.n(System.Text.Encoding.Default.GetBytes(saved_key + "\0"));          
        // The cast throws if the instance is not an Ipmonitor.
        Ipmonitor target = (Ipmonitor)instance;
        target.RuntimeLicense = saved_key;
      }

      if (license != null) return license;
    }

    if (license == null)
    {
      String key = null;
      int outcome = 0;

      try 
      {
        // Any exception leaves key null, so nothing is saved to the context.
        key = norviNor.m.p(60, type, ref outcome);
      }
      catch (Exception) 
      {
      }

      if (key != null) context.SetSavedLicenseKey(type, key);
    }
    // This is reached whenever no saved key produced a license, and the result is built from null
    // whether or not a key was found.
    return new norviNor.n(null);
  }
}
}
