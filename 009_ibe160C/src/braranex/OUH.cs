using System;
using System.Text;
using braranex;
using nsoftware.InEDI;

namespace braranex
{
	internal sealed class OUH : OUx
	{
		private OUx reader; // The active message reader.
		private int segmentCount; // The number of segments read in the current TransactionSet.
		private int transactionSetCount; // The number of TransactionSets read in the current FunctionalGroup.
		private int groupCount; // The number of FunctionalGroups read in the current Interchange.
		private OWN interchangeHeader; // The interchange header.
		private OWN groupHeader; // The functional group header.
		private OWN transactionSetHeader; // The transaction set header.
		private bool hasUna; // Keep track of whether the xml carried the delimiters for a UNA segment. By default, it does not.
		private bool validate; // Validation on or off.
		private bool aboutDescriptions; // About Descriptions on or off.
		private bool forceCompositeOrder; // Force Composites into the correct order on or off.

		private dk transactionSetName = new dk();
		private dk interchangeEnvelope = new dk(); // The current interchange envelope.
		private dk groupEnvelope = new dk(); // The current functional group envelope.
		private dk transactionSetEnvelope = new dk(); // The current transaction set envelope.

		public OUH() : this(true)
		{
		}

		public OUH(bool validate)
		{
			this.RegisterEnvelopeTypes();
			segmentCount = 0;
			transactionSetCount = 0;
			groupCount = 0;
			hasUna = false;
			this.validate = validate; // Set validation on or off.
			this.aboutDescriptions = false; // By default, About Descriptions are turned off.
			forceCompositeOrder = false; // By default, composites are not forced into the correct order.
		}

		public void b(bool enabled)
		{
			validate = enabled; // Turn validation on or off.
		}

		public override void lK(bool enabled)
		{
			if (enabled != R())
			{
				base.lK(enabled);
				if (this.reader != null)
				{
					this.reader.lK(enabled);
				}
			}
		}

		public void c(bool enabled)
		{
			this.aboutDescriptions = enabled; // Turn About Description generation on or off.
		}

		public void n(bool enabled)
		{
			forceCompositeOrder = enabled; // Set whether the composites are forced into the correct order or not.
		}

		public void L(string envelope)
		{
			this.interchangeEnvelope.d(envelope); // Set the current interchange envelope. Call this when starting a new interchange.
		}


		public void t(string envelope)
		{
			groupEnvelope.d(envelope); // Set the current functional group envelope. Call this when starting a new fg.
		}
		public void I(string envelope)
		{
			transactionSetEnvelope.d(envelope); // Set the current transaction set envelope. Call this when starting a new ts.
		}

		public bool w()
		{
			return (hasUna);
		}

		public void Q(int terminator)
		{
			if (this.reader != null && this.reader.lU() == 1)
			{
				((OUi)this.reader).v(terminator);
			}
		}

		public int n()
		{
			if (this.reader != null && this.reader.lU() == 1)
			{
				OUi edifactReader = (OUi)this.reader;
				return edifactReader.lf();
			}
			else
			{
				return 1;
			}
		}

		public void v(string value)
		{
			if (this.reader != null && this.reader.lU() == 1)
			{
				((OUi)this.reader).P(value);
			}
		}

		public OUx a()
		{
			return this.reader;
		}

		public override int lU()
		{

			return 2; // XML message type.

		}

		public override void lV(OUg separators)
		{
			separators.Y('\0');
			separators.R('\0');
			separators.X('\0');
			separators.P('\0');
			separators.v('\0');
		}

		public override void Nq(OWN segment, dk output)
		{
			if (this.reader != null) // If there is no reader, do not try to read the message.
			{
				// If there is a Reader, then call the reader.
				this.reader.Nq(segment, output);
			}
		}

		public override void Nm(OWN segment, dk output)
		{
			if (this.reader != null) // If there is no reader, do not try to read the message.
			{
				// If there is a Reader, then call the reader.
				this.reader.Nm(segment, output);
			}
		}

