/*
 * Reads a JSON transaction schema and a separate segments file into an in-memory model, then turns
 * that model into a tree of loop and segment nodes with their elements. JsonSchemaReader.Load
 * feeds the schema file to a parser and reads Release and DocumentType. It then loads qualifiers
 * and segment definitions from the segments file, and reads the TransactionSet entries, where an
 * entry with children is a loop. JsonSchemaCompiler.Compile calls Load and walks those entries
 * recursively, resolving each segment entry against its definition by id. SchemaNode and
 * SchemaLoop hold occurrence bounds and report occurrence errors, RelationalCondition runs one of
 * seven presence rules over a container, and LoggingStream and TeeStream pass every byte they read
 * on to a logger or a second stream.
 */
namespace calvoTro {
	using System;
	using System.IO;
	using System.Windows.Forms;

	internal sealed class JsonSchemaReader : fC {

		/// <summary>
		/// Each call builds its own parser with flags P, F and w set true, the same settings
		/// ReadSegments uses. Any System.IO.IOException that escapes Parse is rethrown wrapped in
		/// VC.
		/// </summary>
		public static XtO Load(string schemaFile, string segmentsFile) {
			gC file = new gC(schemaFile);
			im parser = new im(null, new object());
			parser.P(true);
			parser.F(true);
			parser.w(true);
			try
			{
				return Parse(parser, file, segmentsFile);
			}
			catch(System.IO.IOException ex)
			{
				throw new VC(ex);
			}
		}

		/// <summary>
		/// The schema file must be fed to the parser before anything else, because the release read
		/// from it is needed to build the default segments path. Release and DocumentType are taken
		/// only when parser.c returns false for their paths; otherwise VC 1044 is thrown. Segments
		/// are loaded before entries, but entries are not checked against them here; that happens
		/// in JsonSchemaCompiler.AddEntry.
		/// </summary>
		private static XtO Parse(im parser, gC file, string segmentsFile) {
			XtO schema = new XtO();
			ReadFile(parser, file.G());
			fg release = new fg();
			if(!parser.c("/json/Release"))
			{
				release.N(parser.F());
				schema.r(release.e());
			}
			else
				throw new VC(1044, "Invalid schema.");
			if(!parser.c("/json/DocumentType"))
				schema.P(parser.F());
			else
				throw new VC(1044, "Invalid schema.");
			// When no segments file is given, its path is built next to the schema file: first
			// "MelmeTro_" plus the release plus ".json", then the release plus ".json" if that file
			// does not exist.
			if(segmentsFile == null || segmentsFile.Length <= 0)
			{
				fg path=new fg();
				path.N(file.Y());
				path.T('/');
				int baseLength=path.a();
				path.b("MelmeTro_");
				path.b(release.e());
				path.b(".json");
				if(!XHJ.Gh(path.e()))
				{
					path.bT(baseLength);
					path.b(release.e());
					path.b(".json");
				}
				schema.F(ReadSegments(path.e()));
			}
			else
				schema.F(ReadSegments(segmentsFile));
			// Entries start at the node returned by c() on /json/TransactionSet and follow its
			// siblings in document order.
			schema.Q(ReadEntries(parser.G("/json/TransactionSet").c()));
			return schema;
		}

		/// <summary>
		/// Each child's key is matched against a fixed set of names, and keys outside that set are
		/// ignored. The qualifiers table must already hold every name a qualifierref may point to,
		/// which is why ReadSegments reads the Qualifiers section before Segments. A "qualifiers"
		/// key builds an inline qualifier from the child itself, while "qualifierref" reuses a
		/// shared one.
		/// </summary>
		private static XtL ReadElement(iY node, System.Collections.Hashtable qualifiers) {
			XtL element = new XtL();
			iY child = node.c();
			fg key = new fg();
			for(; child!=null; child=child.G())
			{
				key.N(child.P());
				string value=child.M();
				if(key.c("id"))
					element.c(value);
				else if(key.c("name"))
					element.M(value);
				else if(key.c("desc"))
					element.e(value);
				else if(key.c("required"))
					element.S(value);
				else if(key.c("repeat"))
					element.k(XHJ.l(child.M()));
				else if(key.c("datatype"))
					element.d(value);
				else if(key.c("minlength"))
					element.x(XHJ.l(value));
				else if(key.c("maxlength"))
					element.I(XHJ.l(value));
				else if(key.c("qualifiers"))
					element.dU(ReadQualifier(child));
				else if(key.c("count"))
					element.Y(XHJ.l(value));
				else if(key.c("components"))
					ReadComponents(element, child, qualifiers);
				else if(key.c("qualifierref"))
				{
					// The reference is trimmed before lookup, so a value " Units " finds the
					// qualifier stored under "Units". No match raises VC 1044 with the trimmed
					// reference in the message.
					string reference=value;
					reference = reference.Trim();
					SchemaQualifier qualifier=(SchemaQualifier)St.f(qualifiers, reference);
					if(qualifier == null)
						throw new VC(1044, "Invalid schema: Cannot find Qualifier \"" + reference + "\".");
					element.dU(qualifier);
				}
			}
			return element;
		}

