using System;

namespace ipz220c {
	// Core Properties
	/// <summary>Implementation of a data object to deal with core properties</summary>
	internal sealed class DDp {
		private string prefix;
		private string tag;
		private string type;
		private string uri;
		private string dataType;
		private string dataTypeURI;
		private string fmt;

		/// <summary>Initializes the DOPCCoreProperty class.</summary>
		public DDp() { }

		// Core properties are <cp:tag attribs>value</cp:tag>
		// Custom properties are <property name = "name_value" attribs><xsd:tagname>value</xsd:tagname></property> and the schema is variuos types rather than a single schema like onlye cp:, but I'll use the DC here anyway.
		// Extender Properties are basically the same as Core properties, i.e. Application Properties
		internal DDp(DVk element) {
			prefix = element.k();
			tag = element.t();
			uri = element.L();
			type = "";
			fmt = "";
			dataTypeURI = "";
			// Custom properties are matched by the local name "property" in the custom-properties
			// namespace; their real name comes from the "name" attribute.
			if (prefix.Equals("property") && "http://schemas.openxmlformats.org/officeDocument/2006/custom-properties".Equals(uri)) {
	// Custom properties differ in the way the uri appears in the name of the property element
	// This means that prefix is actually the custom property name at this point
				uri = "";
	// Here we look for prefix, name and tag type to build the custom property
				for (int i = 0; i < element.a.Count; i++) {
					DVO tempAtt = (DVO)element.a[i];
					if (tempAtt.J().Equals("fmtid")) {
						dataTypeURI = tempAtt.d();
					} else if (tempAtt.J().Equals("pid")) {
						fmt = tempAtt.d();
					} else if (tempAtt.J().Equals("name")) {
						prefix = tempAtt.d();
					}
				}
				// The value sits in the first child element, whose local name is stored as the
				// type; a property with no child element is not handled here.
				DVk firstChild = element.J();
				type = firstChild.k();
				dataType = DDp.L(firstChild);
			} else {
	// Retrieve ContentType here
	// val is supposed to be a single value, anyway we are just taking the first one till we find ContentType
	// The DC properties might not have any content types
				for (int i = 0; i < element.a.Count; i++) {
					DVO tempAtt = (DVO)element.a[i];
					if (tempAtt.J().Equals("type")) {
						type = tempAtt.d();
					}
				}
				dataType = DDp.L(element);
			}
		}

		// Methods

		/// <summary>Gets the Format property.</summary>
		public string f() {
			return type;
		}
		/// <summary>Sets the Format property.</summary>
		public void V(string value) {
			type = value;
		}

		/// <summary>Gets the PropertyName property.</summary>
		public string G() {
			return prefix;
		}
		/// <summary>Sets the PropertyName property.</summary>
		public void H(string value) {
			prefix = value;
		}

		/// <summary>Sets the PropertyTag property.</summary>
		public void J(string value) {
			tag = value;
		}

		/// <summary>Gets the property's namespace URI.</summary>
		public string P() {
			return uri;
		}
		/// <summary>Sets the property's namespace URI.</summary>
		public void W(string value) {
			uri = value;
		}

		/// <summary>Gets the property's value.</summary>
		public string m() {
			return dataType;
		}
		/// <summary>Sets the property's value.</summary>
		public void o(string value) {
			dataType = value;
		}

		/// <summary>Gets the property's format identifier.</summary>
		public string A() {
			return dataTypeURI;
		}
		/// <summary>Sets the property's format identifier.</summary>
		public void e(string value) {
			dataTypeURI = value;
		}

		/// <summary>Gets the property's identifier.</summary>
		public string H() {
			return fmt;
		}
		/// <summary>Sets the property's identifier.</summary>
		public void G(string value) {
			fmt = value;
		}

		/// <summary>Creates a copy of this property.</summary>
		public object y() {
			DDp s = new DDp();
			s.V(type);
			s.H(prefix);
			s.J(tag);
			s.W(uri);
			s.o(dataType);
			s.G(fmt);
			s.e(dataTypeURI);
			return s;
		}

		/// <summary>
		/// Text content is used if present; otherwise the child elements are serialized, and any
		/// failure there leaves the empty or null content.
		/// </summary>
		private static string L(DVk element) {
			string content = element.e();
			if (content == null || content.Length == 0) {
				try {
					content = DbN.Mw(element.J());
				} catch (System.Exception) {
				}
			}
			return content;
		}
	}
}
