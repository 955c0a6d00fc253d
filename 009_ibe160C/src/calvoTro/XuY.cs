/*
 * Holds one component of a composite element: its definition, its value text, and the id and name
 * copied from that definition. Xug creates these, keeps them in Xum lists and writes them through
 * l.
 */
using System.Web;
using System.Windows;

namespace calvoTro{
	internal sealed class XuY : fC
	{
		private Xfp definition;
		private bool useNames;
		private fg value = new fg();
		private fg elementId = new fg();
		private fg elementName = new fg();

		public XuY()
		{
			this.definition = null;
			useNames = false;
		}

		public void Y(Xfp element)
		{
			this.Q(element, "");
		}

		/// <summary>
		/// A null element clears the id and name, unlike O, which leaves them as they were.
		/// </summary>
		public void Q(Xfp element, string text)
		{
			this.definition = element;
			this.value.N(text);
			if (this.definition != null)
			{
				elementId.N(this.definition.F());
				elementName.N(this.definition.k());
			}
			else
			{
				elementId.I();
				elementName.I();
			}
		}

		/// <summary>
		/// The name is used only when useNames is set and the name is non-empty; otherwise the id
		/// is used.
		/// </summary>
		public string Q()
		{
			return useNames && elementName.a() > 0 ? elementName.e() : elementId.e();
		}

		public void a(string id)
		{
			elementId.N(id);
		}

		public void c(bool names)
		{
			useNames = names;
		}

		public string l()
		{
			return this.value.e();
		}

		public void Q(string text)
		{
			value.N(text);
		}

		public Xfp e()
		{
			return this.definition;
		}

		public void O(Xfp element)
		{
			this.definition = element;
			if (this.definition != null)
			{
				elementId.N(this.definition.F());
				elementName.N(this.definition.k());
			}
		}

		/// <summary>
		/// True when there is no definition or the definition's S() is true.
		/// </summary>
		public bool a()
		{
			return this.definition == null || this.definition.S();
		}

		public bool r()
		{
			return this.value.a() <= 0;
		}

		public int k()
		{
			if (this.definition == null) return 0; else
			return this.definition.a();
		}

		/// <summary>
		/// Writes nothing only when both a() and r() are true, so a value is written even under a
		/// definition whose S() is false.
		/// </summary>
		public void l(XHO writer, fg output)
		{
			bool empty = a() && r();
			if (!empty)
			{
				XHd.Y(this.definition, this.value.e(), writer, output);
			}
		}

		/// <summary>
		/// The copy shares the same definition reference; the three strings are copied with bb.
		/// </summary>
		public override object Clone()
		{
			XuY copy = new XuY();
			copy.definition = this.definition;
			copy.value.bb(this.value);
			copy.elementId.bb(elementId);
			copy.elementName.bb(elementName);
			copy.c(useNames);
			return copy;
		}
	}
}
