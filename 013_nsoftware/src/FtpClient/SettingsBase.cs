using System;

namespace FtpClient {
	/// <summary>Base of the engines' value records: a record is copied by Clone.</summary>
	internal abstract class SettingsBase : ICloneable {
		public virtual object Clone() {
			return MemberwiseClone();
		}
	}
}
