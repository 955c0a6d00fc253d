/*
 * Subclass of ibq42dy whose constructor passes ibq42d.a("*") to w.
 */
using System.Windows.Forms;

namespace nsoftware.core
{
	internal class ibq42bk : ibq42dy
	{
		public ibq42bk(object mother, object parent) : base(mother, parent)
		{
			w(nsoftware.core.j2cs.ibq42d.a("*"));
		}
	}
}