		/// <summary>
		/// Components are read with ReadElement, so a component can carry its own components, and
		/// they are added to the element in sibling order.
		/// </summary>
		private static void ReadComponents(XtL element, iY node, System.Collections.Hashtable qualifiers) {
			iY child = node.c();
			for(; child!=null; child=child.G())
			{
				XtL component=ReadElement(child, qualifiers);
				if(component == null)
					return;
				element.Z(component);
			}
		}

		/// <summary>
		/// The whole file is pushed through parser.N in chunks of up to 10000 bytes, and only the
		/// first count bytes of each read are converted. An IOException while opening or reading
		/// becomes VC 1000. The stream is closed in finally, and an IOException on close is dropped
		/// so it cannot hide the original error.
		/// </summary>
		private static void ReadFile(im parser, string path) {
			pX stream=null;
			try
			{
				stream = new LN(path);
				byte[] buffer=new byte[10000];
				int count;
				while((count = stream.Lv(buffer)) > 0)
				{
					parser.N(Vm.P(buffer, 0, count));
				}
			}
			catch(System.IO.IOException ex)
			{
				throw new VC(1000, "Could not parse file: " + VC.Q(ex));
			}
			finally
			{
				if(stream != null)
				{
					try
					{
						stream.ED();
					}
					catch(System.IO.IOException)
					{}
				}
			}
		}

		/// <summary>
		/// The Qualifiers section is optional, but a missing Segments section raises VC 1044.
		/// Segment definitions are stored by tag, for lookup later by entry id.
		/// </summary>
		private static System.Collections.Hashtable ReadSegments(string path) {
			System.Collections.Hashtable segments=new System.Collections.Hashtable();
			im parser = new im(null, new object());
			parser.P(true);
			parser.F(true);
			parser.w(true);
			ReadFile(parser, path);
			// The qualifier table is filled completely before any segment is read, because element
			// qualifierref lookups inside ReadSegment depend on it.
			System.Collections.Hashtable qualifiers=new System.Collections.Hashtable();
			iY section=parser.G("/json/Qualifiers");
			iY node=null;
			if(section != null)
			{
				node = section.c();
				for(; node!=null; node=node.G())
				{
					SchemaQualifier qualifier=ReadQualifier(node);
					St.p(qualifiers, qualifier.GetName(), qualifier);
				}
			}
			section = parser.G("/json/Segments");
			if(section == null)
				throw new VC(1044, "Invalid schema.");
			node = section.c();
			SchemaSegment segment;
			// Reading ends at the first node for which ReadSegment returns null, which happens
			// when its tag is null, so later siblings are skipped.
			while(node != null)
			{
				segment = ReadSegment(node, qualifiers);
				if(segment == null)
					break;
				St.p(segments, segment.GetTag(), segment);
				node = node.G();
			}
			return segments;
		}

		/// <summary>
		/// The node's own name becomes the qualifier name, and each child adds one code (its name)
		/// and one description (its value) in the same step. This keeps codes and descriptions at
		/// matching indexes.
		/// </summary>
		private static SchemaQualifier ReadQualifier(iY node) {
			SchemaQualifier qualifier=new SchemaQualifier();
			iY child=node;
			qualifier.SetName(child.P());
			child = child.c();
			for(; child!=null; child=child.G())
			{
				qualifier.AddCode(child.P());
				qualifier.AddDescription(child.M());
			}
			return qualifier;
		}

		/// <summary>
		/// The element list comes from the node's "Elements" child, and elements are added in
		/// sibling order until ReadElement returns null.
		/// </summary>
		private static SchemaSegment ReadSegment(iY node, System.Collections.Hashtable qualifiers) {
			string tag=node.P();
			if(tag == null)
				return null;
			else
			{
				SchemaSegment segment=new SchemaSegment(tag);
				iY elements=node.P("Elements");
				iY child=elements.c();
				XtL element;
				while(child != null)
				{
					element = ReadElement(child, qualifiers);
					if(element == null)
						break;
					segment.AddElement(element);
					child = child.G();
				}
				return segment;
			}
		}

		/// <summary>
		/// One SchemaEntry is made per sibling, starting at first, and their order is kept.
		/// </summary>
		private static aB ReadEntries(iY first) {
			aB entries=new aB();
			iY start=first;
			for(iY node=start; node!=null; node=node.G())
			{
				SchemaEntry entry=ReadEntry(node);
				entries.Add(entry);
			}
			return entries;
		}

		/// <summary>
		/// Keys here are passed through O() and compared with F(), unlike ReadElement, which
		/// compares with c(). An entry starts at min 0 and max 1 from the SchemaEntry constructor,
		/// so missing keys keep those bounds.
		/// </summary>
		private static SchemaEntry ReadEntry(iY node) {
			SchemaEntry entry=new SchemaEntry();
			iY child=node.c();
			fg key=new fg();
			for(; child!=null; child=child.G())
			{
				key.N(child.P());
				key.O();
				string value=child.M();
				if(key.F("id"))
					entry.SetId(value);
				else if(key.F("min"))
				{
					int min=XHJ.l(value);
					entry.SetMinOccurs(min);
				}
				else if(key.F("max"))
				{
					fg max=new fg();
					max.N(value);
					max.bY('"');
					// The max value goes through bY('"') before the check. "unbounded" becomes
					// 999999, and any count of zero or less becomes 1; for example, "0" gives max
					// 1, while "5" gives 5. The min value is stored unchanged.
					if(max.c("unbounded"))
						entry.SetMaxOccurs(999999);
					else
					{
						int count=max.M();
						entry.SetMaxOccurs((count <= (0)) ? ((1)) : (count));
					}
				}
				else if(key.F("loop"))
					ReadLoop(child, entry);
			}
			return entry;
		}

