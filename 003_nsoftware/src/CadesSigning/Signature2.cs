/*
 * Holds one signature value: an algorithm name, the signature bytes and a key size in bits. Byte
 * arrays pass through ByteArrayHelper on every set and on copy. The other fields are plain
 * assignments, exposed through Algorithm, Signature and KeySize.
 */
namespace CadesSigning
{
	[ElementInfo("SignatureAttribute", 276, "")]
	public class Signature2 : SettingsItem
	{
		protected internal string AlgorithmName;
		protected internal byte[] SignatureBytes;
		protected internal int KeyBits;

		/// <summary>
		/// Copies the algorithm name and clones the signature bytes from another Signature2.
		/// </summary>
		public override void CopyFrom(SettingsItem source)
		{
			if (!(source is Signature2))
			{
				ErrorUtils.RaiseInvalidTypeError();
			}


			AlgorithmName = ((Signature2)source).AlgorithmName;
			SignatureBytes = ByteArrayHelper.Clone(((Signature2)source).SignatureBytes);
		}

		public override SettingsItem CreateEmpty()
		{
			SettingsItem item = new Signature2();


			return item;
		}

		public string GetAlgorithm()
		{
			string result = AlgorithmName;


			return result;
		}

		public void SetAlgorithm(string value)
		{
			AlgorithmName = value;
		}

		public byte[] GetSignatureBytes()
		{
			byte[] result = SignatureBytes;


			return result;
		}

		public void SetSignatureBytes(byte[] value)
		{
			SignatureBytes = ByteArrayHelper.Clone(value);
		}

		/// <summary>
		/// Keeps only count bytes starting at start, using ByteArrayHelper.CloneRange.
		/// </summary>
		public void SetSignatureBytes(byte[] data, int start, int count)
		{
			SignatureBytes = ByteArrayHelper.CloneRange(data, start, count);
		}

		public int GetKeyBits()
		{
			int result = KeyBits;


			return result;
		}

		public void SetKeyBits(int value)
		{
			KeyBits = value;
		}

		/// <summary>
		/// Only the algorithm is initialized; SignatureBytes stays null and KeyBits stays 0 until
		/// they are set.
		/// </summary>
		public Signature2()
		{
			AlgorithmName = "";
		}

		public override void Reset()
		{
			base.Reset();
		}

		public string Algorithm
		{
			get
			{
				Signature2 self = this;


				return self.GetAlgorithm();
			}

			set
			{
				Signature2 self = this;


				self.SetAlgorithm(value);
			}
		}

		public byte[] Signature
		{
			get
			{
				Signature2 self = this;


				return self.GetSignatureBytes();
			}

			set
			{
				Signature2 self = this;


				self.SetSignatureBytes(value);
			}
		}

		public int KeySize
		{
			get
			{
				Signature2 self = this;


				return self.GetKeyBits();
			}

			set
			{
				Signature2 self = this;


				self.SetKeyBits(value);
			}
		}
	}
}
