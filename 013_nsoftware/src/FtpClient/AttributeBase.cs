using System;

namespace FtpClient {
	/// <summary>Base of the engines' list records (attributes, mailboxes, message infos …): they copy themselves.</summary>
	internal abstract class AttributeBase : ICloneable {
		public virtual object Clone() { return MemberwiseClone(); }

		/// <summary>The charset a record's text is in: none of its own.</summary>
		public virtual string GetEncodingName() {
			return "";
		}
	}
}