		public override void NT(OWN segment, dk output)
		{
			if (this.reader != null) // If there is no reader, do not try to read the message.
			{
				// If there is a Reader, then call the reader.
				this.reader.NT(segment, output);
			}
		}

		public override void NN(OWN segment, dk output)
		{
			if (this.reader != null) // If there is no reader, do not try to read the message.
			{
				// If there is a Reader, then call the reader.
				this.reader.NN(segment, output);
			}
		}

		public override string lD()
		{
			if (this.reader != null) // If there is no reader, do not try to read the message.
			{
				// If there is a Reader, then call the reader's function.
				return this.reader.lD();
			}
			return base.lD();
		}

		protected internal override void ls(string value)
		{
			if (this.reader != null)
			{
				// Pass the value through to the message reader.
				this.reader.ls(value);
			}
			base.ls(value);
		}

		public override OdO lO(string name)
		{
			if (this.reader != null)
			{
				return this.reader.lO(name);
			}
			return null;
		}

		public override string lW(OWN segment)
		{
			if (this.reader != null)
			{
				// Pass the segment through to the message reader.
				return this.reader.lW(segment);
			}

			return base.lW(segment);
		}

		public override void ly(OWN segment)
		{
			if (this.reader != null) // If there is no reader, do not try to read the message.
			{
				// If there is a Reader, then call the reader.
				this.reader.ly(segment);
			}
		}

		public override OWN lx(dk input)
		{
			dk loopName = new dk();
			dk error = new dk();
			return Q(input, loopName, error);
		}

		public override void lE(dk input)
		{
			input.w();
		}

		public override void lH(OWN segment)
		{
			if (this.reader != null) // If there is no reader, do not try to read the message.
			{
				// If there is a Reader, then call the reader.
				this.reader.lH(segment);
			}

			segment.e(this.d());
		}

		public override void lD(OWN segment)
		{
			if (this.reader != null) // If there is no reader, do not try to read the message.
			{
				// If there is a Reader, then call the reader.
				this.reader.lD(segment);
			}

			segment.e(this.g());
		}

		public override void BK(OdU schema, string name, OWN segment)
		{
			if (this.reader != null) // If there is no reader, do not try to read the message.
			{
				// If there is a Reader, then call the reader.
				this.reader.BK(schema, name, segment);
			}

			segment.e(base.h());
		}

		public override void lU(OWN segment)
		{
		}

		public override void Ni(OWN header, OWN footer)
		{
			footer.e(base.a());
		}

		public override void Nl(OWN header, OWN footer)
		{
			footer.e(this.Q());
		}

		public override void BV(OdU schema, OWN header, OWN footer)
		{
			footer.e(this.c());
		}

		public override void lW()
		{
			base.lW();
			transactionSetName.w();
			this.interchangeEnvelope.w();
			transactionSetEnvelope.w();
			groupEnvelope.w();
			segmentCount = 0;
			transactionSetCount = 0;
			groupCount = 0;
			hasUna = false;
			validate = true;
			this.aboutDescriptions = false; // By default, About Descriptions are turned off.
			forceCompositeOrder = false;
		}

		public void g(int type)
		{
			// Create the appropriate reader for the message type.
			// 0 = x12, 1 = edifact.
			if (0 == type)
			{
				this.reader = new OdN(validate);
				this.reader.lK(R());
				OdN x12Reader = (OdN)this.reader;
				x12Reader.o(false);
			}
			else if (1 == type)
			{
				this.reader = new OUi();
				this.reader.lK(R());
			}
			else if (3 == type)
			{
				this.reader = new OdW();
			}
			else
			{
				this.reader = null; // Message type unknown.
			}
		}

