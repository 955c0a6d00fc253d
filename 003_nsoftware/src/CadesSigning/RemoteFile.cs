/*
 * Describes one remote file or folder: its name, folder, owner, group, link target, content bytes,
 * size and three timestamps. Each timestamp can be read as a DateTime or as text converted through
 * ErrorUtils. ResetFields defines the empty state that the constructors, Reset and a null CopyFrom
 * all return to. SetPath is the one member that parses its input, splitting a "folder/file" string
 * into two fields. Size is stored separately and is derived from the content only in
 * SetFileContent.
 */
using System;

namespace CadesSigning
{
	public class RemoteFile : SettingsItem
	{
		protected internal string FileNameRaw;
		protected internal string FolderRaw;
		protected internal System.DateTime ModifiedRaw;
		protected internal byte[] ContentRaw;
		protected internal string OwnerRaw;
		protected internal string TargetRaw;
		protected internal string GroupRaw;
		protected internal bool IsDirectoryRaw;
		protected internal System.DateTime CreatedRaw;
		protected internal System.DateTime AccessedRaw;
		protected internal long SizeRaw;

		protected internal void ResetFields()
		{
			FileNameRaw = ErrorUtils.EmptyString();
			FolderRaw = ErrorUtils.EmptyString();
			ModifiedRaw = ErrorUtils.EmptyDateTime();
			ContentRaw = ErrorUtils.EmptyArray();
			OwnerRaw = ErrorUtils.EmptyString();
			TargetRaw = ErrorUtils.EmptyString();
			GroupRaw = ErrorUtils.EmptyString();
			IsDirectoryRaw = false;
			CreatedRaw = ErrorUtils.EmptyDateTime();
			AccessedRaw = ErrorUtils.EmptyDateTime();
			// Size starts at -1, so it never equals a real content length, including the 0 that
			// SetFileContent stores for null content.
			SizeRaw = -1;
		}

		/// <summary>
		/// Stores the normalized target and the content array as given, then derives Size from the
		/// array length. For example, 512 bytes give Size 512 and null content gives 0.
		/// </summary>
		protected internal void SetFileContent(string target, byte[] content)
		{
			TargetRaw = ErrorUtils.NormalizeString(target);
			ContentRaw = content;


			var file = this;
			byte[] data = ContentRaw;
			int length;


			if (data != null)
			{
				length = data.Length;
			}
			else
			{
				length = 0;
			}


			file.SizeRaw = length;
		}

		public override void CopyFrom(SettingsItem source)
		{
			RemoteFile self = this;


			// A null source puts this item back to its reset state instead of copying.
			if (source == null)
			{
				self.ResetFields();
				return;
			}


			if (!(source is RemoteFile))
			{
				ErrorUtils.RaiseInvalidTypeError();
			}


			FileNameRaw = ((RemoteFile)source).FileNameRaw;
			FolderRaw = ((RemoteFile)source).FolderRaw;
			// Timestamps and content go through the clone helpers, while strings, the directory
			// flag and the size are assigned directly.
			ModifiedRaw = SBDateUtils.__Global.DateTimeClone(((RemoteFile)source).ModifiedRaw);
			ContentRaw = ErrorUtils.CloneBytes(((RemoteFile)source).ContentRaw);
			OwnerRaw = ((RemoteFile)source).OwnerRaw;
			TargetRaw = ((RemoteFile)source).TargetRaw;
			GroupRaw = ((RemoteFile)source).GroupRaw;
			IsDirectoryRaw = ((RemoteFile)source).IsDirectoryRaw;
			CreatedRaw = SBDateUtils.__Global.DateTimeClone(((RemoteFile)source).CreatedRaw);
			AccessedRaw = SBDateUtils.__Global.DateTimeClone(((RemoteFile)source).AccessedRaw);
			SizeRaw = ((RemoteFile)source).SizeRaw;
		}

		public override SettingsItem CreateEmpty()
		{
			SettingsItem item = new RemoteFile();


			return item;
		}

		public RemoteFile()
		{
			RemoteFile self = this;


			self.ResetFields();
		}

		public RemoteFile(bool isDirectory)
		{
			RemoteFile self = this;


			self.ResetFields();
			IsDirectoryRaw = isDirectory;
		}

		/// <summary>
		/// The path goes through SetPath, so "docs/a.txt" fills both the folder and the file name.
		/// </summary>
		public RemoteFile(string path)
		{
			RemoteFile self = this;


			self.ResetFields();
			self.SetPath(path);
		}

		/// <summary>
		/// Fields are reset before the base Reset runs.
		/// </summary>
		public override void Reset()
		{
			RemoteFile self = this;


			self.ResetFields();
			base.Reset();
		}

		public bool GetIsDirectory()
		{
			bool result = IsDirectoryRaw;


			return result;
		}

		public string GetFileName()
		{
			string result = FileNameRaw;


			return result;
		}

		/// <summary>
		/// Returns only the folder part, so after setting Path to "docs/a.txt" this returns "docs".
		/// </summary>
		public string GetPath()
		{
			string result = FolderRaw;


			return result;
		}