		/// <summary>
		/// Each child of a "loop" key is read with ReadEntry, which may call ReadLoop again, so
		/// loops nest to any depth.
		/// </summary>
		private static void ReadLoop(iY node, SchemaEntry loop) {
			iY child=node.c();
			for(; child!=null; child=child.G())
			{
				SchemaEntry entry=ReadEntry(child);
				if(entry == null)
					return;
				loop.AddChild(entry);
			}
		}


	}
	/// <summary>
	/// Holds a qualifier name plus codes and descriptions kept as parallel lists, where index i of
	/// one pairs with index i of the other.
	/// </summary>
	internal sealed class SchemaQualifier : fC {

		private fg name=new fg();
		private fO codes=new fO();
		private fO descriptions=new fO();

		public SchemaQualifier() {}

		public string GetName() {
			return this.name.e();
		}

		public void SetName(string value) {
			this.name.N(value);
		}

		public string GetDescription(int index) {
			return descriptions.x(index);
		}

		public void AddDescription(string value) {
			descriptions.b(value);
		}

		public string GetCode(int index) {
			return codes.x(index);
		}

		public void AddCode(string value) {
			codes.b(value);
		}

		/// <summary>
		/// The count is taken from codes alone. ReadQualifier adds a code and a description
		/// together, so for qualifiers built there it also matches the number of descriptions.
		/// </summary>
		public int GetCount() {
			return codes.w();
		}


	}
	internal sealed class JsonSchemaCompiler : fC {

		public JsonSchemaCompiler() {}

		/// <summary>
		/// gJ, gt and gn are set first, because the document name is then built from document.b(),
		/// O() and k() read back from it, joined by "_". For parts P, Q and R the name is "P_Q_R".
		/// The entries are added only after the name is set.
		/// </summary>
		public Xaf Compile(string schemaFile, string segmentsFile) {
			XtO schema=JsonSchemaReader.Load(schemaFile, segmentsFile);
			Xaf document=new Xaf();
			fg name=new fg();
			document.gJ("JSON");
			document.gt(schema.x());
			document.gn(schema.Y());
			name.N(document.b());
			name.b("_");
			name.b(document.O());
			name.b("_");
			name.b(document.k());
			document.SetName(name.e());
			this.AddEntries(document, schema);
			return document;
		}

		/// <summary>
		/// Top-level entries are added in schema order. A null entry raises VC 1044.
		/// </summary>
		private void AddEntries(SchemaNode parent, XtO schema) {
			for(int i=0; i<schema.b(); i++)
			{
				SchemaEntry entry=schema.w(i);
				if(entry == null)
					throw new VC(1044, "Cannot find schema.");
				AddEntry(parent, schema, entry);
			}
		}

		/// <summary>
		/// Recursive: a loop node is attached to the parent before its children are added, so
		/// AddChild has already set each child's parent chain. A non-loop entry needs a segment
		/// definition whose key is its id; otherwise the exception from XHJ.Z carries "Could not
		/// find segment " plus the id.
		/// </summary>
		private void AddEntry(SchemaNode parent, XtO schema, SchemaEntry entry) {
			if(entry.IsLoop())
			{
				SchemaLoop loop=new SchemaLoop();
				parent.AddChild(loop);
				loop.SetName(entry.GetId());
				loop.SetMaxOccurs(entry.GetMaxOccurs());
				loop.SetMinOccurs(entry.GetMinOccurs());
				// Reassigning the parameter only redirects this call's children under the loop;
				// the caller's parent is untouched.
				parent = loop;
				aB children=entry.GetChildren();
				for(int i=0; i<children.Q(); i++)
				{
					SchemaEntry child=(SchemaEntry)children.M(i);
					AddEntry(parent, schema, child);
				}
			}
			else
			{
				Xaw segment=new Xaw();
				parent.AddChild(segment);
				fg name=new fg();
				segment.O(entry.GetId());
				segment.SetMinOccurs(entry.GetMinOccurs());
				segment.SetMaxOccurs(entry.GetMaxOccurs());
				name.N(XHJ.a(this.tagNames, entry.GetId(), false));
				segment.SetName(name.e());
				SchemaSegment definition=schema.c(entry.GetId());
				if(definition == null)
				{
					fg message=new fg();
					message.N("Could not find segment ");
					message.b(entry.GetId());
					throw XHJ.Z(message.e());
				}
				this.AddElements(segment, definition);
			}
		}

