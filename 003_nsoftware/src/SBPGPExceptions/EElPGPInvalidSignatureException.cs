// Signature and subpacket errors of SBPGPExceptions (absent from the first commit), written from their callers
// (SBPGPKeys.TElPGPSignature, the signature packet and subpackets of SBPGPEntities).
namespace SBPGPExceptions
{
	public class EElPGPInvalidSignatureException : EElPGPException
	{
		public EElPGPInvalidSignatureException(string AMessage) : base(AMessage)
		{
		}
	}

	public class EElPGPInvalidSignatureSubpacketException : EElPGPException
	{
		public EElPGPInvalidSignatureSubpacketException(string AMessage) : base(AMessage)
		{
		}
	}
}