		public string GetModifiedText()
		{
			string result = ErrorUtils.DateTimeToString(ModifiedRaw);


			return result;
		}

		public byte[] GetContent()
		{
			byte[] result = ContentRaw;


			return result;
		}

		public string GetOwner()
		{
			string result = OwnerRaw;


			return result;
		}

		public string GetTarget()
		{
			string result = TargetRaw;


			return result;
		}

		public string GetGroupName()
		{
			string result = GroupRaw;


			return result;
		}

		public string GetCreatedText()
		{
			string result = ErrorUtils.DateTimeToString(CreatedRaw);


			return result;
		}

		public string GetAccessedText()
		{
			string result = ErrorUtils.DateTimeToString(AccessedRaw);


			return result;
		}

		public long GetSize()
		{
			long result = SizeRaw;


			return result;
		}

		public void SetFileName(string value)
		{
			FileNameRaw = value;
		}

		/// <summary>
		/// Splits on '/' and accepts only exactly two parts: "docs/a.txt" gives folder "docs" and
		/// file "a.txt". Any other count stores the whole value as the folder and leaves the file
		/// name unchanged, so "a/b/c.txt" becomes folder "a/b/c.txt". A null split result counts as
		/// 0 parts.
		/// </summary>
		public void SetPath(string value)
		{
			string[] parts = SBStrUtils.__Global.StringSplit(value, '/');
			var list = parts;
			int count;


			if (parts != null)
			{
				count = list.Length;
			}
			else
			{
				count = 0;
			}


			if (count == 2)
			{
				FolderRaw = parts[0];
				FileNameRaw = parts[1];
			}
			else
			{
				FolderRaw = value;
			}
		}

		public void SetModified(string value)
		{
			ModifiedRaw = ErrorUtils.StringToDateTime(value);
		}

		/// <summary>
		/// Size is not recalculated here; only SetFileContent derives it from the content length.
		/// </summary>
		public void SetContent(byte[] value)
		{
			ContentRaw = ErrorUtils.CloneBytes(value);
		}

		public void SetOwner(string value)
		{
			OwnerRaw = value;
		}

		public void SetTarget(string value)
		{
			TargetRaw = value;
		}

		public void SetGroupName(string value)
		{
			GroupRaw = value;
		}

		public void SetCreated(string value)
		{
			CreatedRaw = ErrorUtils.StringToDateTime(value);
		}

		public void SetAccessed(string value)
		{
			AccessedRaw = ErrorUtils.StringToDateTime(value);
		}

		public void SetSize(long value)
		{
			SizeRaw = value;
		}

		public string FileName
		{
			get
			{
				RemoteFile self = this;


				return self.GetFileName();
			}

			set
			{
				RemoteFile self = this;


				self.SetFileName(value);
			}
		}

		public string Path
		{
			get
			{
				RemoteFile self = this;


				return self.GetPath();
			}

			set
			{
				RemoteFile self = this;


				self.SetPath(value);
			}
		}

		public string ModifiedText
		{
			get
			{
				RemoteFile self = this;


				return self.GetModifiedText();
			}

			set
			{
				RemoteFile self = this;


				self.SetModified(value);
			}
		}

		/// <summary>
		/// Raw DateTime access that skips the text conversion used by ModifiedText.
		/// </summary>
		public System.DateTime Modified
		{
			get
			{
				return ModifiedRaw;
			}

			set
			{
				ModifiedRaw = value;
			}
		}

		public byte[] Content
		{
			get
			{
				RemoteFile self = this;


				return self.GetContent();
			}

			set
			{
				RemoteFile self = this;


				self.SetContent(value);
			}
		}

		public string Owner
		{
			get
			{
				RemoteFile self = this;


				return self.GetOwner();
			}

			set
			{
				RemoteFile self = this;


				self.SetOwner(value);
			}
		}

		public string Target
		{
			get
			{
				RemoteFile self = this;


				return self.GetTarget();
			}

			set
			{
				RemoteFile self = this;


				self.SetTarget(value);
			}
		}

		public string GroupName
		{
			get
			{
				RemoteFile self = this;


				return self.GetGroupName();
			}

			set
			{
				RemoteFile self = this;


				self.SetGroupName(value);
			}
		}

		public string CreatedText
		{
			get
			{
				RemoteFile self = this;


				return self.GetCreatedText();
			}

			set
			{
				RemoteFile self = this;


				self.SetCreated(value);
			}
		}

		public System.DateTime Created
		{
			get
			{
				return CreatedRaw;
			}

			set
			{
				CreatedRaw = value;
			}
		}

		public string AccessedText
		{
			get
			{
				RemoteFile self = this;


				return self.GetAccessedText();
			}

			set
			{
				RemoteFile self = this;


				self.SetAccessed(value);
			}
		}

		/// <summary>
		/// Has no setter; the access time can only be changed through AccessedText, CopyFrom or the
		/// reset path.
		/// </summary>
		public System.DateTime Accessed
		{
			get
			{
				return AccessedRaw;
			}
		}

		public long Size
		{
			get
			{
				RemoteFile self = this;


				return self.GetSize();
			}

			set
			{
				RemoteFile self = this;


				self.SetSize(value);
			}
		}
	}
}
