/*
 * Holds one parsed schema: element, segment and code-list definitions looked up by name, plus the
 * ordered top-level parts, the agency, the version and the message type. The parsers fill it and
 * SchemaCompiler reads it.
 */
using System.Collections;

namespace ibe160C {
	#region EdiSchema

	// internal class that implements a bo model for EDI schema
	internal sealed class EdiSchema : uK
	{
		public EdiSchema() {}

		public int GetAgency()
		{
			return agency;
		}

		public void SetAgency(int value)
		{
			agency = value;
		}

		public string GetVersion()
		{
			return version;
		}

		public void SetVersion(string value)
		{
			version = value;
		}

		public string GetMessageType()
		{
			return messageType;
		}

		public void SetMessageType(string value)
		{
			messageType = value;
		}

		public void AddElement(SchemaNode node)
		{
			// Keyed by node.GetName(), so the node must already carry its name when it is added.
			wx.M(elements, node.GetName(), node);
		}

		public SchemaNode GetElement(string name)
		{
			return (SchemaNode) wx.M(elements, name);
		}

		public void AddSegment(SchemaNode node)
		{
			wx.M(segments, node.GetName(), node);
		}

		public SchemaNode GetSegment(string name)
		{
			return (SchemaNode) wx.M(segments, name);
		}

		public void AddCodeList(string name, EngineArrayList codes)
		{
			wx.M(codeLists, name, codes);
		}

		public EngineArrayList GetCodeList(string name)
		{
			return (EngineArrayList) wx.M(codeLists, name);
		}

		public EngineArrayList GetParts()
		{
			return parts; 
		}

		public void AddPart(SchemaNode node)
		{
			parts.Add(node);
		}

		#region Attributes

		private Hashtable elements = new Hashtable();
		private Hashtable segments = new Hashtable();
		private Hashtable codeLists = new Hashtable();
		/// <summary>
		/// Top-level segments and groups in document order; SchemaCompiler walks this list first.
		/// </summary>
		private EngineArrayList parts = new EngineArrayList();
		/// <summary>
		/// 0 for X12 and 1 for any other agency, as set by SchemaParser.ApplyMeta.
		/// </summary>
		private int agency;
		private string version;
		private string messageType;
		#endregion
	}
	#endregion
}
