using System;

namespace CadesSigning
{
	/// <summary>
	/// This is a collection of <see cref="LogoutRequestData">TElSAMLRequestState</see> objects.
	/// </summary>
	public class ArtifactCollection : KeyListBase, System.Collections.IList
	{
		/// <summary>
		/// Lets the base list create an empty list of this same type when it copies.
		/// </summary>
		public override KeyListBase CreateList()
		{
			KeyListBase Result;
			Result = new ArtifactCollection();
			return Result;
		}

		/// <summary>
		/// Each new item is a LogoutRequestData, which is the type the indexer casts to.
		/// </summary>
		public override SettingsItem CreateItem()
		{
			SettingsItem Result;
			Result = new LogoutRequestData();
			return Result;
		}

		/// <summary>
		/// Returns a <see cref="LogoutRequestData">SAML request state</see> object specified by an index.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Artifacts")]
		public LogoutRequestData this[int Index] { get {
			return GetArtifact(Index);
		} }
		
		/// <summary>
		/// Returns a <see cref="LogoutRequestData">SAML Request State</see> object specified by an index.
		/// </summary>
		public LogoutRequestData GetArtifact(int Index)
		{
			LogoutRequestData Result;
			// The cast throws if the stored item is not a LogoutRequestData.
			Result = (LogoutRequestData)_tXc(Index);
			return Result;
		}


		/// <summary>
		/// This is the default constructor for this class.
		/// </summary>
		public ArtifactCollection() : base()
		{
		}

		public override void ReleaseResources() { base.ReleaseResources(); } 

		/// <summary>
		/// Copies the contents of a specified TElSAMLRequestStates object into the current one.
		/// </summary>
		/// <param name="Source">The object whose contents are to be copied</param>
		public override void CopyFrom(KeyListBase Source) { 
			// Only another ArtifactCollection may be copied into this one; the base then copies
			// the items.
			if (!(Source is ArtifactCollection))
				ErrorUtils._OIc();
			base.CopyFrom(Source);
		}
	}
}