		/// <summary>
		/// position counts across all elements and all their repeats, while repeat restarts at 1
		/// for each element. For elements E1 with S()=2 and E2 with S()=1, E1 yields positions 1
		/// and 2 (repeat 1 and 2) and E2 yields position 3 (repeat 1). An element with S() of zero
		/// or less adds nothing.
		/// </summary>
		private void AddElements(Xaw segment, SchemaSegment definition) {
			int i=0;
			int position=0;
			while(i<definition.GetElementCount())
			{
				XtL element=definition.GetElement(i);
				if(element.M())
					for(int repeat=0; repeat<element.S(); )
						segment.d(CreateComposite(element, segment.GetTag(), ++position, ++repeat));
				else
					for(int repeat=0; repeat<element.S(); )
						segment.d(CreateElement(element, segment.GetTag(), ++position, ++repeat));
				i++;
			}
		}

		/// <summary>
		/// The composite's id is built first, because each component's id is derived from it, with
		/// the component index i+1 as position. Repeats of one component therefore share the same
		/// position. With composite id X, component 0 repeated twice gets position 1 both times,
		/// with repeat 1 and 2, unless the component has its own id.
		/// </summary>
		private Xuu CreateComposite(XtL element, string tag, int position, int repeat) {
			Xuu composite=new Xuu();
			fg id=new fg();
			fg name=new fg();
			BuildId(element, tag, position, id);
			this.BuildName(element, repeat, name);
			for(int i=0; i<element.u(); i++)
			{
				XtL component=element.H(i);
				for(int r=0; r<component.S(); )
				{
					Xfp item=CreateElement(component, id.e(), i + 1, ++r);
					composite.O(item);
				}
			}
			composite.x(id.e());
			composite.j(name.e());
			composite.e(element.l());
			composite.l(ToInt(element.O()));
			composite.G(element.Y());
			return composite;
		}

		/// <summary>
		/// Copies the element's attributes onto a new item. The codes come only from the element's
		/// first qualifier, dd(0), even when it has more than one.
		/// </summary>
		private Xfp CreateElement(XtL element, string tag, int position, int repeat) {
			Xfp item=new Xfp();
			fg id=new fg();
			fg name=new fg();
			BuildId(element, tag, position, id);
			this.BuildName(element, repeat, name);
			item.x(id.e());
			item.j(name.e());
			item.e(element.l());
			item.I(element.T());
			item.l(element.F());
			item.M(XHJ.x(element.b()));
			((XuX)item).l(ToInt(element.O()));
			item.G(element.Y());
			SchemaQualifier qualifier;
			if(element.Xi() > 0)
			{
				qualifier = element.dd(0);
				int count=qualifier.GetCount();
				for(int i=0; i<count; i++)
					item.l(qualifier.GetCode(i), qualifier.GetDescription(i));
			}
			return item;
		}

		/// <summary>
		/// If XHJ.G is false for element.P(), that value, with '#' turned to '_', is the id.
		/// Otherwise XHJ.l builds the id from tag and position.
		/// </summary>
		private void BuildId(XtL element, string tag, int position, fg id) {
			if(!XHJ.G(element.P()))
			{
				id.N(Sanitize(element.P()));
				return;
			}
			else
			{
				XHJ.l(tag, position, id);
			}
		}

		/// <summary>
		/// The name is set only when XHJ.G is false for element.c(); otherwise name is left as
		/// passed in.
		/// </summary>
		private void BuildName(XtL element, int repeat, fg name) {
			if(!XHJ.G(element.c()))
				name.N(Sanitize(element.c()));
		}

		/// <summary>
		/// Every '#' is replaced with '_', so "A#1" becomes "A_1".
		/// </summary>
		private string Sanitize(string value) {
			return value.Replace('#', '_');
		}

		private int ToInt(bool value) {
			if(value)
				return 1;
			else
				return 0;
		}
		private System.Collections.Hashtable tagNames = new System.Collections.Hashtable();

	}
	internal sealed class SchemaSegment : fC {

		private fg tag=new fg();
		private aB elements=new aB();

		public SchemaSegment() {}

		public SchemaSegment(string value) {
			tag.N(value);
		}

		public string GetTag() {
			return tag.e();
		}

		public int GetElementCount() {
			return elements.Q();
		}

		public XtL GetElement(int index) {
			return (XtL)elements.M(index);
		}

		public void AddElement(XtL element) {
			elements.Add(element);
		}


	}
	/// <summary>
	/// Defaults are min 0 and max 1. An entry counts as a loop exactly when it has at least one
	/// child, so a "loop" key whose block is empty leaves an ordinary segment entry.
	/// </summary>
	internal sealed class SchemaEntry : fC {

		private int minOccurs;
		private int maxOccurs;
		private fg id=new fg();
		private aB children=new aB();

		public SchemaEntry() {
			minOccurs = (0);
			maxOccurs = (1);
		}

		public string GetId() {
			return id.e();
		}

		public void SetId(string value) {
			id.N(value);
		}

		public int GetMinOccurs() {
			return minOccurs;
		}

		public void SetMinOccurs(int value) {
			minOccurs = value;
		}

		public int GetMaxOccurs() {
			return maxOccurs;
		}

		public void SetMaxOccurs(int value) {
			maxOccurs = value;
		}

		public aB GetChildren() {
			return children;
		}

		public void AddChild(SchemaEntry child) {
			children.Add(child);
		}

