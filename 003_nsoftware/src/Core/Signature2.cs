// Moved unchanged out of Core/UserAccount.OtherUnits.cs: Signature2, the raw attribute item of RawAttributeList
// (the message encryptor's and signer's attribute sets).
using System;
using Core;

#pragma warning disable 1591

namespace Core
{
	[ParamInfoAttribute("SignatureAttribute", 276, "")]

	public class Signature2 : CloneableItem
	{
		protected internal string TagText;
		protected internal byte[] ContentBytes;
		protected internal int TypeCode;

		public override void CopyFrom(CloneableItem source)
		{
			if (!(source is Signature2))
			{
				ValueUtilities.ThrowInvalidObjectType();
			}
			this.TagText = ((Signature2)source).TagText;
			// Content is copied so the two signatures do not share a buffer.
			this.ContentBytes = ByteArrayHelper.CopyArray(((Signature2)source).ContentBytes);
		}

		public override CloneableItem NewInstance()
		{
			CloneableItem result = new Signature2();
			return result;
		}

		public string GetTag()
		{
			string result = this.TagText;
			return result;
		}

		public void SetTag(string value)
		{
			this.TagText = value;
		}

		public byte[] GetContent()
		{
			byte[] result = this.ContentBytes;
			return result;
		}

		public void SetContent(byte[] value)
		{
			// Stores a copy, so the caller may reuse its buffer.
			this.ContentBytes = ByteArrayHelper.CopyArray(value);
		}

		public void SetContentRange(byte[] buffer, int index, int count)
		{
			this.ContentBytes = ByteArrayHelper.Slice(buffer, index, count);
		}

		public int GetTypeCode()
		{
			int result = this.TypeCode;
			return result;
		}

		public void SetTypeCode(int value)
		{
			this.TypeCode = value;
		}

		public Signature2()
		{
			this.TagText = "";
			// New signatures start with an empty tag, empty content and type 0, never null.
			this.ContentBytes = ValueUtilities.EmptyBytes();
			this.TypeCode = 0;
		}

		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}

		public string Tag
		{
			get { return GetTag(); }
			set { SetTag(value); }
		}
		public byte[] Content
		{
			get { return GetContent(); }
			set { SetContent(value); }
		}
		public int Type
		{
			get { return GetTypeCode(); }
			set { SetTypeCode(value); }
		}

	}
}
