/*
 * Holds the spec name, version and doc type of one message definition, and sits at the root of a
 * tree of IlP nodes. FindSegment walks that tree along a slash-separated path. pc and ToSchema
 * turn the descriptor into an XML "ts" element that carries those values as attributes, with
 * children added through pE.
 */
namespace ibe160C
{
	using System;

	/// <summary>
	/// Summary description for neXEDIFACTMessageDescriptor.
	/// </summary>
	internal sealed partial class EdifactMessageDescriptor : IlP
	{
		private string specName = "";
		private string version = "";
		private string docType = "";

		public EdifactMessageDescriptor()
		{
			// EdifactSegment passes 1 to QL where this passes 0. FindSegment accepts only nodes
			// whose T() is 1.
			QL(0);
		}

		/// <summary>
		/// For version "D96A" and doc type "INVOIC" this returns "D96A-INVOIC".
		/// </summary>
		public string GetFullName()
		{
			return this.version + '-' + docType;
		}

		public string GetDocType()
		{
			return docType;
		}

		public void SetDocType(string value)
		{
			docType = value;
		}

		public string GetSpecName()
		{
			return specName;
		}

		public void SetSpecName(string value)
		{
			specName = value;
		}

		public string GetVersion()
		{
			return version;
		}

		public void SetVersion(string value)
		{
			version = value;
		}

		/// <summary>
		/// Returns null both when nothing matches the path and when the node found is not of kind
		/// 1.
		/// </summary>
		public EdifactSegment FindSegment(string path)
		{
			IlP node = FindNode(this, path);
			if (node != null && node.T() == 1)
			{
				return (EdifactSegment)node;
			}

			return null;
		}

		public XmlDocumentReader ToSchema()
		{
			XmlDocumentReader schema = new XmlDocumentReader(null, new object());
			schema.Qr(true);
			schema.s = pc();
			return schema;
		}

		public override XmlElementNode pc()
		{
			EngineArrayList attributes = new EngineArrayList();
			attributes.Add(XmlNodeFactory.r("name", base.o()));
			attributes.Add(XmlNodeFactory.r("docType", GetDocType()));
			attributes.Add(XmlNodeFactory.r("specName", GetSpecName()));
			attributes.Add(XmlNodeFactory.r("version", GetVersion()));
			XmlElementNode node = XmlNodeFactory.K("ts", attributes, "");
			this.pE(node);
			return node;
		}

		private static string TrimLeadingSlash(string path)
		{
			if (path.StartsWith("/"))
			{
				return Pb.fE(path, 1);
			}

			return path;
		}

		/// <summary>
		/// Each step strips one leading slash and matches the first path part against the children
		/// by o() first, then by ps(). It then recurses into the match with the rest of the path.
		/// For "/A/B" it finds child A, then A's child B. A part that matches no child ends the
		/// search with null.
		/// </summary>
		private static IlP FindNode(IlP parent, string path)
		{
			path = EdifactMessageDescriptor.TrimLeadingSlash(path);
			string name = path;
			int separator = path.IndexOf('/');
			if (separator > 0)
			{
				name = Pb.W(name, 0, separator);
				path = Pb.fE(path, separator + 1);
			}
			else
			{
				path = null;
			}

			IlP match = null;
			for (int i = 0; i < parent.S(); i++)
			{
				match = parent.QM(i);
				if (name.Equals(match.o()))
				{
					break;
				}

				match = null;
			}

			if (match == null)
			{
				for (int i = 0; i < parent.S(); i++)
				{
					match = parent.QM(i);
					if (name.Equals(match.ps()))
					{
						break;
					}

					match = null;
				}
			}

			if (match == null)
			{
				return null;
			}

			if (path == null)
			{
				return match;
			}

			return EdifactMessageDescriptor.FindNode(match, path);
		}
	}
}
