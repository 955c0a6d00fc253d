/*
 * Holds EDI delimiter characters and escapes values with them, defines a base handler for EDI
 * standards, and implements that handler for EDIFACT service segments. EdiStandardHandler owns one
 * EdiDelimiters set, filled by the subclass's SetDefaultDelimiters and replaced through
 * SetDelimiters, plus six service segment tags that the subclass registers in header-to-trailer
 * order. EdifactHandler.ParseHeader either reads a UNA advice into those delimiters and returns
 * null, or reads the syntax version from UNB and parses the header with the definition set for
 * that version. The segment definitions are built in the constructor and rebuilt in place whenever
 * the annotated flag changes.
 */
namespace braranex
{
	/// <summary>
	/// A '\0' field means unset, and a new instance has all six unset, which is the state IsEmpty
	/// reports. The Is* checks go through the getters, so the tag separator fallback and the
	/// terminator fallback apply to them too.
	/// </summary>
	internal sealed class EdiDelimiters : Lz
	{
		public EdiDelimiters()
		{
			this.segmentTerminator = '\0';
			this.elementSeparator = '\0';
			this.componentSeparator = '\0';
			this.repetitionSeparator = '\0';
			this.releaseCharacter = '\0';
			this.tagSeparator = '\0';
		}

		public char GetReleaseCharacter()
		{
			return this.releaseCharacter;
		}

		public void SetReleaseCharacter(char value)
		{
			this.releaseCharacter = value;
		}

		public char GetRepetitionSeparator()
		{
			return this.repetitionSeparator;
		}

		public void SetRepetitionSeparator(char value)
		{
			this.repetitionSeparator = value;
		}

		public char GetComponentSeparator()
		{
			return this.componentSeparator;
		}

		public void SetComponentSeparator(char value)
		{
			this.componentSeparator = value;
		}

		public char GetElementSeparator()
		{
			return this.elementSeparator;
		}

		public void SetElementSeparator(char value)
		{
			this.elementSeparator = value;
		}

		public char GetSegmentTerminator()
		{
			return this.segmentTerminator;
		}

		public void SetSegmentTerminator(char value)
		{
			this.segmentTerminator = value;
		}

		/// <summary>
		/// An unset tag separator falls back to the element separator: with element '+' and no tag
		/// separator, this returns '+'.
		/// </summary>
		public char GetTagSeparator()
		{
			return (this.tagSeparator == 0) ? this.GetElementSeparator() : this.tagSeparator;
		}

		public void SetTagSeparator(char value)
		{
			this.tagSeparator = value;
		}

		/// <summary>
		/// Counts the segment terminator, element, repetition and tag separators but not the
		/// component separator, which IsValueDelimiter adds on top.
		/// </summary>
		public bool IsElementDelimiter(char value)
		{
			return this.IsSegmentTerminator(value) || value == this.GetElementSeparator() || value == this.GetRepetitionSeparator() || value == this.GetTagSeparator();
		}

		public bool IsEmpty()
		{
			return this.segmentTerminator == 0 && this.elementSeparator == 0 && this.componentSeparator == 0 && this.repetitionSeparator == 0 && this.releaseCharacter == 0 && this.tagSeparator == 0;
		}

		public bool IsValueDelimiter(char value)
		{
			return this.IsComponentSeparator(value) || this.IsElementDelimiter(value);
		}

		/// <summary>
		/// With no terminator set, CR and LF each count as a terminator. Example: terminator '\0'
		/// and value '\n' gives true; terminator '\'' and value '\n' gives false.
		/// </summary>
		public bool IsSegmentTerminator(char value)
		{
			return value == this.GetSegmentTerminator() || (this.GetSegmentTerminator() == 0 && (value == '\r' || value == '\n'));
		}

		public bool IsReleaseCharacter(char value)
		{
			return value == this.GetReleaseCharacter();
		}

		public bool IsComponentSeparator(char value)
		{
			return value == this.GetComponentSeparator();
		}

		/// <summary>
		/// Unlike IsSegmentTerminator, there is no CR/LF fallback here, and any field left at '\0'
		/// matches a '\0' character in the value.
		/// </summary>
		public bool IsSpecialCharacter(char value)
		{
			return value == this.GetSegmentTerminator() || value == this.GetElementSeparator() || value == this.GetRepetitionSeparator() || value == this.GetReleaseCharacter() || value == this.GetComponentSeparator() || value == this.GetTagSeparator();
		}