		public OWN Q(dk input, dk loopName, dk error)
		{
			int start = 0; // Starting position.
			int end = 0; // Ending position.
			bool complete = false;
			start = input.g("<"); // The beginning of the segment.
			while (start >= 0 && input.Q() > start + 3 && input.eM(start + 1) == '!' && input.eM(start + 2) == '-' && input.eM(start + 3) == '-') // Skip any comments.
			{
				start = input.e("<", start + 4);
			}
			if (start >= 0 && input.Q() > 2)
			{
				if (input.eM(start + 1) == '/') // Check for an ending tag.
				{
					complete = true;
				}
				else
				{
					int closeStart = input.z("</");
					end = input.z(">");
					if (closeStart > start && end > closeStart) // We have a closing element.
					{
						dk openName = new dk();
						dk closeName = new dk();
						closeName.v(input.ea(closeStart + 2), (end - closeStart) - 2); // Get the name of the closing element.
						openName.m(input.ea(start + 1), closeName.Q()); // Get the name of the opening element.
						complete = openName.R(closeName.h()); // Case sensitive compare.
						if (!complete) // If they aren't equal, check the envelope elements, ignoring the namespace.
						{
							closeName.d(StripNamespace(closeName.h()));
							complete = closeName.R("Meta") || closeName.R("TransactionSet") || closeName.R("FunctionalGroup") || closeName.R("Interchange");
						}
					}
					else
					{
						if (end > start)
						{
							if (input.eH("Loop") || (this.transactionSetEnvelope.Q() > 0 && input.eH("TransactionSet")) || (this.groupEnvelope.Q() > 0 && input.eH("FunctionalGroup")) || (this.interchangeEnvelope.Q() > 0 && input.eH("Interchange")))
							{
								complete = true;
							}
						}
					}
				}
			}
			if (!complete) // No more elements to process.
			{
				return null;
			}
			else
			{
				Mb parser = new Mb(null, new object());
				try
				{
					parser.dU(true);
					parser.P(input.h());
					Mg root;
					root = parser.dH("/[1]");
					if (root == null) return null;
					string name;
					name = StripNamespace(root.t());
					string type;
					type = GetAttribute(root, "type");
					if (name.Equals("Interchange"))
					{
						this.hasUna = false;
						// If the delimiters are given, build the UNA segment from them.
						if (root.R.e() == 1 && ((Mt)root.R.d(0)).v().Equals("Delimiters"))
						{
							dk una = new dk();
							una.d("UNA");
							una.P(UnescapeXml(((Mt)root.R.d(0)).Q()));
							OUg delimiters = new OUg();
							this.P(delimiters);
							OUi.o(una, delimiters);
							lC(delimiters);
							this.hasUna = true;
						}
						Mg meta = null;
						if (this.interchangeEnvelope.Q() <= 0) // If the envelope hasn't been previously processed, then process it now.
						{
							meta = root.M(0);
						}
						else // Else the envelope has already been read ahead, so parse the stored envelope.
						{
							parser.mH();
							parser.P(this.interchangeEnvelope.h());
							meta = parser.dH("/[1]");
						}
						if (meta != null && meta.m > meta.asn && StripNamespace(meta.t()).Equals("Meta")) // Meta element is here.
						{
							string metaContent = parser.e(meta.aso, meta.asp);
							Mg first;
							first = meta.M(0);
							if (first == null) return null;
							name = StripNamespace(first.t());
							if (name.StartsWith("ISA"))
							{
								g(0);
								u = this.reader.u;
								if (this.hasUna)
								{
									OUg separators = new OUg();
									this.P(separators);
									separators.v('\0');
									lC(separators);
								}
							}
							else if (name.StartsWith("UNB"))
							{
								g(1);
								u = this.reader.u;
							}
							else if (name.StartsWith("STX"))
							{
								g(3);
								u = this.reader.u;
							}
							else
							{
								g(-1);
							}
							if (this.reader != null && name.StartsWith(this.reader.d()))
							{
								dk envelope = new dk();
								envelope.d("<");
								envelope.P(this.reader.d());
								envelope.P(">");
								envelope.P(metaContent);
								envelope.P("</");
								envelope.P(this.reader.d());
								envelope.P(">");
								this.interchangeHeader = this.ParseSegment(envelope);
								if (this.reader is OUi)
								{
									ORJ firstElement;
									firstElement = interchangeHeader.u(0);
									if (firstElement != null && firstElement.z())
									{
										string value;
										value = firstElement.t(1).P();
										if (!Mq.ED(value))
											((OUi)(this.reader)).v(OUy.k(value));
									}
								}
								this.segmentCount = 0;
								this.transactionSetCount = 0;
								this.groupCount = 0;
								return interchangeHeader;
							}
						}
					}
					else if (name.Equals("FunctionalGroup"))
					{
						Mg meta;
						meta = null;
						if (this.groupEnvelope.Q() <= 0) // If the envelope hasn't been previously processed, then process it now.
						{
							meta = root.M(0);
						}
						else // Else the envelope has already been read ahead, so parse the stored envelope.
						{
							parser.mH();
							parser.P(this.groupEnvelope.h());
							meta = parser.dH("/[1]");
						}
						if (meta != null && meta.m > meta.asn && StripNamespace(meta.t()).Equals("Meta")) // Meta element is here.
						{
							string metaContent = parser.e(meta.aso, meta.asp);
							Mg first;
							first = meta.M(0);
							if (first == null) return null;
							if (this.reader != null && StripNamespace(first.t()).StartsWith(this.reader.g()))
							{
								dk envelope = new dk();
								envelope.d("<");
								envelope.P(this.reader.g());
								envelope.P(">");
								envelope.P(metaContent);
								envelope.P("</");
								envelope.P(this.reader.g());
								envelope.P(">");
								this.groupHeader = this.ParseSegment(envelope);
								this.groupCount++;
								this.segmentCount = 0;
								this.transactionSetCount = 0;
								return this.groupHeader;
							}
						}
					}
					else if (name.StartsWith("TX-") && OUy.L(type, "TransactionSet"))
					{
						Mg meta;
						meta = null;
						if (this.transactionSetEnvelope.Q() <= 0) // If the envelope hasn't been previously processed, then process it now.
						{
							meta = root.M(0);
						}
						else // Else the envelope has already been read ahead, so parse the stored envelope.
						{
							parser.mH();
							parser.P(this.transactionSetEnvelope.h());
							meta = parser.dH("/[1]");
						}
						if (meta != null && meta.m > meta.asn && StripNamespace(meta.t()).Equals("Meta")) // Meta element is here.
						{
							string metaContent = parser.e(meta.aso, meta.asp);
							if (this.reader != null)
							{
								dk envelope = new dk();
								envelope.d("<");
								envelope.P(this.reader.h());
								envelope.P(">");
								envelope.P(metaContent);
								envelope.P("</");
								envelope.P(this.reader.h());
								envelope.P(">");
								this.transactionSetHeader = this.ParseSegment(envelope);
								this.transactionSetCount++;
								this.segmentCount = 0;
								return this.transactionSetHeader;
							}
						}
					}
					else if (OUy.L(type, "Loop"))
					{
						loopName.d(name);
						return null;
					}
					else if ((name.Equals(this.c())) || (name.Equals(this.Q())) || (name.Equals(base.a()))) // Footers in the stream are skipped, they are built from the closing envelope tags.
					{
						return null;
					}
					else if (root.m > root.asn && OUy.L(type, "Segment"))
					{
						OWN segment;
						segment = this.ParseSegment(input);
						this.segmentCount++;
						return segment;
					}
					else if (!OUy.d(type) && (OUy.L(type, "TransactionSet")) == false && OUy.L(type, "Segment") == false) // Not a valid type.
					{
						error.d("Invalid type value (");
						error.P(type);
						error.P("), it must be ");
						error.P("TransactionSet");
						error.P(", ");
						error.P("Loop");
						error.P(", or ");
						error.P("Segment");
						error.P(".");
						return null;
					}
				}
				catch (Mz ex)
				{
					if (ex.h() == 201 && reader != null) // Matching closing tag not found.
					{
						start = input.z("</"); // Get the ending element.
						end = input.z(">");
						if (start < 0 || end <= start)
						{
							return null;
						}
						dk closeTag;
						closeTag = new dk();
						closeTag.v(input.ea(start + 2), (end - start) - 2);
						closeTag.e();
						closeTag.d(StripNamespace(closeTag.h()));
						dk closePath;
						closePath = new dk();
						closePath.d("/");
						closePath.P(closeTag.h());
						if (closePath.R("/Interchange"))
						{
							OWN footer = new OWN();
							this.reader.Ni(this.interchangeHeader, footer);
							footer.o(0, this.groupCount == 0 ? this.transactionSetCount : this.groupCount);
							return footer;
						}
						else if (closePath.R("/FunctionalGroup"))
						{
							OWN footer = new OWN();
							this.reader.Nl(this.groupHeader, footer);
							footer.o(0, this.transactionSetCount);
							return footer;
						}
						else if (closePath.R("/TransactionSet"))
						{
							OWN footer = new OWN();
							this.reader.BV(null, this.transactionSetHeader, footer);
							footer.o(0, this.segmentCount + 2);
							return footer;
						}
						else if (closeTag.eH("Loop"))
						{
							loopName.ee(closeTag);
							return null;
						}
					}
				}
				return null;
			}
		}

