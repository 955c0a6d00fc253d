/*
 * Holds three kinds of plain records: a WebDAV property (namespace, name, status, value,
 * attributes, tag), a resource entry (href, display name, content type, length, dates, collection
 * flag) and a directory listing entry. Each class derives from the euQ base and overrides its
 * Clone with a memberwise copy. Values come in through the constructors and are read back through
 * getters. Only DavProperty can be changed afterwards through setters, while ListEntry's fields
 * are directly writable from elsewhere in the assembly.
 */
using euQ = AeadCipher.CloneableBase;
using ipw240P;
using System;

namespace ipw240P
{
    /// <summary>
    /// A WebDAV property
    /// </summary>
    internal sealed class DavProperty : euQ
    {
        /// <summary>
        /// Chains to the full constructor with namespace "DAV:", an empty name, status 0 and empty
        /// strings, so no field of a default instance is null.
        /// </summary>
        public DavProperty() : this("DAV:", "", 0, "", "", "")
        {
        }

        /// <summary>
        /// Only the name is supplied; the namespace falls back to "DAV:" and everything else to 0
        /// or "".
        /// </summary>
        public DavProperty(string name) : this("DAV:", name, 0, "", "", "")
        {
        }

        public DavProperty(string namespaceUri, string name) : this(namespaceUri, name, 0, "", "", "")
        {
        }

        /// <summary>
        /// Arguments are stored exactly as passed; nothing here checks for null or validates the
        /// status value.
        /// </summary>
        public DavProperty(string namespaceUri, string name, int status, string propertyValue, string attributes, string tag)
        {
            this.namespaceUri = namespaceUri;
            this.name = name;
            this.status = status;
            this.propertyValue = propertyValue;
            this.attributes = attributes;
            this.tag = tag;
        }

        private string name;

        /// <summary>
        /// The shorter constructors leave this at 0, and SetStatus accepts any int.
        /// </summary>
        private int status;

        private string propertyValue;

        private string attributes;

        private string namespaceUri;

        private string tag;

        public string GetTag()
        {
            return this.tag;
        }

        public string GetName()
        {
            return name;
        }


        public string GetNamespace()
        {
            return namespaceUri;
        }

        public int GetStatus()
        {
            return this.status;
        }

        public string GetValue()
        {
            return this.propertyValue;
        }

        public string GetAttributes()
        {
            return this.attributes;
        }

        public void SetTag(string value)
        {
            this.tag = value;
        }


        public void SetName(string value)
        {
            this.name = value;
        }

        public void SetNamespace(string value)
        {
            this.namespaceUri = value;
        }

        public void SetStatus(int value)
        {
            this.status = value;
        }

        public void SetValue(string value)
        {
            this.propertyValue = value;
        }

        public void SetAttributes(string value)
        {
            this.attributes = value;
        }

        /// <summary>
        /// Every field is a string or an int, and strings are immutable, so a setter called on the
        /// copy never changes the original.
        /// </summary>
        public override object Clone()
        {
            return MemberwiseClone();
        }
    }

    internal sealed class DavResource : euQ
    {
		/// <summary>
		/// The parameter order (href first, display name second) differs from the order of the
		/// fields, so positional callers must follow the signature.
		/// </summary>
		public DavResource(string href, string displayName, string contentType, long contentLength, string lastModified, string creationDate, bool isCollection)
		{
			this.contentType = contentType;
			this.contentLength = contentLength;
			this.lastModified = lastModified;
			this.displayName = displayName;
            this.creationDate = creationDate;
            this.href = href;
			this.isCollection = isCollection;
        }

		/// <summary>
		/// Leaves every string empty, the length 0 and the collection flag false, so the getters
		/// never return null for a default instance.
		/// </summary>
		public DavResource()
        {
            this.contentType = "";
			this.contentLength = 0;
			this.lastModified = "";
			this.displayName = "";
            this.creationDate = "";
            this.href = "";
			this.isCollection = false;
        }

        public string GetContentType()
		{
			return this.contentType;
		}

		/// <summary>
		/// The length is held as a long, so sizes beyond the int range are kept without truncation.
		/// </summary>
		public long GetContentLength()
		{
			return this.contentLength;
		}

		public string GetLastModified()
        {
            return this.lastModified;
        }

		public string GetDisplayName()
        {
			return this.displayName;
        }

		public string GetCreationDate()
        {
			return this.creationDate;
        }
		public string GetHref()
        {
			return this.href;
		}

        public bool IsCollection()
		{
			return this.isCollection;
		}

        //ICloneable Members
        public override object Clone()
        {
            // DavResource has no setters, so a clone stays equal to its source for its whole
            // lifetime.
            return MemberwiseClone();
        }

		private string contentType;

		private long contentLength;
		
		private string lastModified;
		
		private string displayName;
        
		private string creationDate;

		private string href;
        
		private bool isCollection;
    } // class DavResource

    /// <summary>
    /// This class has no setters, but its fields are protected internal and can be assigned
    /// directly. isHidden has no getter and can only be read through the field.
    /// </summary>
    internal sealed class ListEntry : euQ
    {

		public ListEntry(string name, string fullName, bool isFolder, bool isHidden, long size, string modified)
		{
			this.name = name;
			this.fullName = fullName;
			this.isFolder = isFolder;
			this.isHidden = isHidden;
			this.size = size;
			this.modified = modified;
		}
		
		public ListEntry()
		{
			this.name = "";
			this.fullName = "";
			this.isFolder = false;
			this.isHidden = false;
			this.size = 0;
			this.modified = "";
		}

		public string GetName()
		{
			return this.name;
		}

		public string GetFullName()
		{
			return this.fullName;
		}

		public bool IsFolder()
		{
			return this.isFolder;
		}
		
		public long GetSize()
		{
			return this.size;
		}
		
		public string GetModified()
		{
			return this.modified;
		}

        //ICloneable Members
        public override object Clone()
        {
            return MemberwiseClone();
        }


		protected internal string name;
		protected internal string fullName;
		protected internal bool isFolder;
		protected internal bool isHidden;
		protected internal long size;
		protected internal string modified;

	} // class ListEntry
}
