
/*
 * One node of a parsed schema. It serves for segment and element definitions, for their uses
 * inside segments and composites, and for message groups. Its children list is created on the
 * first AddChild, so GetChildren returns null for a leaf; HasChildren guards against that.
 */
namespace ibe160C {
	#region SchemaNode

	// internal class that implements the bo model for one EDI schema file
	internal sealed class SchemaNode : uK
	{
		public SchemaNode() {}

		public string GetName()
		{
			return name;
		}

		public void SetName(string value)
		{
			name = value;
		}

		public string GetRef()
		{
			return reference;
		}

		public void SetRef(string value)
		{
			reference = value;
		}

		public string GetNodeName()
		{
			return nodeName; 
		}

		public void SetNodeName(string value)
		{
			nodeName = value;
		}

		public int GetMinOccurs()
		{
			return minOccurs;
		}

		public void SetMinOccurs(int value)
		{
			minOccurs = value;
		}

		public int GetMaxOccurs()
		{
			return maxOccurs;
		}

		public void SetMaxOccurs(int value)
		{
			maxOccurs = value;
		}

		public int GetMinLength()
		{
			return minLength;
		}

		public void SetMinLength(int value)
		{
			minLength = value;
		}

		public int GetMaxLength()
		{
			return maxLength;
		}

		public void SetMaxLength(int value)
		{
			maxLength = value;
		}

		public string GetDataType()
		{
			return dataType;
		}

		public void SetDataType(string value)
		{
			dataType = value;
		}

		public int GetMergedEntries()
		{
			return mergedEntries;
		}

		public void SetMergedEntries(int value)
		{
			mergedEntries = value;
		}

		public EngineArrayList GetChildren()
		{
			return children; 
		}

		public string GetInfo()
		{
			return info;
		}

		public void SetInfo(string value)
		{
			info = value;
		}

		public void AddChild(SchemaNode child)
		{
			if (children == null) {
				children = new EngineArrayList();
			}
			children.Add(child);
		}

		public bool HasChildren()
		{
			return children != null && children.j() > 0;
		}

		public string GetTag()
		{
			// A group takes the tag of its first child, recursively; a leaf prefers its name and
			// then its ref. So a group whose first segment has ref "N1" reports "N1", and
			// SchemaCompiler turns that into "N1Loop".
			if (HasChildren()) {
				return ((SchemaNode) children.T(0)).GetTag();
			} else if (GetName() != null) {
				return GetName(); 
			} else return GetRef();
		}

		public string GetDisplayName()
		{
			// Order of preference: nodeName, then ref, then name.
			if (GetNodeName() != null) {
				return GetNodeName();
			} else if (GetRef() != null) {
				return GetRef();
			} else return GetName();
		}
		#region Attributes

		private string name;
		private string reference; 
		private string nodeName;

		/// <summary>
		/// Both limits default to 1 when the attribute is absent; the parsers store -1 for
		/// "unbounded".
		/// </summary>
		private int minOccurs = 1;
		private int maxOccurs = 1; 

		private int minLength = 0;
		/// <summary>
		/// These defaults stay unless the segment file sets them.
		/// </summary>
		private int maxLength = 1;
		private int mergedEntries = 1;

		private string dataType;
		private EngineArrayList children;
		private string info;
		#endregion
	}
	#endregion
}
