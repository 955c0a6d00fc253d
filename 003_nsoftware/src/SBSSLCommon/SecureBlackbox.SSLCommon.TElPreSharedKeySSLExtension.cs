/*
 * Builds the body of the pre-shared-key extension, and the layout depends on FServer. On the
 * server side it writes only the two-byte selected identity index. On the client side it writes
 * the list of stored identities followed by a list of binders. FIdentities owns TElSSLPSKIdentity
 * objects: AddIdentity creates them, and RemoveIdentity, ClearIdentities and Destroy free them
 * before dropping them from the list. Assign rebuilds the list from another instance through
 * AddIdentity and then copies the index and length fields.
 */
using System;

namespace SBSSLCommon
{
	/// <summary>
	///  This class implements a pre_shared_key extension.
	/// </summary>
	public class TElPreSharedKeySSLExtension : TElCustomSSLExtension
	{
		/// <summary>
		/// Every TElSSLPSKIdentity held here is freed when it is removed or cleared, or when the
		/// extension is destroyed.
		/// </summary>
		protected internal SBLists.ArrayList FIdentities;
		/// <summary>
		/// Index into the identity list that the server side writes; -1 is the value after
		/// construction and Clear.
		/// </summary>
		protected internal int FSelectedIdentity;
		protected internal int FBodyLen;
		protected internal int FExtensionDataOffset;
		protected internal int FIdentitiesSectionLength;

		// Methods ======================
		protected internal override void SetExtensionType(int Value) 
		{
			
		}

		protected internal override int GetExtensionType() 
		{
			int result;
			result = 41; // 0x29
			return result;
		}

		protected internal override byte[] GetExtensionData() 
		{
			byte[] Ret = null;
			byte[] Binders;
			int Len;
			int i;

			// Only the low 16 bits are written, big-endian. For example, SelectedIdentity 1 gives
			// 0x00 0x01, and the default -1 gives 0xFF 0xFF.
			if (FServer)
			{

				SBUtils.__Global.SetLength( ref Ret, 2 );
				Ret[0] = (byte) (FSelectedIdentity >> 8);
				Ret[1] = (byte) (FSelectedIdentity & 0xFF);

			}
			else
			{
				Ret = SBUtils.__Global.EmptyArray();
				Binders = SBUtils.__Global.EmptyArray();
				for (i = 0; i <= FIdentities.Count - 1; i++)
				{
					
					Len = ((TElSSLPSKIdentity)FIdentities[i]).Identity != null ? ((TElSSLPSKIdentity)FIdentities[i]).Identity.Length : 0;

					Ret = SBBufferUtils.__Global.SBConcatArrays(Ret, SBBufferUtils.__Global.SBConcatArrays(SBBufferUtils.__Global.SBConcatArrays((byte) ((Len >> 8) & 0xFF), (byte) (Len & 0xFF), ((TElSSLPSKIdentity)FIdentities[i]).Identity), SBBufferUtils.__Global.GetByteArrayFromDWordBE(((TElSSLPSKIdentity)FIdentities[i]).ObfuscatedTicketAge)));

					// GetDigestSizeBits returns a negative value for an unknown hash, so one such
					// identity stops the whole encoding with an exception.
					Len = SBHashFunction.TElHashFunction.GetDigestSizeBits(((TElSSLPSKIdentity)FIdentities[i]).HashAlgorithm, null);
					
					if (Len < 0)
						throw new EElSSLError(75789, "Unsupported PSK hash algorithm");

					// Converts bits to bytes: a 256-bit digest gives a 32-byte binder.
					Len = Len >> 3;

					// Writes directly into the identity's FBinder field and fills it with random
					// bytes, replacing any Binder value given to AddIdentity or copied by Assign.
					SBUtils.__Global.SetLength(ref ((TElSSLPSKIdentity)FIdentities[i]).FBinder, Len);

					SBRandom.__Global.SBRndGenerate(((TElSSLPSKIdentity)FIdentities[i]).FBinder, 0, Len);

					Binders = SBBufferUtils.__Global.SBConcatArrays(Binders, SBBufferUtils.__Global.SBConcatArrays((byte) (Len & 0xff), ((TElSSLPSKIdentity)FIdentities[i]).FBinder));
				}
				// Both lists get a two-byte length prefix. For example, one 32-byte identity with
				// a 256-bit hash gives a 38-byte entry, a 40-byte identities section, a 33-byte
				// binder entry and a 35-byte binders section: 75 bytes in all.
				Len = Ret != null ? Ret.Length : 0;
				Ret = SBBufferUtils.__Global.SBConcatArrays((byte) ((Len >> 8) & 0xFF), (byte) (Len & 0xFF), Ret);
				Len = Binders != null ? Binders.Length : 0;
				Binders = SBBufferUtils.__Global.SBConcatArrays((byte) ((Len >> 8) & 0xFF), (byte) (Len & 0xFF), Binders);

				Ret = SBBufferUtils.__Global.SBConcatArrays(Ret, Binders);

			}
			return Ret;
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
			result = false;
			return result;
		}

		protected internal override TSBSSLExtensionDisposition GetTLS13Disposition() 
		{
			TSBSSLExtensionDisposition result;
			result = TSBSSLExtensionDisposition.tedClientHello;
			return result;
		}

		protected internal override int GetTLS13SupportedDispositions() 
		{
			int result;
			result = 3;
			return result;
		}

