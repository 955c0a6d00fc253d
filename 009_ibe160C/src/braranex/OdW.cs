/*
 * Handles the STX, BAT, MHD, MTR, EOB and END envelope of TRADACOMS, using '+', apostrophe and ':'
 * separators. Unlike OdN, it never reads separators from the data: ParseHeader parses STX with the
 * defaults from lV. The version comes from the second component of MHD's second element. Only STX,
 * BAT, EOB and END definitions are held here; MHD and MTR come from the transaction set when one
 * is given. Nq, Nm and lU do nothing, so no interchange or group control numbers are written or
 * checked.
 */
using InEDI;
using braranex;

namespace braranex
{
	internal sealed class OdW : OUx
	{
		private OdR segmentParser = new OdR();
		private OdO stxSegment = new OdO();
		private OdO batSegment = new OdO();
		private OdO eobSegment = new OdO();
		private OdO endSegment = new OdO();

		public OdW()
		{
			segmentParser.k(null);
			this.u.d("STX");
			this.u.d("BAT");
			this.u.d("MHD");
			this.u.d("MTR");
			this.u.d("EOB");
			this.u.d("END");
			// MHD and MTR are registered as tags but get no definitions here; BK and BV take them
			// from the transaction set.
			InitSegment("STX", this.stxSegment);
			InitSegment("BAT", this.batSegment);
			InitSegment("EOB", this.eobSegment);
			InitSegment("END", this.endSegment);
		}

		public override void lH()
		{
			base.lH();
			this.segmentParser.k(null);
		}

		public override int lU()
		{
			return 3;
		}

		public override void lW()
		{
			base.lW();
			this.segmentParser.o();
		}

		/// <summary>
		/// Uses the same setter roles as in OdN: '+' as element separator, apostrophe as segment
		/// terminator, ':' as component separator and no repetition separator. v and b receive '?'
		/// and '='.
		/// </summary>
		public override void lV(OUg separators)
		{
			separators.Y('+');
			separators.R('\'');
			separators.X(':');
			separators.P('\0');
			separators.v('?');
			separators.b('=');
		}

		public override void Nq(OWN segment, dk value)
		{
		}

		public override void Nm(OWN segment, dk value)
		{
		}

		public override void NT(OWN segment, dk value)
		{
			segment.j(0, value);
		}

		/// <summary>
		/// Reads rather than writes: it appends the first component of element 1 to value, or the
		/// whole element when it has no components.
		/// </summary>
		public override void NN(OWN segment, dk value)
		{
			ORJ element = segment.u(1);
			if (element.ma() > 0)
			{
				ORA component = element.t(0);
				value.P(component.P());
			}
			else
			{
				value.P(element.Q());
			}
		}

		public override void ly(OWN segment)
		{
			dk tag = new dk();
			tag.d(segment.w());
			// For example, if element 1 holds the components ORDHDR and 9, the version becomes
			// "9". With fewer than two components, the version is left unchanged.
			if (tag.R("MHD"))
			{
				ORJ element = segment.u(1);
				if (element.ma() >= 2)
				{
					dk version = new dk();
					ORA component = element.t(1);
					version.d(component.P());
					this.ls(version.h());
				}
			}
		}

		public override void lE(dk text)
		{
			text.w();
		}

		public override OWN lx(dk data)
		{
			return this.ParseHeader(data);
		}

		public override OdO lO(string tag)
		{
			dk name = new dk();
			name.d(tag);
			if (name.R("STX"))
			{
				return this.stxSegment;
			}
			if (name.R("BAT"))
			{
				return this.batSegment;
			}
			if (name.R("EOB"))
			{
				return this.eobSegment;
			}
			if (name.R("END"))
			{
				return this.endSegment;
			}
			return null;
		}

		public override string lW(OWN segment)
		{
			return "";
		}

		public override void lH(OWN segment)
		{
			segment.Q(this.lO("STX"));
		}

		public override void Ni(OWN header, OWN trailer)
		{
			trailer.Q(this.lO("END"));
		}

		public override void lD(OWN segment)
		{
			segment.Q(this.lO("BAT"));
		}

		/// <summary>
		/// Unlike OdN, no code is written into the segment here.
		/// </summary>
		public override void BK(OdU transactionSet, string code, OWN segment)
		{
			if (transactionSet != null)
			{
				OdO definition = transactionSet.RR(0);
				segment.Q(definition);
			}
			else
			{
				segment.e("MHD");
			}
		}

		/// <summary>
		/// Uses the MTR definition that M finds by path in the transaction set, or else sets only
		/// the MTR tag.
		/// </summary>
		public override void BV(OdU transactionSet, OWN header, OWN trailer)
		{
			bool found = false;
			if (transactionSet != null)
			{
				OdO definition = transactionSet.M("MTR");
				if (definition != null)
				{
					trailer.Q(definition);
					found = true;
				}
			}
			if (!found)
			{
				trailer.e("MTR");
			}
		}

		public override void lU(OWN segment)
		{
		}

		private OWN ParseHeader(dk data)
		{
			// The header must start with STX, and separators come only from the lV defaults, never
			// from the input.
			if (!data.S("STX"))
			{
				throw new Mz(1099, "Could not locate STX segment. Make sure the Encoding set matches the document encoding.");
			}
			OUg separators = new OUg();
			this.P(separators);
			this.segmentParser.j();
			this.segmentParser.P(separators);
			this.segmentParser.Y(this.lO("STX"));
			this.segmentParser.F(data);
			this.segmentParser.F();
			return this.segmentParser.u();
		}

		private void InitSegment(string tag, OdO segment)
		{
			((ONz)segment).R(tag);
			segment.R(tag);
			ORk element = null;
			if (OUy.h(tag, "STX"))
			{
				// STX1 to STX4 are composites, each given two components as type, minimum, maximum
				// and optional flag; STX4 holds two six-character components. STX5 to STX8 are
				// simple elements.
				segment.b("STX1", false);
				element = segment.X(0);
				element.j(1, 0, -1, false);
				element.j(3, 1, 1, false);
				segment.b("STX2", false);
				element = segment.X(1);
				element.j(3, 0, -1, true);
				element.j(3, 0, -1, true);
				segment.b("STX3", false);
				element = segment.X(2);
				element.j(3, 0, -1, false);
				element.j(3, 0, -1, true);
				segment.b("STX4", false);
				element = segment.X(3);
				element.j(5, 6, 6, false);
				element.j(6, 6, 6, true);
				segment.a("STX5", 3, 0, -1, false);
				segment.a("STX6", 3, 0, -1, true);
				segment.a("STX7", 3, 0, -1, true);
				segment.a("STX8", 3, 1, 1, true);
			}
			else
			{
				// BAT and EOB definitions keep only their tag; END gets the single element END1.
				if (OUy.h(tag, "BAT"))
				{
					return;
				}
				if (OUy.h(tag, "EOB"))
				{
					return;
				}
				if (OUy.h(tag, "END"))
				{
					segment.S("END1", 4, 1, 5);
				}
			}
		}
	}
}
