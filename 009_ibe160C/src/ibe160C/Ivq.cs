/*
 * Keeps EDI translation settings, the current standard handler and an IJg of loaded schemas, and
 * implements Ivw so validation issues arrive at s. SetEDIStandard builds one of six handlers for
 * codes 0 to 5, and the repetition-separator and qualifier settings are pushed into the live
 * handler when they change. cs is the named-setting entry point: most branches return the current
 * value when r() is true and otherwise apply the new one, with unknown names passed to base.cs.
 * The load methods copy stored schema options into the IJg just before loading, so options must be
 * set first.
 */
using System;

namespace ibe160C {
	internal class Ivq : Jt, Ivw {
		/// <summary>
		/// Starts at 0 next to the X12StandardHandler created below, so code and handler agree
		/// before SetEDIStandard is ever called.
		/// </summary>
		private int ediStandard = 0;
		
		private int schemaFormat = 0;
		
		private int strictValidation = 1;
		
		private string xsdLoopIdentifier = "Loop";
		
		private string xsdRootElement = "";
		
		private string schemaVersion = "";
		
		private string schemaType = "";
		
		private string schemaDictionaryFile = "";
		
		/// <summary>
		/// Given to the X12StandardHandler and Iuv constructors when SetEDIStandard builds them,
		/// and pushed into a live one by SetRepetitionSeparator.
		/// </summary>
		private bool repetitionSeparator = true;
		
		private bool checkQualifiers = true;
		
		private int useXmlComments = 0;
		
		private IJg schemas = new IJg();
		
		private EdiStandardHandler parser = new X12StandardHandler();
		
		public Ivq(object owner) : base(owner) {
		}
		
		public string GetEDIStandardVersion() {
			return this.parser.pO();
		}
		
		public int GetEDIStandard() {
			return this.ediStandard;
		}
		
		/// <summary>
		/// Each call builds a new handler, so delimiters handed to P earlier stay with the old one;
		/// call P after choosing the standard. Codes 0 to 2 get the current checkQualifiers through
		/// QY, and codes 3 to 5 do not.
		/// </summary>
		public virtual void SetEDIStandard(int standard) {
			this.ediStandard = standard;
			switch (this.ediStandard) {
			case 0:
				this.parser = new X12StandardHandler(this.repetitionSeparator);
				this.parser.QY(this.checkQualifiers);
				break;
			case 1:
				this.parser = new EdifactStandardHandler();
				this.parser.QY(this.checkQualifiers);
				break;
			case 2:
				this.parser = new Iuv(this.repetitionSeparator);
				this.parser.QY(this.checkQualifiers);
				break;
			case 3:
				this.parser = new ICg();
				break;
			case 4:
				this.parser = new ICh();
				break;
			case 5:
				this.parser = new IuC();
				break;
			}
		}
		
		public int GetSchemaFormat() {
			return this.schemaFormat;
		}
		
		public void SetSchemaFormat(int value) {
			this.schemaFormat = value;
		}
		
		public int GetStrictValidation() {
			return this.strictValidation;
		}
		
		public void SetStrictValidation(int value) {
			this.strictValidation = value;
		}
		
		public bool GetRepetitionSeparator() {
			return this.repetitionSeparator;
		}
		
		/// <summary>
		/// The cast depends on ediStandard matching the parser's type. That holds because SetEDIStandard sets
		/// both together.
		/// </summary>
		public void SetRepetitionSeparator(bool value) {
			this.repetitionSeparator = value;
			if (this.ediStandard == 0) {
				X12StandardHandler x12Parser = (X12StandardHandler)this.parser;
				x12Parser.w(value);
			}
			if (this.ediStandard == 2) {
				Iuv otherParser = (Iuv)this.parser;
				otherParser.y(value);
			}
		}
		
		public bool GetCheckQualifiers() {
			return this.checkQualifiers;
		}
		
		/// <summary>
		/// QY runs only when the handler's m() differs from the new value.
		/// </summary>
		public virtual void SetCheckQualifiers(bool value) {
			this.checkQualifiers = value;
			if (this.parser != null && this.parser.m() != this.checkQualifiers) {
				this.parser.QY(this.checkQualifiers);
			}
		}
		
		public int GetUseXMLComments() {
			return this.useXmlComments;
		}
		
