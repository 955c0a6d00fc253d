// Written from its caller (the KMIP TLS server transport, which copies its compression settings): the compression
// algorithm switches of the simple SSL server, held as settings (the written TLS engine negotiates no compression).
namespace SBSSLServer
{
	public partial class TElSimpleSSLServer
	{
		bool[] FCompressionAlgorithms = new bool[2];

		public bool get_CompressionAlgorithms(short Index)
		{
			return FCompressionAlgorithms[Index];
		}

		public void set_CompressionAlgorithms(short Index, bool Value)
		{
			FCompressionAlgorithms[Index] = Value;
		}
	}
}
