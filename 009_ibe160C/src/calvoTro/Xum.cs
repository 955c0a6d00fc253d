/*
 * Ordered list of XuY components; Xug keeps one of these for each repetition of an element.
 */
using System.Web;
using System.Windows;

namespace calvoTro{
	internal sealed class Xum : fC
	{
		private aB items = new aB();

		public Xum()
		{
		}

		public int O()
		{
			return items.Q();
		}

		public void e(XuY component)
		{
			items.Add(component);
		}

		public XuY Y(int index)
		{
			return ((XuY) items.M(index));
		}

		public void G(XuY component, int index)
		{
			items.I(component, index);
		}
	}
}
