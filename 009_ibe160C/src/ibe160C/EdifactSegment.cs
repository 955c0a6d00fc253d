/*
 * Describes one segment layout: an optional tag, an ordered list of element specs (simple IJO or
 * composite Ivf) and a list of IJP rules. The AddSimpleElement and AddCompositeElement overloads
 * build the element list in call order. ApplyRules hands the same arguments to every rule in turn.
 * pc writes the segment as a "seg" XML element, with its elements first and then its rules.
 */
namespace ibe160C
{
	/// <summary>
	/// Summary description for neXEDIFACTTS.
	/// </summary>
	internal sealed partial class EdifactSegment : IlP
	{
		private string tag = "";
		private EngineArrayList elements = new EngineArrayList();
		private EngineArrayList rules = new EngineArrayList();

		public EdifactSegment()
		{
			QL(1);
		}

		/// <summary>
		/// Returns the spec to its just-constructed state so a handler can rebuild it in place, as
		/// the stream filter does before it redefines its four segments.
		/// </summary>
		public void Reset()
		{
			QL(1);
			tag = "";
			elements.Clear();
			rules.Clear();
		}

		/// <summary>
		/// Falls back to the inherited o() value when no tag is set, so the XML tag attribute and
		/// path lookups by ps() always get something.
		/// </summary>
		public override string ps()
		{
			return tag.Length > 0 ? tag : base.o();
		}

		public void SetTag(string value)
		{
			tag = value;
		}

		public int GetElementCount()
		{
			return elements.j();
		}

		/// <summary>
		/// An index at or past the end yields null instead of throwing.
		/// </summary>
		public IvA GetElement(int index)
		{
			if (index < elements.j())
			{
				return (IvA)elements.T(index);
			}

			return null;
		}

		/// <summary>
		/// The cast is unchecked, so callers rely on a composite sitting at that index, as the
		/// envelope does right after each AddCompositeElement.
		/// </summary>
		public Ivf GetComposite(int index)
		{
			return (Ivf)GetElement(index);
		}

		public void AddElement(IvA element)
		{
			elements.Add(element);
		}

		public void AddSimpleElement(string name, int type, int minLength, int maxLength)
		{
			this.AddSimpleElement(name, type, minLength, maxLength, false);
		}

		public void AddSimpleElement(string name, int type, int minLength, int maxLength, bool optional)
		{
			this.AddSimpleElement(name, type, minLength, maxLength, optional, "");
		}

		public void AddSimpleElement(string name, int type, int minLength, int maxLength, bool optional, string description)
		{
			IJO element = new IJO();
			((IvA)element).b(name);
			element.m(type);
			element.w(minLength);
			element.A(maxLength);
			element.i(description);
			// Only optional elements receive S(0); required ones keep whatever their constructor
			// set.
			if (optional)
			{
				element.S(0);
			}

			this.AddElement(element);
		}

		public void AddCompositeElement(string name, bool optional)
		{
			this.AddCompositeElement(name, optional, "");
		}

		public void AddCompositeElement(string name, bool optional, string description)
		{
			Ivf composite = new Ivf();
			composite.b(name);
			composite.i(description);
			if (optional)
			{
				composite.S(0);
			}

			this.AddElement(composite);
		}

		/// <summary>
		/// Sums Qt() over every element. The stream filter uses the same Qt() value as each
		/// element's fixed width when it cuts text.
		/// </summary>
		public int GetTotalLength()
		{
			int total = 0;
			for (int i = 0; i < elements.j(); i++)
			{
				IvA element = (IvA)elements.T(i);
				total += element.Qt();
			}

			return total;
		}

		public void AddRule(IJP rule)
		{
			rules.Add(rule);
		}

		public void ApplyRules(Ivh a, int b, string c, int d, Ivw e)
		{
			for (int i = 0; i < rules.j(); i++)
			{
				IJP rule = (IJP)rules.T(i);
				rule.U(a, b, c, d, e);
			}
		}

		public override XmlElementNode pc()
		{
			EngineArrayList attributes = new EngineArrayList();
			attributes.Add(XmlNodeFactory.r("tag", ps()));
			attributes.Add(XmlNodeFactory.r("name", base.o()));
			attributes.Add(XmlNodeFactory.P("minOccurs", base.v()));
			attributes.Add(XmlNodeFactory.P("maxOccurs", C()));
			XmlElementNode node = XmlNodeFactory.K("seg", attributes, "");
			for (int i = 0; i < GetElementCount(); i++)
			{
				IvA element = GetElement(i);
				node.y(element.QL());
			}

			for (int i = 0; i < rules.j(); i++)
			{
				IJP rule = (IJP)rules.T(i);
				node.y(rule.F());
			}

			return node;
		}
	}
}
