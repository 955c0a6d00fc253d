/*
 * Handles a format with no delimiters, since QN sets every delimiter to '\0'; segments IXS, TXS,
 * TXE and IXE frame the data. QD passes the value from TXS to QL and clears it on TXE. Any other
 * segment that arrives as a single element is cut into pieces whose widths come from its spec's
 * elements. cB builds the TXS values from the raw message text, and cg and cf bind the TXE and IXE
 * specs.
 */
namespace ibe160C
{
	using System;

	/// <summary>
	/// Summary description for neXEDIFACTStreamFilter.
	/// </summary>
	internal sealed class ICh : EdiStandardHandler
	{
		private EdifactSegment interchangeStart = new EdifactSegment();
		private EdifactSegment messageStart = new EdifactSegment();
		private EdifactSegment messageEnd = new EdifactSegment();
		private EdifactSegment interchangeEnd = new EdifactSegment();

		/// <summary>
		/// The constructor resets and redefines the four specs, so each instance starts with its
		/// own fresh definitions.
		/// </summary>
		public ICh()
		{
			InitSegmentOrder();
			InitSegments();
		}

		public override void pE()
		{
			base.pE();
		}

		public override int pg()
		{
			return 4;
		}

		public override void QN(EdiDelimiters delimiters)
		{
			delimiters.P('\0');
			delimiters.S('\0');
			delimiters.C('\0');
			delimiters.b('\0');
			delimiters.T('\0');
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
			return segment.QM(2);
		}

		public override string pc(EdiSegment segment)
		{
			return "";
		}

		public override string QB(EdiSegment segment)
		{
			return segment.Qu(0).i();
		}

		public override void QD(EdiSegment segment)
		{
			string tag = segment.T();
			if ("TXS".Equals(tag))
			{
				Ivm element = segment.Qu(1);
				QL(element.i());
			}
			else if (Iul.T(segment.T(), "TXE"))
			{
				QL("");
			}
			else
			{
				if ("IXS".Equals(segment.T()) || "TXE".Equals(segment.T()))
				{
					return;
				}

				// Splitting happens only when the segment has a spec, holds exactly one element,
				// and the spec has more than one element.
				EdifactSegment spec = segment.w();
				if (spec != null && segment.i() == 1 && spec.GetElementCount() > 1)
				{
					Ivm element = segment.Qu(0);
					string remaining = element.A();
					// Each spec element takes Qt() characters from the front of the remaining
					// text. With widths 3, 2 and 5 and seven characters, the cuts fall after 3 and
					// then 2. The last 2 characters go to the 5-wide element, and 3 and ' ' are
					// passed to EdiStandardHandler.A. Any elements after that start from an empty
					// string.
					for (int i = 0; i < spec.GetElementCount(); i++)
					{
						IJO elementSpec = (IJO)spec.GetElement(i);
						// When segment.i() equals the index about to be filled, Qa adds a new Ivm
						// before Qu(i) reads it.
						if (segment.i() == i)
						{
							segment.Qa(new Ivm());
						}

						element = segment.Qu(i);
						string part = remaining;
						if (part.Length > elementSpec.Qt())
						{
							part = Pb.W(part, 0, elementSpec.Qt());
							remaining = Pb.fE(remaining, elementSpec.Qt());
						}
						else
						{
							TextBuilder builder = new TextBuilder(part);
							EdiStandardHandler.A(elementSpec.Qt() - part.Length, ' ', builder);
							part = builder.H();
							remaining = "";
						}

						element.T(part);
					}
				}
			}
		}

		public override bool pQ()
		{
			return false;
		}

		public override bool pp()
		{
			return false;
		}

		public override bool pV()
		{
			return false;
		}

		public override bool pX()
		{
			return false;
		}

		public override bool pR()
		{
			return false;
		}

		public override bool pt()
		{
			return false;
		}

		public override int pL()
		{
			return 3;
		}

		public override EdiSegment QM(string data)
		{
			return null;
		}

