/*
 * Empty marker class tagged with zT("ArchiveTypeEnum"); it holds no state or behavior.
 */
using System.Security;
using System.Runtime;
using System.Runtime.ConstrainedExecution;


using sbx220w;

namespace sbx220w {
	[zT("ArchiveTypeEnum")]
	public class ArchiveTypeTag {
		
		public ArchiveTypeTag() {
		}
	}
}
