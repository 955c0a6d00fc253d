using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
#if __MACCATALYST__
using UIKit;
using UITypeEditor = UIKit.UIView;
using PaintEventArgs = System.EventArgs;
#elif __MOBILE__
using UIKit;
using UITypeEditor = UIKit.UIView;
#else
#endif
using nsoftware.SecureBlackbox;
using Core;
namespace nsoftware.SecureBlackbox {
	/**
		<summary> Represents an entry in a remote list. </summary>
	*/

	public class FTPListEntry : ICloneable, IDisposable, IDesignerProperties {
		private FtpListEntryData obj;
		public FTPListEntry() {
			obj = new FtpListEntryData();
		}
		internal FTPListEntry(FtpListEntryData obj) {
			this.obj = obj;
		}
		internal FtpListEntryData Unwrap() {
			return obj;
		}

#region public properties


		[DefaultValue("")]
		public string AccessTime {
			get {
				try {
										return obj.ReadAccessTime();
				} catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex);}
			} 
			set {
				try {
					obj.WriteAccessTime(value);
				} catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex);}
			}
		}

		[DefaultValue("")]
		public string CreationTime {
			get {
				try {
										return obj.ReadCreationTime();
				} catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex);}
			} 
			set {
				try {
					obj.WriteCreationTime(value);
				} catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex);}
			}
		}

		[DefaultValue(FTPFileFormats.cfefUnknown)]
		public FTPFileFormats EntryFormat {
			get {
				try {
										return (FTPFileFormats) (obj.ReadEntryFormat());
				} catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex);}
			} 
			set {
				try {
					obj.WriteEntryFormat((int) value);
				} catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex);}
			}
		}

		[DefaultValue(FTPFileTypes.fetUnknown)]
		public FTPFileTypes FileType {
			get {
				try {
										return (FTPFileTypes) (obj.ReadFileType());
				} catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex);}
			} 
			set {
				try {
					obj.WriteFileType((int) value);
				} catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex);}
			}
		}

		[DefaultValue("")]
		public string ModificationTime {
			get {
				try {
										return obj.ReadModificationTime();
				} catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex);}
			} 
			set {
				try {
					obj.WriteModificationTime(value);
				} catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex);}
			}
		}

		[DefaultValue("")]
		public string Name {
			get {
				try {
										return obj.ReadName();
				} catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex);}
			} 
			set {
				try {
					obj.WriteName(value);
				} catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex);}
			}
		}

		[DefaultValue("")]
		public string Path {
			get {
				try {
										return obj.ReadPath();
				} catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex);}
			} 
			set {
				try {
					obj.WritePath(value);
				} catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex);}
			}
		}

		[DefaultValue("")]
		public string Principal {
			get {
				try {
										return obj.ReadPrincipal();
				} catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex);}
			} 
			set {
				try {
					obj.WritePrincipal(value);
				} catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex);}
			}
		}

		[DefaultValue(0)]
		public long Size {
			get {
				try {
										return obj.ReadSize();
				} catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex);}
			} 
			set {
				try {
					obj.WriteSize(value);
				} catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex);}
			}
		}

		[DefaultValue(511)]
		public int UnixPerms {
			get {
				try {
										return obj.ReadUnixPerms();
				} catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex);}
			} 
			set {
				try {
					obj.WriteUnixPerms(value);
				} catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex);}
			}
		}

		[DefaultValue("")]
		public string UnparsedName {
			get {
				try {
										return obj.ReadUnparsedName();
				} catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex);}
			} 
			set {
				try {
					obj.WriteUnparsedName(value);
				} catch (SecureBlackboxErrorBase ex) { throw new SecureBlackboxException(ex);}
			}
		}



