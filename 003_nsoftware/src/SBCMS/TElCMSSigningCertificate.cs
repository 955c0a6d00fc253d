/*
 * Keeps a list of signer identifiers for a CMS signing-certificate attribute and converts between
 * that list and the attribute's DER bytes. GetValue rebuilds a SEQUENCE that wraps a SEQUENCE of
 * encoded identifiers when FRecalculateValue is set; otherwise it returns a copy of the cached
 * FValue. SetValue parses bytes back into identifiers and clears the flag. Adding, removing or
 * clearing identifiers sets the flag again. SigningCertificateType picks the OID and the
 * identifier form used when encoding and parsing, so set it before calling SetValue or GetValue.
 */
using System;
using SBASN1Tree;

namespace SBCMS
{
	/// <summary>
	/// Implements ESSSigningCertificate attribute
	/// </summary>
	public class TElCMSSigningCertificate : TElCMSProperty
	{
		/// <summary>
		/// 48 is 0x30, the ASN.1 tag of a constructed SEQUENCE.
		/// </summary>
		private const int SequenceTagId = 48;
		
		/// <summary>
		/// Every structural failure in SetValue raises EElCMSError with this code.
		/// </summary>
		private const int InvalidSigningCertificateError = 9239;
		
		protected internal SBLists.ArrayList FCertIDs;
		
		protected internal TSBCMSSigningCertificateType FSigningCertificateType;
		
		protected internal override byte[] GetObjectID()
		{
			byte[] result;
			// Every type other than sctESSSigningCertificate gets the V2 OID.
			if (FSigningCertificateType == TSBCMSSigningCertificateType.sctESSSigningCertificate)
				result = SBConstants.__Global.SB_OID_SIGNING_CERTIFICATE;
			else
				result = SBConstants.__Global.SB_OID_SIGNING_CERTIFICATEV2;
			return result;
		}
		
		protected internal override byte[] GetValue()
		{
			TElASN1ConstrainedTag Asn1Tag = null;
			TElASN1ConstrainedTag SubTag = null;
			TElASN1SimpleTag Tag = null;
			
			byte[] Value = null;
			if (FRecalculateValue)
			{
				Asn1Tag = TElASN1ConstrainedTag.CreateInstance();
				try
				{
					Asn1Tag.TagId = SequenceTagId;
					SubTag = Asn1Tag.GetField(Asn1Tag.AddField(true)) as TElASN1ConstrainedTag;
					SubTag.TagId = SequenceTagId;
					// Before each save, the identifier's SignerIdentifierType is overwritten from
					// FSigningCertificateType. Identifiers added under an earlier type are
					// therefore encoded in the current form.
					for (int stop = CertIDCount - 1, i = 0; i <= stop; i++)
					{
						if (FSigningCertificateType == TSBCMSSigningCertificateType.sctESSSigningCertificate)
							this[i].SignerIdentifierType = TSBCMSSignerIdentifierType.sitESSCertID;
						else if (FSigningCertificateType == TSBCMSSigningCertificateType.sctESSSigningCertificateV2)
							this[i].SignerIdentifierType = TSBCMSSignerIdentifierType.sitESSCertIDV2;
						else
							this[i].SignerIdentifierType = TSBCMSSignerIdentifierType.sitOtherCertID;
						byte[] Value1 = this[i].Save();
						Tag = SubTag.GetField(SubTag.AddField(false)) as TElASN1SimpleTag;
						// Value1 is already a complete encoding from Save, so turning off the
						// header emits it unchanged instead of wrapping it in another tag.
						Tag.WriteHeader = false;
						Tag.Content = Value1;
						SBUtils.__Global.ReleaseArray(ref Value1);
					}
					int o = 0;
					// The first SaveToBuffer call leaves a size in o and SetLength sizes Value to
					// it. The second call then writes, and the last SetLength trims Value to the
					// final offset.
					Asn1Tag.SaveToBuffer(ref Value, ref o);
					SBUtils.__Global.SetLength(ref Value, o);
					Asn1Tag.SaveToBuffer(ref Value, ref o);
					SBUtils.__Global.SetLength(ref Value, o);
				}
				finally
				{
					object tagObject = Asn1Tag;
					SBUtils.__Global.FreeAndNil(ref tagObject);
					Asn1Tag = tagObject as TElASN1ConstrainedTag;
				}
				// The cache holds its own clone, separate from the returned array. The flag is not
				// cleared here, so every later GetValue encodes again until SetValue runs.
				FValue = SBBufferUtils.__Global.CloneArray(Value);
			}
			else Value = SBBufferUtils.__Global.CloneArray(FValue);
			return Value;
		}
		