		public void b(OWN segment, string lineBreak, bool allElements, dk output)
		{
			dk xml = new dk();
			bool inMeta = false;
			string tag = segment.w();
			if (this.F(tag) || base.v(tag))
			{
				xml.P("<");
				xml.P(tag);
				xml.P(">");
				output.ee(xml);
				return;
			}
			else if (base.I(tag))
			{
				if (this.transactionSetName.Q() > 0)
				{
					xml.P("</");
					xml.P(this.transactionSetName.h());
					xml.P(">");
					xml.P(lineBreak);
				}
				this.transactionSetName.w();
				xml.P("<");
				xml.P(tag);
				xml.P(">");
				output.ee(xml);
				return;
			}
			else if (b(tag)) // Interchange header.
			{
				xml.P("<");
				xml.P(tag);
				AppendDelimiters(xml);
				if (!OUy.d(this.Y()))
				{
					xml.P(" ");
					xml.P(this.Y());
					xml.P("\"");
				}
				xml.P(">");
				xml.P(lineBreak);
				xml.P("<");
				xml.P("Meta");
				xml.P(">");
				xml.P(lineBreak);
				inMeta = true;
			}
			else if (this.d(tag))
			{
				xml.P("<");
				xml.P(tag);
				xml.P(">");
				xml.P(lineBreak);
				xml.P("<");
				xml.P("Meta");
				xml.P(">");
				xml.P(lineBreak);
				inMeta = true;
			}
			else if (j(tag)) // Transaction header.
			{
				xml.P("<");
				xml.P(tag);
				xml.P(">");
				xml.P(lineBreak);
				this.transactionSetName.w();
				GetTransactionSetName(segment.L(), transactionSetName);
				if (transactionSetName.Q() > 0)
				{
					xml.P("<");
					xml.P(transactionSetName.h());
					xml.P(" ");
					xml.P("type");
					xml.P("=\"");
					xml.P("TransactionSet");
					xml.P("\">");
					xml.P(lineBreak);
				}
				xml.P("<");
				xml.P("Meta");
				xml.P(">");
				xml.P(lineBreak);
				inMeta = true;
			}
			else
			{
				OdO schema;
				schema = segment.L();
				if (schema != null && this.aboutDescriptions)
					AppendDescriptionComment(schema.S(), lineBreak, xml); // Write the About Description as a comment if requested.
				xml.P("<");
				xml.P(tag);
				xml.P(" ");
				xml.P("type");
				xml.P("=\"");
				xml.P("Segment");
				xml.P("\"");
				dk segmentName;
				segmentName = new dk();
				segmentName.d(segment.n());
				if (segmentName.Q() > 0)
				{
					xml.P(" ");
					xml.P("SegmentName");
					xml.P("=\"");
					xml.m(segmentName.h(), segmentName.Q());
					xml.P("\"");
				}
				if (schema != null && !this.aboutDescriptions)
					this.AppendDescriptionAttribute(schema.S(), xml); // Otherwise write the description as an attribute.
				xml.P(">");
				xml.P(lineBreak);
			}
			dk lastName;
			lastName = new dk();
			int elementCount = allElements ? segment.X() : segment.P();
			for (int index = 0; index < elementCount; index++)
			{
				ORJ element = segment.u(index);
				int repeatCount = allElements ? element.I() : element.d();
				if (element.z())
				{
					if (repeatCount > 0)
					{
						for (int repeat = 0; repeat < repeatCount; repeat++)
						{
							WriteComposite(xml, element, repeat, lineBreak, lastName, allElements);
						}
					}
					else
					{
						WriteComposite(xml, element, -1, lineBreak, lastName, allElements);
					}
				}
				else
				{
					if (repeatCount > 0)
					{
						for (int repeat = 0; repeat < repeatCount; repeat++)
						{
							this.WriteElement(xml, element, repeat, lineBreak, lastName);
						}
					}
					else
					{
						this.WriteElement(xml, element, -1, lineBreak, lastName);
					}
				}
			}
			if (inMeta)
			{
				xml.P("</");
				xml.P("Meta");
				xml.P(">");
			}
			else
			{
				xml.P("</");
				xml.P(tag);
				xml.P(">");
			}
			output.ee(xml);
		}

