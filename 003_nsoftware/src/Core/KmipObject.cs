/*
 * Holds one object record as plain fields, which CopyFrom copies wholesale and NewInstance creates
 * empty for the CloneableItem base. Each public property forwards to a Get/Set method pair that
 * reads or writes one backing field, and no value is validated. UniqueId, MajorVersion,
 * MinorVersion and Summary have only getters. They change only through the id constructor,
 * SetUniqueId or SetVersionAndSummary. The two byte-array setters pass the caller's array through
 * ValueUtilities.CloneBytes, while their getters return the stored array reference.
 */
namespace Core {
using System.Net.Sockets;
using System.Security.Cryptography;
using system = global::System;
using sbUtils = nsoftware.SecureBlackbox;
[ParamInfoAttribute("KMIPObject", 4865, "")]
public class KmipObject : CloneableItem
{
    /// <summary>
    /// The backing fields are protected internal, so CopyFrom can read them from another instance
    /// and other types in the assembly can reach them without going through the setters.
    /// </summary>
    protected internal string UniqueIdBacking;
    
    protected internal int ObjectTypeBacking;
    
    protected internal string LabelBacking;
    
    protected internal string CreatorBacking;
    
    protected internal string DescriptionBacking;
    
    protected internal int MajorVersionBacking;
    
    protected internal int MinorVersionBacking;
    
    protected internal string NotesBacking;
    
    protected internal byte[] RawDataBacking;
    
    protected internal int PriorityBacking;
    
    protected internal string SummaryBacking;
    
    protected internal bool IsActiveBacking;
    
    protected internal bool IsLockedBacking;
    
    protected internal byte[] PayloadBacking;
    /// <summary>
    /// Copies every field from a. A null, or any object that is not a KmipObject, is first passed
    /// to ValueUtilities.ThrowInvalidObjectType. Strings and ints are assigned directly because
    /// .NET strings are immutable.
    /// </summary>
    public override void CopyFrom(CloneableItem a)
    {if(!(a is KmipObject))
       ValueUtilities.ThrowInvalidObjectType();
       UniqueIdBacking = ((KmipObject)a).UniqueIdBacking;
       ObjectTypeBacking = ((KmipObject)a).ObjectTypeBacking;
       LabelBacking = ((KmipObject)a).LabelBacking;
       CreatorBacking = ((KmipObject)a).CreatorBacking;
       DescriptionBacking = ((KmipObject)a).DescriptionBacking;
       MajorVersionBacking = ((KmipObject)a).MajorVersionBacking;
       MinorVersionBacking = ((KmipObject)a).MinorVersionBacking;
       NotesBacking = ((KmipObject)a).NotesBacking;
       RawDataBacking = ValueUtilities.CloneBytes(((KmipObject)a).RawDataBacking);
       PriorityBacking = ((KmipObject)a).PriorityBacking;
       SummaryBacking = ((KmipObject)a).SummaryBacking;
       IsActiveBacking = ((KmipObject)a).IsActiveBacking;
       // PayloadBacking is cloned too, so a copy never shares the source's payload array.
       PayloadBacking = ValueUtilities.CloneBytes(((KmipObject)a).PayloadBacking);
       IsLockedBacking = ((KmipObject)a).IsLockedBacking;
    }
    /// <summary>
    /// Factory hook for the CloneableItem base. It returns an instance built by the parameterless
    /// constructor, so it starts with empty strings, zero numbers and false flags.
    /// </summary>
    public override CloneableItem NewInstance()
    {CloneableItem a = null;
       a = new KmipObject();
       return a;
    }
    /// <summary>
    /// Apart from CopyFrom, this is the only writer of the version and summary fields, because
    /// their properties are read-only. For example, SetVersionAndSummary(2, 1, "x") gives
    /// MajorVersion 2, MinorVersion 1 and Summary "x".
    /// </summary>
    public  void SetVersionAndSummary(int a, int b, string c)
    {MajorVersionBacking = a;
       MinorVersionBacking = b;
       SummaryBacking = c;
    }
    public  string GetUniqueId()
    {string a = UniqueIdBacking;
       return a;
    }
    public  void SetUniqueId(string a)
    {UniqueIdBacking = a;
    }
    public  int GetObjectType()
    {int a = ObjectTypeBacking;
       return a;
    }
    public  void SetObjectType(int a)
    {ObjectTypeBacking = a;
    }
    public  string GetLabel()
    {string a = LabelBacking;
       return a;
    }
    public  void SetLabel(string a)
    {LabelBacking = a;
    }
    public  string GetCreator()
    {string a = CreatorBacking;
       return a;
    }
    public  void SetCreator(string a)
    {CreatorBacking = a;
    }
    public  string GetDescription5()
    {string a = DescriptionBacking;
       return a;
    }
    public  void SetDescription(string a)
    {DescriptionBacking = a;
    }
    public  int GetMajorVersion()
    {int a = MajorVersionBacking;
       return a;
    }
    public  int GetMinorVersion()
    {int a = MinorVersionBacking;
       return a;
    }
    public  string GetNotes()
    {string a = NotesBacking;
       return a;
    }
    public  void SetNotes(string a)
    {NotesBacking = a;
    }
    /// <summary>
    /// Returns the stored array itself rather than a CloneBytes result, so a caller that edits the
    /// returned bytes edits this object's raw data.
    /// </summary>
    public  byte[] GetRawData()
    {byte[] a = RawDataBacking;
       return a;
    }
    /// <summary>
    /// Stores the CloneBytes result of a, not a itself, so RawData holds whatever CloneBytes
    /// returns, including for a null a.
    /// </summary>
    public  void SetRawData(byte[] a)
    {RawDataBacking = ValueUtilities.CloneBytes(a);
    }
    public  int GetPriority()
    {int a = PriorityBacking;
       return a;
    }
    public  void SetPriority(int a)
    {PriorityBacking = a;
    }
    public  string GetSummary()
    {string a = SummaryBacking;
       return a;
    }
    public  bool GetIsActive()
    {bool a = IsActiveBacking;
       return a;
    }
    public  void SetIsActive(bool a)
    {IsActiveBacking = a;
    }
    public  bool GetIsLocked()
    {bool a = IsLockedBacking;
       return a;
    }
    public  void SetIsLocked(bool a)
    {IsLockedBacking = a;
    }
    /// <summary>
    /// Like GetRawData, returns the stored reference, so the caller shares this array with the
    /// object.
    /// </summary>
    public  byte[] GetPayload()
    {byte[] a = PayloadBacking;
       return a;
    }
    public  void SetPayload(byte[] a)
    {PayloadBacking = ValueUtilities.CloneBytes(a);
    }
       /// <summary> Initializes a new instance of KMIPObject.</summary>
    public KmipObject()
    {UniqueIdBacking = "";
       ObjectTypeBacking = 0;
       LabelBacking = "";
       CreatorBacking = "";
       DescriptionBacking = "";
       MajorVersionBacking = 0;
       MinorVersionBacking = 0;
       NotesBacking = "";
       RawDataBacking = ValueUtilities.EmptyBytes();
       PriorityBacking = 0;
       SummaryBacking = "";
       IsActiveBacking = false;
       IsLockedBacking = false;
    }
       /// <summary>Overloaded constructor for KMIPObject.</summary>
    [MethodInfoAttribute("", true)]
    public KmipObject(string id) : this()
    {UniqueIdBacking = id;
    }
       /// <summary>
       /// Only forwards to the base; no field is reset, so the values stay readable after disposal.
       /// </summary>
       public override void DisposeManaged()
    {base.DisposeManaged();
    }
	/// <summary>
	/// Read-only here; the id is set only through the KmipObject(string id) constructor,
	/// SetUniqueId or CopyFrom.
	/// </summary>
	public string UniqueId
	{
       get{ KmipObject _a = this; return _a.GetUniqueId();}
	}

