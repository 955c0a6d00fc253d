/*
 * Base class whose hf lookup answers false; Xug overrides it.
 */
using System.Web;
using System.Windows;

namespace calvoTro{
	internal class XuC : fC
	{
		public virtual bool hf(string name)
		{
			return false;
		}

		public XuC()
		{
		}
	}
}
