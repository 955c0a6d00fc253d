/*
 * Two transforms over an 8-byte block cipher share one setup: each constructor passes the key and
 * its own 18-word array and four 256-word tables to CipherCore.N, then sets two base flags.
 * Afterwards, each block held in ami goes through CipherCore.E or CipherCore.V using those same
 * tables.
 */
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace XmlEncryption
{
	internal sealed class EncryptTransform : BlockTransformBase
	{
		/// <summary>
		/// The five tables belong to one instance only, so two transforms never share key state.
		/// </summary>
		private uint[] pArray = new uint[18];
		private uint[] sBox0 = new uint[256];
		private uint[] sBox1 = new uint[256];
		private uint[] sBox2 = new uint[256];
		private uint[] sBox3 = new uint[256];

		internal EncryptTransform(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize) : base(iv, 8, 8, mode, padding, feedbackSize)
		{
			CipherCore.N(key, this.pArray, this.sBox0, this.sBox1, this.sBox2, this.sBox3);
			this.amd = true;
			this.ame = true;
		}
		protected override void EncryptBlock()
		{
			CipherCore.E(this.ami, this.pArray, this.sBox0, this.sBox1, this.sBox2, this.sBox3);
		}
	}



	internal sealed class CipherTransform : ModeTransformBase
	{
		private uint[] pArray = new uint[18];
		private uint[] sBox0 = new uint[256];
		private uint[] sBox1 = new uint[256];
		private uint[] sBox2 = new uint[256];
		private uint[] sBox3 = new uint[256];

		internal CipherTransform(byte[] key, byte[] iv, CipherMode mode, PaddingMode padding, int feedbackSize) : base(iv, 8, 8, mode, padding, feedbackSize)
		{
			CipherCore.N(key, this.pArray, this.sBox0, this.sBox1, this.sBox2, this.sBox3);
			this.amd = true;
			this.ame = true;
		}
		protected override void TransformBlock()
		{
			// CFB and OFB run the block cipher only forward on the feedback register, so they use
			// E, as EncryptTransform does; every other mode uses V.
			if (this.amk == CipherMode.CFB || this.amk == CipherMode.OFB)
			{
				CipherCore.E(this.ami, this.pArray, this.sBox0, this.sBox1, this.sBox2, this.sBox3);
			}
			else
			{
				CipherCore.V(this.ami, this.pArray, this.sBox0, this.sBox1, this.sBox2, this.sBox3);
			}
		}
	}
}