		private void RegisterEnvelopeTypes()
		{
			// Set some type values to non-processable for envelopes.
			u.d("Interchange");
			u.d("FunctionalGroup");
			u.d("TransactionSet");
			u.d("/TransactionSet");
			u.d("/FunctionalGroup");
			u.d("/Interchange");
		}

		private void AppendDescriptionComment(string description, string lineBreak, dk output)
		{
			if (!((description != null) && (description.Length > 0)))
				return;
			output.P("<!--");
			EscapeXml(description, output);
			output.P("-->");
			output.P(lineBreak);
		}

		private void AppendDescriptionAttribute(string description, dk output)
		{
			if (!((description != null) && (description.Length > 0)))
				return;
			output.P(" ");
			output.P("desc");
			output.P("=\"");
			EscapeXml(description, output);
			output.P("\"");
		}

		private string GetAttribute(Mg node, string attributeName)
		{
			for (int index = 0; index < node.R.e(); index++)
			{
				Mt attribute = (Mt)node.R.g(index);
				if (attribute.v().Equals(attributeName))
				{
					return attribute.Q();
				}
			}
			return "";
		}

		private OWN ParseSegment(dk xml)
		{
			OWN segment = new OWN();
			Mb parser = new Mb(null, new object());
			string rootPath = "/[1]";
			parser.dU(true);
			parser.P(xml.h());
			parser.dx(rootPath);
			segment.e(StripNamespace(parser.HQ()));
			string segmentName = parser.Q("SegmentName");
			if (!OUy.d(segmentName))
			{
				segment.e(segmentName);
			}
			int childCount;
			childCount = parser.Hu();
			ORJ previous = null;
			dk previousName = new dk();
			bool previousIsComposite = false;
			bool isNew = true;
			for (int index = 1; index <= childCount; index++)
			{
				Mg child;
				child = parser.dH(rootPath + "/[" + index + "]");
				ORJ element = null;
				string elementName;
				elementName = StripNamespace(child.t());
				bool isComposite;
				isComposite = OUy.L(GetAttribute(child, "type"), "Composite");
				bool notRepeated;
				notRepeated = OUy.L(GetAttribute(child, "repeat"), "false");
				isNew = true;
				if (!notRepeated && previous != null && previousName.R(elementName) && previousIsComposite == isComposite)
				{
					element = previous;
					element.CC();
					isNew = false;
				}
				else
				{
					element = new ORJ();
					element.o(elementName);
					previous = element;
					previousName.d(elementName);
					previousIsComposite = isComposite;
				}
				if (isComposite)
				{
					int componentIndex;
					for (componentIndex = 0; componentIndex < child.b(); componentIndex++)
					{
						Mg component;
						component = child.M(componentIndex);
						ORA subElement = new ORA();
						subElement.j(StripNamespace(component.t()));
						subElement.n(component.n());
						element.R(subElement);
					}
				}
				else
				{
					element.Q(child.n());
				}
				if (isNew)
				{
					segment.I(element);
				}
			}
			return segment;
		}

