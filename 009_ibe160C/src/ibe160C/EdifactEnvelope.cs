/*
 * Describes an interchange envelope for the EdiStandardHandler framework. The constructor builds
 * four segment specs (STX, BAT, EOB, END) once, and QW returns them by tag. QN sets the delimiter
 * characters '+', '\'', ':', '\0', '?' and '='. QM parses data that must begin with STX by running
 * the shared headerParser against the STX spec, and QD passes a value from MHD segments to QL.
 * headerParser gets e(null) on construction and in pE, and pk calls its F.
 */
namespace ibe160C
{
	using System;
	using System.Text;

	/// <summary>
	/// Summary description for neXEDIFACTEnvelope.
	/// </summary>
	internal sealed class ICg : EdiStandardHandler
	{
		private IuE headerParser = new IuE();
		private EdifactSegment headerSegment = new EdifactSegment();
		private EdifactSegment batchSegment = new EdifactSegment();
		private EdifactSegment batchEndSegment = new EdifactSegment();
		private EdifactSegment endSegment = new EdifactSegment();

		public ICg()
		{
			headerParser.e(null);
			// Fills the inherited p array with six tags in this order. Only four of them get a
			// spec of their own below.
			p = new string[6] { "STX", "BAT", "MHD", "MTR", "EOB", "END" };
			this.DefineSegment("STX", headerSegment);
			this.DefineSegment("BAT", batchSegment);
			this.DefineSegment("EOB", batchEndSegment);
			this.DefineSegment("END", endSegment);
		}

		public override void pE()
		{
			base.pE();
			headerParser.e(null);
		}

		public override int pg()
		{
			return 3;
		}

		public override void pk()
		{
			base.pk();
			headerParser.F();
		}

		public override void QN(EdiDelimiters delimiters)
		{
			delimiters.P('+');
			delimiters.S('\'');
			delimiters.C(':');
			delimiters.b('\0');
			delimiters.T('?');
			delimiters.F('=');
		}

		public override string Qf(EdiSegment segment)
		{
			return "";
		}

		public override string QJ(EdiSegment segment)
		{
			return "";
		}

		public override string Qu(EdiSegment segment)
		{
			return segment.QM(0);
		}

		/// <summary>
		/// Reads element 1. When element.Qr() is 0 or less the value comes from element.i();
		/// otherwise it comes from l() of element.m(0).
		/// </summary>
		public override string QB(EdiSegment segment)
		{
			Ivm element = segment.Qu(1);
			if (element.Qr() <= 0)
			{
				return element.i();
			}

			return element.m(0).l();
		}

		/// <summary>
		/// Only MHD segments whose element 1 has a Qr() of at least 2 reach QL, with m(1).l().
		/// Every other tag is ignored.
		/// </summary>
		public override void QD(EdiSegment segment)
		{
			string tag = segment.T();
			if ("MHD".Equals(tag))
			{
				Ivm element = segment.Qu(1);
				if (element.Qr() >= 2)
				{
					QL(element.m(1).l());
				}
			}
		}

		public override string ph()
        {
            return "";
        }

		public override EdiSegment QM(string data)
		{
			return this.ParseHeader(data);
		}

		public override EdifactSegment QW(string tag)
		{
			if ("STX".Equals(tag))
			{
				return headerSegment;
			}

			if ("BAT".Equals(tag))
			{
				return batchSegment;
			}

			if ("EOB".Equals(tag))
			{
				return batchEndSegment;
			}

			if ("END".Equals(tag))
			{
				return endSegment;
			}

			return null;
		}

		public override string pc(EdiSegment segment)
		{
			return "";
		}

		public override bool pt()
		{
			return false;
		}

		public override void Qa(EdiSegment segment)
		{
			EdifactSegment spec = QW("STX");
			segment.QL(spec);
		}

		public override void Qz(EdiSegment segment)
		{
			EdifactSegment spec = QW("BAT");
			segment.QL(spec);
		}

		/// <summary>
		/// With a descriptor, the segment is bound to the descriptor's first spec from QW(0).
		/// Without one, it only receives QN("MHD").
		/// </summary>
		public override void cB(EdifactMessageDescriptor descriptor, string name, EdiSegment segment)
		{
			if (descriptor != null)
			{
				EdifactSegment spec = descriptor.QW(0);
				segment.QL(spec);
			}
			else
			{
				segment.QN("MHD");
			}
		}

		public override void ps(EdiSegment segment)
		{
		}

		/// <summary>
		/// Data that does not start with STX fails with code 1099 before the parser is touched. The
		/// order matters: headerParser is reset with m, given the current delimiters and the STX
		/// spec, fed the data and run with pY. Only then is its result read through K.
		/// </summary>
		private EdiSegment ParseHeader(string data)
		{
			if (!data.StartsWith("STX"))
			{
				throw new EdiEngineException(1099, "Could not locate STX segment. Make sure the Encoding set matches the document encoding.");
			}

			EdiDelimiters delimiters = this.j();
			headerParser.m();
			headerParser.r(delimiters);
			headerParser.pO(QW("STX"));
			headerParser.C(data);
			headerParser.pY();
			return headerParser.K();
		}

		/// <summary>
		/// Only STX and END receive elements: STX gets four composites and four simple elements,
		/// and END gets one simple element. BAT, EOB and any other tag keep just their name and
		/// tag.
		/// </summary>
		private void DefineSegment(string tag, EdifactSegment spec)
		{
			spec.QI(tag);
			spec.SetTag(tag);
			if ("STX".Equals(tag))
			{
				spec.AddCompositeElement("STX1", false);
				Ivf composite = spec.GetComposite(0);
				composite.U(1, 0, -1, false);
				composite.U(3, 1, 1, false);
				spec.AddCompositeElement("STX2", false);
				composite = spec.GetComposite(1);
				composite.U(3, 0, -1, true);
				composite.U(3, 0, -1, true);
				spec.AddCompositeElement("STX3", false);
				composite = spec.GetComposite(2);
				composite.U(3, 0, -1, false);
				composite.U(3, 0, -1, true);
				spec.AddCompositeElement("STX4", false);
				composite = spec.GetComposite(3);
				composite.U(5, 6, 6, false);
				composite.U(6, 6, 6, true);
				spec.AddSimpleElement("STX5", 3, 0, -1, false);
				spec.AddSimpleElement("STX6", 3, 0, -1, true);
				spec.AddSimpleElement("STX7", 3, 0, -1, true);
				spec.AddSimpleElement("STX8", 3, 1, 1, true);
			}
			else
			{
				if (Iul.T(tag, "BAT"))
				{
					return;
				}

				if (Iul.T(tag, "EOB"))
				{
					return;
				}

				if (Iul.T(tag, "END"))
				{
					spec.AddSimpleElement("END1", 4, 1, 5);
				}
			}
		}
	}
}
