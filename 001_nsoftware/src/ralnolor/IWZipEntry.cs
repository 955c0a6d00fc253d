using System;

namespace ralnolor
{
	internal sealed class IWZipEntry : System.ICloneable
	{
		// fields.
		private RalnoLorString  fileName = new RalnoLorString();	//Entry name;
		/// <summary>
		/// Every field is created at declaration, so the getters and setters never run on a null
		/// field.
		/// </summary>
		private RalnoLorString  comment = new RalnoLorString();	//Entry comment;
		private RalnoLorString  extra = new RalnoLorString();    //Entry extra-Field;
		private RalnoLorString fileIDInt = new RalnoLorString();
		private RalnoLorString fileIDExt = new RalnoLorString();

		// default constructor.
		public IWZipEntry() : base(){}

		//constructor with elements.
		public IWZipEntry(string FileName, string Comment, string Extra, string FileIDInt) : base()
		{
			fileName.Set(FileName);
			this.comment.Set(Comment);
			this.extra.Set(Extra);
			// fileIDExt is not set here; it keeps the value of a freshly constructed
			// RalnoLorString.
			this.fileIDInt.Set(FileIDInt);
		}

		// methods.
		public string getFileName() { return fileName.Get(); }
		public void setFileName(string FileName) { fileName.Set(FileName); }

		public string getComment() { return comment.Get(); }
		public void setComment(string Comment) { comment.Set(Comment); }

		public string getExtra() { return extra.Get(); }
		public void setExtra(string Extra) { extra.Set(Extra); }

		public string getFileIDInt() { return fileIDInt.Get(); }
		public void setFileIDInt(string FileIDInt) { fileIDInt.Set(FileIDInt); }

		public string getFileIDExt() { return fileIDExt.Get(); }
		public void setFileIDExt(string FileIDExt) { fileIDExt.Set(FileIDExt); }

		// Clone method, related to the interface.
		public Object Clone()
		{
			// MemberwiseClone copies each field as it stands, then each RalnoLorString is replaced
			// by a new one made through Set, so the clone holds the values the five fields hold at
			// this moment and shares none of them.
			IWZipEntry clone = (IWZipEntry)this.MemberwiseClone();
			clone.fileName = CopyString(fileName);
			clone.comment = CopyString(comment);
			clone.extra = CopyString(extra);
			clone.fileIDInt = CopyString(fileIDInt);
			clone.fileIDExt = CopyString(fileIDExt);
			return clone;
		}

		private static RalnoLorString CopyString(RalnoLorString source)
		{
			RalnoLorString copy = new RalnoLorString();
			copy.Set(source.Get());
			return copy;
		}
	}
}