		public bool IsLoop() {
			return children.Q() > (0);
		}

	}
	/// <summary>
	/// Passes reads through to the inner stream unchanged and copies the bytes read to the logger
	/// under name. The three-argument constructor means no header and closeInner true. A null name
	/// is stored as "".
	/// </summary>
	internal sealed class LoggingStream : pX {

		public LoggingStream(pX inner, XuB logger, string name) : this(inner, logger, name, null, true) {}

		private string name="";
		private XuB logger=null;
		private pX inner=null;
		private bool closeInner=true;
		/// <summary>
		/// One shared array reused by every single-byte read so that it can be passed to logger.Q.
		/// </summary>
		private byte[] singleByte=new byte[1];

		public LoggingStream(pX inner, XuB logger, string name, string header, bool closeInner) {
			this.inner = inner;
			this.logger = logger;
			if(name == null)
				name = "";
			this.name = name;
			this.closeInner = closeInner;
			if(this.logger != null && header != null && header.Length > 0)
				this.logger.w(this.name, header);
		}

		public override int ER() {
			return inner.ER();
		}

		/// <summary>
		/// -1 is returned without logging. Any other value is cut to its low 8 bits for the log,
		/// while the caller gets the value unchanged.
		/// </summary>
		public override int Eg() {
			int value=inner.Eg();
			if(value != -1)
			{
				singleByte[0] = (byte)(value & 0xff);
				if(logger != null)
					logger.Q(name, singleByte, 0, 1);
			}
			return value;
		}

		/// <summary>
		/// Only the bytes actually read, count of them from offset, are logged, and nothing is
		/// logged when the read returns zero or less.
		/// </summary>
		public override int U(byte[] buffer, int offset, int count) {
			count = inner.U(buffer, offset, count);
			if(count > (0) && logger != null)
			{
				logger.Q(name, buffer, offset, count);
			}
			return count;
		}

		/// <summary>
		/// The inner stream is closed when closeInner is set or when it is itself a LoggingStream,
		/// so closing the outer one of a chain reaches the rest even with closeInner false. An
		/// IOException on close is swallowed.
		/// </summary>
		public override void ED() {
			if(closeInner || inner is LoggingStream)
			{
				try
				{
					inner.ED();
				}
				catch(System.IO.IOException)
				{}
			}
		}


	}
	/// <summary>
	/// Reads from input and writes each byte or block read to output as well.
	/// </summary>
	internal sealed class TeeStream : pX {

		private pX output=null;
		private pX input=null;
		private bool closeInput=true;

		public TeeStream(pX input, pX output, bool closeInput) {
			this.input = input;
			this.output = output;
			this.closeInput = closeInput;
		}

		public override int ER() {
			return this.input.ER();
		}

		public override int Eg() {
			int value=this.input.Eg();
			if(value != -1)
			{
				output.LX(value);
			}
			return value;
		}

		public override int U(byte[] buffer, int offset, int count) {
			count = this.input.U(buffer, offset, count);
			if(count > (0))
				output.C(buffer, offset, count);
			return count;
		}

		/// <summary>
		/// Input is closed under the same rule as LoggingStream.ED. Output then has Eo() and ED()
		/// called in turn, and each IOException is caught so the later steps still run. An
		/// ObjectDisposedException from Eo is also ignored.
		/// </summary>
		public override void ED() {
			System.IO.IOException error = null;
			if(this.closeInput || this.input is LoggingStream)
			{
				try
				{
					this.input.ED();
				}
				catch(System.IO.IOException ex)
				{
					error = ex;
				}
			}
			try {
				output.Eo();
			}
			catch(System.IO.IOException ex) {
				error = ex;
			}catch(System.ObjectDisposedException) {}
			try {
				output.ED();
			}
			catch(System.IO.IOException ex) {
				error = ex;
			}
		}


	}
	/// <summary>
	/// Type 1 marks a segment and 2 a loop, as IsLoopAt and the report methods test. A new node has
	/// type 1, min and max of 1, no parent and index -1.
	/// </summary>
	internal class SchemaNode : fC {

		private SchemaNode parent;
		private int minOccurs;
		private int maxOccurs;
		private int nodeType;
		private bool flagged;
		private int index;
		protected internal fg buffer=new fg();
		private aB children=new aB();
		private fg name=new fg();
		private fg description=new fg();

		public SchemaNode() {
			nodeType = (1);
			parent = null;
			minOccurs = (1);
			maxOccurs = (1);
			flagged = false;
			index = (-1);
		}

		/// <summary>
		/// Returns the node to the constructor's defaults with the given type; the shared buffer is
		/// not cleared here.
		/// </summary>
		public void Reset(int type) {
			this.children.Clear();
			name.I();
			description.I();
			parent = null;
			minOccurs = (1);
			maxOccurs = (1);
			flagged = false;
			index = (-1);
			nodeType = type;
		}

		public int GetNodeType() {
			return nodeType;
		}

		public virtual string GetTag() {
			return "";
		}

		public string GetName() {
			return name.e();
		}

		public void SetName(string value) {
			name.N(value);
		}

		public int GetMinOccurs() {
			return minOccurs;
		}