	/// <summary>
	/// ObjectType is a plain int; the setter checks no range.
	/// </summary>
	[LabelAttribute("KMIPObjectType")]
	public int ObjectType
	{
       get{ KmipObject _a = this; return _a.GetObjectType();}
		set{ KmipObject _a = this; _a.SetObjectType(value);}
	}
	public string Label
	{
       get{ KmipObject _a = this; return _a.GetLabel();}
		set{ KmipObject _a = this; _a.SetLabel(value);}
	}
	public string Creator
	{
       get{ KmipObject _a = this; return _a.GetCreator();}
		set{ KmipObject _a = this; _a.SetCreator(value);}
	}
	/// <summary>
	/// The getter calls GetDescription5 and the setter calls SetDescription; both touch only
	/// DescriptionBacking.
	/// </summary>
	public string Description
	{
       get{ KmipObject _a = this; return _a.GetDescription5();}
		set{ KmipObject _a = this; _a.SetDescription(value);}
	}
	public int MajorVersion
	{
       get{ KmipObject _a = this; return _a.GetMajorVersion();}
	}
	public int MinorVersion
	{
       get{ KmipObject _a = this; return _a.GetMinorVersion();}
	}
	public string Notes
	{
       get{ KmipObject _a = this; return _a.GetNotes();}
		set{ KmipObject _a = this; _a.SetNotes(value);}
	}
	public byte[] RawData
	{
       get{ KmipObject _a = this; return _a.GetRawData();}
		set{ KmipObject _a = this; _a.SetRawData(value);}
	}
	public int Priority
	{
       get{ KmipObject _a = this; return _a.GetPriority();}
		set{ KmipObject _a = this; _a.SetPriority(value);}
	}
	public string Summary
	{
       get{ KmipObject _a = this; return _a.GetSummary();}
	}
	public bool IsActive
	{
       get{ KmipObject _a = this; return _a.GetIsActive();}
		set{ KmipObject _a = this; _a.SetIsActive(value);}
	}
	public bool IsLocked
	{
       get{ KmipObject _a = this; return _a.GetIsLocked();}
		set{ KmipObject _a = this; _a.SetIsLocked(value);}
	}
	public byte[] Payload
	{
       get{ KmipObject _a = this; return _a.GetPayload();}
		set{ KmipObject _a = this; _a.SetPayload(value);}
	}
}
}
