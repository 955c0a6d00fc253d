/*
 * Configures parsing and writing of the X12 interchange envelope. It registers the ISA, GS, ST,
 * SE, GE and IEA tags and keeps its own length definitions for ISA, GS, GE and IEA, which lO hands
 * out by tag. lx reads the separators straight from the ISA text and commits them with lC. ly then
 * checks ISA lengths, date and time, and takes the version from GS08. lH, lD and BK fill outgoing
 * ISA, GS and ST segments, while Nq, Nm and NT write control numbers at the same positions that lU
 * later requires.
 */
using System;
using InEDI;
using braranex;

namespace braranex
{
	internal sealed class OdN : OUx
	{
		/// <summary>
		/// When true and the version read from ISA12 is 404 or higher, lx takes the repetition
		/// separator from ISA11.
		/// </summary>
		private bool parseRepetitionSeparator;

		/// <summary>
		/// Switches the per-element length check in ly on or off; lW leaves it as it is.
		/// </summary>
		private bool validateIsaLengths;

		/// <summary>
		/// When true, ly rejects only values longer than the maximum and accepts values shorter
		/// than the minimum.
		/// </summary>
		private bool relaxMinLength;

		private OdR segmentParser = new OdR();

		private OdO isaSegment = new OdO();

		private OdO gsSegment = new OdO();

		private OdO geSegment = new OdO();

		private OdO ieaSegment = new OdO();

		public OdN()
		{
			parseRepetitionSeparator = false;
			this.validateIsaLengths = true;
			relaxMinLength = false;
			this.RegisterTags();
			this.InitSegments();
		}

		public OdN(bool parseRepetition)
		{
			parseRepetitionSeparator = parseRepetition;
			this.validateIsaLengths = true;
			relaxMinLength = false;
			this.RegisterTags();
			this.InitSegments();
		}

		public void M(bool value)
		{
			parseRepetitionSeparator = value;
		}

		public void o(bool value)
		{
			this.validateIsaLengths = value;
		}

		public void Y(bool value)
		{
			relaxMinLength = value;
		}

		/// <summary>
		/// Definitions are rebuilt only on a real change, because AddElement passes descriptions to
		/// OUv.k only while R() is true.
		/// </summary>
		public override void lK(bool enabled)
		{
			if (enabled != this.R())
			{
				base.lK(enabled);
				this.InitSegments();
			}
		}

		public override int lU()
		{
			return 0;
		}

		/// <summary>
		/// Going by the setters lx fills, Y is the element separator, R the segment terminator, X
		/// the component separator and P the repetition separator.
		/// </summary>
		public override void lV(OUg separators)
		{
			separators.Y('*');
			separators.R('~');
			separators.X('>');
			separators.P('^');
			separators.v('\0');
		}

		/// <summary>
		/// Resets the repetition and relaxed-length flags but keeps validateIsaLengths as
		/// configured.
		/// </summary>
		public override void lW()
		{
			base.lW();
			segmentParser.o();
			parseRepetitionSeparator = false;
			relaxMinLength = false;
		}

		/// <summary>
		/// Indexes are zero-based, so 12 is ISA13 in the ISA definition order below; Nm's 5 matches
		/// GS06, and NT's 1 matches ST02.
		/// </summary>
		public override void Nq(OWN segment, dk value)
		{
			segment.j(12, value);
		}

		public override void Nm(OWN segment, dk value)
		{
			segment.j(5, value);
		}

		public override void NT(OWN segment, dk value)
		{
			segment.j(1, value);
		}

		public override void NN(OWN segment, dk value)
		{
			segment.j(0, value);
		}

		public override void ly(OWN segment)
		{
			// GS08, the version, sits at index 7, so the segment needs more than seven elements.
			if (OUy.h(segment.w(), "GS"))
			{
				if (segment.X() <= 7)
				{
					throw new Mz(1101, "Invalid segment: Missing elements in GS. Cannot parse version value.");
				}
				ORJ element = segment.u(7);
				this.ls(element.n());
			}
			else
			{
				if (!OUy.h(segment.w(), "ISA"))
				{
					return;
				}
				if (segment.X() < 16)
				{
					throw new Mz(1102, "Invalid segment: Missing elements in ISA or ISA too short.");
				}
				// Elements without an OLL definition are skipped. For example, ISA06 is defined as
				// 15..15, so a 10-character value throws 1099 unless relaxMinLength is set, and a
				// 16-character value always throws.
				if (this.validateIsaLengths)
				{
					dk value = new dk();
					dk message = new dk();
					for (int i = 0; i < segment.X(); i++)
					{
						ORJ element = segment.u(i);
						OLL definition = (OLL)element.X();
						if (definition != null)
						{
							value.d(element.n());
							if (value.Q() > definition.P() || !relaxMinLength && value.Q() < definition.L())
							{
								message.d("Value for field ");
								message.P(definition.g());
								message.P(" has length (");
								message.a(value.Q());
								message.P(") outside of range [");
								message.a(definition.L());
								message.P(",");
								message.a(definition.P());
								message.P("].");
								throw new Mz(1099, message.h());
							}
						}
					}
				}
				// Index 8 is ISA09, which must be 6 characters, and index 9 is ISA10, which must
				// be 4; both must also pass OUy.F.
				ORJ dateTime = segment.u(8);
				dk text = new dk();
				text.d(dateTime.n());
				if (text.Q() != 6 || !OUy.F(text))
				{
					throw new Mz(1103, "ISA09 contains invalid date.");
				}
				dateTime = segment.u(9);
				text.d(dateTime.n());
				if (text.Q() != 4 || !OUy.F(text))
				{
					throw new Mz(1104, "ISA10 contains invalid time.");
				}
			}
		}