		public void SetUseXMLComments(int value) {
			this.useXmlComments = value;
		}
		
		public IJg T() {
			return this.schemas;
		}
		
		public virtual void kM(IJg value) {
			this.schemas = value;
		}
		
		protected internal EdiDelimiters l() {
			return this.parser.j();
		}
		
		protected internal void P(EdiDelimiters delimiters) {
			this.parser.QI(delimiters);
		}
		
		protected internal EdiStandardHandler F() {
			return this.parser;
		}
		
		public virtual void LoadSchema(string file) {
			this.schemas.w(this.xsdLoopIdentifier);
			this.schemas.m(this.xsdRootElement);
			this.schemas.o(this.schemaVersion);
			this.schemas.F(this.schemaType);
			this.schemas.n(this.schemaDictionaryFile);
			this.schemas.U(file, this.schemaFormat);
		}
		
		/// <summary>
		/// Uses its own IfC loader set up with only the loop identifier and root element. It passes
		/// value to QF on the loaded descriptor's e() and adds nothing to schemas.
		/// </summary>
		public void CompileSchema(string file, string value) {
			IfC loader = new IfC();
			loader.T(this.xsdLoopIdentifier);
			loader.b(this.xsdRootElement);
			EdifactMessageDescriptor schema = loader.C(file);
			XmlDocumentReader root = schema.e();
			root.QF(value);
		}
		
		public string DisplaySchemaInfo() {
			return this.PrintSchemas();
		}
		
		/// <summary>
		/// Unlike LoadSchema, copies only the loop identifier and root element before q reads the
		/// stream.
		/// </summary>
		public virtual void LoadSchemaStream(EngineStream stream) {
			this.schemas.w(this.xsdLoopIdentifier);
			this.schemas.m(this.xsdRootElement);
			this.schemas.q(stream, this.schemaFormat);
		}
		
		/// <summary>
		/// In the EDIStandard branch, r() true returns "0" for a fresh instance; otherwise
		/// setting.m() goes to SetEDIStandard. Branches that apply a value end by returning "".
		/// </summary>
		protected internal override string cs(qz setting) {
			if (setting.w("XsdLoopIdentifier")) {
				if (setting.r()) {
					return this.xsdLoopIdentifier;
				}
				this.xsdLoopIdentifier = setting.U();
			} else if (setting.w("XsdRootElement")) {
				if (setting.r()) {
					return this.xsdRootElement;
				}
				this.xsdRootElement = setting.U();
			} else if (setting.w("ISA11IsRepetitionSeparator")) {
				if (setting.r()) {
					return this.GetRepetitionSeparator() + "";
				}
				this.SetRepetitionSeparator(setting.x());
			} else if (setting.w("CheckISAQualifiers")) {
				if (setting.r()) {
					return this.GetCheckQualifiers() + "";
				}
				this.SetCheckQualifiers(setting.x());
			} else if (setting.w("printSchemas") && setting.r()) {
				return this.PrintSchemas();
			} else if (setting.w("SchemaVersion")) {
				if (setting.r()) {
					return this.schemaVersion;
				}
				this.schemaVersion = setting.U();
			} else if (setting.w("SchemaType")) {
				if (setting.r()) {
					return this.schemaType;
				}
				this.schemaType = setting.U();
			} else if (setting.w("SchemaDictionaryFile")) {
				if (setting.r()) {
					return this.schemaDictionaryFile;
				}
				this.schemaDictionaryFile = setting.U();
			} else if (setting.w("UseXMLComments")) {
				if (setting.r()) {
					return this.GetUseXMLComments() == 1 ? "True" : "False";
				}
				// Only the text "2" is stored through m(); any other text goes through x() as 1 or
				// 0, and reading reports True only for 1.
				if (setting.U().Trim().Equals("" + 2)) {
					this.SetUseXMLComments(setting.m());
				} else {
					this.SetUseXMLComments(setting.x() ? 1 : 0);
				}
			} else if (setting.w("StrictSchemaValidation")) {
				if (setting.r()) {
					return "" + this.GetStrictValidation();
				}
				this.SetStrictValidation(setting.U());
			} else if (setting.w("EDIStandard")) {
				if (setting.r()) {
					return "" + this.GetEDIStandard();
				}
				this.SetEDIStandard(setting.m());
			} else if (setting.w("CacheJSONSchemas")) {
				if (setting.r()) {
					return "" + IJE.dpl;
				}
				IJE.dpl = setting.x();
				if (!setting.x()) {
					IJE.T();
				}
			} else if (setting.w("ClearSchemaCache")) {
				IJE.T();
			} else {
				return base.cs(setting);
			}
			return "";
		}
		
