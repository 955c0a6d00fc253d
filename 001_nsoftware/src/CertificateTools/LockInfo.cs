/*
 * Two plain record classes read through getters. LockInfo holds a lock's href, owner, token,
 * timeout in seconds, scope, depth and shared flag, all fixed at construction; ResourceInfo holds
 * a resource's path, content type, collection and hidden flags, length and ETag, plus further
 * fields that setters fill in afterwards. Both Clone with MemberwiseClone, and as their fields are
 * strings and value types, a change to one object never shows in the other.
 */
namespace CertificateTools
{
   internal class LockInfo : CloneableBase
   {
      private string _token;
      private long _timeoutSeconds;
      private string _scope;
      private string _owner;
      private string _depth;
      private string _href;
      private bool _isShared;

      /// <summary>
      /// Values are stored as given, with no check for null or for a negative timeout.
      /// </summary>
      public LockInfo(string sHref, string sOwner, string sToken, long lTimeoutSeconds, string sScope, string sDepth, bool bIsShared)
      {
         _token = sToken;
         _timeoutSeconds = lTimeoutSeconds;
         _scope = sScope;
         _owner = sOwner;
         _depth = sDepth;
         _href = sHref;
         _isShared = bIsShared;
      }

      /// <summary>
      /// Same as the full constructor with the shared flag false.
      /// </summary>
      public LockInfo(string sHref, string sOwner, string sToken, long lTimeoutSeconds, string sScope, string sDepth)
         : this(sHref, sOwner, sToken, lTimeoutSeconds, sScope, sDepth, false)
      {
      }

      /// <summary>
      /// Every string starts empty and the timeout at zero, so a default instance returns no nulls
      /// from its getters.
      /// </summary>
      public LockInfo()
      {
         _token = "";
         _timeoutSeconds = 0;
         _scope = "";
         _owner = "";
         _depth = "";
         _href = "";
         _isShared = false;
      }

      public string GetToken()
      {
         return _token;
      }

      public long GetTimeoutSeconds()
      {
         return _timeoutSeconds;
      }

      public string GetScope()
      {
         return _scope;
      }

      public string GetOwner()
      {
         return _owner;
      }

      public string GetDepth()
      {
         return _depth;
      }

      public string GetHref()
      {
         return _href;
      }

      public bool IsShared()
      {
         return _isShared;
      }

      public override object Clone()
      {
         return MemberwiseClone();
      }
   }

   /// <summary>
   /// The six protected internal fields can be read and written directly from this assembly and
   /// from derived classes as well as through the getters; the private ones are reached only
   /// through their setters and getters.
   /// </summary>
   internal class ResourceInfo : CloneableBase
   {
      protected internal string Path;
      protected internal string ContentType;
      protected internal bool IsCollection;
      protected internal bool IsHidden;
      protected internal long Length;
      protected internal string ETag;
      private int _depth;
      private int _childCount;
      /// <summary>
      /// Status code and revision start at -1 and owner, locale and comment as empty strings, while
      /// depth and child count start at 0; these initializers run for both constructors.
      /// </summary>
      private int _statusCode = -1;
      private int _revision = -1;
      private string _owner = "";
      private string _locale = "";
      private string _comment = "";

      /// <summary>
      /// Sets only the six listed fields; the others keep their initial values until a setter is
      /// called.
      /// </summary>
      public ResourceInfo(string sPath, string sContentType, bool bIsCollection, bool bIsHidden, long lLength, string sETag)
      {
         Path = sPath;
         ContentType = sContentType;
         IsCollection = bIsCollection;
         IsHidden = bIsHidden;
         Length = lLength;
         ETag = sETag;
      }

      /// <summary>
      /// Empty strings, false flags and zero length, so no getter returns null.
      /// </summary>
      public ResourceInfo()
      {
         Path = "";
         ContentType = "";
         IsCollection = false;
         IsHidden = false;
         Length = 0;
         ETag = "";
      }

      public string GetPath()
      {
         return Path;
      }

      public string GetContentType()
      {
         return ContentType;
      }

      public bool GetIsCollection()
      {
         return IsCollection;
      }

      public bool GetIsHidden()
      {
         return IsHidden;
      }

      public long GetLength()
      {
         return Length;
      }

      public string GetETag()
      {
         return ETag;
      }

      public void SetDepth(int iDepth)
      {
         _depth = iDepth;
      }

      public void SetChildCount(int iChildCount)
      {
         _childCount = iChildCount;
      }

      public void SetStatusCode(int iStatusCode)
      {
         _statusCode = iStatusCode;
      }

      public void SetRevision(int iRevision)
      {
         _revision = iRevision;
      }

      public void SetOwner(string sOwner)
      {
         _owner = sOwner;
      }

      public void SetLocale(string sLocale)
      {
         _locale = sLocale;
      }

      public void SetComment(string sComment)
      {
         _comment = sComment;
      }

      public int GetDepth()
      {
         return _depth;
      }

      public int GetChildCount()
      {
         return _childCount;
      }

      public int GetStatusCode()
      {
         return _statusCode;
      }

      public int GetRevision()
      {
         return _revision;
      }

      public string GetOwner()
      {
         return _owner;
      }

      public string GetLocale()
      {
         return _locale;
      }

      public string GetComment()
      {
         return _comment;
      }

      public override object Clone()
      {
         return MemberwiseClone();
      }
   }
}