		private void WriteComposite(dk output, ORJ element, int repeatIndex, string lineBreak, dk lastName, bool allElements)
		{
			OOz schema = element.X();
			dk compositeName = new dk();
			element.e(this.forceCompositeOrder);
			OUy.u(element.a(), compositeName);
			if (schema != null && this.aboutDescriptions)
				AppendDescriptionComment(schema.c(), lineBreak, output);
			output.P("<");
			output.P(compositeName.h());
			output.P(" ");
			output.P("type");
			output.P("=\"");
			output.P("Composite");
			output.P("\"");
			if (!lastName.R(compositeName.h()))
			{
				lastName.d(compositeName.h());
			}
			else
			{
				if (repeatIndex == -1 || repeatIndex == 0)
				{
					output.P(" ");
					output.P("repeat");
					output.P("=\"");
					output.P("false");
					output.P("\"");
				}
			}
			if (schema != null && !this.aboutDescriptions)
				AppendDescriptionAttribute(schema.c(), output);
			output.P(">");
			if (repeatIndex != -1) // Indicate which repetition of the composite to get.
			{
				element.a(repeatIndex);
			}
			int componentCount;
			componentCount = allElements ? element.ma() : element.mS(); // # of elements in composite.
			for (int index = 0; index < componentCount; index++)
			{
				ORA component = element.t(index);
				dk componentName = new dk();
				component.o(this.forceCompositeOrder);
				OUy.u(component.j(), componentName);
				if (componentName.Q() <= 0)
				{
					componentName.P(compositeName.h());
					componentName.P(".");
					componentName.a(index + 1);
				}
				output.P("<");
				output.m(componentName.h(), componentName.Q());
				output.P(">");
				EscapeXml(component.P(), output);
				output.P("</");
				output.m(componentName.h(), componentName.Q());
				output.P(">");
			}
			output.P("</");
			output.P(compositeName.h());
			output.P(">");
			output.P(lineBreak);
		}

