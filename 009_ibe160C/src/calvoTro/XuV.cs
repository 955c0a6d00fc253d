/*
 * Holds parser and schema settings and serves them as named properties through z. hW picks the
 * parser type from the standard number, and a and k push the two flags into whichever parser is
 * current. hA and hy copy the string settings into schemas before it loads a file or stream. m
 * routes each validation error by validationMode, and PrintSchemas with PrintElement renders the
 * loaded schema tree as indented text.
 */
using System;
using System.Web;
using System.Windows;

namespace calvoTro{
	internal class XuV : ag, XuS
	{
		/// <summary>
		/// Chooses the parser type in hW. Values 0 to 3 each have a case; any other value is stored
		/// but leaves the previous parser in place.
		/// </summary>
		private int ediStandard;
		private int schemaFormat;
		/// <summary>
		/// Read by m: 1 (the default) reports through L, 2 throws, and any other value drops the
		/// error.
		/// </summary>
		private int validationMode;
		private bool isa11IsRepetitionSeparator;
		private bool checkIsaQualifiers;
		private bool useXmlComments;
		private fg xsdLoopIdentifier = new fg();
		private fg xsdRootElement = new fg();
		private fg schemaVersion = new fg();
		private fg schemaType = new fg();
		private fg schemaDictionaryFile = new fg();
		private XfH schemas = new XfH();
		private XHd parser = new Xaa();
		/// <summary>
		/// Scratch buffer that u clears and refills on every call, so its text is only meaningful
		/// until the next u.
		/// </summary>
		protected internal fg cfa = new fg();

		public XuV(Object owner) : base(owner)
		{
			this.Initialize();
		}

		private void Initialize()
		{
			parser = new Xaa();
			ediStandard = 0;
			schemaFormat = 0;
			validationMode = 1;
			// The loop identifier defaults to "Loop"; the other strings start cleared.
			xsdLoopIdentifier.N("Loop");
			xsdRootElement.I();
			schemaVersion.I();
			schemaType.I();
			schemaDictionaryFile.I();
			cfa.I();
			isa11IsRepetitionSeparator = true;
			checkIsaQualifiers = true;
			useXmlComments = false;
		}

		public string c()
		{
			return parser.RA();
		}

		public int P()
		{
			return ediStandard;
		}

		/// <summary>
		/// Each call builds a new parser, so anything held by the old one is lost. Cases 0 to 2
		/// receive the stored checkIsaQualifiers, and cases 0 and 2 also receive the
		/// repetition-separator flag. Flags set earlier through a or k therefore carry over to the
		/// new parser.
		/// </summary>
		public virtual void hW(int standard)
		{
			ediStandard = standard;
			switch (ediStandard)
			{
				case 0: 
					parser = new Xaa(isa11IsRepetitionSeparator);
					parser.RK(checkIsaQualifiers);
					break;
				case 1: 
					parser = new XHR();
					parser.RK(checkIsaQualifiers);
					break;
				case 2: 
					parser = new XHB(isa11IsRepetitionSeparator);
					parser.RK(checkIsaQualifiers);
					break;
				// Standard 3 receives neither flag.
				case 3: 
					parser = new Xat();
					break;

			}
		}

		public int l()
		{
			return schemaFormat;
		}

		public void F(int format)
		{
			schemaFormat = format;
		}

		public int O()
		{
			return validationMode;
		}

		public void l(int mode)
		{
			validationMode = mode;
		}

		public bool Y()
		{
			return isa11IsRepetitionSeparator;
		}

		/// <summary>
		/// The flag is always stored, but it reaches the parser only for standards 0 and 2. Each
		/// cast relies on hW having built the matching parser type for that standard.
		/// </summary>
		public void a(bool value)
		{
			isa11IsRepetitionSeparator = value;
			Xaa x12Parser;
			XHB otherParser;
			bool skip = !(ediStandard == 0);
			if (!skip)
			{
				x12Parser = ((Xaa) parser);
				x12Parser.e(value);
			}
			skip = !(ediStandard == 2);
			if (!skip)
			{
				otherParser = ((XHB) parser);
				otherParser.G(value);
			}
		}

		public bool T()
		{
			return checkIsaQualifiers;
		}

		/// <summary>
		/// The parser is updated only when it exists and its j() differs from the new value, so
		/// repeating the same value does nothing.
		/// </summary>
		public virtual void k(bool value)
		{
			checkIsaQualifiers = value;
			bool unchanged = parser == null || parser.j() == checkIsaQualifiers;
			if (!unchanged)
			{
				parser.RK(checkIsaQualifiers);
			}
		}

		public bool F()
		{
			return useXmlComments;
		}

