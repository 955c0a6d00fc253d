using System;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;

namespace nsoftware.@async.IPWorks {
	#pragma warning disable
	/// <summary>
	///   The event class instance can be used for returning Xml Charactersing out of class context.
	/// </summary>
	public class XmlCharactersEventArgs : System.EventArgs {

		// Charset
		internal string Charset = null;

		// Text
		internal string _Text = null;
		/// <summary>
		///   The current text of the element.
		/// </summary>
		public string Text { get { return _Text; } }

		/// <summary>
		/// Fields stay at their null defaults until the parser fills them before raising the event;
		/// handlers may see null Text.
		/// </summary>
		public XmlCharactersEventArgs() {
		}
	} // XmlCharactersEventArgs

	/// <summary>
	///   The event class instance can be used for returning Xml Commenting out of class context.
	/// </summary>
	public class XmlCommentEventArgs : System.EventArgs {

		// Charset
		internal string Charset = null;

		// Text
		internal string _Text = null;
		/// <summary>
		///   The comment text.
		/// </summary>
		public string Text { get { return _Text; } }

		public XmlCommentEventArgs() {
		}
	} // XmlCommentEventArgs

	/// <summary>
	///   The event class instance can be used for returning Xml EndElementing out of class context.
	/// </summary>
	public class XmlEndElementEventArgs : System.EventArgs {

		// Charset
		internal string Charset = null;

		// Namespace
		internal string _Namespace = null;
		/// <summary>
		///   The associated URI to use to resolve the prefix (QName).
		/// </summary>
		public string Namespace { get { return _Namespace; } }

		// Element
		internal string _Element = null;
		/// <summary>
		///   The local name.
		/// </summary>
		public string Element { get { return _Element; } }

		// QName
		internal string _QName = null;
		/// <summary>
		///   The qualified name.
		/// </summary>
		public string QName { get { return _QName; } }

		// IsEmpty
		internal bool _IsEmpty = false;
		/// <summary>
		///   If true, the closing XML tag was parsed as an empty tag (ex: &lt;tag /&gt;).
		/// </summary>
		public bool IsEmpty { get { return _IsEmpty; } }

		/// <summary>
		/// IsEmpty true means this end event came from a self-closing tag, with no separate closing
		/// tag in the input.
		/// </summary>
		public XmlEndElementEventArgs() {
		}
	} // XmlEndElementEventArgs

	/// <summary>
	///   The event class instance can be used for returning Xml EndPrefixMappinging out of class context.
	/// </summary>
	public class XmlEndPrefixMappingEventArgs : System.EventArgs {

		// Charset
		internal string Charset = null;

		// Prefix
		internal string _Prefix = null;
		/// <summary>
		///   The prefix.
		/// </summary>
		public string Prefix { get { return _Prefix; } }

		public XmlEndPrefixMappingEventArgs() {
		}
	} // XmlEndPrefixMappingEventArgs

	/// <summary>
	///   The event class instance can be used for returning Xml EvalEntitying out of class context.
	/// </summary>
	public class XmlEvalEntityEventArgs : System.EventArgs {

		// Charset
		internal string Charset = null;

		// Entity
		internal string _Entity = null;
		/// <summary>
		///   The entity name.
		/// </summary>
		public string Entity { get { return _Entity; } }

		// Value
		internal string _Value = null;
		/// <summary>
		///   The entity value.
		/// </summary>
		public string Value {
			// Value is the only settable member on these event classes, so a handler can supply
			// the text that replaces the named entity.
			get { return _Value; }
			set { _Value = value; }
		}

		public XmlEvalEntityEventArgs() {
		}
	} // XmlEvalEntityEventArgs

	/// <summary>
	///   The event class instance can be used for returning Xml IgnorableWhitespacing out of class context.
	/// </summary>
	public class XmlIgnorableWhitespaceEventArgs : System.EventArgs {

		// Charset
		internal string Charset = null;

		// Text
		internal string _Text = null;
		/// <summary>
		///   The text of the element.
		/// </summary>
		public string Text { get { return _Text; } }

		public XmlIgnorableWhitespaceEventArgs() {
		}
	} // XmlIgnorableWhitespaceEventArgs

	/// <summary>
	///   The event class instance can be used for returning Xml Metaing out of class context.
	/// </summary>
	public class XmlMetaEventArgs : System.EventArgs {

		// Charset
		internal string Charset = null;

		// Text
		internal string _Text = null;
		/// <summary>
		///   The meta element.
		/// </summary>
		public string Text { get { return _Text; } }

		public XmlMetaEventArgs() {
		}
	} // XmlMetaEventArgs

	/// <summary>
	///   The event class instance can be used for returning Xml PIing out of class context.
	/// </summary>
	public class XmlPIEventArgs : System.EventArgs {

		// Charset
		internal string Charset = null;

		// Text
		internal string _Text = null;
		/// <summary>
		///   The processing instruction element.
		/// </summary>
		public string Text { get { return _Text; } }

		public XmlPIEventArgs() {
		}
	} // XmlPIEventArgs

	/// <summary>
	///   The event class instance can be used for returning Xml SpecialSectioning out of class context.
	/// </summary>
	public class XmlSpecialSectionEventArgs : System.EventArgs {

		// Charset
		internal string Charset = null;

		// SectionId
		internal string _SectionId = null;
		/// <summary>
		///   The next section to parse.
		/// </summary>
		public string SectionId { get { return _SectionId; } }

