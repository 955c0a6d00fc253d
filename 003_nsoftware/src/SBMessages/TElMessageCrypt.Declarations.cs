// Minimal declaration (issue 21): the first-commit TElMessageDecryptor (CMS enveloped data) rests on the absent message
// processor base and algorithm units. Only the members the password vault engine (Core/compoundcodecomp.cpp.cs) names;
// decryption raises "unsupported". (TElMessageEncryptor is written in TElMessageEncryptor.cs.)
using System;

namespace SBMessages
{
	public class TElMessageDecryptor : IDisposable
	{
		public TElMessageDecryptor(SBBaseClasses.TSBComponentBase AOwner)
		{
		}

		public int Decrypt(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, byte[] Key)
		{
			throw new NotSupportedException("Message decryption is not supported: the CMS message unit is not in the build.");
		}

		public void Dispose()
		{
		}
	}
}