		public void M(bool value)
		{
			useXmlComments = value;
		}

		public XfH S()
		{
			return schemas;
		}

		public virtual void hB(XfH other)
		{
			schemas.Lm(other);
		}

		protected internal void Y(XHO writer)
		{
			parser.O(writer);
		}

		protected internal void x(XHO writer)
		{
			parser.Ro(writer);
		}

		protected internal XHd M()
		{
			return parser;
		}

		/// <summary>
		/// Copies all five string settings into schemas, so it holds the current values when P
		/// receives fileName and schemaFormat.
		/// </summary>
		public virtual void hA(string fileName)
		{
			schemas.e(xsdLoopIdentifier.e());
			schemas.Y(this.xsdRootElement.e());
			schemas.M(schemaVersion.e());
			schemas.T(schemaType.e());
			schemas.S(schemaDictionaryFile.e());
			schemas.P(fileName, schemaFormat);
		}

		/// <summary>
		/// Works apart from schemas. A fresh XXp gets the loop identifier and root element, builds
		/// the schema named by name, and writes it to target.
		/// </summary>
		public void S(string name, string target)
		{
			XXp generator = new XXp();
			generator.l(xsdLoopIdentifier.e());
			generator.e(this.xsdRootElement.e());
			Xaf schema = generator.I(name);
			VH writer = schema.H();
			writer.tt(target);
		}

		/// <summary>
		/// Reuses the shared cfa buffer, unlike the printSchemas property, which builds a fresh fg.
		/// </summary>
		public string u()
		{
			cfa.I();
			this.PrintSchemas(cfa);
			return cfa.e();
		}

		/// <summary>
		/// Passes only the loop identifier and root element, unlike hA.
		/// </summary>
		public virtual void hy(pX stream)
		{
			schemas.e(xsdLoopIdentifier.e());
			schemas.Y(this.xsdRootElement.e());
			schemas.Q(stream, schemaFormat);
		}