		/// <summary>
		/// Puts the release character before every special character; a null value writes nothing.
		/// Example: with '+', ':', '\'' and release '?', the value "A+B" passes A, ?, +, B to
		/// output in turn.
		/// </summary>
		public void AppendEscaped(string value, dk output)
		{
			if (value == null)
			{
				return;
			}
			for (int index = 0; index < value.Length; index++)
			{
				char current = value[index];
				if (this.IsSpecialCharacter(current))
				{
					// Without a release character the delimiter cannot be escaped, so error 1099
					// names it; characters before it have already gone to output.
					if (this.GetReleaseCharacter() == 0)
					{
						dk message = new dk();
						message.d("A delimiter is present in the document (");
						message.Q(current);
						message.P("), but no release character has been set, or this standard does not support it. If the standard allows for a release character, define it, or remove the delimiter (");
						message.Q(current);
						message.P(") from the values to translate this document.");
						throw new Mz(1099, message.h());
					}
					output.Q(this.GetReleaseCharacter());
				}
				output.Q(current);
			}
		}

		/// <summary>
		/// Copies the raw fields, so an unset tag separator stays unset here instead of taking the
		/// element separator; BB receives the base part.
		/// </summary>
		public void CopyFrom(EdiDelimiters source)
		{
			base.BB(source);
			this.segmentTerminator = source.segmentTerminator;
			this.elementSeparator = source.elementSeparator;
			this.componentSeparator = source.componentSeparator;
			this.repetitionSeparator = source.repetitionSeparator;
			this.releaseCharacter = source.releaseCharacter;
			this.tagSeparator = source.tagSeparator;
		}

		private char segmentTerminator;

		private char elementSeparator;

		private char componentSeparator;

		private char repetitionSeparator;

		private char releaseCharacter;

		private char tagSeparator;
	}
}
namespace braranex
{
	/// <summary>
	/// Subclasses supply default delimiters, control number locations and service segment
	/// definitions. The base keeps the shared delimiters, version, namespace and annotated state
	/// and builds trailers from them.
	/// </summary>
	internal abstract class EdiStandardHandler : Lz
	{
		public abstract int GetStandard();

		public abstract void SetDefaultDelimiters(EdiDelimiters delimiters);

		public abstract void AppendMessageType(OWN header, dk output);

		public abstract void AppendInterchangeControlNumber(OWN header, dk output);

		public abstract void AppendGroupControlNumber(OWN header, dk output);

		public abstract void AppendMessageControlNumber(OWN header, dk output);

		public abstract void ReadMessageVersion(OWN header);

		public abstract OWN ParseHeader(dk data);

		public abstract OdO GetSegmentDefinition(string tag);

		public abstract void WriteServiceStringAdvice(dk output);

		public abstract void PrepareInterchangeHeader(OWN header);

		public abstract void PrepareGroupHeader(OWN header);

		public abstract void BuildMessageHeader(OdU schema, string messageType, OWN header);

		public abstract void ValidateControlNumber(OWN segment);

		/// <summary>
		/// The subclass override of SetDefaultDelimiters runs here, before the subclass constructor
		/// body, so it can rely only on field initializers. annotated is set directly rather than
		/// through SetAnnotated, so a subclass rebuild hook is not triggered.
		/// </summary>
		public EdiStandardHandler()
		{
			this.SetDefaultDelimiters(this.delimiters);
			this.namespaceUri.d("http://www.vendor.example");
			this.annotated = false;
		}

		/// <summary>
		/// Goes through SetAnnotated so subclasses can react. SetDefaultDelimiters overwrites only
		/// the fields its override sets, so any other delimiter keeps its earlier value.
		/// </summary>
		public virtual void Reset()
		{
			this.SetDefaultDelimiters(this.delimiters);
			this.messageVersion.w();
			this.namespaceUri.d("http://www.vendor.example");
			this.SetAnnotated(false);
		}

		public virtual string GetMessageVersion()
		{
			return this.messageVersion.h();
		}

		protected internal virtual void SetMessageVersion(string value)
		{
			this.messageVersion.d(value);
		}

		/// <summary>
		/// Hands out a copy, so changes the caller makes to target do not reach the handler's own
		/// set.
		/// </summary>
		public void GetDelimiters(EdiDelimiters target)
		{
			target.CopyFrom(this.delimiters);
		}

		/// <summary>
		/// Copies into the owned instance instead of keeping a reference to value.
		/// </summary>
		protected internal virtual void SetDelimiters(EdiDelimiters value)
		{
			this.delimiters.CopyFrom(value);
		}

		public string GetNamespaceUri()
		{
			return this.namespaceUri.h();
		}

		public void SetNamespaceUri(string value)
		{
			this.namespaceUri.d(value);
		}

		public bool IsAnnotated()
		{
			return this.annotated;
		}

		public virtual void SetAnnotated(bool value)
		{
			this.annotated = value;
		}

		/// <summary>
		/// Each Is* check compares, through OUy.h, with the tag registered at the matching index.
		/// </summary>
		public bool IsInterchangeHeader(string tag)
		{
			return OUy.h(this.GetInterchangeHeaderTag(), tag);
		}

		public bool IsGroupHeader(string tag)
		{
			return OUy.h(this.GetGroupHeaderTag(), tag);
		}

