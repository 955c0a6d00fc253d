using System.Security;
using System.Runtime;
using System.Runtime.ConstrainedExecution;
using System.Windows.Forms;

using sbw;
using zp;

using sbx220w;

namespace sbx220w {
	/// <summary>
	/// Marker type carrying the FileDataSource name.
	/// </summary>
	[zT("FileDataSource")]
	public class QfJ {
		
		public QfJ() {
		}
	}
}
