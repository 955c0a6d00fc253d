/*
 * Describes one stored item: a name and a category taken from a slash path, three timestamps, a
 * content byte array with a size, and owner, source, comment and a flag. Every constructor and
 * DisposeManaged go through InitializeDefaults, and CopyFrom falls back to the same defaults when
 * given null. The date text properties go through ValueUtilities format and parse calls, while the
 * DateTime properties read and write the fields directly. Setting Path splits it into category and
 * name, but reading Path returns only the category.
 */
namespace Core {
using System;
using System.IO;
using System.Net.Sockets;
using System.Security.Cryptography;
using system = global::System;
using sbUtils = nsoftware.SecureBlackbox;
public class ProtectedItem : CloneableItem
{
    protected internal string NameBacking;
    
    protected internal string CategoryBacking;
    
    protected internal system::DateTime CreatedBacking;
    
    protected internal byte[] ContentBacking;
    
    protected internal string OwnerBacking;
    
    protected internal string SourceBacking;
    
    protected internal string CommentBacking;
    
    protected internal bool FlaggedBacking;
    
    protected internal system::DateTime StartTimeBacking;
    
    protected internal system::DateTime EndTimeBacking;
    
    /// <summary>
    /// Size is tracked apart from Content. SetContent leaves it unchanged, so only
    /// SetSourceAndContent, SetSize, CopyFrom and InitializeDefaults change it.
    /// </summary>
    protected internal long SizeBacking;
    /// <summary>
    /// Resets every field. Size becomes -1, which differs from the 0 that SetSourceAndContent
    /// records for null content and from any real array length.
    /// </summary>
    protected internal void InitializeDefaults()
    {NameBacking = ValueUtilities.Empty();
       CategoryBacking = ValueUtilities.Empty();
       CreatedBacking = ValueUtilities.ZeroDate();
       ContentBacking = ValueUtilities.EmptyBytes();
       OwnerBacking = ValueUtilities.Empty();
       SourceBacking = ValueUtilities.Empty();
       CommentBacking = ValueUtilities.Empty();
       FlaggedBacking = false;
       StartTimeBacking = ValueUtilities.ZeroDate();
       EndTimeBacking = ValueUtilities.ZeroDate();
       SizeBacking = -1;
    }
    /// <summary>
    /// Source keeps only what ValueUtilities.GetFileName returns for a. Content keeps b itself, not
    /// a CloneBytes result as SetContent stores. Size follows the array: a 5-byte b gives 5 and a
    /// null b gives 0.
    /// </summary>
    protected internal void SetSourceAndContent(string a, byte[] b)
    {SourceBacking = ValueUtilities.GetFileName(a);
       ContentBacking = b;
       SizeBacking = (ContentBacking==null ? 0 : ContentBacking.Length);
    }
    /// <summary>
    /// A null source is not an error here; the object returns to its defaults. Any other
    /// non-ProtectedItem goes to ValueUtilities.ThrowInvalidObjectType. Dates are copied through
    /// DateTimeClone, Content through CloneBytes, and the rest is assigned directly.
    /// </summary>
    public override void CopyFrom(CloneableItem a)
    {if(a == null)
       {InitializeDefaults();
          return;}
       if(!(a is ProtectedItem))
       ValueUtilities.ThrowInvalidObjectType();
       NameBacking = ((ProtectedItem)a).NameBacking;
       CategoryBacking = ((ProtectedItem)a).CategoryBacking;
       CreatedBacking = SBDateUtils.__Global.DateTimeClone(((ProtectedItem)a).CreatedBacking);
       ContentBacking = ValueUtilities.CloneBytes(((ProtectedItem)a).ContentBacking);
       OwnerBacking = ((ProtectedItem)a).OwnerBacking;
       SourceBacking = ((ProtectedItem)a).SourceBacking;
       CommentBacking = ((ProtectedItem)a).CommentBacking;
       FlaggedBacking = ((ProtectedItem)a).FlaggedBacking;
       StartTimeBacking = SBDateUtils.__Global.DateTimeClone(((ProtectedItem)a).StartTimeBacking);
       EndTimeBacking = SBDateUtils.__Global.DateTimeClone(((ProtectedItem)a).EndTimeBacking);
       SizeBacking = ((ProtectedItem)a).SizeBacking;
    }
    public override CloneableItem NewInstance()
    {CloneableItem a = null;
       a = new ProtectedItem();
       return a;
    }
    public ProtectedItem()
    {ProtectedItem _a = this; _a.InitializeDefaults();
    }
    /// <summary>
    /// The bool only sets the flag; name, category and content keep their defaults.
    /// </summary>
    public ProtectedItem(bool IsDirectory)
    {ProtectedItem _a = this; _a.InitializeDefaults();
       FlaggedBacking = IsDirectory;
    }
    /// <summary>
    /// Runs InitializeDefaults first, so SetPath overwrites only the category and, for a two-piece
    /// path, the name.
    /// </summary>
    public ProtectedItem(string fileName)
    {ProtectedItem _a = this; _a.InitializeDefaults();
       _a.SetPath(fileName);
    }
       /// <summary>
       /// Resets the fields to their defaults before the base disposal, so a disposed item reads
       /// like a freshly built one.
       /// </summary>
       public override void DisposeManaged()
    {ProtectedItem _a = this; _a.InitializeDefaults();
       base.DisposeManaged();
    }
    public  bool GetIsFlagged()
    {bool a = FlaggedBacking;
       return a;
    }
    public  string GetName()
    {string a = NameBacking;
       return a;
    }
    public  string GetCategory()
    {string a = CategoryBacking;
       return a;
    }
    public  string GetCreatedText()
    {string a = ValueUtilities.FormatDateTime(CreatedBacking);
       return a;
    }
    public  byte[] GetContent()
    {byte[] a = ContentBacking;
       return a;
    }
    public  string GetOwner()
    {string a = OwnerBacking;
       return a;
    }
    public  string GetSource()
    {string a = SourceBacking;
       return a;
    }
    public  string GetComment()
    {string a = CommentBacking;
       return a;
    }
    public  string GetStartTimeText()
    {string a = ValueUtilities.FormatDateTime(StartTimeBacking);
       return a;
    }
    public  string GetEndTimeText()
    {string a = ValueUtilities.FormatDateTime(EndTimeBacking);
       return a;
    }
    public  long GetSize()
    {long a = SizeBacking;
       return a;
    }
    public  void SetName(string a)
    {NameBacking = a;
    }
    /// <summary>
    /// Splits a on '/'. Exactly two pieces fill Category and Name: "docs/a.txt" gives Category
    /// "docs" and Name "a.txt". Any other count, such as "a/b/c" or "plain", puts all of a into
    /// Category and leaves Name as it was.
    /// </summary>
    public  void SetPath(string a)
    { string[] b = SBStrUtils.__Global.StringSplit(a, '/');
       if((b==null ? 0 : b.Length) == 2)
       {CategoryBacking = b[0];
          NameBacking = b[1];
          return;}
       else
       CategoryBacking = a;
    }
    public  void SetCreatedText(string a)
    {CreatedBacking = ValueUtilities.ParseDateTime(a);
    }
    public  void SetContent(byte[] a)
    {ContentBacking = ValueUtilities.CloneBytes(a);
    }
    public  void SetOwner(string a)
    {OwnerBacking = a;
    }
    public  void SetSource(string a)
    {SourceBacking = a;
    }
    public  void SetComment(string a)
    {CommentBacking = a;
    }
    public  void SetStartTimeText(string a)
    {StartTimeBacking = ValueUtilities.ParseDateTime(a);
    }
    public  void SetEndTimeText(string a)
    {EndTimeBacking = ValueUtilities.ParseDateTime(a);
    }
    public  void SetSize(long a)
    {SizeBacking = a;
    }
		public string Name {
		get{ ProtectedItem _a = this; return _a.GetName();}
		  set{ ProtectedItem _a = this; _a.SetName(value);}
		}
		/// <summary>
		/// Reading Path gives only the category. After Path = "docs/a.txt" it reads "docs", and the
		/// "a.txt" part is read through Name.
		/// </summary>
		public string Path {
		get{ ProtectedItem _a = this; return _a.GetCategory();}
		  set{ ProtectedItem _a = this; _a.SetPath(value);}
		}
		public string CreatedText {
		get{ ProtectedItem _a = this; return _a.GetCreatedText();}
		  set{ ProtectedItem _a = this; _a.SetCreatedText(value);}
		}
	/// <summary>
	/// Created and StartTime expose the DateTime fields directly, without the parse and format
	/// steps that CreatedText and StartTimeText use.
	/// </summary>
	public system.DateTime Created {
	    get{ return CreatedBacking;}
	    set{ CreatedBacking = value;}
	}
	public byte[] Content {
	get{ ProtectedItem _a = this; return _a.GetContent();}
	  set{ ProtectedItem _a = this; _a.SetContent(value);}
	}
		public string Owner {
		get{ ProtectedItem _a = this; return _a.GetOwner();}
		  set{ ProtectedItem _a = this; _a.SetOwner(value);}
		}
		public string Source {
		get{ ProtectedItem _a = this; return _a.GetSource();}
		  set{ ProtectedItem _a = this; _a.SetSource(value);}
		}
		public string Comment {
		get{ ProtectedItem _a = this; return _a.GetComment();}
		  set{ ProtectedItem _a = this; _a.SetComment(value);}
		}
		public string StartTimeText {
		get{ ProtectedItem _a = this; return _a.GetStartTimeText();}
		  set{ ProtectedItem _a = this; _a.SetStartTimeText(value);}
		}
	public system.DateTime StartTime {
	    get{ return StartTimeBacking;}
	    set{ StartTimeBacking = value;}
	}
		public string EndTimeText {
		get{ ProtectedItem _a = this; return _a.GetEndTimeText();}
		  set{ ProtectedItem _a = this; _a.SetEndTimeText(value);}
		}
	/// <summary>
	/// Has no setter; EndTime changes only through EndTimeText, CopyFrom or InitializeDefaults.
	/// </summary>
	public system.DateTime EndTime {
	    get{ return EndTimeBacking;}
	}
	public long Size {
	get{ ProtectedItem _a = this; return _a.GetSize();}
	  set{ ProtectedItem _a = this; _a.SetSize(value);}
	}
}
}