		public bool IsMessageHeader(string tag)
		{
			return OUy.h(this.GetMessageHeaderTag(), tag);
		}

		public bool IsMessageTrailer(string tag)
		{
			return OUy.h(this.GetMessageTrailerTag(), tag);
		}

		public bool IsGroupTrailer(string tag)
		{
			return OUy.h(this.GetGroupTrailerTag(), tag);
		}

		public bool IsInterchangeTrailer(string tag)
		{
			return OUy.h(this.GetInterchangeTrailerTag(), tag);
		}

		/// <summary>
		/// Indices 0 to 5 run interchange header, group header, message header, message trailer,
		/// group trailer, interchange trailer, and the subclass must register tags in that order.
		/// </summary>
		public string GetInterchangeHeaderTag()
		{
			return this.segmentTags.c(0);
		}

		public string GetGroupHeaderTag()
		{
			return this.segmentTags.c(1);
		}

		public string GetMessageHeaderTag()
		{
			return this.segmentTags.c(2);
		}

		public string GetMessageTrailerTag()
		{
			return this.segmentTags.c(3);
		}

		public string GetGroupTrailerTag()
		{
			return this.segmentTags.c(4);
		}

		public string GetInterchangeTrailerTag()
		{
			return this.segmentTags.c(5);
		}

		/// <summary>
		/// At base level this does the same steps as Reset; subclasses override the two separately,
		/// and EdifactHandler makes them differ.
		/// </summary>
		public virtual void Clear()
		{
			this.SetDefaultDelimiters(this.delimiters);
			this.messageVersion.w();
			this.namespaceUri.d("http://www.vendor.example");
			this.SetAnnotated(false);
		}

		/// <summary>
		/// Reads element 1 through Q(); EdifactHandler overrides AppendMessageType but keeps this.
		/// </summary>
		public virtual string GetMessageType(OWN header)
		{
			ORJ element = header.u(1);
			return element.Q();
		}

		public virtual bool IsSupported()
		{
			return true;
		}

		/// <summary>
		/// Uses the definition for the tag at index 5 and writes the header's control number,
		/// located by the subclass, into element 1. For EDIFACT that number comes from header
		/// element 4.
		/// </summary>
		public virtual void BuildInterchangeTrailer(OWN header, OWN trailer)
		{
			OdO definition = this.GetSegmentDefinition(this.segmentTags.c(5));
			dk builder = new dk();
			trailer.Q(definition);
			this.AppendInterchangeControlNumber(header, builder);
			trailer.n(1, builder.h());
		}

		/// <summary>
		/// Same steps as the interchange trailer, using the tag at index 4.
		/// </summary>
		public virtual void BuildGroupTrailer(OWN header, OWN trailer)
		{
			OdO definition = this.GetSegmentDefinition(this.segmentTags.c(4));
			dk builder = new dk();
			trailer.Q(definition);
			this.AppendGroupControlNumber(header, builder);
			trailer.n(1, builder.h());
		}

		/// <summary>
		/// Prefers the schema's definition for the message trailer tag. If schema is null or has
		/// none, the trailer gets only the tag through e(). Either way element 1 receives the
		/// message control number.
		/// </summary>
		public virtual void BuildMessageTrailer(OdU schema, OWN header, OWN trailer)
		{
			bool found = false;
			dk builder = new dk();
			bool flag = schema != null;
			if (flag)
			{
				OdO definition = schema.M(this.segmentTags.c(3));
				flag = (definition != null);
				if (flag)
				{
					trailer.Q(definition);
					found = true;
				}
			}
			flag = !found;
			if (flag)
			{
				trailer.e(this.segmentTags.c(3));
			}
			this.AppendMessageControlNumber(header, builder);
			trailer.n(1, builder.h());
		}

		/// <summary>
		/// Negative when the value is longer than field.L(); AppendRepeated then writes nothing.
		/// </summary>
		public static int GetPadding(OLL field, string value)
		{
			return field.L() - value.Length;
		}

		/// <summary>
		/// A null field only escapes. Otherwise field.Y() picks the layout: 1 writes raw and pads
		/// with spaces, 3 escapes and pads with spaces, 4 pads with zeros ahead of the digits, and
		/// any other value writes raw without padding. Only case 3 escapes.
		/// </summary>
		public static void AppendFieldValue(OLL field, string value, EdiDelimiters delimiters, dk output)
		{
			bool flag = field == null;
			if (flag)
			{
				delimiters.AppendEscaped(value, output);
			}
			else
			{
				dk builder = new dk();
				builder.d(value);
				switch (field.Y())
				{
				case 1:
					output.m(builder.h(), builder.Q());
					EdiStandardHandler.AppendRepeated(EdiStandardHandler.GetPadding(field, value), ' ', output);
					break;
				case 3:
					delimiters.AppendEscaped(builder.h(), output);
					EdiStandardHandler.AppendRepeated(EdiStandardHandler.GetPadding(field, value), ' ', output);
					break;
				// Example: value "-12" with padding 2 gives '-', then three zeros (2 + 1), then
				// the builder after eV(1). A value "12" with padding 3 gives three zeros and then
				// "12".
				case 4:
					flag = builder.S("-");
					if (flag)
					{
						output.Q('-');
						builder.eV(1);
						EdiStandardHandler.AppendRepeated(EdiStandardHandler.GetPadding(field, value) + 1, '0', output);
						output.m(builder.h(), builder.Q());
					}
					else
					{
						EdiStandardHandler.AppendRepeated(EdiStandardHandler.GetPadding(field, value), '0', output);
						output.m(builder.h(), builder.Q());
					}
					break;
				default:
					output.m(builder.h(), builder.Q());
					break;
				}
			}
		}

