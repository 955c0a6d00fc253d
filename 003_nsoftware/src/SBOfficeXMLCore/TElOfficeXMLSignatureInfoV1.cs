namespace SBOfficeXMLCore
{
	/// <summary>
	/// The Office signature information (the SignatureInfoV1 element of a signature's Office object, with its
	/// SignatureInfoV2 addresses). Absent from the first commit; written from its callers Core.OfficeSignatureCore and
	/// Core.OfficeSigner3 (settings read, written, cleared and copied between a signature and a handler).
	/// </summary>
	public class TElOfficeXMLSignatureInfoV1
	{
		public bool Included;
		public string SignatureText = "";
		public string SignatureComments = "";
		public string DelegateSuggestedSigner = "";
		public string DelegateSuggestedSigner2 = "";
		public string DelegateSuggestedSignerEmail = "";
		public byte[] SignatureImage = new byte[0];
		public byte[] ValidSignatureLnImage = new byte[0];
		public byte[] InvalidSignatureLnImage = new byte[0];
		public int SignatureType;
		public readonly TElOfficeXMLSignatureInfoV2 SignatureInfoV2 = new TElOfficeXMLSignatureInfoV2();

		public void Clear()
		{
			Included = false;
			SignatureText = SignatureComments = DelegateSuggestedSigner = DelegateSuggestedSigner2 = DelegateSuggestedSignerEmail = "";
			SignatureImage = new byte[0];
			ValidSignatureLnImage = new byte[0];
			InvalidSignatureLnImage = new byte[0];
			SignatureType = 0;
			SignatureInfoV2.Address1 = SignatureInfoV2.Address2 = "";
		}

		public void Assign(TElOfficeXMLSignatureInfoV1 Source)
		{
			Included = Source.Included;
			SignatureText = Source.SignatureText;
			SignatureComments = Source.SignatureComments;
			DelegateSuggestedSigner = Source.DelegateSuggestedSigner;
			DelegateSuggestedSigner2 = Source.DelegateSuggestedSigner2;
			DelegateSuggestedSignerEmail = Source.DelegateSuggestedSignerEmail;
			SignatureImage = SBBufferUtils.__Global.CloneArray(Source.SignatureImage);
			ValidSignatureLnImage = SBBufferUtils.__Global.CloneArray(Source.ValidSignatureLnImage);
			InvalidSignatureLnImage = SBBufferUtils.__Global.CloneArray(Source.InvalidSignatureLnImage);
			SignatureType = Source.SignatureType;
			SignatureInfoV2.Address1 = Source.SignatureInfoV2.Address1;
			SignatureInfoV2.Address2 = Source.SignatureInfoV2.Address2;
		}
	}

	public class TElOfficeXMLSignatureInfoV2
	{
		public string Address1 = "";
		public string Address2 = "";
	}
}