		protected internal override void SetValue(byte[] Value)
		{
			TElASN1ConstrainedTag Asn1Tag = null;
			TElASN1ConstrainedTag SubTag = null;
			byte[] buf = null;
			
			int Index = 0;
			// Existing identifiers are freed before parsing, and the base class receives the raw
			// bytes.
			Clear();
			base.SetValue(Value);
			Asn1Tag = TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!Asn1Tag.LoadFromBuffer(Value))
					throw new EElCMSError(InvalidSigningCertificateError, "Invalid signing certificate");
				// The accepted shape is exactly one outer SEQUENCE holding one or two elements,
				// the first of which is the SEQUENCE of identifiers. A second element is allowed
				// but never read.
				if ((Asn1Tag.Count != 1) || !Asn1Tag.GetField(0).CheckType(SequenceTagId, true))
					throw new EElCMSError(InvalidSigningCertificateError, "Invalid signing certificate");
				SubTag = Asn1Tag.GetField(0) as TElASN1ConstrainedTag;
				if ((SubTag.Count < 1) || (SubTag.Count > 2) || !SubTag.GetField(0).CheckType(SequenceTagId, true))
					throw new EElCMSError(InvalidSigningCertificateError, "Invalid signing certificate");
				SubTag = SubTag.GetField(0) as TElASN1ConstrainedTag;
				for (int stop = SubTag.Count - 1, i = 0; i <= stop; i++)
				{
					int o = 0;
					// Each element is encoded back into buf with the same two-pass pattern used in
					// GetValue.
					SubTag.GetField(i).SaveToBuffer(ref buf, ref o);
					SBUtils.__Global.SetLength(ref buf, o);
					SubTag.GetField(i).SaveToBuffer(ref buf, ref o);
					SBUtils.__Global.SetLength(ref buf, o);
					Index = AddCertID();
					if (SigningCertificateType == TSBCMSSigningCertificateType.sctESSSigningCertificate)
						this[Index].FSignerIdentifierType = TSBCMSSignerIdentifierType.sitESSCertID;
					else if (SigningCertificateType == TSBCMSSigningCertificateType.sctESSSigningCertificateV2)
						this[Index].FSignerIdentifierType = TSBCMSSignerIdentifierType.sitESSCertIDV2;
					else
						this[Index].FSignerIdentifierType = TSBCMSSignerIdentifierType.sitOtherCertID;
					// If Load throws and DefaultExceptionHandler returns false, the half-built
					// identifier is removed and parsing moves on to the next element. Otherwise
					// the exception propagates.
					try
					{
						this[Index].Load(buf);
					}
					catch(Exception E)
					{
						if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
							throw;
						RemoveCertID(Index);
					}
					SBUtils.__Global.ReleaseArray(ref buf);
				}
			}
			finally
			{
				object tagObject = Asn1Tag;
				SBUtils.__Global.FreeAndNil(ref tagObject);
				Asn1Tag = tagObject as TElASN1ConstrainedTag;
			}
			// The flag is cleared only after a successful parse, so GetValue returns the cached
			// bytes instead of encoding the list.
			FRecalculateValue = false;
		}
		
		protected internal int GetCertIDCount()
		{
			int result = FCertIDs.Count;
			return result;
		}
		
		public TElCMSSignerIdentifier GetCertID(int Index)
		{
			TElCMSSignerIdentifier result = (FCertIDs[Index] as TElCMSSignerIdentifier);
			return result;
		}
		
		/// <summary>
		/// New instances default to the original ESS form.
		/// </summary>
		public TElCMSSigningCertificate()
		{
			FCertIDs = new SBLists.ArrayList();
			FSigningCertificateType = TSBCMSSigningCertificateType.sctESSSigningCertificate;
		}
		
		/// <summary>
		/// Each identifier is freed before the list that holds it.
		/// </summary>
		public override void  Destroy()
		{
			Clear();
			object certIDs = FCertIDs;
			SBUtils.__Global.FreeAndNil(ref certIDs);
			FCertIDs = certIDs as SBLists.ArrayList;
			base.Destroy();
		}
		
		/// <summary>
		/// Frees every identifier, empties the list and marks the value for encoding.
		/// </summary>
		public void  Clear()
		{
			int i;
			for (int stop = FCertIDs.Count - 1, i_ = 0; i_ <= stop; i_++)
			{
				i = i_;
				(FCertIDs[i] as TElCMSSignerIdentifier).Free();
			}
			FCertIDs.Clear();
			FRecalculateValue = true;
		}
		
		public int AddCertID()
		{
			int result = FCertIDs.Add(new TElCMSSignerIdentifier());
			FRecalculateValue = true;
			return result;
		}
		
		public void  RemoveCertID(int Index)
		{
			(FCertIDs[Index] as TElCMSSignerIdentifier).Free();
			FCertIDs.RemoveAt(Index);
			FRecalculateValue = true;
		}
		
		/// <summary>
		/// Does the same as Clear.
		/// </summary>
		public void  ClearCertIDs()
		{
			int i;
			for (int stop = FCertIDs.Count - 1, i_ = 0; i_ <= stop; i_++)
			{
				i = i_;
				(FCertIDs[i] as TElCMSSignerIdentifier).Free();
			}
			FCertIDs.Clear();
			FRecalculateValue = true;
		}
		
		/// <summary>
		/// Only the first identifier is compared, and an empty list yields false.
		/// </summary>
		public bool Corresponds(SBX509.TElX509Certificate Cert)
		{
			bool result;
			if (FCertIDs.Count > 0)
				result = (FCertIDs[0] as TElCMSSignerIdentifier).Corresponds(Cert);
			else
				result = false;
			return result;
		}

        [System.Runtime.CompilerServices.IndexerName("CertIDs")]
        public TElCMSSignerIdentifier this[int Index]
        { get { return GetCertID(Index); } }

        #region Property CertIDCount

        public int CertIDCount
        {
            get
            {
                return GetCertIDCount();
            }
        }

        #endregion
        #region Property SigningCertificateType

		public TSBCMSSigningCertificateType SigningCertificateType
		{
			get
			{
				return FSigningCertificateType;
			}
			set
			{
				// This setter does not set FRecalculateValue. After SetValue, GetObjectID reflects
				// the new type but GetValue keeps returning the cached bytes.
				FSigningCertificateType = value;
			}
		}


		#endregion
	}
}