		protected internal TElSSLPSKIdentity GetIdentity(int Index) 
		{
			TElSSLPSKIdentity result;
			result = FIdentities[Index] as TElSSLPSKIdentity;
			return result;
		}

		protected internal int GetCount() 
		{
			int result;
			result = FIdentities.Count;
			return result;
		}
		
		public TElPreSharedKeySSLExtension() 
		{
            FIdentities = new SBLists.ArrayList();
			FSelectedIdentity = -1;
			FBodyLen = 0;
			FExtensionDataOffset = 0;
			FIdentitiesSectionLength = 0;
		}

		public override void Destroy()
		{
			// The identities are freed first, while the list that holds them still exists.
			ClearIdentities();

			// The field goes through an object-typed temporary because a ref argument must match
			// the parameter type exactly. Whatever FreeAndNil leaves there is stored back into the
			// field.
			object tmpObject = FIdentities;
			SBUtils.__Global.FreeAndNil(ref tmpObject);
			FIdentities = (SBLists.ArrayList)tmpObject;

			base.Destroy();
		}

		public override void Clear() 
		{
			base.Clear();
			ClearIdentities();
			FSelectedIdentity = -1;
			FBodyLen = 0;
			FIdentitiesSectionLength = 0;
		}

		public override void Assign(TElCustomSSLExtension Source) 
		{
			int i;

			if (!(Source is TElPreSharedKeySSLExtension))
				throw new SBBaseClasses.EConvertError("Invalid object type");

			base.Assign(Source);
			ClearIdentities();
			// Each source identity is re-added field by field through AddIdentity, so this
			// instance gets its own identity objects rather than sharing the source's.
			for (i = 0; i <= ((TElPreSharedKeySSLExtension) Source).FIdentities.Count - 1; i++)
			{
				AddIdentity(((TElPreSharedKeySSLExtension) Source)[i].Identity, ((TElPreSharedKeySSLExtension) Source)[i].PreSharedKey, ((TElPreSharedKeySSLExtension) Source)[i].Binder, ((TElPreSharedKeySSLExtension) Source)[i].ObfuscatedTicketAge, ((TElPreSharedKeySSLExtension) Source)[i].HashAlgorithm, ((TElPreSharedKeySSLExtension) Source)[i].CipherSuite, ((TElPreSharedKeySSLExtension) Source)[i].ResumptionPSK);
			}
			FSelectedIdentity = ((TElPreSharedKeySSLExtension) Source).FSelectedIdentity;
			FBodyLen = ((TElPreSharedKeySSLExtension) Source).FBodyLen;
			FExtensionDataOffset = ((TElPreSharedKeySSLExtension) Source).FExtensionDataOffset;
			FIdentitiesSectionLength = ((TElPreSharedKeySSLExtension) Source).FIdentitiesSectionLength;
		}

		public int AddIdentity()
		{
			int result;
			result = FIdentities.Add(new TElSSLPSKIdentity());
			return result;
		}

		public int AddIdentity(byte[] Identity, byte[] PreSharedKey, byte[] Binder, uint ObfuscatedTicketAge, int HashAlgorithm, short CipherSuite, bool ResumptionPSK)
		{
			int result;
			// The return value is the list index of the new identity. Each byte array passes
			// through CloneArray before it is stored on the identity.
			result = FIdentities.Add(new TElSSLPSKIdentity());
			this[result].Identity = SBBufferUtils.__Global.CloneArray(Identity);
			this[result].PreSharedKey = SBBufferUtils.__Global.CloneArray(PreSharedKey);
			this[result].Binder = SBBufferUtils.__Global.CloneArray(Binder);
			this[result].ObfuscatedTicketAge = ObfuscatedTicketAge;
			this[result].HashAlgorithm = HashAlgorithm;
			this[result].CipherSuite = CipherSuite;
			this[result].ResumptionPSK = ResumptionPSK;
			return result;
		}

		public void RemoveIdentity(int Index)
		{
			// The Free call sits in the try block so the entry still leaves the list if freeing it
			// throws.
			try 
			{
				((TElSSLPSKIdentity) FIdentities[Index]).Free();
			} 
			finally 
			{
				FIdentities.RemoveAt(Index);
			}
		}

		public void ClearIdentities()
		{
			// Frees every identity in order. The list is emptied in the finally block even if a
			// Free call throws part way through.
			try 
			{
				for (int i = 0; i <= FIdentities.Count - 1; i++)
				{
					((TElSSLPSKIdentity)FIdentities[i]).Free();
				}
			} 
			finally 
			{
				FIdentities.Clear();
			}
		}
		
		/// <summary>
		/// Returns an individual PSK identity.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Identities")]
		public TElSSLPSKIdentity this[int Index]
		{
			get
			{
				return	GetIdentity(Index); 
			}
		}
		
		/// <summary>
		/// Returns the count of PSK identities.
		/// </summary>
		public int Count
		{
			get{ return GetCount(); }
		}
		
		/// <summary>
		/// Index of the selected PSK identity in case of a server hello extension.
		/// </summary>
		public int SelectedIdentity
		{
			get{ return FSelectedIdentity; }
			set{ FSelectedIdentity = value; }
		}

		public int BodyLen
		{
			get { return FBodyLen; }
		}

		public int ExtensionDataOffset
		{
			get { return FExtensionDataOffset; }
			set { FExtensionDataOffset = value; }
		}
		
		public int IdentitiesSectionLength
		{
			get { return FIdentitiesSectionLength; }
		}
	} // class TElPreSharedKeySSLExtension
} // namespace SBSSLCommon
