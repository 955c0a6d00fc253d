/*
 * Reads the main schema XML through start, end and text callbacks (R, t and EJ) and fills an
 * EdiSchema. Include elements hand ".segment" and ".codelist" files to parsers that share the same
 * schema. Meta children collect agency, release and version, and the end of Meta applies them.
 * Segment and Group elements count only after a Group named "message" or starting with "message_"
 * is entered; from there a stack of groups builds the tree of parts.
 */
using System;

namespace ibe160C
{
	#region SchemaParser

	// The parser to extract EDI schema
	internal sealed class SchemaParser : XmlDocumentReader
	{
		#region External

		public SchemaParser(EdiSchema target) : base(null, new YY())
		{
			schema = target;
			segmentParser = new SegmentParser(target);
			codeListParser = new CodeListParser(target);
			groupDepth = -1;
			current = null;
		}

		public void Parse(string file)
		{
			groupDepth = -1;
			current = null;

			release = null;
			agency = null;

			Ok();
			Qr(false);
			groups.Clear();

			fileName = file;

			o(file);
		}

		#endregion

		#region Implementation

		private void Include(string href)
		{
			// The href is combined with the current file's FilePath, so includes resolve against
			// the file being parsed; names with any other ending are skipped.
			FilePath file = new FilePath(new FilePath(fileName).w(), href);
			string name = Iul.j(href);
			if (name.EndsWith(".segment")) {
				segmentParser.Parse(file.wv());
			} else if (name.EndsWith(".codelist")) {
				codeListParser.Parse(file.wv());
			}
		}

		private void ApplyMeta()
		{
			// Both agency and release must have closed before Meta ends; otherwise Iul.wj provides
			// the exception that is thrown.
			if (agency == null || release == null) {
				throw Iul.wj("Schema file is missing required information in the <Meta> element.");
			}

			if (Pb.fq(agency, "X12")) {
				schema.SetAgency(0);
				int number = Iul.v(release);
				// For example, a number of 40100 ends in 0, so it becomes 4010 before Iul.C
				// formats it with '0' and 5.
				if (release.EndsWith("0")) number = number / 10;

				release = Iul.C(number, '0', 5);
				schema.SetVersion(release);
			} else {
				schema.SetAgency(1);
				// For example, version "D" and release "96A" give "D96A". If version has not been
				// read yet, it is null and the result is just the release.
				release = version + release;
				schema.SetVersion(release);
			}
		}

		private void ReadAttributes()
		{
			for (int index = 0; index < bap.j(); index++) {
				XmlAttributeNode attribute = (XmlAttributeNode) bap.T(index);
				if (attribute.l("name")) {
					current.SetName(attribute.G());
				} else if (attribute.l("ref")) {
					current.SetRef(attribute.G());
				} else if (attribute.l("minOccurs")) {
					current.SetMinOccurs(Iul.v(attribute.G()));
				} else if (attribute.l("maxOccurs")) {
					string value = attribute.G();
					if (Pb.fq(value, "unbounded")) {
						current.SetMaxOccurs(-1);
					} else {
						current.SetMaxOccurs(Iul.v(value));
					}
				}
			}
		}

		private void PushGroup(SchemaNode group)
		{
			groups.Add(group);
		}

		private SchemaNode PeekGroup()
		{
			if (groups.j() > 0) {
				return (SchemaNode) groups.T(groups.j() - 1);
			} else return null;
		}

		private SchemaNode PopGroup()
		{
			SchemaNode group = PeekGroup();
			if (group != null) {
				groups.U(groups.j() - 1);
			}
			return group;
		}

		#endregion

		#region Overrides

		public override void R(string nsUri, string localName, string qualifiedName, bool isEmpty)
		{
			// Each start tag resets the buffer, so the text seen at an end tag is what EJ gathered
			// since the last start tag.
			text = "";

			if (Pb.fq(localName, "Include")) {
				Include(this.K("href"));
				return;
			}

			if (groupDepth >= 0) {
				if (Pb.fq(localName, "Segment")) {
					current = new SchemaNode();
					SchemaNode parent = PeekGroup();
					if (parent != null) {
						parent.AddChild(current);
					} else {
						schema.AddPart(current);
					}

					ReadAttributes();
				} else if (Pb.fq(localName, "Group")) {
					groupDepth++;
					current = new SchemaNode();
					PushGroup(current);
					ReadAttributes();
				}
			} else {
				if (Pb.fq(localName, "Group")) {
					string groupName = Iul.j(this.K("name"));
					if (groupName.Equals("message") || groupName.StartsWith("message_")) {
						groupDepth = 0;
						groups.Clear();
					}
				}
			}
		}

		public override void t(string nsUri, string localName, string qualifiedName, bool isEmpty)
		{
			qualifiedName = Iul.j(qualifiedName);
			if (qualifiedName.Equals("release")) {
				release = text.Trim();
			} else if (qualifiedName.Equals("agency")) {
				agency = text.Trim();
			} else if (qualifiedName.Equals("version")) {
				version = text.Trim();
			} else if (qualifiedName.Equals("messagetype")) {
				schema.SetMessageType(text.Trim());
			} else if (qualifiedName.Equals("meta")) {
				this.ApplyMeta();
			} else if (groupDepth >= 0) {
				SchemaNode parent = null;
				if (qualifiedName.Equals("group")) {
					// Closing the message group itself takes the depth below 0. Nested groups join
					// their parent only when they close, which keeps siblings in document order.
					if ((groupDepth = groupDepth - 1) < 0) return;

					current = this.PopGroup();
					parent = PeekGroup();
					if (parent != null) {
						parent.AddChild(current);
					} else {
						schema.AddPart(current);
					}
					current = null;
				}
			}
		}

		public override void EJ(string data)
		{
			text += data;
		}

		#endregion

		#region Attributes

		private EngineArrayList groups = new EngineArrayList();

		private EdiSchema schema;

		private string release;
		private string agency;
		private string version;

		private string text;
		private string fileName;
		private int groupDepth;
		private SchemaNode current;
		private SegmentParser segmentParser;
		private CodeListParser codeListParser;
		#endregion
	}
	#endregion
}
