/*
 * Keeps the assertion IDs of a SAML AssertionIDRequest as one text value, with one ID per line.
 * AssignNative reads every reference of a native request element into that text. ExportNative adds
 * one reference to a native element per line, and CopyFrom copies the text from another instance.
 */
namespace CadesSigning
{
	public  class SamlAssertionIdRequest : SettingsItem
	{

		protected internal string RawAssertionIds;

		public override CadesSigning.SettingsItem CreateEmpty()
		{
			CadesSigning.SettingsItem result = default(CadesSigning.SettingsItem);
			result = new CadesSigning.SamlAssertionIdRequest();
			return result;
		}

		public override void CopyFrom(SettingsItem source)
		{
			if (!(source is CadesSigning.SamlAssertionIdRequest))
				CadesSigning.ErrorUtils.RaiseInvalidCast();
			this.RawAssertionIds = ((CadesSigning.SamlAssertionIdRequest)(((SettingsItem)(source)))).AssertionIds;
		}
		
		public void AssignNative(SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement Source)
		{
			this.RawAssertionIds = CadesSigning.ErrorUtils.EmptyString();
			int i = 0;
			int last = default(int);
			// The counted do-while runs Source.ReferenceCount times and ends each ID with CRLF.
			// Two references "a" and "b" give "a\r\nb\r\n", and zero references leave the empty
			// string.
			last = Source.ReferenceCount - 1;
			i = 0;
			if (i <= last)
			{
				last++;

				do
				{
					this.RawAssertionIds = (this.RawAssertionIds + Source[i].Value + "\r\n");
					i++;
				}
				while (!(i == last));
			}
		}

		public void ExportNative(SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement Dest)
		{
			SBXMLSAMLCore.TElSAMLAssertionIDRefElement reference = default(SBXMLSAMLCore.TElSAMLAssertionIDRefElement);
			int i = 0;
			int index = 0;
			// References are appended to whatever Dest already holds, and a null result from
			// SplitLines adds none.
			string[] ids = BindingConverter.SplitLines(this.RawAssertionIds);
			if ((ids != null))
			{
				for (i = 0; (i < ids.Length); i++)
				{
					index = Dest.AddReference();
					reference = Dest[index];
					reference.Value = ids[i];
				}
			}
		}
		
		public string GetAssertionIds()
		{
			string result = default(string);
			result = this.RawAssertionIds;
			return result;
		}
		
		public void SetAssertionIds(string value)
		{
			this.RawAssertionIds = value;
		}
		
		public SamlAssertionIdRequest() : base()
		{
			this.RawAssertionIds = "";
		}
		
		/// <summary>
		/// Clears an object's data and releases all resources allocated by it.
		/// </summary>
		public override void ReleaseResources()
		{
			base.ReleaseResources();
		}
		
		public string AssertionIds
		{
			get
			{
				return this.GetAssertionIds();
			}
			set
			{
				this.SetAssertionIds(value);
			}
		}
	}
}