		/// <summary>
		/// The post-decrement runs the loop count times: 3 gives three writes, and 0 or a negative
		/// count gives none.
		/// </summary>
		private static void AppendRepeated(int count, char value, dk output)
		{
			while (count-- > 0)
			{
				output.Q(value);
			}
		}

		/// <summary>
		/// Filled by the subclass; the tag getters read it by position.
		/// </summary>
		protected internal dR segmentTags = new dR();

		/// <summary>
		/// Owned by the handler and passed out only as copies.
		/// </summary>
		private EdiDelimiters delimiters = new EdiDelimiters();

		private dk messageVersion = new dk();

		private dk namespaceUri = new dk();

		private bool annotated;
	}
}
namespace braranex
{
	/// <summary>
	/// Reports standard 1 and defaults to agency "UN" and syntax version 1 until a UNB parse sets
	/// the version. It keeps two sets of four service segment definitions, and GetSegmentDefinition
	/// picks between them by version.
	/// </summary>
	internal sealed class EdifactHandler : EdiStandardHandler
	{
		/// <summary>
		/// Derived field initializers run before the base constructor, so the definition objects
		/// already exist when this body fills them.
		/// </summary>
		public EdifactHandler()
		{
			this.syntaxVersion = 1;
			this.controllingAgency.d("UN");
			this.headerParser.k(null);
			this.RegisterSegmentTags();
			this.BuildSegmentDefinitions();
		}

		/// <summary>
		/// Unlike Clear, this keeps the controlling agency. base.Reset calls SetAnnotated(false),
		/// which rebuilds the definitions if annotation was on.
		/// </summary>
		public override void Reset()
		{
			this.syntaxVersion = 1;
			base.Reset();
			this.headerParser.k(null);
		}

		public override int GetStandard()
		{
			return 1;
		}

		public int GetSyntaxVersion()
		{
			return this.syntaxVersion;
		}

		public void SetSyntaxVersion(int value)
		{
			this.syntaxVersion = value;
		}

		public string GetControllingAgency()
		{
			return this.controllingAgency.h();
		}

		public void SetControllingAgency(string value)
		{
			this.controllingAgency.d(value);
		}

		/// <summary>
		/// Turns a space repetition separator into '\0' on the caller's object before copying, so a
		/// UNA that gives a space leaves repetition unset.
		/// </summary>
		protected internal override void SetDelimiters(EdiDelimiters value)
		{
			EdifactHandler.ApplyRepetitionSeparator(value, value.GetRepetitionSeparator());
			base.SetDelimiters(value);
		}

		/// <summary>
		/// Rebuilds only on a real change. The definition objects are refilled in place, so
		/// references already returned by GetSegmentDefinition see the new content.
		/// </summary>
		public override void SetAnnotated(bool value)
		{
			if (value != this.IsAnnotated())
			{
				base.SetAnnotated(value);
				this.BuildSegmentDefinitions();
			}
		}

		/// <summary>
		/// The tag separator is not touched, so it resolves to '+' unless set elsewhere.
		/// </summary>
		public override void SetDefaultDelimiters(EdiDelimiters delimiters)
		{
			delimiters.SetElementSeparator('+');
			delimiters.SetSegmentTerminator('\'');
			delimiters.SetComponentSeparator(':');
			delimiters.SetRepetitionSeparator('*');
			delimiters.SetReleaseCharacter('?');
		}

		/// <summary>
		/// Header element 4 is UNB5 in the definitions below; ValidateControlNumber checks the same
		/// positions used by these three methods.
		/// </summary>
		public override void AppendInterchangeControlNumber(OWN header, dk output)
		{
			header.j(4, output);
		}

		public override void AppendGroupControlNumber(OWN header, dk output)
		{
			header.j(4, output);
		}

		public override void AppendMessageControlNumber(OWN header, dk output)
		{
			header.j(0, output);
		}

		/// <summary>
		/// When element 1 reports a positive ma(), only its first component is written; otherwise
		/// the whole element value is.
		/// </summary>
		public override void AppendMessageType(OWN header, dk output)
		{
			ORJ element = header.u(1);
			if (element.ma() > 0)
			{
				ORA component = element.t(0);
				output.P(component.P());
			}
			else
			{
				output.P(element.Q());
			}
		}

