using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using Common;

namespace TlsHandshake
{
#pragma warning disable 1591
	/// <summary>
	/// Describes a WebDAV resource.
	/// </summary>	
    internal class ResourceInfo : CancellableBase
	{
		/// <summary>
		/// These protected internal fields are open to the assembly and subclasses; the getters
		/// below return the same values.
		/// </summary>
		protected internal string Path;
		protected internal string DisplayName;
		protected internal bool IsCollection;
		protected internal bool IsHidden;
		protected internal long ContentLength;
		protected internal string ContentType;
		
		private int statusCode;
		private int depth;
		/// <summary>
		/// Range bounds stay -1 until set. Neither constructor touches them, nor the status code,
		/// depth, etag, language or owner.
		/// </summary>
		private int rangeStart = -1;
		private int rangeEnd = -1;
		
		private string etag = "";
		private string language = "";
		private string owner = "";
		
		/// <summary>
		/// Creates a new resource description.
		/// </summary>
        public ResourceInfo(string path, string displayName, bool isCollection, bool isHidden, long contentLength, string contentType)
		{
			// Only the protected internal fields are filled, without checks, so null strings pass
			// through.
			Path = path;
			DisplayName = displayName;
			IsCollection = isCollection;
			IsHidden = isHidden;
			ContentLength = contentLength;
			ContentType = contentType;
		}

		/// <summary>
		/// Creates a new resource description.
		/// </summary>
        public ResourceInfo()
		{
			// Empty resource: empty strings, zero length, not a collection, not hidden.
			Path = "";
			DisplayName = "";
			IsCollection = false;
			IsHidden = false;
			ContentLength = 0;
			ContentType = "";
		}

		/// <summary>
		/// Gets the path of the resource.
		/// </summary>	
	    public string GetPath()
	    {
	        return Path;
	    }

		/// <summary>
		/// Gets the display name of the resource.
		/// </summary>	
        public string GetDisplayName()
		{
		    return DisplayName;
		}

		/// <summary>
		/// Gets whether the resource is a collection.
		/// </summary>	
        public bool GetIsCollection()
		{
			return IsCollection;
		}

		/// <summary>
		/// Gets whether the resource is hidden.
		/// </summary>	
        public bool GetIsHidden()
		{
			return IsHidden;
		}

		/// <summary>
		/// Gets the content length of the resource.
		/// </summary>	
        public long GetContentLength()
		{
			return ContentLength;
		}

		/// <summary>
		/// Gets the content type of the resource.
		/// </summary>	
        public string GetContentType()
		{
			return ContentType;
		}

		/// <summary>
		/// Sets the status code.
		/// </summary>	
        public void SetStatusCode(int number)
		{
			statusCode = number;
		}

		/// <summary>
		/// Sets the depth.
		/// </summary>	
        public void SetDepth(int number)
		{
			depth = number;
		}

		/// <summary>
		/// Sets the start of the range.
		/// </summary>	
        public void SetRangeStart(int number)
		{
			rangeStart = number;
		}

		/// <summary>
		/// Sets the end of the range.
		/// </summary>	
        public void SetRangeEnd(int number)
		{
			rangeEnd = number;
		}

		/// <summary>
		/// Sets the entity tag.
		/// </summary>	
        public void SetEtag(string text)
		{
		    etag = text;
		}

		/// <summary>
		/// Sets the language.
		/// </summary>	
        public void SetLanguage(string text)
		{
		    language = text;
		}
		
		public void SetOwner(string text)
		{
			owner = text;
		}
		
		public int GetStatusCode()
		{
			return statusCode;
		}

		public int GetDepth()
		{
			return depth;
		}

		public int GetRangeStart()
		{
			return rangeStart;
		}

		public int GetRangeEnd()
		{
			return rangeEnd;
		}

		public string GetEtag()
		{
			return etag;
		}

		public string GetLanguage()
		{
		    return language;
		}

		public string GetOwner()
		{
		    return owner;
		}
		
		public override object Clone()
		{
			// Shallow copy of strings, numbers and flags; setters replace fields, so copy and
			// original change independently.
			return this.MemberwiseClone();
		}
	}
#pragma warning restore 1591
}