		public void SetMinOccurs(int value) {
			minOccurs = value;
		}

		public int GetMaxOccurs() {
			return maxOccurs;
		}

		public void SetMaxOccurs(int value) {
			maxOccurs = value;
		}

		/// <summary>
		/// Optional means a minimum of zero or less.
		/// </summary>
		public bool IsOptional() {
			return GetMinOccurs() <= (0);
		}

		public bool IsFlagged() {
			return flagged;
		}

		public void SetFlagged(bool value) {
			flagged = value;
		}

		public int GetIndex() {
			return index;
		}

		public void SetIndex(int value) {
			index = value;
		}

		public string GetDescription() {
			return description.e();
		}

		public void SetDescription(string value) {
			description.N(value);
		}

		public SchemaNode GetParent() {
			return parent;
		}

		protected internal void SetParent(SchemaNode value) {
			parent = value;
		}

		public int GetChildCount() {
			return this.children.Q();
		}

		/// <summary>
		/// The child's parent is set before it joins the list. A child added to two nodes appears
		/// in both lists but keeps only the last as its parent.
		/// </summary>
		public void AddChild(SchemaNode child) {
			child.SetParent(this);
			this.children.Add(child);
		}

		public SchemaNode GetChild(int position) {
			return (SchemaNode)this.children.M(position);
		}

		/// <summary>
		/// A cast, so asking for a segment or loop at a position that holds the other kind throws
		/// InvalidCastException.
		/// </summary>
		public Xaw GetSegment(int position) {
			return (Xaw)GetChild(position);
		}

		public SchemaLoop GetLoop(int position) {
			return (SchemaLoop)GetChild(position);
		}

		public bool IsLoopAt(int position) {
			SchemaNode child=GetChild(position);
			return child != null && child.GetNodeType()==(2);
		}

		/// <summary>
		/// Does nothing without an error sink. A type 1 node reports code 31...
		/// </summary>
		public void ReportMissing(XuS errors, int line, string segment) {
			if(errors == null)
				return;
			fg message=new fg();
			message.b("The ");
			message.b(this.GetNodeType() == 2 ? "loop" : "segment");
			message.b(" ");
			message.b(this.GetName());
			message.b(" with tag ");
			message.b(this.GetTag());
			message.b(" is required, but was not found.");
			if(!XHJ.G(segment))
			{
				message.b("(Error processing segment: ");
				message.b(segment);
				message.b(")");
			}
			if(this.GetNodeType() == 1)
				errors.m(30, message.e(), line, segment, "000", "3", "", 0);
			else
				errors.m(31, message.e(), line, segment, "000", "I7", "", 0);
		}

		/// <summary>
		/// The excess check needs max above zero and count exactly max+1. With max 3, count 4
		/// reports code 32 and count 5 reports nothing, so a caller counting up by one gets a
		/// single report; max 0 turns the check off. Otherwise a count below min reports code 33.
		/// </summary>
		public void ReportOccurrences(XuS errors, int count, int line, string segment) {
			if(errors == null)
				return;
			fg message=new fg();
			message.b(this.GetNodeType() == 2 ? "Loop" : "Segment");
			message.b(" ");
			message.b(this.GetName());
			if(GetMaxOccurs() > (0) && count == GetMaxOccurs() + 1)
			{
				message.b(" has more occurences that allowed by schema (");
				message.M(GetMaxOccurs());
				message.b(")");
				errors.m(32, message.e(), line, segment, "000", this.GetNodeType() == 2 ? "4" : "5", "", 0);
			}
			else if(count < GetMinOccurs())
			{
				message.b(" has fewer occurences that allowed by schema (");
				message.M(GetMinOccurs());
				message.b(")");
				errors.m(33, message.e(), line, segment, "000", this.GetNodeType() == 2 ? "I7" : "I8", "", 0);
			}
		}

		/// <summary>
		/// Writes into the shared buffer field, so each call overwrites the text from the previous
		/// one.
		/// </summary>
		public override string ToString() {
			this.buffer.I();
			this.buffer.b(this.GetTag());
			this.buffer.T('[');
			this.buffer.M(GetMinOccurs());
			this.buffer.T(',');
			this.buffer.M(GetMaxOccurs());
			this.buffer.T(']');
			return this.buffer.e();
		}

		/// <summary>
		/// The base node gives no description. DescribeChildren adds each child's Describe result
		/// in child order, so SchemaLoop and any overriding child type decide what appears.
		/// </summary>
		public virtual Vp Describe() {
			return null;
		}

		protected internal void DescribeChildren(Vp node) {
			for(int i=0; i < this.GetChildCount(); i++)
			{
				SchemaNode child=GetChild(i);
				node.M(child.Describe());
			}
		}


	}
	internal sealed class SchemaLoop : SchemaNode {

		public SchemaLoop() {
			this.Reset(2);
		}

		/// <summary>
		/// A loop has no tag of its own; it takes the tag of its first child, descending through
		/// nested loops. A loop whose first child is a loop whose first child is segment N1 has tag
		/// N1, and an empty loop gives "".
		/// </summary>
		public override string GetTag() {
			if(this.IsLoopAt(0))
			{
				SchemaLoop loop = GetLoop(0);
				return loop.GetTag();
			}
			else if(this.GetChildCount() > (0))
			{
				Xaw segment = GetSegment(0);
				return segment.GetTag();
			}
			else
				return "";
		}

