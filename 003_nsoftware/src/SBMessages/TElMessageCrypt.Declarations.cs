// Minimal declaration (issue 21): the first-commit TElMessageEncryptor/TElMessageDecryptor (CMS enveloped data) rest on
// the absent message, certificate-storage and PKCS#7 units. Only the members the password vault engine
// (Core/compoundcodecomp.cpp.cs) names; encryption and decryption raise "unsupported".
using System;

namespace SBMessages
{
	public class TElMessageEncryptor : IDisposable
	{
		public TElMessageEncryptor(SBBaseClasses.TSBComponentBase AOwner)
		{
		}

		public int Encrypt(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize, byte[] Key)
		{
			throw new NotSupportedException("Message encryption is not supported: the CMS message unit is not in the build.");
		}

		public int Encrypt(System.IO.Stream InStream, System.IO.Stream OutStream, byte[] Key, long InCount)
		{
			throw new NotSupportedException("Message encryption is not supported: the CMS message unit is not in the build.");
		}

		public void Dispose()
		{
		}
	}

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