		public override bool lr()
		{
			// An empty version gives false; otherwise the number must be at least 402, so 401
			// yields false and 402 or 405 yields true.
			string version = this.lD();
			if (OUy.d(version))
			{
				return false;
			}
			int number = OUy.k(version);
			return number >= 402;
		}

		public override OWN lx(dk data)
		{
			if (!data.S("ISA"))
			{
				throw new Mz(1003, "Did not find ISA segment");
			}
			// The element separator is the character right after "ISA", and the terminator is the
			// last character of data. A trailing CR or LF is stored as '\0', meaning no explicit
			// terminator.
			char elementSeparator = data.eM(3);
			OUg separators = new OUg();
			char segmentTerminator = data.eM(data.Q() - 1);
			if (segmentTerminator == '\r' || segmentTerminator == '\n')
			{
				segmentTerminator = '\0';
			}
			this.P(separators);
			separators.Y(elementSeparator);
			separators.R(segmentTerminator);
			// Component and repetition separators are cleared so the ISA splits on element
			// separators only, since ISA11 and ISA16 themselves contain those characters.
			separators.X('\0');
			separators.P('\0');
			OdO definition = this.lO("ISA");
			// The shared parser is reset, given these separators and the ISA definition, fed the
			// data and run once to yield the segment.
			this.segmentParser.j();
			this.segmentParser.P(separators);
			this.segmentParser.Y(definition);
			this.segmentParser.F(data);
			this.segmentParser.F();
			OWN segment = this.segmentParser.u();
			if (segment.X() >= 16)
			{
				// ISA16, the last element, supplies the component separator, and ISA12 at index 11
				// supplies the version.
				ORJ element = segment.u(segment.X() - 1);
				dk text = new dk();
				text.d(element.n());
				separators.X(text.eM(0));
				element = segment.u(11);
				this.ls(element.n());
				// If the version cannot be converted, 401 is assumed, which keeps the repetition
				// separator unset.
				int version = 401;
				try
				{
					version = OUy.k(this.lD());
				}
				catch (Exception)
				{
				}
				if (version >= 404 && this.parseRepetitionSeparator)
				{
					element = segment.u(10);
					// A 'U' in ISA11 means no repetition separator is taken; any other character
					// is used when the version is 404 or higher and the flag is on.
					if (element.k() != 'U')
					{
						separators.P(element.k());
					}
				}
				// Only a full ISA commits separators. A shorter one is returned with just its tag
				// set, and the separators are left as they were.
				this.lC(separators);
			}
			else
			{
				segment.e("ISA");
			}
			return segment;
		}

		/// <summary>
		/// Returns this instance's definitions, which InitSegments rebuilds; ST, SE and any other
		/// tag give null.
		/// </summary>
		public override OdO lO(string tag)
		{
			dk name = new dk();
			name.d(tag);
			if (name.R("ISA"))
			{
				return isaSegment;
			}
			if (name.R("GS"))
			{
				return gsSegment;
			}
			if (name.R("GE"))
			{
				return geSegment;
			}
			if (name.R("IEA"))
			{
				return ieaSegment;
			}
			return null;
		}

		public override void lE(dk text)
		{
			text.w();
		}

		public override void lH(OWN segment)
		{
			OUg separators = new OUg();
			segment.Q(this.lO("ISA"));
			this.P(separators);
			// ISA16 receives separators.b() as text, and ISA11 gets "U", the value lx treats as no
			// repetition separator.
			segment.n(15, separators.b() + "");
			segment.n(10, "U");
		}

		public override void lD(OWN segment)
		{
			segment.Q(this.lO("GS"));
			// GS08 carries the version currently stored through ls.
			segment.n(7, this.lD());
		}

		public override void BK(OdU transactionSet, string code, OWN segment)
		{
			// With no transaction set, the segment gets only the ST tag; either way, ST01 receives
			// the code.
			if (transactionSet != null)
			{
				segment.Q(transactionSet.RR(0));
			}
			else
			{
				segment.e("ST");
			}
			segment.n(0, code);
		}

