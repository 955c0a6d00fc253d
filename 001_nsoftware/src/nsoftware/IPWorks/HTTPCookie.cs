/*
 * Wraps a CertificateTools.Cookie so callers see a cookie whose domain, expiration, path and
 * secure flag can be read and whose name and value can be read and written. Each property forwards
 * to the inner object and turns a CertificateTools.NativeException into an IPWorksException. The
 * internal constructor and Unwrap let HTTPCookieList store the inner cookie and build wrappers
 * around it again, so several wrappers can share one cookie. Dispose releases the inner object and
 * clears the reference, so any later property access throws NullReferenceException, which is not
 * translated.
 */
using System;
using System.ComponentModel;

namespace nsoftware.IPWorks {
/// <summary>
/// ExpandableObjectConverter lets a property grid show this cookie's properties as expandable child
/// rows.
/// </summary>
[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
public class HTTPCookie
:
  System.ICloneable, System.IDisposable,
  CertificateTools.IDescriptiveProps
{
// Constructors:
	public HTTPCookie() { obj = new CertificateTools.Cookie(); }
	/// <summary>
	/// The name and value go straight to the inner cookie's constructor; domain, path, expiration
	/// and secure are then whatever that constructor sets.
	/// </summary>
	public HTTPCookie(string name, string value) { obj = new CertificateTools.Cookie(name, value); }

	/// <summary>
	/// Keeps the given cookie by reference, so a change made through this wrapper is seen by every
	/// other holder of the same cookie.
	/// </summary>
	internal HTTPCookie(CertificateTools.Cookie obj) { this.obj = obj; }
	internal CertificateTools.Cookie Unwrap() { return obj; }

	CertificateTools.Cookie obj;

  // --------------------------------------------------
  // Properties.
  // --------------------------------------------------
	[System.ComponentModel.DefaultValue("")]
 	public string Domain {
		get {
			try { return obj.GetDomain(); }
			catch (CertificateTools.NativeException __ex) { throw new IPWorksException(__ex); }
		}
 	}

	[System.ComponentModel.DefaultValue("")]
 	public string Expiration {
		get {
			try { return obj.GetExpires(); }
			catch (CertificateTools.NativeException __ex) { throw new IPWorksException(__ex); }
		}
 	}

	[System.ComponentModel.DefaultValue("")]
 	public string Name {
		get {
			try { return obj.GetName(); }
			catch (CertificateTools.NativeException __ex) { throw new IPWorksException(__ex); }
		}
		set {
			try { obj.SetName(value); }
			catch (CertificateTools.NativeException __ex) { throw new IPWorksException(__ex); }
		}
 	}

	[System.ComponentModel.DefaultValue("")]
 	public string Path {
		get {
			try { return obj.GetPath(); }
			catch (CertificateTools.NativeException __ex) { throw new IPWorksException(__ex); }
		}
 	}

	[System.ComponentModel.DefaultValue(false)]
 	public bool Secure {
		get {
			try { return obj.IsSecure(); }
			catch (CertificateTools.NativeException __ex) { throw new IPWorksException(__ex); }
		}
 	}

	[System.ComponentModel.DefaultValue("")]
 	public string Value {
		get {
			try { return obj.GetValue(); }
			catch (CertificateTools.NativeException __ex) { throw new IPWorksException(__ex); }
		}
		set {
			try { obj.SetValue(value); }
			catch (CertificateTools.NativeException __ex) { throw new IPWorksException(__ex); }
		}
 	}


  // --------------------------------------------------
  // Methods.
  // --------------------------------------------------

  public void Dispose()
  {
	// The inner object is disposed only if it implements IDisposable, and nulling obj makes a
	// second Dispose do nothing.
	if (obj != null && obj is System.IDisposable) { ((System.IDisposable)obj).Dispose(); }
	obj = null;
  }


  public object Clone()
  {
    // The copy wraps the inner cookie's own Clone rather than sharing this wrapper's cookie.
    return new HTTPCookie((CertificateTools.Cookie)obj.Clone());
  }

  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
  public string[] GetDescriptiveProps() {
    // Falls back to an empty array when the inner cookie does not implement IDescriptiveProps.
    if (obj is CertificateTools.IDescriptiveProps) { return ((CertificateTools.IDescriptiveProps)obj).GetDescriptiveProps(); }
	return new string[0];
  }

  [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
  public bool GetShouldSerialize() {
    // Is false when the inner cookie does not implement IDescriptiveProps.
    return obj is CertificateTools.IDescriptiveProps && ((CertificateTools.IDescriptiveProps)obj).GetShouldSerialize();
  }
}






}
