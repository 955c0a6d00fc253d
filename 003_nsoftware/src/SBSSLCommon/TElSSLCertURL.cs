// Moved unchanged from SBSSLClient/SBSSLClient.cs (that file holds several units and stays out of the build):
// the URL entry of the client-certificate-URLs extension (SBSSLCommon/TElClientCertURLsSSLExtension.cs).
using SBPublicKeyCrypto;
using SBBaseClasses;

namespace SBSSLCommon
{
	
	public class TElSSLCertURL : TSBDisposableBase
	{
		
		internal string FURL;
		internal byte[] FHash;
		internal TElPublicKeyMaterial FPrivateKey;
		
		internal void  SetHash(byte[] Value)
		{
			// The setter stores a copy, but the getter returns the stored array itself.
			FHash = SBBufferUtils.__Global.CloneArray(Value);
		}
		
		public override void  Destroy()
		{
			FURL = "";
			SBUtils.__Global.ReleaseArray(ref FHash);
			FPrivateKey = null;
			base.Destroy();
		}
		
		public string URL
		{
			get { return FURL; }
			set { FURL = value; }
		}
		
		public byte[] Hash
		{
			get { return FHash; }
			set { SetHash(value); }
		}
		
		public TElPublicKeyMaterial PrivateKey
		{
			get { return FPrivateKey; }
			set { FPrivateKey = value; }
		}
		
		public TElSSLCertURL() : base()
		{
		}
	}
}