		/// <summary>
		/// Also restores agency "UN", and calls headerParser.o() where Reset calls k(null).
		/// </summary>
		public override void Clear()
		{
			this.syntaxVersion = 1;
			this.controllingAgency.d("UN");
			base.Clear();
			this.headerParser.o();
		}

		/// <summary>
		/// Acts only on UNH and needs at least two components in element 1. The version is
		/// component 1 followed by component 2 when present. Example: "ORDERS", "D", "96A" gives
		/// "D96A", and "ORDERS", "D" gives "D". In every other case the version is left unchanged.
		/// </summary>
		public override void ReadMessageVersion(OWN header)
		{
			bool flag = OUy.h(header.w(), "UNH");
			if (flag)
			{
				ORJ element = header.u(1);
				int count = element.ma();
				flag = (count >= 2);
				if (flag)
				{
					dk builder = new dk();
					ORA component = element.t(1);
					builder.d(component.P());
					flag = (count >= 3);
					if (flag)
					{
						component = element.t(2);
						builder.P(component.P());
					}
					this.SetMessageVersion(builder.h());
				}
			}
		}

		/// <summary>
		/// A syntax version below 4 selects the version 3 set, anything else the version 4 set. Any
		/// other tag, such as UNH or UNT, yields null.
		/// </summary>
		public override OdO GetSegmentDefinition(string tag)
		{
			dk builder = new dk();
			builder.d(tag);
			bool flag = builder.R("UNB");
			OdO result;
			if (flag)
			{
				result = ((this.syntaxVersion < 4) ? this.interchangeHeader : this.interchangeHeaderV4);
			}
			else
			{
				flag = builder.R("UNG");
				if (flag)
				{
					result = ((this.syntaxVersion < 4) ? this.groupHeader : this.groupHeaderV4);
				}
				else
				{
					flag = builder.R("UNE");
					if (flag)
					{
						result = ((this.syntaxVersion < 4) ? this.groupTrailer : this.groupTrailerV4);
					}
					else
					{
						flag = builder.R("UNZ");
						result = (flag ? ((this.syntaxVersion < 4) ? this.interchangeTrailer : this.interchangeTrailerV4) : null);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// For UNA, only the delimiters change and null is returned; the header itself comes from a
		/// later call whose data starts with UNB.
		/// </summary>
		public override OWN ParseHeader(dk data)
		{
			return data.S("UNA") ? this.ParseServiceStringAdvice(data) : this.ParseInterchangeHeader(data);
		}

		/// <summary>
		/// Mirrors ReadServiceStringAdvice position for position, writing '.' at the position the
		/// reader skips. The defaults produce "UNA:+.?*'".
		/// </summary>
		public override void WriteServiceStringAdvice(dk output)
		{
			EdiDelimiters delimiters = new EdiDelimiters();
			this.GetDelimiters(delimiters);
			output.d("UNA");
			output.Q(delimiters.GetComponentSeparator());
			output.Q(delimiters.GetElementSeparator());
			output.Q('.');
			output.Q(delimiters.GetReleaseCharacter());
			output.Q(EdifactHandler.GetRepetitionOrSpace(delimiters));
			char terminator = delimiters.GetSegmentTerminator();
			if (terminator != '\0')
			{
				output.Q(terminator);
			}
		}

		/// <summary>
		/// Before any UNB parse the version is 1, so this takes the version 3 definition.
		/// </summary>
		public override void PrepareInterchangeHeader(OWN header)
		{
			OdO definition = this.GetSegmentDefinition("UNB");
			header.Q(definition);
		}

		public override void PrepareGroupHeader(OWN header)
		{
			header.Q(this.GetSegmentDefinition("UNG"));
		}

		/// <summary>
		/// Version components come from splitting the stored version string again. The first
		/// character goes to component 1 when builder.Q() is at least 1, the slice X(1, 4) goes to
		/// component 2 when it is at least 4, and the controlling agency goes to component 3.
		/// </summary>
		public override void BuildMessageHeader(OdU schema, string messageType, OWN header)
		{
			dk builder = new dk();
			bool flag = schema != null;
			if (flag)
			{
				OdO definition = schema.RR(0);
				header.Q(definition);
			}
			else
			{
				header.e("UNH");
			}
			header.h(1, 0, messageType);
			builder.d(this.GetMessageVersion());
			flag = (builder.Q() >= 1);
			if (flag)
			{
				builder.X(0, 1);
				header.h(1, 1, builder.h());
			}
			builder.d(this.GetMessageVersion());
			flag = (builder.Q() >= 4);
			if (flag)
			{
				builder.X(1, 4);
				header.h(1, 2, builder.h());
			}
			header.h(1, 3, this.GetControllingAgency());
		}

		/// <summary>
		/// Interchange and group headers need element 4 and the message header needs element 0; any
		/// other tag passes unchecked.
		/// </summary>
		public override void ValidateControlNumber(OWN segment)
		{
			bool flag = this.IsInterchangeHeader(segment.w());
			if (flag)
			{
				flag = !segment.a(4);
				if (flag)
				{
					throw OUy.S(segment.R(), "Control Number");
				}
			}
			else
			{
				flag = this.IsGroupHeader(segment.w());
				if (flag)
				{
					flag = !segment.a(4);
					if (flag)
					{
						throw OUy.S(segment.R(), "Control Number");
					}
				}
				else
				{
					flag = this.IsMessageHeader(segment.w());
					if (flag)
					{
						flag = !segment.a(0);
						if (flag)
						{
							throw OUy.S(segment.R(), "Control Number");
						}
					}
				}
			}
		}

		/// <summary>
		/// Starts from the current delimiters so the tag separator, which the advice does not
		/// carry, survives. Storing through SetDelimiters also applies the space-to-unset
		/// repetition rule.
		/// </summary>
		private OWN ParseServiceStringAdvice(dk data)
		{
			EdiDelimiters delimiters = new EdiDelimiters();
			this.GetDelimiters(delimiters);
			EdifactHandler.ReadServiceStringAdvice(data, delimiters);
			this.SetDelimiters(delimiters);
			return null;
		}

		/// <summary>
		/// Fails with 1099 whenever data does not begin with UNB.
		/// </summary>
		private OWN ParseInterchangeHeader(dk data)
		{
			bool flag = !data.S("UNB");
			if (flag)
			{
				throw new Mz(1099, "Could not locate UNB segment. Make sure the Encoding set matches the document encoding.");
			}
			// The digit after the first component separator in UNB is the syntax version, as in
			// "UNB+UNOC:3+"; it decides which definition set parses the rest of the header.
			EdiDelimiters current = new EdiDelimiters();
			this.GetDelimiters(current);
			int index = data.u(current.GetComponentSeparator());
			dk builder = new dk();
			builder.v(data.ea(index + 1), 1);
			this.syntaxVersion = OUy.k(builder.h());
			// syntaxVersion is assigned before GetSegmentDefinition("UNB") below, so the parser
			// gets the definition for the version just read. The reused parser takes j(), then
			// delimiters and definition, then the data.
			this.headerParser.j();
			EdiDelimiters delimiters = new EdiDelimiters();
			this.GetDelimiters(delimiters);
			this.headerParser.P(delimiters);
			this.headerParser.Y(this.GetSegmentDefinition("UNB"));
			this.headerParser.F(data);
			this.headerParser.F();
			return this.headerParser.u();
		}

		/// <summary>
		/// Builds the common definition first. For UNB and UNG it then extends it; UNE and UNZ stay
		/// as the common definition.
		/// </summary>
		private void DefineVersion4Segment(string tag, OdO definition)
		{
			this.DefineCommonSegment(tag, definition);
			ORk composite = null;
			bool flag = OUy.h(tag, "UNB");
			if (flag)
			{
				composite = definition.X(0);
				this.AddComponent(composite, 1, 1, 6, true, "Service code list directory version number");
				this.AddComponent(composite, 3, 1, 3, true, "Character encoding, coded");
				composite = definition.X(1);
				this.AddComponent(composite, 3, 1, 35, true, "Interchange sender internal identification");
				this.AddComponent(composite, 3, 1, 35, true, "Interchange sender internal sub-identification");
				composite = definition.X(2);
				this.AddComponent(composite, 3, 1, 35, true, "Interchange recipient internal identification");
				this.AddComponent(composite, 3, 1, 35, true, "Interchange recipient internal sub-identification");
				composite = definition.X(3);
				// DefineCommonSegment created this Date component with 6 and 6; here v and X are
				// each called with 8.
				OLL field = composite.w(0);
				field.v(8);
				field.X(8);
			}
			else
			{
				flag = OUy.h(tag, "UNG");
				if (flag)
				{
					composite = definition.X(3);
					OLL field = composite.w(0);
					field.v(8);
					field.X(8);
				}
			}
		}

		/// <summary>
		/// Adds one routing component to each of the UNB sender and recipient composites; other
		/// tags keep the common definition.
		/// </summary>
		private void DefineVersion3Segment(string tag, OdO definition)
		{
			this.DefineCommonSegment(tag, definition);
			ORk composite = null;
			bool flag = OUy.h(tag, "UNB");
			if (flag)
			{
				composite = definition.X(1);
				this.AddComponent(composite, 3, 1, 14, true, "Address for reverse routing");
				composite = definition.X(2);
				this.AddComponent(composite, 3, 1, 14, true, "Routing address");
			}
		}

		/// <summary>
		/// X(5) is used for UNB6 because UNB5, the fifth entry, is added through AddElement rather
		/// than a(). Likewise UNG7 is X(6). Each a() must come before its X() call.
		/// </summary>
		private void DefineCommonSegment(string tag, OdO definition)
		{
			((ONz)definition).R(tag);
			definition.R(tag);
			ORk composite = null;
			bool flag = OUy.h(tag, "UNB");
			if (flag)
			{
				definition.a("UNB1", false, "SYNTAX IDENTIFIER");
				composite = definition.X(0);
				this.AddComponent(composite, 1, 4, 4, false, "Syntax identifier");
				this.AddComponent(composite, 3, 1, 1, false, "Syntax version number");
				definition.a("UNB2", false, "INTERCHANGE SENDER");
				composite = definition.X(1);
				this.AddComponent(composite, 3, 1, 35, false, "Interchange sender identification");
				this.AddComponent(composite, 3, 1, 4, true, "Identification code qualifier");
				definition.a("UNB3", false, "INTERCHANGE RECIPIENT");
				composite = definition.X(2);
				this.AddComponent(composite, 3, 1, 35, false, "Interchange recipient identification");
				this.AddComponent(composite, 3, 1, 4, true, "Identification code qualifier");
				definition.a("UNB4", false, "DATE AND TIME OF PREPARATION");
				composite = definition.X(3);
				this.AddComponent(composite, 5, 6, 6, false, "Date");
				this.AddComponent(composite, 6, 4, 4, false, "Time");
				this.AddElement(definition, "UNB5", 3, 1, 35, false, "Interchange control reference");
				definition.a("UNB6", true, "RECIPIENT'S REFERENCE/PASSWORD DETAILS");
				composite = definition.X(5);
				this.AddComponent(composite, 3, 1, 14, true, "Recipient reference/password");
				this.AddComponent(composite, 3, 2, 2, true, "Recipient reference/password qualifier");
				this.AddElement(definition, "UNB7", 3, 1, 14, true, "Application reference");
				this.AddElement(definition, "UNB8", 3, 0, 1, true, "Processing priority code");
				this.AddElement(definition, "UNB9", 4, 0, 1, true, "Acknowledgement request");
				this.AddElement(definition, "UNB10", 3, 0, 35, true, "Interchange agreement identifier");
				this.AddElement(definition, "UNB11", 4, 0, 1, true, "Test indicator");
			}
			else
			{
				flag = OUy.h(tag, "UNG");
				if (flag)
				{
					this.AddElement(definition, "UNG1", 3, 1, 6, false, "Message group identification");
					definition.a("UNG2", false, "APPLICATION SENDER IDENTIFICATION");
					composite = definition.X(1);
					this.AddComponent(composite, 3, 1, 35, false, "Application sender identification");
					this.AddComponent(composite, 3, 1, 4, true, "Identification code qualifier");
					definition.a("UNG3", false, "APPLICATION RECIPIENT IDENTIFICATION");
					composite = definition.X(2);
					this.AddComponent(composite, 3, 1, 35, false, "Application recipient identification");
					this.AddComponent(composite, 3, 1, 4, true, "Identification code qualifier");
					definition.a("UNG4", false, "DATE AND TIME OF PREPARATION");
					composite = definition.X(3);
					this.AddComponent(composite, 5, 6, 6, false, "Date");
					this.AddComponent(composite, 6, 4, 4, false, "Time");
					this.AddElement(definition, "UNG5", 3, 1, 14, false, "Group reference number");
					this.AddElement(definition, "UNG6", 3, 1, 3, true, "Controlling agency, coded");
					definition.a("UNG7", true, "MESSAGE VERSION");
					composite = definition.X(6);
					this.AddComponent(composite, 3, 1, 3, false, "Message version number");
					this.AddComponent(composite, 3, 1, 3, false, "Message release number");
					this.AddComponent(composite, 3, 1, 6, true, "Association assigned code");
					this.AddElement(definition, "UNG8", 3, 1, 14, true, "Application password");
				}
				else
				{
					flag = OUy.h(tag, "UNE");
					if (flag)
					{
						this.AddElement(definition, "UNE1", 4, 1, 6, false, "Group control count");
						this.AddElement(definition, "UNE2", 3, 1, 14, false, "Group reference number");
					}
					else
					{
						flag = OUy.h(tag, "UNZ");
						if (flag)
						{
							this.AddElement(definition, "UNZ1", 4, 1, 6, false, "Interchange control count");
							this.AddElement(definition, "UNZ2", 3, 1, 14, false, "Interchange control reference");
						}
					}
				}
			}
		}

		/// <summary>
		/// When annotated, OUv.k is applied to entry k() - 1, the one just added. The flag is read
		/// only while building, which is why SetAnnotated rebuilds.
		/// </summary>
		private void AddElement(OdO definition, string name, int type, int minLength, int maxLength, bool optional, string description)
		{
			definition.b(name, type, minLength, maxLength, optional, description);
			if (this.IsAnnotated())
			{
				OUv.k(1, definition.t(definition.k() - 1), description);
			}
		}

		/// <summary>
		/// Same as AddElement for composite components, reaching the new one through g() - 1.
		/// </summary>
		private void AddComponent(ORk composite, int type, int minLength, int maxLength, bool optional, string description)
		{
			composite.g(type, minLength, maxLength, optional, description);
			if (this.IsAnnotated())
			{
				OUv.k(1, composite.w(composite.g() - 1), description);
			}
		}

		/// <summary>
		/// The registration order must match indices 0 to 5 used by the tag getters.
		/// </summary>
		private void RegisterSegmentTags()
		{
			this.segmentTags.d("UNB");
			this.segmentTags.d("UNG");
			this.segmentTags.d("UNH");
			this.segmentTags.d("UNT");
			this.segmentTags.d("UNE");
			this.segmentTags.d("UNZ");
		}

		/// <summary>
		/// Each of the eight objects gets Y() and is then refilled; the objects themselves are
		/// kept.
		/// </summary>
		private void BuildSegmentDefinitions()
		{
			this.interchangeHeader.Y();
			this.groupHeader.Y();
			this.groupTrailer.Y();
			this.interchangeTrailer.Y();
			this.interchangeHeaderV4.Y();
			this.groupHeaderV4.Y();
			this.groupTrailerV4.Y();
			this.interchangeTrailerV4.Y();
			this.DefineVersion3Segment("UNB", this.interchangeHeader);
			this.DefineVersion3Segment("UNG", this.groupHeader);
			this.DefineVersion3Segment("UNE", this.groupTrailer);
			this.DefineVersion3Segment("UNZ", this.interchangeTrailer);
			this.DefineVersion4Segment("UNB", this.interchangeHeaderV4);
			this.DefineVersion4Segment("UNG", this.groupHeaderV4);
			this.DefineVersion4Segment("UNE", this.groupTrailerV4);
			this.DefineVersion4Segment("UNZ", this.interchangeTrailerV4);
		}

		/// <summary>
		/// The inverse of ApplyRepetitionSeparator: an unset separator is written as a space so the
		/// later UNA positions stay fixed.
		/// </summary>
		private static char GetRepetitionOrSpace(EdiDelimiters delimiters)
		{
			return (delimiters.GetRepetitionSeparator() == '\0') ? ' ' : delimiters.GetRepetitionSeparator();
		}

		/// <summary>
		/// A space means no repetition separator: ' ' becomes '\0', while '*' stays '*'.
		/// </summary>
		private static void ApplyRepetitionSeparator(EdiDelimiters delimiters, char value)
		{
			if (value != ' ')
			{
				delimiters.SetRepetitionSeparator(value);
			}
			else
			{
				delimiters.SetRepetitionSeparator('\0');
			}
		}

		/// <summary>
		/// Reads fixed positions after "UNA": 3 component, 4 element, 5 skipped, 6 release, 7
		/// repetition, so the advice needs at least 8 characters. Example: "UNA:+.? '" gives ':',
		/// '+', '?', an unset repetition and '\''.
		/// </summary>
		public static void ReadServiceStringAdvice(dk advice, EdiDelimiters delimiters)
		{
			int i = 3;
			delimiters.SetComponentSeparator(advice.eM(i++));
			delimiters.SetElementSeparator(advice.eM(i++));
			i++;
			delimiters.SetReleaseCharacter(advice.eM(i++));
			EdifactHandler.ApplyRepetitionSeparator(delimiters, advice.eM(i++));
			char terminator = '\0';
			bool flag = advice.Q() > i;
			if (flag)
			{
				terminator = advice.eM(i);
				// A CR or LF terminator is stored as '\0', which makes IsSegmentTerminator accept
				// either character.
				flag = (terminator == '\r' || terminator == '\n');
				if (flag)
				{
					terminator = '\0';
				}
			}
			delimiters.SetSegmentTerminator(terminator);
		}

		/// <summary>
		/// Starts at 1 and is set by each UNB parse; a value below 4 selects the version 3
		/// definitions.
		/// </summary>
		private int syntaxVersion;

		private dk controllingAgency = new dk();

		/// <summary>
		/// A single parser reused for every UNB parse.
		/// </summary>
		private OdR headerParser = new OdR();

		/// <summary>
		/// The version 3 set; the matching V4 fields hold the set chosen for version 4 and above.
		/// </summary>
		private OdO interchangeHeader = new OdO();

		private OdO groupHeader = new OdO();

		private OdO groupTrailer = new OdO();

		private OdO interchangeTrailer = new OdO();

		private OdO interchangeHeaderV4 = new OdO();

		private OdO groupHeaderV4 = new OdO();

		private OdO groupTrailerV4 = new OdO();

		private OdO interchangeTrailerV4 = new OdO();
	}
}
