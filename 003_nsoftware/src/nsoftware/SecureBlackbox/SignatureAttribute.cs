// Absent from the first commit, written from its caller (SignatureAttributeList's wrapper): the public item over a
// Core.Signature2 (an attribute's OID tag, content and type), as the other public items wrap their core objects.
using System;

namespace nsoftware.SecureBlackbox
{
	public class SignatureAttribute : ICloneable
	{
		private readonly Core.Signature2 obj;

		public SignatureAttribute() : this(new Core.Signature2())
		{
		}

		public SignatureAttribute(Core.Signature2 Item)
		{
			obj = Item;
		}

		public string Tag
		{
			get { return obj.Tag; }
			set { obj.Tag = value; }
		}

		public byte[] Content
		{
			get { return obj.Content; }
			set { obj.Content = value; }
		}

		public Core.Signature2 Unwrap()
		{
			return obj;
		}

		public object Clone()
		{
			Core.Signature2 c = new Core.Signature2();
			c.CopyFrom(obj);
			c.Type = obj.Type;
			return new SignatureAttribute(c);
		}
	}
}
