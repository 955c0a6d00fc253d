/*
 * Builds the server's key_share extension body from one owned TElSSLKeyShare. When
 * HelloRetryRequest is set, only the two-byte named group is written; otherwise the share's own
 * EncodeForExtension output is used. Assign copies the source's group and a cloned share buffer
 * into the existing FShare, and Destroy frees it.
 */
namespace SBSSLCommon
{
	/// <summary>
	/// This class implements a key_shares extension for the server hello message.
	/// </summary>
	public class TElServerKeyShareSSLExtension : TElCustomSSLExtension
	{
		/// <summary>
		/// Created in the constructor and freed in Destroy. The Share property returns this same
		/// object rather than a copy.
		/// </summary>
		protected internal TElSSLKeyShare FShare;
		
		// Methods ======================
		protected internal override void SetExtensionType(int Value) 
		{
			
		}

		protected internal override int GetExtensionType() 
		{
			int result;
			result = 51; // 0x33
			return result;
		}

		protected internal override byte[] GetExtensionData() 
		{
			byte[] result = null;
			// The group number is written big-endian. For example, a NamedGroup of 0x0102 becomes
			// the bytes 0x01 0x02.
			if (HelloRetryRequest)
			{
				SBUtils.__Global.SetLength( ref result, 2 );
				result[0] = (byte) ((FShare.NamedGroup >> 8) & 0x00FF);
				result[1] = (byte) (FShare.NamedGroup & 0x00FF);
			}
			else
				result = FShare.EncodeForExtension();
			return result;
		}

		protected internal override bool GetSupportedByTLS10() 
		{
			bool result;
			result = false;
			return result;
		}

		protected internal override bool GetSupportedByTLS13() 
		{
			bool result;
			result = true;
			return result;
		}

		protected internal override bool GetTLS13AllowedInHelloRetryRequest() 
		{
			bool result;
			result = true;
			return result;
		}

		protected internal override TSBSSLExtensionDisposition GetTLS13Disposition() 
		{
			TSBSSLExtensionDisposition result;
			result = TSBSSLExtensionDisposition.tedServerHello;
			return result;
		}

		protected internal override int GetTLS13SupportedDispositions() 
		{
			int result;
			result = 2;
			return result;
		}
		
		public TElServerKeyShareSSLExtension() 
		{
			FShare = new TElSSLKeyShare();
		}

		public override void Destroy()
		{
			object tmpObject = FShare;
			SBUtils.__Global.FreeAndNil(ref tmpObject);
			FShare = (TElSSLKeyShare)tmpObject;

			base.Destroy();
		}

		public override void Assign(TElCustomSSLExtension Source) 
		{
			if (!(Source is TElServerKeyShareSSLExtension))
				throw new SBBaseClasses.EConvertError("Invalid object type");

			base.Assign(Source);
			// The existing FShare object is kept rather than replaced, so a reference taken
			// earlier from Share stays valid and sees the copied values.
			FShare.NamedGroup = ((TElServerKeyShareSSLExtension) Source).Share.NamedGroup;
			FShare.Share = SBBufferUtils.__Global.CloneArray(((TElServerKeyShareSSLExtension) Source).Share.Share);
		}
		/// <summary>
		/// The single key share associated with this key share extension.
		/// </summary>
		public TElSSLKeyShare Share
		{
			get{ return FShare; }
		}
	} // class TElServerKeyShareSSLExtension
} // namespace SBSSLCommon
