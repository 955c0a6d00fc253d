using System;

namespace CadesSigning
{
	/// <summary>
	/// This class represents a collection of <see cref="SamlAuthnRequest"/> objects.
	/// </summary>
	public class AssertionCollection : KeyListBase, System.Collections.IList
	{
		/// <summary>
		/// Lets the base list create an empty list of this same type when it copies.
		/// </summary>
		public override KeyListBase CreateList()
		{
			KeyListBase Result;
			Result = new AssertionCollection();
			return Result;
		}

		/// <summary>
		/// Each new item is a SamlAuthnRequest, which is the type the indexer casts to.
		/// </summary>
		public override SettingsItem CreateItem()
		{
			SettingsItem Result;
			Result = new SamlAuthnRequest();
			return Result;
		}

		/// <summary>
		/// Returns a <see cref="SamlAuthnRequest"/> object specified by an index.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Assertions")]
		public SamlAuthnRequest this[int Index] { get {
			return GetAssertion(Index);
		} }
		
		/// <summary>
		/// Returns a <see cref="SamlAuthnRequest"/> object specified by an index.
		/// </summary>
		public SamlAuthnRequest GetAssertion(int Index)
		{
			SamlAuthnRequest Result;
			// The cast throws if the stored item is not a SamlAuthnRequest.
			Result = (SamlAuthnRequest)_tXc(Index);
			return Result;
		}


		/// <summary>
		/// This is the default constructor for this class.
		/// </summary>
		public AssertionCollection() : base()
		{
		}

		public override void ReleaseResources() { base.ReleaseResources(); } 

		/// <summary>
		/// Copies the contents of a specified collection into the current one.
		/// </summary>
		/// <param name="Source">The object whose contents are to be copied</param>
		public override void CopyFrom(KeyListBase Source) { 
			// Only another AssertionCollection may be copied into this one; the base then copies
			// the items.
			if (!(Source is AssertionCollection))
				ErrorUtils._OIc();
			base.CopyFrom(Source);
		}
	}
}