		private void WriteElement(dk output, ORJ element, int repeatIndex, string lineBreak, dk lastName)
		{
			if (repeatIndex != -1) // Indicate which repetition of the element to get.
			{
				element.a(repeatIndex);
			}
			OOz schema = element.X();
			if (schema != null && this.aboutDescriptions)
				AppendDescriptionComment(schema.c(), lineBreak, output);
			dk elementName = new dk();
			element.e(this.forceCompositeOrder);
			OUy.u(element.a(), elementName);
			output.P("<");
			output.P(elementName.h());
			if (!lastName.R(elementName.h()))
			{
				lastName.d(elementName.h());
			}
			else
			{
				if (repeatIndex == -1 || repeatIndex == 0)
				{
					output.P(" ");
					output.P("repeat");
					output.P("=\"");
					output.P("false");
					output.P("\"");
				}
			}
			if (schema != null && !this.aboutDescriptions)
				AppendDescriptionAttribute(schema.c(), output);
			dk value = new dk();
			EscapeXml(element.Q(), value);
			if (value.Q() <= 0)
			{
				output.P("/>");
			}
			else
			{
				output.P(">");
				if (schema != null && this.aboutDescriptions && !schema.a())
				{
					OLL codeList;
					codeList = (OLL)(schema);
					string description;
					description = codeList.S(element.Q());
					if (!OUy.d(description))
					{
						output.P("<!--");
						output.P(description);
						output.P("-->");
					}
				}

				output.P(value.h());
				output.P("</");
				output.P(elementName.h());
				output.P(">");
			}
			output.P(lineBreak);
		}

		private void AppendDelimiters(dk output)
		{
			OUg separators = new OUg();
			this.P(separators);
			if (separators != null && !separators.g())
			{
				dk reserved = new dk();
				dk release = new dk();
				dk delimiters = new dk();
				if (separators.Y() == '\0')
				{
					reserved.P(" ");
				}
				else
				{
					reserved.Q(separators.Y());
				}
				if (this.reader.lU() == 0)
				{
					release.P(" ");
				}
				else
				{
					release.Q(separators.M());
				}
				delimiters.Q(separators.b());
				delimiters.Q(separators.k());
				delimiters.Q('.');
				delimiters.m(release.h(), release.Q());
				delimiters.m(reserved.h(), reserved.Q());
				char terminator;
				terminator = separators.I();
				if (terminator != '\0')
				{
					delimiters.Q(terminator);
				}
				output.P(" ");
				output.P("Delimiters");
				output.P("=\"");
				EscapeXml(delimiters.h(), output);
				output.P("\"");
			}
		}

