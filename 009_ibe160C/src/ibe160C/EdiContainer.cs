/*
 * Holds a named collection of items together with the qualifiers and string references attached to
 * it. The getters return the list objects themselves, so anything a caller adds to them changes
 * this container directly.
 */
namespace ibe160C
{
	/// <summary>
	/// Summary description for neXEDIContainer.
	/// </summary>
	internal sealed partial class EdiContainer : uK
	{
		private string name = "";
		private EngineArrayList items = new EngineArrayList();
		private EngineArrayList qualifiers = new EngineArrayList();
		private EngineArrayList references = new EngineArrayList();

		public EdiContainer()
		{
		}

		public EdiContainer(string name)
		{
			this.name = name;
		}

		public string GetName()
		{
			return name;
		}

		public EngineArrayList GetItems()
		{
			return items;
		}

		public EngineArrayList GetQualifiers()
		{
			return qualifiers;
		}

		public EngineArrayList GetReferences()
		{
			return references;
		}

		/// <summary>
		/// Appends in call order and does not check for duplicates or null.
		/// </summary>
		public void AddQualifier(EdiQualifier qualifier)
		{
			qualifiers.Add(qualifier);
		}

		public void AddReference(string reference)
		{
			references.Add(reference);
		}
	}
}
