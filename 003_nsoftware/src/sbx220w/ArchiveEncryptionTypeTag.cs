/*
 * Empty marker class tagged with zT("ArchiveEncryptionType"); it has no state or behavior.
 */
using System.Security;
using System.Runtime;
using System.Runtime.ConstrainedExecution;


using sbx220w;

namespace sbx220w {
	[zT("ArchiveEncryptionType")]
	public class ArchiveEncryptionTypeTag {
		
		public ArchiveEncryptionTypeTag() {
		}
	}
}
