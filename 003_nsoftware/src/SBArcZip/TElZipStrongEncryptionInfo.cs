/*
 * Wraps a strong encryption extension record and exposes its algorithm ID, key length and flag
 * bits as properties that read and write that record directly. The Flags word carries four
 * options: 0x1 for password, 0x2 for certificates, 0x100 set when OAEP is not used, and 0x4000 for
 * 3DES. Choosing an algorithm also fixes a default key length, so a custom KeyLength has to be set
 * after EncryptionAlgorithm. The record is created in the constructor and released in Destroy.
 */
using System;

using SBUtils;
using SBBaseClasses;


using SBArcBase;
namespace SBArcZip
{
	// various info used for strong encryption
	
	public class TElZipStrongEncryptionInfo: TSBDisposableBase
	{
		protected internal SBZipEntities.TElZipEntityStrongEncryptionExtension FStrongEncryptionExtension;
		
		protected internal uint GetEncryptionAlgorithm()
		{
			uint Result;
			Result = FStrongEncryptionExtension.AlgorithmID;
			return Result;
		}
		
		protected internal void  SetEncryptionAlgorithm(uint Value)
		{
			FStrongEncryptionExtension.AlgorithmID = Value;
			// IDs 0x6601, 0x6602 and 0x6702 get 64, 0x6603 and 0x660F get 192, 0x6610 gets 256,
			// and any other value falls through to 128. Setting 0x6610 and then KeyLength 128
			// keeps 128, while the reverse order ends at 256.
			if (Value == 0x6601 || Value == 0x6602 || Value == 0x6702)
			{
				FStrongEncryptionExtension.KeyLength = 64;
			}
			else if (Value == 0x6603 || Value == 0x660F)
			{
				FStrongEncryptionExtension.KeyLength = 192;
			}
			else if (Value == 0x6610)
			{
				FStrongEncryptionExtension.KeyLength = 256;
			}
			else
			{
				FStrongEncryptionExtension.KeyLength = 128;
			}
		}
		
		protected internal uint GetKeyLength()
		{
			uint Result;
			Result = FStrongEncryptionExtension.KeyLength;
			return Result;
		}
		
		protected internal void  SetKeyLength(uint Value)
		{
			FStrongEncryptionExtension.KeyLength = Value;
		}
		
		protected internal bool GetUsePassword()
		{
			bool Result;
			Result = (FStrongEncryptionExtension.Flags & 1) != 0u;
			return Result;
		}
		
		protected internal void  SetUsePassword(bool Value)
		{
			// 4294967294u is 0xFFFFFFFE, so clearing touches only bit 0 and leaves the
			// certificate, OAEP and 3DES bits alone.
			if (Value)
				FStrongEncryptionExtension.Flags |= 1;
			else
				FStrongEncryptionExtension.Flags &= 4294967294u;
		}
		
		protected internal bool GetUseCertificates()
		{
			bool Result;
			Result = (FStrongEncryptionExtension.Flags & 2) != 0u;
			return Result;
		}
		
		protected internal void  SetUseCertificates(bool Value)
		{
			if (Value)
				FStrongEncryptionExtension.Flags |= 2;
			else
				FStrongEncryptionExtension.Flags &= 4294967293u;
		}
		
		protected internal bool GetUseOAEP()
		{
			bool Result;
			// The bit is inverted: OAEP counts as on while 0x100 is clear, so Flags 0x101 reads as
			// UsePassword true and UseOAEP false.
			Result = (FStrongEncryptionExtension.Flags & 256) == 0u;
			return Result;
		}
		
		protected internal void  SetUseOAEP(bool Value)
		{
			// Turning OAEP off sets 0x100 and turning it on clears it with 0xFFFFFEFF, the reverse
			// of the other setters.
			if (!Value)
				FStrongEncryptionExtension.Flags |= 256;
			else
				FStrongEncryptionExtension.Flags &= 4294967039u;
		}
		
		protected internal bool GetUse3DES()
		{
			bool Result;
			Result = (FStrongEncryptionExtension.Flags & 0x4000u) != 0u;
			return Result;
		}
		
		protected internal void  SetUse3DES(bool Value)
		{
			if (Value)
				
				FStrongEncryptionExtension.Flags |= 0x4000u;
			else
				FStrongEncryptionExtension.Flags &= 0xffffbfffu;
		}
		
		
		public TElZipStrongEncryptionInfo():base()
		{
			FStrongEncryptionExtension = new SBZipEntities.TElZipEntityStrongEncryptionExtension();
		}
		
		public override void Destroy()
		{
			{
				object tempStrongEncryptionExtension;
				tempStrongEncryptionExtension = FStrongEncryptionExtension;
				SBUtils.__Global.FreeAndNil(ref tempStrongEncryptionExtension);
				FStrongEncryptionExtension = (SBZipEntities.TElZipEntityStrongEncryptionExtension) tempStrongEncryptionExtension;
			}
			base.Destroy();
		}
		
		public void  Assign(TElZipStrongEncryptionInfo Source)
		{
			// Copies values through the record's own Assign, so each instance keeps its own record
			// object; a null Source fails when its field is read.
			FStrongEncryptionExtension.Assign(Source.FStrongEncryptionExtension);
		}
		
		public uint EncryptionAlgorithm
		{
			get { return GetEncryptionAlgorithm(); }
			set { SetEncryptionAlgorithm(value); }
		}
		
		public uint KeyLength
		{
			get { return GetKeyLength(); }
			set { SetKeyLength(value); }
		}
		
		public bool UsePassword
		{
			get { return GetUsePassword(); }
			set { SetUsePassword(value); }
		}
		
		public bool UseCertificates
		{
			get { return GetUseCertificates(); }
			set { SetUseCertificates(value); }
		}
		
		public bool UseOAEP
		{
			get { return GetUseOAEP(); }
			set { SetUseOAEP(value); }
		}
		
		public bool Use3DES
		{
			get { return GetUse3DES(); }
			set { SetUse3DES(value); }
		}
	}
}