		/// <summary>
		/// For each known name, a read (property.I() true) returns the current value as text. A
		/// write takes the new value from T, G or r, then falls through to return an empty string.
		/// Unknown names go to base.z.
		/// </summary>
		protected internal override string z(VY property)
		{
			fg text;
			bool skip = !property.O("XsdLoopIdentifier");
			if (!skip)
			{
				skip = !property.I();
				if (!skip)
				{
					return xsdLoopIdentifier.e();
				}
				xsdLoopIdentifier.N(property.T());
			}
			else
			{
				skip = !property.O("XsdRootElement");
				if (!skip)
				{
					skip = !property.I();
					if (!skip)
					{
						return this.xsdRootElement.e();
					}
					this.xsdRootElement.N(property.T());
				}
				else
				{
					skip = !property.O("ISA11IsRepetitionSeparator");
					if (!skip)
					{
						skip = !property.I();
						if (!skip)
						{
							// Concatenating a bool gives its ToString form, so true yields "True".
							return Y() + "";
						}
						a(property.G());
					}
					else
					{
						skip = !property.O("CheckISAQualifiers");
						if (!skip)
						{
							skip = !property.I();
							if (!skip)
							{
								return T() + "";
							}
							k(property.G());
						}
						else
						{
							// printSchemas can only be read. A write with that name goes on
							// through the remaining name checks.
							skip = !(property.O("printSchemas")) || !property.I();
							if (!skip)
							{
								text = new fg();
								this.PrintSchemas(text);
								return text.e();
							}
							skip = !property.O("SchemaVersion");
							if (!skip)
							{
								skip = !property.I();
								if (!skip)
								{
									return schemaVersion.e();
								}
								schemaVersion.N(property.T());
							}
							else
							{
								skip = !property.O("SchemaType");
								if (!skip)
								{
									skip = !property.I();
									if (!skip)
									{
										return schemaType.e();
									}
									schemaType.N(property.T());
								}
								else
								{
									skip = !property.O("SchemaDictionaryFile");
									if (!skip)
									{
										skip = !property.I();
										if (!skip)
										{
											return schemaDictionaryFile.e();
										}
										schemaDictionaryFile.N(property.T());
									}
									else
									{
										skip = !property.O("UseXMLComments");
										if (!skip)
										{
											skip = !property.I();
											if (!skip)
											{
												return "" + F();
											}
											M(property.G());
										}
										else
										{
											skip = !property.O("StrictSchemaValidation");
											if (!skip)
											{
												skip = !property.I();
												if (!skip)
												{
													// A read returns the number, e.g. "2", while a write
													// accepts words as well, through SetValidationMode.
													return "" + this.O() + "";
												}
												SetValidationMode(property.T());
											}
											else
											{
												skip = !property.O("EDIStandard");
												if (!skip)
												{
													skip = !property.I();
													if (!skip)
													{
														return "" + this.P();
													}
													// Writing the standard goes through hW, so it also
													// replaces the parser.
													hW(property.r());
												}
												else
												{
													return base.z(property);
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// Reached after every write handled above.
			return "";
		}

		/// <summary>
		/// Only mode 1 reaches L, which does nothing here unless overridden. Mode 2 throws VC 1099
		/// carrying just the message, and every other mode ignores the error.
		/// </summary>
		public void m(int errorCode, string message, int segmentNumber, string segmentTag, string elementCode, string segmentErrorCode, string elementErrorCode, int elementPosition)
		{
			bool skip = !(this.O() == 1);
			if (!skip)
			{
				L(errorCode, message, segmentNumber, segmentTag, elementCode, segmentErrorCode, elementErrorCode, elementPosition);
			}
			else
			{
				skip = !(this.O() == 2);
				if (!skip)
				{
					throw new VC(1099, message);
				}
			}
		}

		public virtual void L(int errorCode, string message, int segmentNumber, string segmentTag, string elementCode, string segmentErrorCode, string elementErrorCode, int elementPosition)
		{
		}

		/// <summary>
		/// Skips list items that are not Xaf. Each schema prints its u() heading, then its XfX
		/// children indented by two spaces.
		/// </summary>
		private void PrintSchemas(fg output)
		{
			aB list = schemas.Q();
			int index = 0;
			for (; index < list.Q(); index++)
			{
				object item = list.M(index);
				bool skip = !(item is Xaf);
				if (!skip)
				{
					Xaf schema = ((Xaf) item);
					int indent = 0;
					// The test uses the list index, not a count of printed schemas, so a first Xaf
					// at index 1 still gets a separator.
					skip = index <= 0;
					if (!skip)
					{
						output.b("\x000D\x000A------------------------------------------\x000D\x000A");
					}
					output.b(schema.u());
					output.b("\x000D\x000A");
					indent += 2;
					for (int child = 0; child < ((XfX) schema).k(); child++)
					{
						Object node = schema.F(child);
						skip = !(node is XfX);
						if (!skip)
						{
							PrintElement(indent, ((XfX) node), output);
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes indent spaces, the node's u(), then either [NOT USED] or its Y() and b() values
		/// in brackets. Children recurse with two more spaces, so a third-level node starts after
		/// four spaces.
		/// </summary>
		private void PrintElement(int indent, XfX node, fg output)
		{
			int position = 0;
			for (; position < indent; position++)
			{
				output.b(" ");
			}
			output.b(node.u());
			bool used = !node.d();
			if (!used)
			{
				output.b("[NOT USED]");
			}
			else
			{
				output.b("[");
				output.M(node.Y());
				output.b(",");
				output.M(node.b());
				output.b("]");
			}
			output.b("\x000D\x000A");
			indent += 2;
			for (position = 0; position < node.k(); position++)
			{
				Object child = node.F(position);
				used = !(child is XfX);
				if (!used)
				{
					PrintElement(indent, ((XfX) child), output);
				}
			}
		}

		/// <summary>
		/// "Fail" or "2" gives mode 2, and "Warn" or "1" gives mode 1, with Vm.XR matching the
		/// words. Anything else, including an empty string, gives 0.
		/// </summary>
		private void SetValidationMode(string value)
		{
			bool skip = !Vm.XR(value, "Fail") && !value.Equals("2");
			if (!skip)
			{
				validationMode = 2;
			}
			else
			{
				skip = !Vm.XR(value, "Warn") && !value.Equals("1");
				if (!skip)
				{
					validationMode = 1;
				}
				else
				{
					validationMode = 0;
				}
			}
		}

		/// <summary>
		/// The current parser is handed to schemas.r along with the name.
		/// </summary>
		internal Xaf T(string name)
		{
			Xaf schema = schemas.r(M(), name);
			return schema;
		}

		internal char N(VY property)
		{
			return this.O(property, false);
		}

		/// <summary>
		/// A one-character value returns that character. An empty value returns char 0 only when
		/// allowEmpty is set; every other length throws VC naming property.V(). For example, "~"
		/// gives '~', while "ab" throws. N passes false, so an empty value throws there.
		/// </summary>
		internal char O(VY property, bool allowEmpty)
		{
			string value = property.T();
			bool skip = !(value.Length == 1);
			if (!skip)
			{
				return value[0];
			}
			else
			{
				skip = !allowEmpty || value.Length != 0;
				if (!skip)
				{
					return (char) 0;
				}
				else
				{
					throw new VC(0, "Invalid value for property: " + property.V());
				}
			}
		}
	}
}