		/// <summary>
		/// Checks the same positions that Nq, Nm and NT write: 12 for segments matched by b, 5 for
		/// d and 1 for j. A missing value throws via OUy.S.
		/// </summary>
		public override void lU(OWN segment)
		{
			if (this.b(segment.w()))
			{
				if (!segment.a(12))
				{
					throw OUy.S(segment.R(), "Control Number");
				}
			}
			else if (this.d(segment.w()))
			{
				if (!segment.a(5))
				{
					throw OUy.S(segment.R(), "Control Number");
				}
			}
			else if (this.j(segment.w()) && !segment.a(1))
			{
				throw OUy.S(segment.R(), "Control Number");
			}
		}

		private void InitSegment(string tag, OdO segment)
		{
			((ONz)segment).R(tag);
			// The tag is set both through the ONz-level R and through OdO's own R.
			segment.R(tag);
			if (OUy.h(tag, "ISA"))
			{
				// Arguments are name, type code, minimum and maximum length, optional flag and
				// description. Every ISA element has equal minimum and maximum, so ISA values are
				// fixed width, while GS, GE and IEA allow ranges.
				this.AddElement(segment, "ISA01", 1, 2, 2, false, "Authorization Information Qualifier");
				this.AddElement(segment, "ISA02", 3, 10, 10, false, "Authorization Information");
				this.AddElement(segment, "ISA03", 1, 2, 2, false, "Security Information Qualifer");
				this.AddElement(segment, "ISA04", 3, 10, 10, false, "Security Information");
				this.AddElement(segment, "ISA05", 1, 2, 2, false, "Interchange ID Qualifier");
				this.AddElement(segment, "ISA06", 1, 15, 15, false, "Interchange Sender ID");
				this.AddElement(segment, "ISA07", 1, 2, 2, false, "Interchange ID Qualifier");
				this.AddElement(segment, "ISA08", 1, 15, 15, false, "Interchange Receiver ID");
				this.AddElement(segment, "ISA09", 5, 6, 6, false, "Interchange Date");
				this.AddElement(segment, "ISA10", 6, 4, 4, false, "Interchange Time");
				this.AddElement(segment, "ISA11", 1, 1, 1, false, "Interchange Control Standards Identifier");
				this.AddElement(segment, "ISA12", 1, 5, 5, false, "Interchange Control Version Number Code");
				this.AddElement(segment, "ISA13", 4, 9, 9, false, "Inter Control Number");
				this.AddElement(segment, "ISA14", 1, 1, 1, false, "Acknowlegment Requested Code");
				this.AddElement(segment, "ISA15", 1, 1, 1, false, "Interchange Usage Indicator Code");
				this.AddElement(segment, "ISA16", 1, 1, 1, false, "Component Element Separator");
			}
			else if (OUy.h(tag, "GS"))
			{
				this.AddElement(segment, "GS01", 1, 2, 2, false, "Functional Identifier Code");
				this.AddElement(segment, "GS02", 1, 2, 15, false, "Application Sender's Code");
				this.AddElement(segment, "GS03", 1, 2, 15, false, "Application Receiver's Code");
				this.AddElement(segment, "GS04", 5, 8, 8, false, "Date");
				this.AddElement(segment, "GS05", 6, 4, 8, false, "Time");
				this.AddElement(segment, "GS06", 4, 1, 9, false, "Group Control Number");
				this.AddElement(segment, "GS07", 1, 1, 2, false, "Responsible Agency Code");
				this.AddElement(segment, "GS08", 1, 1, 12, false, "Version / Release / Industry Identifier Code");
			}
			else if (OUy.h(tag, "GE"))
			{
				this.AddElement(segment, "GE01", 4, 1, 6, false, "Number of Transaction Sets Included");
				this.AddElement(segment, "GE02", 4, 1, 9, false, "Group Control Number");
			}
			else if (OUy.h(tag, "IEA"))
			{
				this.AddElement(segment, "IEA01", 4, 1, 5, false, "Number of Included Functional Groups");
				this.AddElement(segment, "IEA02", 4, 1, 9, false, "Interchange Control Number");
			}
		}

		private void AddElement(OdO segment, string name, int type, int minLength, int maxLength, bool optional, string description)
		{
			segment.b(name, type, minLength, maxLength, optional, description);
			if (this.R())
			{
				// k() - 1 is the index of the element just added.
				OUv.k(0, (OLL)segment.t(segment.k() - 1), description);
			}
		}

		/// <summary>
		/// These six tags are the ones this envelope treats as its own.
		/// </summary>
		private void RegisterTags()
		{
			this.u.d("ISA");
			this.u.d("GS");
			this.u.d("ST");
			this.u.d("SE");
			this.u.d("GE");
			this.u.d("IEA");
		}

		private void InitSegments()
		{
			// Y() is called on each definition before InitSegment adds its elements again, both at
			// construction and on each change in lK.
			isaSegment.Y();
			gsSegment.Y();
			geSegment.Y();
			ieaSegment.Y();
			this.InitSegment("ISA", isaSegment);
			this.InitSegment("GS", gsSegment);
			this.InitSegment("GE", geSegment);
			this.InitSegment("IEA", ieaSegment);
		}
	}
}