		public override string ToString() {
			this.buffer.I();
			this.buffer.b("{ ");
			this.buffer.b(this.GetTag());
			this.buffer.T('[');
			this.buffer.M(GetMinOccurs());
			this.buffer.T(',');
			this.buffer.M(GetMaxOccurs());
			this.buffer.b("] }");
			return this.buffer.e();
		}

		/// <summary>
		/// Builds a "loop" node with name, minOccurs and maxOccurs attributes, then appends the
		/// children's descriptions.
		/// </summary>
		public override Vp Describe() {
			aB attributes=new aB();
			attributes.Add(XXQ.H("name", this.GetName()));
			attributes.Add(XXQ.b("minOccurs", GetMinOccurs()));
			attributes.Add(XXQ.b("maxOccurs", GetMaxOccurs()));
			Vp node=XXQ.b("loop", attributes, "");
			this.DescribeChildren(node);
			return node;
		}


	}
	/// <summary>
	/// Checks which subjects are present in a container, according to the condition type: 1
	/// exclusion, 2 paired (the default), 3 required, 4 one or none, 5 conditional, 6 list
	/// conditional, and 7 first then none. Any other type performs no check.
	/// </summary>
	internal sealed class RelationalCondition : fC {

		private int conditionType;
		private fO subjects=new fO();

		public RelationalCondition() {
			this.conditionType = (2);
		}

		public int GetConditionType() {
			return this.conditionType;
		}

		public void SetConditionType(int value) {
			this.conditionType = value;
		}

		public string GetFirstSubject() {
			return subjects.x(0);
		}

		/// <summary>
		/// Subjects for which XHJ.G is true are not added, so they never take part in any check.
		/// </summary>
		public void AddSubject(string subject) {
			if(!XHJ.G(subject))
				subjects.b(subject);
		}

		public void Validate(XuC container, int line, string segment, int position, XuS errors) {
			if(errors == null)
				return;
			switch(this.conditionType)
			{
				case (2):
					ValidatePaired(container, line, segment, position, errors);
				break;
				case (3):
					this.ValidateRequired(container, line, segment, position, errors);
				break;
				case (1):
					ValidateExclusion(container, line, segment, position, errors);
				break;
				case (5):
					ValidateConditional(container, line, segment, position, errors);
				break;
				case (6):
					ValidateListConditional(container, line, segment, position, errors);
				break;
				case (4):
					this.ValidateOneOrNone(container, line, segment, position, errors);
				break;
				case (7):
					this.ValidateFirstThenNone(container, line, segment, position, errors);
				break;
			}
		}

		/// <summary>
		/// Subjects are joined with "," and no spaces; for example, A, B and C give "A,B,C".
		/// </summary>
		public Vp Describe() {
			aB attributes=new aB();
			attributes.Add(XXQ.b("valType", GetConditionType()));
			string list="";
			for(int i=0; i < subjects.w(); i++)
			{
				list += subjects.x(i);
				if(i < subjects.w() - 1)
				{
					list += ",";
				}
			}
			attributes.Add(XXQ.H("subjects", list));
			Vp node=XXQ.b("relVal", attributes, "");
			return node;
		}

		/// <summary>
		/// Every present subject is collected, and error 46 is raised only when more than one is
		/// present. With subjects A, B and C, where A and C are present, the message lists "A, C";
		/// zero or one present is fine.
		/// </summary>
		private void ValidateOneOrNone(XuC container, int line, string segment, int position, XuS errors) {
			fO present=new fO();
			for(int i=0; i < subjects.w(); i++)
			{
				string subject=subjects.x(i);
				if(this.IsPresent(container, subject))
				{
					present.b(subject);
				}
			}
			if(present.w() > (1))
			{
				fg message=new fg();
				message.N("One or None validation failed. Only one of the elements can be present or none should be present, but the following elements are present: ");
				for(int i=0; i < present.w(); i++)
				{
					if(i > (0))
					{
						message.b(", ");
					}
					message.b(present.x(i));
				}
				errors.m(46, message.e(), line, segment, "000", "8", "I12", position);
			}
		}

		/// <summary>
		/// Nothing is checked unless the first subject is present. With subjects A, B and C, where
		/// A and C are present, error 45 names C.
		/// </summary>
		private void ValidateFirstThenNone(XuC container, int line, string segment, int position, XuS errors) {
			bool firstPresent=this.IsPresent(container, GetFirstSubject());
			if(!firstPresent)
			{
				return;
			}
			fg present=new fg();
			for(int i=1; i < subjects.w(); i++)
			{
				string subject=subjects.x(i);
				// Subjects that are present are the ones collected here, so with the first subject
				// present, error 45 is raised whenever any later subject is present, not when one
				// is missing.
				if(this.IsPresent(container, subject))
				{
					if(present.a() > (0))
					{
						present.b(", ");
					}
					present.b(subject);
				}
			}
			if(present.a() > (0))
			{
				fg message=new fg();
				message.N("First, then None validation failed. Since element ");
				message.b(GetFirstSubject());
				message.b(" is present, none of these elements can be present: ");
				message.b(present.e());
				errors.m(45, message.e(), line, segment, "000", "8", "I12", position);
			}
		}

