/*
 * Composite schema component (QR() returns 2) made of an ordered list of child components plus a
 * list of IJP rules. It can add simple IJO elements named after itself and run every rule against
 * input. It can also compare itself structurally with another component and write itself as an XML
 * "cde" element with its children and rules nested inside.
 */
namespace ibe160C
{
	internal sealed class Ivf : IvA
	{
		public Ivf()
		{
			this.components = new EngineArrayList();
			this.rules = new EngineArrayList();
		}

		// Fields
		private EngineArrayList components;
		private EngineArrayList rules;

		// Methods (public)
		public override int QR()
		{
			return 2;
		}

		/// <summary>
		/// The total is the sum over the children, recursing through nested composites; an empty
		/// composite gives 0.
		/// </summary>
		public override int Qt() {
			int total = 0;
			for (int i = 0; i < this.components.j(); i++)
			{
				IvA component = (IvA)this.components.T(i);
				total += component.Qt();
			}
			return total;
		}

		public int b() {
			return this.components.j();
		}

		/// <summary>
		/// Returns null for an index at or past the end.
		/// </summary>
		public IvA w(int index) {
			if (index < this.components.j())
			{
				return (IvA)this.components.T(index);
			}
			return null;
		}

		public void m(IvA component) {
			this.components.Add(component);
		}

		public void U(int dataType, int minLength, int maxLength, bool optional) {
			this.T(dataType, minLength, maxLength, optional, "");
		}

		public void T(int dataType, int minLength, int maxLength, bool optional, string description) {
			IJO element = new IJO();
			((IvA)element).b(((this.K() + '.') + (this.b() + 1)));
			element.m(dataType);
			element.w(minLength);
			element.A(maxLength);
			element.i(description);
			if (optional)
			{
				// Optional elements get a minimum of 0, which IvA.m() then reports as optional.
				element.S(0);
			}
			this.m(element);
		}

		public void o(IJP rule) {
			this.rules.Add(rule);
		}

		public void b(Ivh source, int index, string text, int flags, Ivw context) {
			// Rules run in the order they were added, each receiving the same arguments.
			for (int i = 0; i < this.rules.j(); i++)
			{
				IJP rule = (IJP)this.rules.T(i);
				rule.U(source, index, text, flags, context);
			}
		}

		public override bool ku(IvA other)
		{
			bool result;
			if (other.QR() != 2)
			{
				result = false;
			}
			else if (!base.ku(other))
			{
				result = false;
			}
			else
			{
				Ivf otherComposite = (Ivf)other;
				EngineArrayList mine = this.components;
				EngineArrayList theirs = otherComposite.components;
				if (mine == null)
				{
					mine = new EngineArrayList();
				}
				if (theirs == null)
				{
					theirs = new EngineArrayList();
				}
				if (mine.j() != theirs.j())
				{
					result = false;
				}
				else
				{
					// Children must match pairwise in order, both in kind (QR) and by their own
					// ku.
					for (int i = 0; i < mine.j(); i++)
					{
						IvA left = (IvA)mine.T(i);
						IvA right = (IvA)theirs.T(i);
						if (left.QR() != right.QR() || !left.ku(right))
						{
							result = false;
							return result;
						}
					}
					result = true;
				}
			}
			return result;
		}

		public override XmlElementNode QL() {
			EngineArrayList attributes = new EngineArrayList();
			attributes.Add(XmlNodeFactory.r("name", this.K()));
			attributes.Add(XmlNodeFactory.P("minOccurs", this.F()));
			attributes.Add(XmlNodeFactory.P("maxOccurs", this.U()));
			XmlElementNode element = XmlNodeFactory.K("cde", attributes, "");
			int i = 0;
			while (i < this.b())
			{
				IvA component = this.w(i);
				element.y(component.QL());
				i++;
			}
			i = 0;
			while (i < this.rules.j())
			{
				IJP rule = (IJP)this.rules.T(i);
				element.y(rule.F());
				i++;
			}
			return element;
		}

		public void cc(Ivf source) {
			base.cc(source);
			this.components.Clear();
			this.rules.Clear();
			for (int i = 0; i < source.components.j(); i++)
			{
				this.components.Add(source.components.T(i));
			}
			for (int j = 0; j < source.rules.j(); j++)
			{
				this.rules.Add(source.rules.T(j));
			}
		}
	}
}
