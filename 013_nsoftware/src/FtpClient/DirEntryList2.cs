using System.Collections;

namespace FtpClient {
	/// <summary>The engines' list of entries (headers, addresses, parameters).</summary>
	internal partial class DirEntryList2 : ObjectList {
		/// <summary>Puts the entry at the index.</summary>
		public void M(object entry, int index) {
			this[index] = entry;
		}

		/// <summary>Cuts the list to the given size, or pads it with empty slots (the engines fill them on first use).</summary>
		public void P(int size) {
			SetSize(size);
		}
	}
}