		/// <summary>
		/// Passes when all subjects or none are present. With A and B present and C missing, error
		/// 40 lists C.
		/// </summary>
		private void ValidatePaired(XuC container, int line, string segment, int position, XuS errors) {
			bool allPresent=true;
			bool anyPresent=false;
			fg missing=new fg();
			for(int i=0; i < subjects.w(); i++)
			{
				string subject=subjects.x(i);
				if(this.IsPresent(container, subject))
				{
					anyPresent = true;
				}
				else
				{
					allPresent = false;
					missing.b(subject);
					if(i < subjects.w() - 1)
					{
						missing.b(", ");
					}
				}
			}
			if(anyPresent && !allPresent)
			{
				fg message=new fg();
				message.N("Paired rule validation failed. The following elements are missing from this container: ");
				message.b(missing.e());
				errors.m(40, message.e(), line, segment, "000", "8", "1", position);
			}
		}

		/// <summary>
		/// Passes as soon as one subject is present, and the loop stops there. When none is
		/// present, every subject has been added to the list used in error 41.
		/// </summary>
		private void ValidateRequired(XuC container, int line, string segment, int position, XuS errors) {
			bool found=false;
			fg list=new fg();
			for(int i=0; i < subjects.w(); i++)
			{
				string subject=subjects.x(i);
				list.b(subject);
				if(i < subjects.w() - 1)
				{
					list.b(", ");
				}
				if(this.IsPresent(container, subject))
				{
					found = true;
					break;
				}
			}
			if(!found)
			{
				fg message=new fg();
				message.N("Required rule validation failed. At least one of the following elements must be present in this container: ");
				message.b(list.e());
				errors.m(41, message.e(), line, segment, "000", "8", "I9", position);
			}
		}

		/// <summary>
		/// Scanning stops at the second present subject, which raises error 42. The list in the
		/// message then holds the subjects scanned up to that point.
		/// </summary>
		private void ValidateExclusion(XuC container, int line, string segment, int position, XuS errors) {
			bool found=false;
			bool multiple=false;
			fg list=new fg();
			for(int i=0; i < subjects.w(); i++)
			{
				string subject=subjects.x(i);
				list.b(subject);
				if(i < subjects.w() - 1)
				{
					list.b(", ");
				}
				if(this.IsPresent(container, subject))
				{
					if(found)
					{
						multiple = true;
						break;
					}
					found = true;
				}
			}
			if(multiple)
			{
				fg message=new fg();
				message.N("Exclusion rule validation failed. Only one of the of the following elements can be present in this container: ");
				message.b(list.e());
				errors.m(42, message.e(), line, segment, "000", "8", "I12", position);
			}
		}

		/// <summary>
		/// When the first subject is present, every later subject must be too, and error 43 lists
		/// those missing. An absent first subject means no check.
		/// </summary>
		private void ValidateConditional(XuC container, int line, string segment, int position, XuS errors) {
			bool firstPresent=this.IsPresent(container, GetFirstSubject());
			if(!firstPresent)
			{
				return;
			}
			fg missing=new fg();
			for(int i=1; i < subjects.w(); i++)
			{
				string subject=subjects.x(i);
				if(!this.IsPresent(container, subject))
				{
					missing.b(subject);
					if(i < subjects.w() - 1)
					{
						missing.b(", ");
					}
				}
			}
			if(missing.a() > (0))
			{
				fg message=new fg();
				message.N("Conditional rule validation failed. ");
				message.b(GetFirstSubject());
				message.b(" is present, but the following elements are missing from this container: ");
				message.b(missing.e());
				errors.m(43, message.e(), line, segment, "000", "8", "I12", position);
			}
		}

		/// <summary>
		/// When the first subject is present, at least one later subject must be present, or error
		/// 44 is raised. With only one subject, found stays 0, so the error fires whenever that
		/// subject is present.
		/// </summary>
		private void ValidateListConditional(XuC container, int line, string segment, int position, XuS errors) {
			bool firstPresent=this.IsPresent(container, GetFirstSubject());
			if(!firstPresent)
			{
				return;
			}
			int found=0;
			fg missing=new fg();
			for(int i=1; i < subjects.w(); i++)
			{
				string subject=subjects.x(i);
				if(this.IsPresent(container, subject))
				{
					found++;
				}
				else
				{
					missing.b(subject);
					if(i < subjects.w() - 1)
					{
						missing.b(", ");
					}
				}
			}
			if(!(found >= 1))
			{
				fg message=new fg();
				message.N("List Conditional rule validation failed. ");
				message.b(GetFirstSubject());
				message.b(" is present, but none of the following elements could be found in this container: ");
				message.b(missing.e());
				errors.m(44, message.e(), line, segment, "000", "8", "I12", position);
			}
		}

		/// <summary>
		/// Presence is decided entirely by container.hf for the subject id.
		/// </summary>
		private bool IsPresent(XuC container, string subject) {
			return container.hf(subject);
		}


	}
}
