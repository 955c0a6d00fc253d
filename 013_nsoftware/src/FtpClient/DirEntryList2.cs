using System.Collections;

namespace FtpClient {
	/// <summary>The engines' list of entries (headers, addresses, parameters).</summary>
	internal class DirEntryList2 : ArrayList {
	}
}
