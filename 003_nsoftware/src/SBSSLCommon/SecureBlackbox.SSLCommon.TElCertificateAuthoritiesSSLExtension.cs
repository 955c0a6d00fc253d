using System;

namespace SBSSLCommon
{
	/// <summary>
	/// Certificate Request extension.
	/// </summary>
	public class TElCertificateAuthoritiesSSLExtension : TElCustomSSLExtension
	{
		protected internal SBLists.ArrayList FAuthorities;
		
		// Methods ========================
		protected internal override void SetExtensionType(int Value) {}

		protected internal override int GetExtensionType() 
		{
			int result;
			// Extension type 47 is the TLS certificate_authorities extension.
			result = 47; // 0x2F
			return result;
		}

		protected internal override byte[] GetExtensionData() 
		{
			byte[] result;

			var	Ret = new byte[] { } ;
			for (int i = 0; i <= FAuthorities.Count - 1; i++)
			{
				// Each authority is written with a 2-byte big-endian length prefix, and the whole
				// list gets an outer 2-byte length.
				var RDN = this[i].SaveToBuffer( );

				// A null buffer is encoded as a zero length. With no authorities the data is just
				// 00 00.
				var Len = RDN != null ? RDN.Length : 0;
				Ret = SBBufferUtils.__Global.SBConcatArrays(Ret, SBBufferUtils.__Global.SBConcatArrays((byte) ((Len >> 8) & 0xFF), (byte) (Len & 0xFF), RDN));
			}

			var Len2 = Ret != null ? Ret.Length : 0;
			result = SBBufferUtils.__Global.SBConcatArrays((byte) ((Len2 >> 8) & 0xFF), (byte) (Len2 & 0xFF), Ret);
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
			bool result = false;
			return result;
		}

		protected internal override TSBSSLExtensionDisposition GetTLS13Disposition() 
		{
			TSBSSLExtensionDisposition result;
			result = TSBSSLExtensionDisposition.tedCertificateRequest;
			return result;
		}

		protected internal override int GetTLS13SupportedDispositions() 
		{
			int result;
			// The value 16 limits this extension to a CertificateRequest.
			result = 16;
			return result;
		}

		/// <summary>
		/// Returns an individual authority by index.
		/// </summary>
		/// <returns>
		/// The distinguished name of the authority.
		/// </returns>
		/// <param name="Index">
		/// The authority index.
		/// </param>
		protected internal SBRDN.TElRelativeDistinguishedName GetAuthority(int Index)
		{
			SBRDN.TElRelativeDistinguishedName result;
			result = FAuthorities[Index] as SBRDN.TElRelativeDistinguishedName;
			return result;
		}

		/// <summary>
		/// Returns the total count of authorities in the extensions.
		/// </summary>
		/// <returns>
		/// Count of authorities
		/// </returns>
		protected internal int GetCount()
		{
			int result;
			result = FAuthorities.Count;
			return result;
		}

		/// <summary>
		/// Clears the authority list.
		/// </summary>
		protected internal void ClearAuthorities() 
		{
			try 
			{
                // Every authority is freed and the list is then always emptied, even if a Free
                // call throws.
                for (int i = 0; i <= FAuthorities.Count - 1; i++)
                {
					((SBRDN.TElRelativeDistinguishedName)FAuthorities[i]).Free();
				}
			} 
			finally 
			{
				FAuthorities.Clear();
			}
		}
		
		public TElCertificateAuthoritiesSSLExtension() : base()
		{
            FAuthorities = new SBLists.ArrayList();
		}

		public override void Destroy()
		{
			// Authorities are freed before the list itself, because the list does not free its
			// items.
			ClearAuthorities();

			object tmpObject = FAuthorities;
			SBUtils.__Global.FreeAndNil( ref tmpObject );
			FAuthorities = (SBLists.ArrayList) tmpObject;

			base.Destroy();
		}

		public override void Clear()
		{
			base.Clear();
			ClearAuthorities();
		}

		public override void Assign(TElCustomSSLExtension Source)
		{
			if ( !( Source is TElCertificateAuthoritiesSSLExtension ) )
				throw new SBBaseClasses.EConvertError( "Invalid object type" );
			
			base.Assign(Source);
			// Adds a new empty name for each source entry and copies into it, so the two objects
			// share no name instances.
			ClearAuthorities();
			int Index;
            for (int i = 0; i <= ((TElCertificateAuthoritiesSSLExtension)Source).Count - 1; i++)
            {
				Index = Add();
				this.GetAuthority(Index).Assign(((TElCertificateAuthoritiesSSLExtension)Source)[i]);
			}
		}
		
		/// <summary>
		/// Adds an authority to the end of list.
		/// </summary>
		/// <returns>
		/// The index of the new authority in the list.
		/// </returns>
		public int Add()
		{
			int result;
			// The new name starts empty and must be filled in by the caller through the indexer.
			result = FAuthorities.Add( new SBRDN.TElRelativeDistinguishedName() );
			return result;
		}
		
		/// <summary>
		/// Removes an authority from the list.
		/// </summary>
		/// <param name="Index">
		/// The index of the item to remove.
		/// </param>
		public void Remove(int Index) 
		{
			try 
			{
				((SBRDN.TElRelativeDistinguishedName) FAuthorities[Index]).Free();
			} 
			finally 
			{
				// The finally block removes the entry from the list even if freeing it throws.
				FAuthorities.RemoveAt(Index);
			}
		}
		
		
		/// <summary>
		/// Returns an authority DN referring to an item by its index
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Authorities")]
		public SBRDN.TElRelativeDistinguishedName this[int Index]
		{
			get{ return GetAuthority(Index); }
		}
		
		/// <summary>
		/// Returns the total count of authority DNs.
		/// </summary>
		public int Count
		{
			get{ return GetCount(); }
		}
	} // class TElCertificateAuthoritiesSSLExtension
} // namespace SBSSLCommon