		public override EdifactSegment QW(string tag)
		{
			if ("IXS".Equals(tag))
			{
				return interchangeStart;
			}

			if ("TXS".Equals(tag))
			{
				return messageStart;
			}

			if ("TXE".Equals(tag))
			{
				return messageEnd;
			}

			if ("IXE".Equals(tag))
			{
				return interchangeEnd;
			}

			return null;
		}

		public override string ph()
		{
			return "";
		}

		public override void Qa(EdiSegment segment)
		{
			segment.QL(interchangeStart);
		}

		public override void Qz(EdiSegment segment)
		{
		}

		/// <summary>
		/// For a single-element segment, leading CR and LF characters of the raw text are skipped.
		/// From the first other character at i, offsets i+3 to i+5 go through Pb.W to QL. If the
		/// text reaches i+33, offsets i+28 to i+33 become value. Text too short leaves value empty,
		/// and the segment then gets name, pO() and that value as its three entries.
		/// </summary>
		public override void cB(EdifactMessageDescriptor descriptor, string name, EdiSegment segment)
		{
			if (segment.i() == 1)
			{
				Ivm element = segment.Qu(0);
				string value = "";
				string raw = element.A();
				int i;
				for (i = 0; i < raw.Length; i++)
				{
					if (raw[i] != '\r')
					{
						if (raw[i] != '\n')
							break;
					}
				}
				if (i >= 0 && raw.Length >= i + 3 + 2)
				{
					value = Pb.W(raw, i + 3, i + 3 + 2);
					this.QL(value);
					if (raw.Length >= i + 33)
					{
						value = Pb.W(raw, i + 28, i + 28 + 5);
					}
					else
					{
						value = "";
					}
				}
				segment.y(0, name);
				segment.y(1, this.pO());
				segment.y(2, value);
			}
			else
			{
				segment.QL(messageStart);
			}

			// Runs on both paths and passes the descriptor, even when it is null, to
			// messageStart.Qu.
			messageStart.Qu(descriptor);
		}

		public override void cg(EdifactMessageDescriptor descriptor, EdiSegment header, EdiSegment segment, int count)
		{
			segment.QL(messageEnd);
		}

		public override void cf(EdiSegment header, EdiSegment segment, int count)
		{
			segment.QL(interchangeEnd);
		}

		public override void ps(EdiSegment segment)
		{
		}

		private void InitSegmentOrder()
		{
			// Tag order for the inherited p array. Slots 1 and 4 are left empty where the envelope
			// has BAT and EOB.
			p = new string[6] { "IXS", "", "TXS", "TXE", "", "IXE" };
		}

		private void InitSegments()
		{
			interchangeStart.Reset();
			messageStart.Reset();
			messageEnd.Reset();
			interchangeEnd.Reset();
			DefineSegment("IXS", interchangeStart);
			DefineSegment("TXS", messageStart);
			DefineSegment("TXE", messageEnd);
			DefineSegment("IXE", interchangeEnd);
		}

		/// <summary>
		/// TXS gets three optional fixed-width fields whose minimum equals maximum at 3, 2 and 5
		/// characters. TXE gets two required fields of 1 to 10 and 1 to 5 characters. IXS, IXE and
		/// any other tag stay without elements.
		/// </summary>
		private void DefineSegment(string tag, EdifactSegment spec)
		{
			spec.QI(tag);
			spec.SetTag(tag);
			if ("TXS".Equals(tag))
			{
				spec.AddSimpleElement("Type", 4, 3, 3, true, "Message Type");
				spec.AddSimpleElement("Version", 4, 2, 2, true, "Version Number");
				spec.AddSimpleElement("CtrlNum", 4, 5, 5, true, "Control Number");
			}
			else if ("TXE".Equals(tag))
			{
				spec.AddSimpleElement("", 4, 1, 10, false, "Number of Included Segments");
				spec.AddSimpleElement("", 4, 1, 5, false, "Number of Included Functional Groups");
			}
		}
	}
}
