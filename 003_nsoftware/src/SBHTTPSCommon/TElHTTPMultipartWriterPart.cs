/*
 * Holds the settings for one part of an HTTP multipart body: content headers, a form field name
 * and value, a file name and an optional content stream. Every string field starts empty and the
 * stream starts null, so an unset value reads as "" rather than null. The part owns and frees its
 * custom header list, but it only drops its reference to the stream.
 */
using System.IO;
using SBStringList;


namespace SBHTTPSCommon
{
  public class TElHTTPMultipartWriterPart: SBBaseClasses.TSBDisposableBase
  {
    protected internal  string FContentType;
    protected internal  string FContentTransferEncoding;
    protected internal  SBStringList.TElStringList FCustomHeaders;
    protected internal  System.IO.Stream FStream;
    /// <summary>
    /// Only stored here; nothing in this class reads it to close FStream.
    /// </summary>
    protected internal  bool FCloseStream;
    protected internal  string FFieldName;
    protected internal  string FFieldValue;
    protected internal  string FFilename;
    protected internal  string FContentID;
    protected internal  string FContentDescription;
    protected internal  string FContentDisposition;

    public TElHTTPMultipartWriterPart() : base()
    {
      // CustomHeaders has no setter, so callers edit this same list in place, and Destroy frees
      // it.
      FCustomHeaders = new SBStringList.TElStringList();
      FContentType = "";
      FContentTransferEncoding = "";
      FStream = null;
      FCloseStream = false;
      FFieldName = "";
      FFieldValue = "";
      FFilename = "";
      FContentID = "";
      FContentDescription = "";
      FContentDisposition = "";
    }
    
    public override void  Destroy() 
    {
      object TempObj;
      // FreeAndNil takes a ref object, so the list goes through a temporary and is cast back. This
      // leaves FCustomHeaders null afterwards.
      TempObj = FCustomHeaders; SBUtils.__Global.FreeAndNil(ref TempObj); FCustomHeaders = (SBStringList.TElStringList)TempObj;
      // The stream is not freed here; only the reference is cleared.
      FStream = null;
      SBUtils.__Global.ReleaseString(ref FContentType);
      SBUtils.__Global.ReleaseString(ref FContentTransferEncoding);
      SBUtils.__Global.ReleaseString(ref FFieldName);
      SBUtils.__Global.ReleaseString(ref FFieldValue);
      SBUtils.__Global.ReleaseString(ref FFilename);
      SBUtils.__Global.ReleaseString(ref FContentID);
      SBUtils.__Global.ReleaseString(ref FContentDescription);
      SBUtils.__Global.ReleaseString(ref FContentDisposition);
      // Base teardown runs last, after this part's own members are released.
      base.Destroy();
    }
    
    public string ContentType 
    { 
      set { FContentType = value; } 
      get { return FContentType; } 
    }
    public string ContentTransferEncoding 
    { 
      set { FContentTransferEncoding = value; } 
      get { return FContentTransferEncoding; } 
    }
    public SBStringList.TElStringList CustomHeaders 
    { 
      get { return FCustomHeaders; } 
    }
    /// <summary>
    /// Can stay null, as set by the constructor, when the part carries no stream content.
    /// </summary>
    public System.IO.Stream Stream 
    { 
      set { FStream = value; } 
      get { return FStream; } 
    }
    public bool CloseStream 
    { 
      set { FCloseStream = value; } 
      get { return FCloseStream; } 
    }
    public string FieldName 
    { 
      set { FFieldName = value; } 
      get { return FFieldName; } 
    }
    public string FieldValue 
    { 
      set { FFieldValue = value; } 
      get { return FFieldValue; } 
    }
    public string Filename 
    { 
      set { FFilename = value; } 
      get { return FFilename; } 
    }
    public string ContentID 
    { 
      set { FContentID = value; } 
      get { return FContentID; } 
    }
    public string ContentDescription 
    { 
      set { FContentDescription = value; } 
      get { return FContentDescription; } 
    }
    public string ContentDisposition 
    { 
      set { FContentDisposition = value; } 
      get { return FContentDisposition; } 
    }
  }
}