#endregion
		public void Dispose() {
			if (obj != null) {
				if (obj != null) ((IDisposable) obj).Dispose();
			}
			obj = null;
		}
		public object Clone() {
			return new FTPListEntry((FtpListEntryData) obj.CloneObject());
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			if (obj is IDesignerProperties) return ((IDesignerProperties) obj).GetDescriptiveProps();
				else return new string[0];
		}
		#pragma warning disable 0108
		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			return obj is IDesignerProperties && ((IDesignerProperties) obj).GetShouldSerialize();
		}
	}
}

  #region Helper classes

  namespace Core {

  [ParamInfoAttribute("FTPListEntry", 1026, "")]
public class FtpListEntryData: CloneableItem {
    public string RawName;

    public string RawPath;

    public long RawSize;

    public int RawFileType;

    public string RawPrincipal;

    public System.DateTime RawAccessTime;

    public System.DateTime RawModificationTime;

    public System.DateTime RawCreationTime;

    public int RawEntryFormat;

    public string RawUnparsedName;

    public int RawUnixPerms;

    public string ReadCreationTime() {
        string result = (string) ((ValueUtilities.FormatDateTime(((System.DateTime) (RawCreationTime)))));
        return result;
    }
    
    
    public void WriteCreationTime(string value) {
        RawCreationTime = (System.DateTime) ((ValueUtilities.ParseDateTime(((string) (value)))));
    }
    
    
    public string ReadAccessTime() {
        string result = (string) ((ValueUtilities.FormatDateTime(((System.DateTime) (RawAccessTime)))));
        return result;
    }
    
    
    public void WriteAccessTime(string value) {
        RawAccessTime = (System.DateTime) ((ValueUtilities.ParseDateTime(((string) (value)))));
    }
    
    
    public string ReadModificationTime() {
        string result = (string) ((ValueUtilities.FormatDateTime(((System.DateTime) (RawModificationTime)))));
        return result;
    }
    
    
    public void WriteModificationTime(string value) {
        RawModificationTime = (System.DateTime) ((ValueUtilities.ParseDateTime(((string) (value)))));
    }
    
    
    public int ReadFileType() {
        int result = (int) (RawFileType);
        return result;
    }
    
    
    public void WriteFileType([LabelAttribute((string) ("FtpFileType"))] int value) {
        RawFileType = (int) (value);
    }
    
    
    public string ReadName() {
        string result = (string) (RawName);
        return result;
    }
    
    
    public void WriteName(string value) {
        RawName = (string) (value);
    }
    
    
    public string ReadPath() {
        string result = (string) (RawPath);
        return result;
    }
    
    
    public void WritePath(string value) {
        RawPath = (string) (value);
    }
    
    
    public long ReadSize() {
        long result = (long) (RawSize);
        return result;
    }
    
    
    public void WriteSize(long value) {
        RawSize = (long) (value);
    }
    
    
    public int ReadEntryFormat() {
        int result = (int) (RawEntryFormat);
        return result;
    }
    
    
    public void WriteEntryFormat([LabelAttribute((string) ("FtpFileFormat"))] int value) {
        RawEntryFormat = (int) (value);
    }
    
    
    public string ReadUnparsedName() {
        string result = (string) (RawUnparsedName);
        return result;
    }
    
    
    public void WriteUnparsedName(string value) {
        RawUnparsedName = (string) (value);
    }
    
    
    public string ReadPrincipal() {
        string result = (string) (RawPrincipal);
        return result;
    }
    
    
    public void WritePrincipal(string value) {
        RawPrincipal = (string) (value);
    }
    
    
    public int ReadUnixPerms() {
        int result = (int) (RawUnixPerms);
        return result;
    }
    
    
    public void WriteUnixPerms(int value) {
        RawUnixPerms = (int) (value);
    }
    
    
    public FtpListEntryData() {
        RawName = (string) ((""));
        RawPath = (string) ((""));
        RawPrincipal = (string) ((""));
        RawCreationTime = (System.DateTime) ((ValueUtilities.ZeroDate()));
        RawAccessTime = (System.DateTime) ((ValueUtilities.ZeroDate()));
        RawModificationTime = (System.DateTime) ((ValueUtilities.ZeroDate()));
        RawUnparsedName = (string) ((""));
        RawUnixPerms = (int) ((0));
    }
    
    
    
    
    public FtpListEntryData(string name, string path, long size, short fileType, System.DateTime creationTime, System.DateTime modificationTime, System.DateTime accessTime, short entryFormat, string unparsedName) {
        RawName = (string) ((name));
        RawPath = (string) ((path));
        RawSize = (long) ((size));
        RawPrincipal = (string) ((""));
        RawCreationTime = (System.DateTime) ((ValueUtilities.ZeroDate()));
        RawAccessTime = (System.DateTime) ((ValueUtilities.ZeroDate()));
        RawModificationTime = (System.DateTime) ((ValueUtilities.ZeroDate()));
        RawUnparsedName = (string) ((""));
        RawUnixPerms = (int) ((0));
        {
            short fileTypeCode = fileType;
            if ((fileTypeCode == (short) ((1)))) {
                RawFileType = (int) ((1));
            }
            else {
                if ((fileTypeCode == (short) ((2)))) {
                    RawFileType = (int) ((2));
                }
                else {
                    if ((fileTypeCode == (short) ((3)))) {
                        RawFileType = (int) ((3));
                    }
                    else {
                        if ((fileTypeCode == (short) ((4)))) {
                            RawFileType = (int) ((4));
                        }
                        else {
                            if ((fileTypeCode == (short) ((5)))) {
                                RawFileType = (int) ((5));
                            }
                            else {
                                if ((fileTypeCode == (short) ((6)))) {
                                    RawFileType = (int) ((6));
                                }
                                else {
                                    RawFileType = (int) ((0));
                                }
                            }
                        }
                    }
                }
            }
        }
        RawCreationTime = (System.DateTime) ((creationTime));
        RawModificationTime = (System.DateTime) ((modificationTime));
        RawAccessTime = (System.DateTime) ((accessTime));
        {
            short entryFormatCode = entryFormat;
            if ((entryFormatCode == (short) ((1)))) {
                RawEntryFormat = (int) ((1));
            }
            else {
                if ((entryFormatCode == (short) ((2)))) {
                    RawEntryFormat = (int) ((2));
                }
                else {
                    if ((entryFormatCode == (short) ((3)))) {
                        RawEntryFormat = (int) ((3));
                    }
                    else {
                        RawEntryFormat = (int) ((0));
                    }
                }
            }
        }
        RawUnparsedName = (string) ((unparsedName));
    }
    
    
    public FtpListEntryData(string AName, string ALongName, string APath, long ASize, SBSftpCommon.TSBSftpFileType AFileType, byte[] AOwner, System.DateTime ACTime, System.DateTime AATime, System.DateTime AMTime, bool AUserRead, bool AUserWrite, bool AUserExecute, bool AGroupRead, bool AGroupWrite, bool AGroupExecute, bool AOtherRead, bool AOtherWrite, bool AOtherExecute, bool ADirectory) {
        RawName = (string) ((AName));
        RawUnparsedName = (string) ((ALongName));
        RawPath = (string) ((APath));
        RawSize = (long) ((ASize));
        RawFileType = (int) ((FtpFileTypeConverter.SetFileType(((SBSftpCommon.TSBSftpFileType) (AFileType)))));
        RawPrincipal = SBUtils.__Global.StringOfBytes(((byte[]) (AOwner)));
        RawAccessTime = (System.DateTime) ((AATime));
        RawModificationTime = (System.DateTime) ((AMTime));
        RawCreationTime = (System.DateTime) ((ACTime));
        RawUnixPerms = (int) ((0));
        if ((AUserRead != false)) {
                RawUnixPerms |= 256;
        }
        if ((AUserWrite != false)) {
                RawUnixPerms |= 128;
        }
        if ((AUserExecute != false)) {
                RawUnixPerms |= 64;
        }
        if ((AGroupRead != false)) {
                RawUnixPerms |= 32;
        }
        if ((AGroupWrite != false)) {
                RawUnixPerms |= 16;
        }
        if ((AGroupExecute != false)) {
                RawUnixPerms |= 8;
        }
        if ((AOtherRead != false)) {
                RawUnixPerms |= 4;
        }
        if ((AOtherWrite != false)) {
                RawUnixPerms |= 2;
        }
        if ((AOtherExecute != false)) {
                RawUnixPerms |= 1;
        }
        if ((ADirectory != false)) {
            RawFileType = (int) ((1));
        }
    }
    
    
    public override void DisposeManaged() {
        base.DisposeManaged();
    }
    
    
    public override void CopyFrom( CloneableItem source) {
        if (!((((source as FtpListEntryData))) != null)) {
            ValueUtilities.ThrowInvalidObjectType();
        }
        RawName = (string) ((((source as FtpListEntryData)).RawName));
        RawPath = (string) ((((source as FtpListEntryData)).RawPath));
        RawSize = (long) ((((source as FtpListEntryData)).RawSize));
        RawFileType = (int) ((((source as FtpListEntryData)).RawFileType));
        RawAccessTime = (System.DateTime) ((((source as FtpListEntryData)).RawAccessTime));
        RawModificationTime = (System.DateTime) ((((source as FtpListEntryData)).RawModificationTime));
        RawCreationTime = (System.DateTime) ((((source as FtpListEntryData)).RawCreationTime));
        RawEntryFormat = (int) ((((source as FtpListEntryData)).RawEntryFormat));
        RawUnparsedName = (string) ((((source as FtpListEntryData)).RawUnparsedName));
        RawUnixPerms = (int) ((((source as FtpListEntryData)).RawUnixPerms));
        RawPrincipal = (string) ((((source as FtpListEntryData)).RawPrincipal));
    }


  public string Name {
    get {
      FtpListEntryData entry = this;
      return entry.ReadName();
    }
    set {
      FtpListEntryData entry = this;
      entry.WriteName(value);
    }
  }

  public string Path {
    get {
      FtpListEntryData entry = this;
      return entry.ReadPath();
    }
    set {
      FtpListEntryData entry = this;
      entry.WritePath(value);
    }
  }

  public long Size {
    get {
      FtpListEntryData entry = this;
      return entry.ReadSize();
    }
    set {
      FtpListEntryData entry = this;
      entry.WriteSize(value);
    }
  }

  public int FileType {
    get {
      FtpListEntryData entry = this;
      return entry.ReadFileType();
    }
    set {
      FtpListEntryData entry = this;
      entry.WriteFileType(value);
    }
  }

  public string Principal {
    get {
      FtpListEntryData entry = this;
      return entry.ReadPrincipal();
    }
    set {
      FtpListEntryData entry = this;
      entry.WritePrincipal(value);
    }
  }

  public string CreationTime {
    get {
      FtpListEntryData entry = this;
      return entry.ReadCreationTime();
    }
    set {
      FtpListEntryData entry = this;
      entry.WriteCreationTime(value);
    }
  }

  public string AccessTime {
    get {
      FtpListEntryData entry = this;
      return entry.ReadAccessTime();
    }
    set {
      FtpListEntryData entry = this;
      entry.WriteAccessTime(value);
    }
  }

  public string ModificationTime {
    get {
      FtpListEntryData entry = this;
      return entry.ReadModificationTime();
    }
    set {
      FtpListEntryData entry = this;
      entry.WriteModificationTime(value);
    }
  }

  public int UnixPerms {
    get {
      FtpListEntryData entry = this;
      return entry.ReadUnixPerms();
    }
    set {
      FtpListEntryData entry = this;
      entry.WriteUnixPerms(value);
    }
  }

  public int EntryFormat {
    get {
      FtpListEntryData entry = this;
      return entry.ReadEntryFormat();
    }
    set {
      FtpListEntryData entry = this;
      entry.WriteEntryFormat(value);
    }
  }

  public string UnparsedName {
    get {
      FtpListEntryData entry = this;
      return entry.ReadUnparsedName();
    }
    set {
      FtpListEntryData entry = this;
      entry.WriteUnparsedName(value);
    }
  }

}

}

  #endregion