		private void GetTransactionSetName(ONz schema, dk name)
		{
			ONz current;
			current = schema;
			while (current != null)
			{
				if (current.R() == 0)
				{
					h((OdU)(current), name);
					return;
				}
				current = current.o();
			}
			name.P("TX-" + "NoSchema");
		}

		private string StripNamespace(string name) // Get rid of namespace, if it exists.
		{
			int colon;
			colon = name.IndexOf(':');
			if (colon > 0)
			{
				return Mq.WJ(name, colon + 1);
			}
			else
			{
				return name;
			}
		}

		// This is a little bit faster than StringBuilder.Replace(). This escapes
		// the XML special characters.
		private static void EscapeXml(string text, dk output)
		{
			int last = 0;
			int index;
			for (index = 0; index < text.Length; index++)
			{
				char current = text[index];
				if (current == '<')
				{
					if (index > last)
						output.P(Mq.p(text, last, index));
					output.P("&lt;");
					last = index + 1;
				}
				else if (current == '>')
				{
					if (index > last)
						output.P(Mq.p(text, last, index));
					output.P("&gt;");
					last = index + 1;
				}
				else if (current == '&')
				{
					if (index > last)
						output.P(Mq.p(text, last, index));
					output.P("&amp;");
					last = index + 1;
				}
				else if (current == '\'')
				{
					if (index > last)
						output.P(Mq.p(text, last, index));
					output.P("&apos;");
					last = index + 1;
				}
				else if (current == '\"')
				{
					if (index > last)
						output.P(Mq.p(text, last, index));
					output.P("&quot;");
					last = index + 1;
				}
			}
			if (last == 0)
			{
				output.P(text);
			}
			else
			{
				if (index > last)
					output.P(Mq.p(text, last, index));
			}
		}

		// This is a little bit faster than StringBuilder.Replace(). This decodes
		// the XML entities.
		private static string UnescapeXml(string text)
		{
			xU builder = new xU();
			int last = 0;
			int index;
			for (index = 0; index < text.Length; index++)
			{
				char current = text[index];
				if (current == '&')
				{
					int semicolon = text.IndexOf(";", index);
					if (semicolon > index)
					{
						string entity = Mq.p(text, index, semicolon + 1);
						if (entity.Equals("&lt;"))
						{
							if (index > last)
							{
								builder.Tm(Mq.p(text, last, index));
							}
							builder.Tm("<");
							index = semicolon;
							last = semicolon + 1;
						}
						else if (entity.Equals("&gt;"))
						{
							if (index > last)
							{
								builder.Tm(Mq.p(text, last, index));
							}
							builder.Tm(">");
							index = semicolon;
							last = semicolon + 1;
						}
						else if (entity.Equals("&amp;"))
						{
							if (index > last)
							{
								builder.Tm(Mq.p(text, last, index));
							}
							builder.Tm("&");
							index = semicolon;
							last = semicolon + 1;
						}
						else if (entity.Equals("&apos;"))
						{
							if (index > last)
							{
								builder.Tm(Mq.p(text, last, index));
							}
							builder.Tm("'");
							index = semicolon;
							last = semicolon + 1;
						}
						else if (entity.Equals("&quot;"))
						{
							if (index > last)
							{
								builder.Tm(Mq.p(text, last, index));
							}
							builder.Tm("\"");
							index = semicolon;
							last = semicolon + 1;
						}
					}
				}
			}
			if (last == 0)
				return text;
			if (index > last)
				builder.Tm(Mq.p(text, last, index));
			return builder.X();
		}

		public static void h(OdU schema, dk name)
		{
			dk id = new dk();
			schema.X(id);
			name.P("TX-");
			name.m(id.h(), id.Q());
		}

	}
}