		// Text
		internal string _Text = null;
		/// <summary>
		///   The text value.
		/// </summary>
		public string Text { get { return _Text; } }

		public XmlSpecialSectionEventArgs() {
		}
	} // XmlSpecialSectionEventArgs

	/// <summary>
	///   The event class instance can be used for returning Xml StartElementing out of class context.
	/// </summary>
	public class XmlStartElementEventArgs : System.EventArgs {

		// Charset
		internal string Charset = null;

		// Namespace
		internal string _Namespace = null;
		/// <summary>
		///   The associated URI to use to resolve the prefix (QName).
		/// </summary>
		public string Namespace { get { return _Namespace; } }

		// Element
		internal string _Element = null;
		/// <summary>
		///   The local name.
		/// </summary>
		public string Element { get { return _Element; } }

		// QName
		internal string _QName = null;
		/// <summary>
		///   The qualified name.
		/// </summary>
		public string QName { get { return _QName; } }

		// IsEmpty
		internal bool _IsEmpty = false;
		/// <summary>
		///   If true, the closing XML tag was parsed as an empty tag (ex: &lt;tag /&gt;).
		/// </summary>
		public bool IsEmpty { get { return _IsEmpty; } }

		public XmlStartElementEventArgs() {
		}
	} // XmlStartElementEventArgs

	/// <summary>
	///   The event class instance can be used for returning Xml StartPrefixMappinging out of class context.
	/// </summary>
	public class XmlStartPrefixMappingEventArgs : System.EventArgs {

		// Charset
		internal string Charset = null;

		// Prefix
		internal string _Prefix = null;
		/// <summary>
		///   The prefix associated with the URI.
		/// </summary>
		public string Prefix { get { return _Prefix; } }

		// URI
		internal string _URI = null;
		/// <summary>
		///   The URI that is being prefixed.
		/// </summary>
		public string URI { get { return _URI; } }

		/// <summary>
		/// Each prefix mapping started here is matched by an XmlEndPrefixMappingEventArgs carrying
		/// the same Prefix.
		/// </summary>
		public XmlStartPrefixMappingEventArgs() {
		}
	} // XmlStartPrefixMappingEventArgs

	/// <summary>
	///   The event class instance can be used for returning Xml XMLing out of class context.
	/// </summary>
	public class XmlXMLEventArgs : System.EventArgs {

		// Charset
		internal string Charset = null;

		// Text
		internal string _Text = null;
		/// <summary>
		///   The version and encoding of the document.
		/// </summary>
		public string Text { get { return _Text; } }

		public XmlXMLEventArgs() {
		}
	} // XmlXMLEventArgs

	#pragma warning restore

	#pragma warning disable
	/// <summary>
	/// Internal class to pass DesigntimeLicense via LicenseContext.
	/// </summary>
	internal sealed class WsserverExtraValues : LicenseProvider
	{
		/// <summary>
		/// Always returns a licence object unless the context is null, so the framework never
		/// raises a licensing error from this provider, whatever allowExceptions says; validity is
		/// decided later by the component.
		/// </summary>
		public override License GetLicense(LicenseContext context, System.Type type, object instance, bool allowExceptions)
		{
			norviNor.n license = null;

			// With no context there is nowhere to read or save a key, so null is returned and the
			// framework decides what that means.
			if (context == null)
				return null;

			// If the Licenses.licx was used, the designtime key is saved away.
			// Apply this key to the coupling instance.
			if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
			{
				string rtkey = null;
				// A partially trusted caller can be denied reading the saved key; that case is
				// treated as if no key were saved, and the design-time search below runs instead.
				try {
					rtkey = context.GetSavedLicenseKey(type, null);
				} catch (System.Security.SecurityException) {}

				// A saved runtime key is stored on the Wsserver instance through RuntimeLicense,
				// so the component itself does the checking; the returned licence object only
				// tells the framework a licence exists.
				if (rtkey != null)
				{
					// A trailing NUL is appended before the key is encoded with the system default
					// code page, so the byte array passed to norviNor.n is NUL-terminated; an empty
					// saved key still yields one byte.
					license = new norviNor.n((System.Text.Encoding.Default.GetBytes(rtkey + "\0")));
					// This direct cast assumes the provider is attached only to Wsserver; any
					// other instance type throws InvalidCastException here rather than returning
					// null.
					nsoftware.@async.IPWorks.Wsserver ctl = (nsoftware.@async.IPWorks.Wsserver)(instance);
					ctl.RuntimeLicense = rtkey;
				}
				// Reached with a licence only when a saved runtime key was found; otherwise the
				// design-time search below runs even in runtime mode.
				if (license != null)
					return license;
			}

			// No design-time license found.
			// Search for it, save it away if found.
			if (license == null)
			{
				string designkey = null;
				int validated = 0;
				try {
					// The result in validated is not read here; only a non-null key matters. Any
					// exception from the lookup is swallowed so that licence lookup never stops
					// the component from being created.
					designkey = norviNor.m.p(10, type, ref validated);
				} catch(Exception) { }

				// Saving the key on the context lets the design-time environment record it, so at
				// run time it comes back through GetSavedLicenseKey above.
				if (designkey != null)
					context.SetSavedLicenseKey(type, designkey);
			}

			// validation will occur in the coupling class RuntimeLicense
			return new norviNor.n(null);
		}
	} //WsserverExtraValues

	#pragma warning restore
}
