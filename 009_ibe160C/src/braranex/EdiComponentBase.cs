/*
 * Base for EDI components: keeps the schema settings, one OLR schema collection, and one OUx
 * syntax object chosen by the EDI standard number. BA serves named settings: when setting.o() is
 * true it returns the current value as text, otherwise it stores the new one, and names it does
 * not know go to the base class. A, the ORp method, is where validation reports such as
 * DataElement's arrive, and the strict mode decides whether each becomes an OnValidationWarning
 * call, an exception or nothing. Schema settings reach the collection only when LoadSchema or
 * LoadSchemaStream runs, so they must be set first.
 */
using System;
using braranex;
namespace braranex
{
	internal class EdiComponentBase : fk, ORp
	{
		private int ediStandard = 0;
		private int schemaFormat = 0;
		/// <summary>
		/// Defaults to 1; A shows how 0, 1 and 2 are handled.
		/// </summary>
		private int strictSchemaValidation = 1;
		private bool isa11IsRepetitionSeparator = true;
		private bool checkIsaQualifiers = true;
		private bool useXmlComments = false;
		private dk xsdLoopIdentifier = new dk();
		private dk xsdRootElement = new dk();
		private dk schemaVersion = new dk();
		private dk schemaType = new dk();
		private dk schemaDictionaryFile = new dk();
		private OLR schemas = new OLR();
		/// <summary>
		/// Replaced whenever SetEdiStandard gets a known standard number, so an object obtained
		/// earlier through GetSyntax is no longer the current one after that.
		/// </summary>
		private OUx syntax = new OdN();
		protected internal dk schemaText = new dk();
		public EdiComponentBase(object owner):base(owner)
		{
			Reset();
		}
		private void Reset()
		{
			// Restores the defaults: an OdN syntax that matches ediStandard 0, and "Loop" as the
			// loop identifier.
			syntax = new OdN();
			ediStandard = 0;
			schemaFormat = 0;
			strictSchemaValidation = 1;
			this.xsdLoopIdentifier.d("Loop");
			xsdRootElement.w();
			schemaVersion.w();
			schemaType.w();
			this.schemaDictionaryFile.w();
			schemaText.w();
			isa11IsRepetitionSeparator = true;
			checkIsaQualifiers = true;
			useXmlComments = false;
			return;
		}
		public string GetSyntaxInfo()
		{
			return syntax.lD();
		}
		public int GetEdiStandard()
		{
			return ediStandard;
		}
		public virtual void SetEdiStandard(int standard)
		{
			ediStandard = standard;
			// Numbers outside 0 to 3 change ediStandard but keep the previous syntax object;
			// standards 0 and 2 are built with the current ISA11 flag, and 0 to 2 also receive the
			// qualifier flag.
			switch(ediStandard)
			{
				case 0: 
					syntax = new OdN(isa11IsRepetitionSeparator);
					syntax.lK(checkIsaQualifiers);
					break;
				case 1: 
					syntax = new OUi();
					syntax.lK(checkIsaQualifiers);
					break;
				case 2: 
					syntax = new OUH(isa11IsRepetitionSeparator);
					syntax.lK(checkIsaQualifiers);
					break;
				case 3: 
					syntax = new OdW();
					break;
			}
			return;
		}
		public int GetSchemaFormat()
		{
			return schemaFormat;
		}
		public void SetSchemaFormat(int format)
		{
			schemaFormat = format;
			return;
		}
		public int GetStrictSchemaValidation()
		{
			return strictSchemaValidation;
		}
		public void SetStrictSchemaValidation(int mode)
		{
			strictSchemaValidation = mode;
			return;
		}
		public bool GetIsa11IsRepetitionSeparator()
		{
			return isa11IsRepetitionSeparator;
		}
		public void SetIsa11IsRepetitionSeparator(bool value)
		{
			OdN x12Syntax;
			OUH otherSyntax;
			isa11IsRepetitionSeparator = value;
			// The casts rely on SetEdiStandard having built an OdN for 0 and an OUH for 2; for
			// other standards only the field changes, and it takes effect at the next
			// SetEdiStandard.
			if (ediStandard == 0)
			{
				x12Syntax = (OdN)syntax;
				x12Syntax.M(value);
			}
			if (ediStandard == 2)
			{
				otherSyntax = (OUH)syntax;
				otherSyntax.b(value);
			}
			return;
		}
		public bool GetCheckIsaQualifiers()
		{
			return checkIsaQualifiers;
		}
		public virtual void SetCheckIsaQualifiers(bool value)
		{
			checkIsaQualifiers = value;
			// lK is called only when syntax.R() differs from the new value.
			if ((syntax != null) && (syntax.R() != checkIsaQualifiers))
			{
				syntax.lK(checkIsaQualifiers);
			}
			return;
		}
		public bool GetUseXmlComments()
		{
			return useXmlComments;
		}
		public void SetUseXmlComments(bool value)
		{
			useXmlComments = value;
			return;
		}
		public OLR GetSchemas()
		{
			return schemas;
		}
		public virtual void SetSchemas(OLR value)
		{
			// Passes value to BB on the existing collection instead of replacing the field, so
			// GetSchemas keeps returning the same object.
			schemas.BB(value);
			return;
		}
		protected internal void PrepareSyntax(OUg target)
		{
			syntax.P(target);
			return;
		}
		protected internal void CompleteSyntax(OUg target)
		{
			syntax.lC(target);
			return;
		}
		protected internal OUx GetSyntax()
		{
			return syntax;
		}
		public virtual void LoadSchema(string fileName)
		{
			// All five naming settings reach the collection just before the file load with
			// schemaFormat; the stream variant passes only the loop identifier and the root
			// element.
			schemas.b(this.xsdLoopIdentifier.h());
			schemas.c(xsdRootElement.h());
			schemas.n(schemaVersion.h());
			schemas.L(schemaType.h());
			schemas.t(this.schemaDictionaryFile.h());
			schemas.S(fileName, schemaFormat);
			return;
		}
		public void ConvertSchema(string schemaFile, string outputFile)
		{
			// Uses a fresh OOL loader rather than the stored collection, so the loaded schemas are
			// neither used nor changed.
			OOL loader = new OOL();
			loader.j(this.xsdLoopIdentifier.h());
			loader.o(xsdRootElement.h());
			OdU schema = loader.n(schemaFile);
			Mb writer = schema.g();
			writer.dC(outputFile);
			return;
		}
		public string DumpSchemas()
		{
			// Reuses the protected schemaText buffer, cleared first so that each dump holds only
			// the current schemas.
			schemaText.w();
			PrintSchemas(schemaText);
			return schemaText.h();
		}
		public virtual void LoadSchemaStream(fs stream)
		{
			schemas.b(this.xsdLoopIdentifier.h());
			schemas.c(xsdRootElement.h());
			schemas.n(stream, schemaFormat);
			return;
		}
		protected internal override string BA(My setting)
		{
			dk text = default(dk);
			if (setting.k("XsdLoopIdentifier"))
			{
				if (setting.o())
				{
					return this.xsdLoopIdentifier.h();
				}
				this.xsdLoopIdentifier.d(setting.g());
			}
			else if (setting.k("XsdRootElement"))
			{
				if (setting.o())
				{
					return xsdRootElement.h();
				}
				xsdRootElement.d(setting.g());
			}
			else if (setting.k("ISA11IsRepetitionSeparator"))
			{
				if (setting.o())
				{
					return this.GetIsa11IsRepetitionSeparator() + "";
				}
				SetIsa11IsRepetitionSeparator(setting.e());
			}
			else if (setting.k("CheckISAQualifiers"))
			{
				if (setting.o())
				{
					return this.GetCheckIsaQualifiers() + "";
				}
				this.SetCheckIsaQualifiers(setting.e());
			}
			else if (setting.k("printSchemas") && setting.o())
			{
				text = new dk();
				PrintSchemas(text);
				return text.h();
			}
			else if (setting.k("SchemaVersion"))
			{
				if (setting.o())
				{
					return schemaVersion.h();
				}
				schemaVersion.d(setting.g());
			}
			else if (setting.k("SchemaType"))
			{
				if (setting.o())
				{
					return schemaType.h();
				}
				schemaType.d(setting.g());
			}
			else if (setting.k("SchemaDictionaryFile"))
			{
				if (setting.o())
				{
					return this.schemaDictionaryFile.h();
				}
				this.schemaDictionaryFile.d(setting.g());
			}
			else if (setting.k("UseXMLComments"))
			{
				if (setting.o())
				{
					return "" + this.GetUseXmlComments();
				}
				this.SetUseXmlComments(setting.e());
			}
			else if (setting.k("StrictSchemaValidation"))
			{
				if (setting.o())
				{
					return "" + (this.GetStrictSchemaValidation());
				}
				ParseStrictSchemaValidation(setting.g());
			}
			else if (setting.k("EDIStandard"))
			{
				if (setting.o())
				{
					return "" + (this.GetEdiStandard());
				}
				this.SetEdiStandard(setting.b());
			}
			else if (setting.k("CacheJSONSchemas"))
			{
				if (setting.o())
				{
					// ONx.j is static, so this switch affects every instance; turning it off also
					// calls ONx.u().
					return "" + (ONx.j);
				}
				ONx.j = setting.e();
				if (!setting.e())
				{
					ONx.u();
				}
			}
			else if (setting.k("ClearSchemaCache"))
			{
				// Calls ONx.u() on both reads and writes of this name, then returns "".
				ONx.u();
			}
			else
			{
				return base.BA(setting);
			}
			return "";
		}
		public void A(int errorCode, string message, int segmentNumber, string segmentTag, string elementPosition, string componentPosition, string errorLevel, int elementIndex)
		{
			// Mode 1 forwards to OnValidationWarning, mode 2 throws Mz 1099 with the message, and
			// mode 0 or any other value drops the report.
			if (this.GetStrictSchemaValidation() == 1)
			{
				OnValidationWarning(errorCode, message, segmentNumber, segmentTag, elementPosition, componentPosition, errorLevel, elementIndex);
				return;
			}
			if (this.GetStrictSchemaValidation() == 2)
			{
				throw new Mz(1099, message);
			}
			return;
		}
		/// <summary>
		/// Does nothing here; subclasses override it to receive reports when the mode is 1.
		/// </summary>
		public virtual void OnValidationWarning(int errorCode, string message, int segmentNumber, string segmentTag, string elementPosition, string componentPosition, string errorLevel, int elementIndex)
		{
			return;
		}
		private void PrintSchemas(dk output)
		{
			// Only OdU entries from schemas.Q() and their ONz children are printed, with the
			// children starting at two spaces.
			fL schemaList = schemas.Q();
			int index = 0;
			while (index < schemaList.e())
			{
				object item = schemaList.d(index);
				if (item is OdU)
				{
					OdU schema = (OdU)item;
					int indent = 0;
					// A dashed line separates schemas but is not written before the first one.
					if (index > 0)
					{
						output.P("\r\n" + "------------------------------------------" + "\r\n");
					}
					output.P(schema.t());
					output.P("\r\n");
					indent += 2;
					for (int childIndex = 0; childIndex < schema.n(); childIndex++)
					{
						object child = schema.RQ(childIndex);
						if (child is ONz)
						{
							PrintSchemaNode(indent, (ONz)child, output);
						}
					}
				}
				index++;
			}
			return;
		}
		private void PrintSchemaNode(int indent, ONz node, dk output)
		{
			// Each level adds two spaces, so a top-level node gets 2 and its children 4; unused
			// nodes print NOT USED in brackets, and the others print node.X() and node.v() in
			// brackets, separated by a comma.
			for (int i = 0; i < indent; i++)
			{
				output.P(" ");
			}
			output.P(node.t());
			if (node.w())
			{
				output.P("[" + "NOT USED" + "]");
			}
			else
			{
				output.P("[");
				output.a(node.X());
				output.P(",");
				output.a(node.v());
				output.P("]");
			}
			output.P("\r\n");
			indent += 2;
			for (int i = 0; i < node.n(); i++)
			{
				object child = node.RQ(i);
				if (child is ONz)
				{
					PrintSchemaNode(indent, (ONz)child, output);
				}
			}
			return;
		}
		private void ParseStrictSchemaValidation(string value)
		{
			// Accepts a name or a digit: Fail or 2 gives 2, Warn or 1 gives 1, and anything else,
			// including unknown text, gives 0.
			if (Mq.Wa(value, "Fail") || value.Equals("2"))
			{
				strictSchemaValidation = 2;
			}
			else if (Mq.Wa(value, "Warn") || value.Equals("1"))
			{
				strictSchemaValidation = 1;
			}
			else
			{
				strictSchemaValidation = 0;
			}
			return;
		}
		internal OdU FindSchema(string name)
		{
			// The lookup goes through the current syntax object, so the result depends on the EDI
			// standard set before the call.
			OdU schema = schemas.j(GetSyntax(), name);
			return schema;
		}
		internal char GetCharSetting(My setting)
		{
			return GetCharSetting(setting, false);
		}
		internal char GetCharSetting(My setting, bool allowEmpty)
		{
			// A single character is returned as is; an empty value gives '\x0000' only when
			// allowEmpty is true, and anything else, such as two characters, throws Mz with
			// setting.n() in the message.
			string value = setting.g();
			if (value.Length == 1)
			{
				return value[0];
			}
			else if (allowEmpty && (value.Length == 0))
			{
				return '\x0000';
			}
			else
				throw new Mz(0, "Invalid value for property: " + setting.n());
		}
	}
}
