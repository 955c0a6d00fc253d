using SBXMLSAMLProtocol;

namespace CadesSigning
{
	/// <summary>
	/// This class represents a SAML Identity Provider entry.
	/// </summary>
	public class IdpEntryData : SettingsItem
	{
		protected internal string ProviderIdValue;
		protected internal string LocValue;
		protected internal string NameValue;

		public override SettingsItem CreateEmpty()
		{
			SettingsItem Result;
			Result = new IdpEntryData();
			return Result;
		}

		/// <summary>
		/// Copies the record.
		/// </summary>
		/// <param name="Source">The record to copy from.</param>
		public override void CopyFrom(SettingsItem Source)
		{
			// Rejects any source that is not an IdpEntryData before the casts below.
			if (!(Source is IdpEntryData))
				ErrorUtils._OIc();
			ProviderIdValue = ((IdpEntryData)Source).ProviderId;
			LocValue = ((IdpEntryData)Source).Loc;
			NameValue = ((IdpEntryData)Source).Name;
		}

		/// <summary>
		/// Copies data from the native TElSAMLIDPEntryElement object.
		/// </summary>
		public void AssignNative(TElSAMLIDPEntryElement Source)
		{
			// Rejects a null source before any field is overwritten.
			if (!(Source is TElSAMLIDPEntryElement))
				ErrorUtils._OIc();
			ProviderIdValue = Source.ProviderID;
			LocValue = Source.Loc;
			NameValue = Source.Name;
		}

		/// <summary>
		/// Copies data to the native TElSAMLIDPEntryElement object.
		/// </summary>
		public void ExportNative(TElSAMLIDPEntryElement Dest)
		{
			// Overwrites all three fields on Dest, including with empty strings.
			Dest.ProviderID = ProviderIdValue;
			Dest.Loc = LocValue;
			Dest.Name = NameValue;
		}

		public string GetProviderId()
		{
			string Result;
			Result = ProviderIdValue;
			return Result;
		}

		public void SetProviderId(string Value)
		{
			ProviderIdValue = Value;
		}

		public string GetLoc()
		{
			string Result;
			Result = LocValue;
			return Result;
		}

		public void SetLoc(string Value)
		{
			LocValue = Value;
		}

		public string GetName()
		{
			string Result;
			Result = NameValue;
			return Result;
		}

		public void SetName(string Value)
		{
			NameValue = Value;
		}

		/// <summary>
		/// The default constructor.
		/// </summary>
		public IdpEntryData()
		{
			// All fields start as empty strings rather than null.
			ProviderIdValue = "";
			LocValue = "";
			NameValue = "";
		}

		public override void ReleaseResources() { base.ReleaseResources(); } 

		public string ProviderId { get { return GetProviderId(); } set { SetProviderId(value); } } 
		public string Loc { get { return GetLoc(); } set { SetLoc(value); } } 
		public string Name { get { return GetName(); } set { SetName(value); } } 
	}
}
