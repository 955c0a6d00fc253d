using System.Collections.Generic;

namespace FtpClient {
	/// <summary>The events the Webdav component raises for its engine: the HTTP ones, the log and the listing.</summary>
	internal interface IProtocolComponent : IHttpComponent {
		void FireError(int errorCode, string description);
		void FireLog(int logLevel, string message, string logType);
		void FireDirList(string resourceURI, string displayName, string contentLanguage, string contentLength, string contentType, string lastModified);
		void FireResourceProperties(string resourceURI, string resourceProperties);
	}

	/// <summary>The property names a PROPFIND asks for.</summary>
	internal sealed class QueryPropertyList {
		private readonly List<string> names = new List<string>();
		public void Add(string name) { names.Add(name); }
		public void Clear() { names.Clear(); }
		public string Get(int index) { return names[index]; }
		public int GetCount() { return names.Count; }
		public int IndexOf(string name) { return names.IndexOf(name); }
	}

	/// <summary>A WebDAV property: namespace, name, value, its status from the server and the PROPPATCH operation.</summary>
	internal sealed class DavProperty : SettingsBase {
		private string ns, name, attributes, value, status;
		private int operation;

		public DavProperty() : this("", "", 0, "", "", "") { }
		public DavProperty(string ns, string name, int operation, string attributes, string value, string status) {
			this.ns = ns; this.name = name; this.operation = operation; this.attributes = attributes; this.value = value; this.status = status;
		}
		public string GetNamespace() { return ns; }
		public void SetNamespace(string value) { ns = value ?? ""; }
		public string GetName() { return name; }
		public void SetName(string value) { name = value ?? ""; }
		public int GetOperation() { return operation; }
		public string GetAttributes() { return attributes; }
		public void SetAttributes(string value) { attributes = value ?? ""; }
		public string GetValue() { return value; }
		public void SetValue(string value) { this.value = value ?? ""; }
		public string GetStatus() { return status; }
		public void SetStatus(string value) { status = value ?? ""; }
	}

	/// <summary>A resource of a PROPFIND listing.</summary>
	internal sealed class DavResource : SettingsBase {
		private readonly string uri, displayName, contentLanguage, contentLength, contentType, lastModified;
		private readonly bool isDir;

		public DavResource() : this("", "", "", "", "", "", false) { }
		public DavResource(string uri, string displayName, string contentLanguage, string contentLength, string contentType, string lastModified, bool isDir) {
			this.uri = uri; this.displayName = displayName; this.contentLanguage = contentLanguage; this.contentLength = contentLength;
			this.contentType = contentType; this.lastModified = lastModified; this.isDir = isDir;
		}
		public bool GetIsDir() { return isDir; }
	}
}
