using System.Collections;

namespace FtpClient {
	/// <summary>The engines' general list.</summary>
	internal class ObjectList : ArrayList {
		public ObjectList() { }
		public ObjectList(int capacity) : base(capacity) { }
	}
}