		/// <summary>
		/// The strict level decides: 1 reports through c, 2 throws EdiEngineException 1099, and 0 ignores the
		/// issue.
		/// </summary>
		public void s(int code, string message, int segmentIndex, string segmentName, string elementReference, string dataType, string level, int position) {
			if (this.GetStrictValidation() == 1) {
				this.c(code, message, segmentIndex, segmentName, elementReference, dataType, level, position);
			} else if (this.GetStrictValidation() == 2) {
				throw new EdiEngineException(1099, message);
			}
		}
		
		/// <summary>
		/// Empty here; a subclass may override it to receive issues when the strict level is 1.
		/// </summary>
		public virtual void c(int code, string message, int segmentIndex, string segmentName, string elementReference, string dataType, string level, int position) {
		}
		
		/// <summary>
		/// Only EdifactMessageDescriptor entries are printed. The separator line goes before each
		/// printed one whose list index is above 0, and top-level children that are IlP start at
		/// indent 2.
		/// </summary>
		private string PrintSchemas() {
			TextBuilder output = new TextBuilder();
			EngineArrayList loaded = this.schemas.T();
			for (int index = 0; index < loaded.j(); index++) {
				object item = loaded.T(index);
				if (item is EdifactMessageDescriptor) {
					EdifactMessageDescriptor schema = (EdifactMessageDescriptor)item;
					int indent = 0;
					if (index > 0) {
						output.hg("\r\n------------------------------------------\r\n");
					}
					output.hg(schema.o());
					output.hg("\r\n");
					indent += 2;
					for (int child = 0; child < schema.S(); child++) {
						object node = schema.QM(child);
						if (node is IlP) {
							this.PrintNode(indent, (IlP)node, output);
						}
					}
				}
			}
			return output.H();
		}
		
		/// <summary>
		/// Each level adds two spaces. A node where K() holds prints [NOT USED], and others print
		/// v() and C() in brackets. Its IlP children print at indent plus 2.
		/// </summary>
		private void PrintNode(int indent, IlP node, TextBuilder output) {
			for (int i = 0; i < indent; i++) {
				output.hg(" ");
			}
			output.hg(node.o());
			if (node.K()) {
				output.hg("[NOT USED]");
			} else {
				output.hg("[");
				output.hg(node.v());
				output.hg(",");
				output.hg(node.C());
				output.hg("]");
			}
			output.hg("\r\n");
			indent += 2;
			for (int child = 0; child < node.S(); child++) {
				object item = node.QM(child);
				if (item is IlP) {
					this.PrintNode(indent, (IlP)item, output);
				}
			}
		}
		
		/// <summary>
		/// Text that Pb.fq matches against Fail, or exactly "2", gives 2; against Warn, or exactly
		/// "1", gives 1; anything else gives 0.
		/// </summary>
		private void SetStrictValidation(string value) {
			if (Pb.fq(value, "Fail") || value.Equals("2")) {
				this.strictValidation = 2;
			} else if (Pb.fq(value, "Warn") || value.Equals("1")) {
				this.strictValidation = 1;
			} else {
				this.strictValidation = 0;
			}
		}
		
		internal EdifactMessageDescriptor j(string name) {
			return this.schemas.K(this.F(), name);
		}
		
		internal char v(qz setting) {
			return this.o(setting, false);
		}
		
		/// <summary>
		/// A setting value must be exactly one character. An empty value becomes '\0' only when
		/// allowEmpty is true, and anything else throws EdiEngineException 0.
		/// </summary>
		internal char o(qz setting, bool allowEmpty) {
			string text = setting.U();
			if (text.Length == 1) {
				return text[0];
			}
			if (allowEmpty && text.Length == 0) {
				return '\0';
			}
			throw new EdiEngineException(0, "Invalid value for property: " + setting.G());
		}
	}
}
