using System;

using nsoftware.System.IO;

namespace ipz220c {
	/// <summary>Implementation of a relationship object.</summary>
	internal sealed class DDb {
		private string relId;
		private string relType;
		private string relURI;
		private string contentType;
		private bool isExternal;

		/// <summary>Initializes an instance of the DOPCRelationship class.</summary>
		public DDb() {}

		internal DDb(DVk element, string path) {
			for (int i = 0; i < element.a.Count; i++) {
				DVO att = (DVO)element.a[i];
				if (att.i.Equals("Id")) {
					relId = att.V;
				} else if (att.i.Equals("Type")) {
					relType = att.V;
				} else if (att.i.Equals("Target")) {
					relURI = att.V;
				} else if (att.i.Equals("TargetMode")) {
					// Any TargetMode other than exactly "External" counts as internal.
					isExternal = att.V.Equals("External");
				}
			}

			// Relative internal targets are prefixed with the source's directory, e.g. "/word/" +
			// "styles.xml"; external ones and ones starting with "/" keep the target as written.
			if (!ZG.tI(relURI)) {
				relURI = (isExternal || relURI.StartsWith("/", StringComparison.Ordinal) ? "" : path) + relURI;
			}
		}

		// Methods

		/// <summary>Gets the content type of the target.</summary>
		public string t() {
			return contentType;
		}
		/// <summary>Sets the content type of the target.</summary>
		public void t(string value) {
			contentType = value;
		}
		
		/// <summary>Gets the Id property.</summary>
		public string Q() {
			return relId;
		}
		/// <summary>Sets the Id property.</summary>
		public void Q(string value) {
			relId = value;
		}

		/// <summary>Gets the URI property.</summary>
		public string L() {
			return relURI;
		}
		/// <summary>Sets the URI property.</summary>
		public void L(string value) {
			relURI = value;
		}

		/// <summary>Gets the Type property.</summary>
		public string r() {
			return relType;
		}
		/// <summary>Sets the Type property.</summary>
		public void r(string value) {
			relType = value;
		}

		/// <summary>Creates a copy of this relationship.</summary>
		public object H() {
			DDb s = new DDb();
			s.t(contentType);
			s.Q(relId);
			s.L(relURI);
			s.r(relType);
			s.isExternal = isExternal;
			return s;
		}

		/// <summary>Gets the IsExternal property.</summary>
		public bool y() {
			return isExternal;
		}
	}
}
