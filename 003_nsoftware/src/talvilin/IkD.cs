/*
 * Collects the details of one signature or timestamp from an ASiC container into a flat record,
 * and lets that record be edited, cloned and reset; IkR is the list that holds such records. The d
 * method does the work common to all three sources: it sets the type code u, copies the raw
 * contents and file name, and gathers the covered file names into ghb. K, q and g each call d
 * first and then add the fields specific to CAdES, XAdES or timestamp entries. A set of named
 * options is read and written through De, DQ and v, which map each option name to one bit handled
 * by U and C.
 */
#pragma warning disable 1591

namespace talvilin {

    [Oa("ASiCSignature", 8195, "")]
    public class IkD : IIm
    {
        /// <summary>
        /// Signature type code; d and K(int) keep it in 0..3, and M reports it.
        /// </summary>
        public int u;
        public string gha;
        /// <summary>
        /// File names covered by this signature, without duplicates; it is created in the
        /// constructor, so it must not be null when d, q or ae run.
        /// </summary>
        public SBStringList.TElStringList ghb;
        public string O;
        /// <summary>
        /// ghc holds option bits switched on and ghd holds bits switched off; C keeps any bit from
        /// being set in both.
        /// </summary>
        public int ghc;
        public int ghd;

		/// <summary>
		/// The component's SignatureType is mapped 1→1, 2→2 and 0→3, and any other value gives 0,
		/// so u = 0 marks an unknown type.
		/// </summary>
		public void d(SBASiCContainer.TElASiCSignature signature, string fileName)
		{
			switch ((int)signature.SignatureType) {
				case	1:
                    this.u = 1;
					break;
				case	2:
                    this.u = 2;
                    break;
				case	0:
                    this.u = 3;
                    break;
				default:
                    this.u = 0;
                    break;
		    }
			((gl)this).p = SBBufferUtils.__Global.CloneArray(signature.Contents);
			this.gha = signature.FileName;
			// With a manifest, every referenced entry that has a file adds its name, and the
			// fileName argument is ignored; without one, only fileName is added, and only if it is
			// non-empty and not already listed.
			if (signature.Manifest != null)
            {
                // Counted loop from 0 to ReferenceCount - 1; with a count of 0 the if skips it, so
                // the do-while never reads index 0 of an empty manifest.
                int last = signature.Manifest.ReferenceCount-1;
	            int index = 0;
                if (index <= last) 
                {
					 last++;
                   	 do {
						if (signature.Manifest[index].Entry != null && ghb.IndexOf(signature.Manifest[index].Entry.FileName) < 0)
                            ghb.Add(signature.Manifest[index].Entry.FileName);
						index++;
                	 } while (index != last);
				}
            }
            else if (!SBStrUtils.__Global.StringIsEmpty(fileName) && ghb.IndexOf(fileName) < 0)
				ghb.Add(fileName);
		}

		public void K(SBASiCContainer.TElASiCCAdESSignature signature, SBASiCContainer.TElASiCCAdESSignatureEntry entry, string fileName)
        {
            IkD self = this;
			self.d(signature, fileName);
			// Without a parsed signature or signer, only the fields set by d are filled.
			if (entry.Signature != null && entry.Signature.Signer != null)
            {
                ((gl)this).m = entry.Signature.Signer.Issuer.SaveToDNString();
                ((gl)this).O = SBBufferUtils.__Global.CloneArray(entry.Signature.Signer.SerialNumber);
                e = SBBufferUtils.__Global.CloneArray(entry.Signature.Signer.SubjectKeyIdentifier);
                epp = entry.Signature.SigningTime;
                // Unlike the casts to gl above, this writes the string field O declared in this
                // class, so the serial number and the content type OID text go to different
                // members.
                this.O = SBStrUtils.__Global.OIDToStr(SBBufferUtils.__Global.CloneArray(entry.Signature.ContentType));
                ((gl)this).D = IIh.BX(entry.Signature.DigestAlgorithm);
                epx = SBBufferUtils.__Global.CloneArray(entry.Signature.SignaturePolicy.PolicyHash.HashValue);
                epy = IIh.BX(entry.Signature.SignaturePolicy.PolicyHash.HashAlgorithm);
                ((gl)this).q = SBStrUtils.__Global.OIDToStr(entry.Signature.SignaturePolicy.PolicyIdentifier);
				
                
                // Every qualifier is scanned, and a later qualifier of the same kind overwrites
                // the URI or text that an earlier one stored.
                int lastQualifier = entry.Signature.SignaturePolicy.QualifierCount-1;
	            int qualifierIndex = 0;
                if (qualifierIndex <= lastQualifier) 
                {
					 lastQualifier++;
                   	 do {
						if ((int)entry.Signature.SignaturePolicy[qualifierIndex].QualifierType == 0) {
							R = entry.Signature.SignaturePolicy[qualifierIndex].URI;

						} else if ((int)entry.Signature.SignaturePolicy[qualifierIndex].QualifierType == 1) {
							((gl)this).c = entry.Signature.SignaturePolicy[qualifierIndex].ExplicitText;
							// epz is replaced through Ol.W using the notice count, then filled at
							// positions 0 to count-1; with three notice numbers it ends up holding
							// three entries copied in order.
							epz = Ol.W(epz, entry.Signature.SignaturePolicy[qualifierIndex].NoticeNumberCount);
							int lastNotice = entry.Signature.SignaturePolicy[qualifierIndex].NoticeNumberCount-1;
							int noticeIndex = 0;
							if (noticeIndex <= lastNotice) 
							{
								 lastNotice++;
								 do {
									epz[noticeIndex] = entry.Signature.SignaturePolicy[qualifierIndex][noticeIndex];
									noticeIndex++;
								} while (noticeIndex != lastNotice);
							}
				            base.s = entry.Signature.SignaturePolicy[qualifierIndex].Organization;
                        }
						qualifierIndex++;
                	 } while (qualifierIndex != lastQualifier);
				}
                
				// Only records whether timestamps exist, not how many there are.
				eps = entry.Signature.TimestampCount > 0;
            }
        }

		/// <summary>
		/// After d, the file names from the entry's own references are added as well, and the
		/// IndexOf check means a name already taken from the manifest is not added a second time.
		/// </summary>
		public void q(SBASiCContainer.TElASiCXAdESSignature signature, SBASiCContainer.TElASiCXAdESSignatureEntry entry, string fileName)
        {
            IkD self = this;
			self.d(signature, fileName);
            int last = entry.ReferenceCount-1;
	        int index = 0;
            if (index <= last) 
            {
				 last++;
                   do {
					if (entry[index].Entry != null && ghb.IndexOf(entry[index].Entry.FileName) < 0)
                        ghb.Add(entry[index].Entry.FileName);
					index++;
                } while (index != last);
			}
            if (entry.Verifier != null && entry.Verifier.Signature != null && entry.Verifier.Signature.KeyInfo != null)
            {
                last = entry.Verifier.Signature.KeyInfo.Count-1;
                index = 0;
                if (index <= last) 
                {
					 last++;
                   	 do {
						// Only the first X509Data item in KeyInfo is used: the first issuer/serial
						// pair and the first SKI are taken from it, and the break skips any later
						// X509Data.
						if (entry.Verifier.Signature.KeyInfo[index] is SBXMLSec.TElXMLKeyInfoX509Data) {
							SBXMLSec.TElXMLKeyInfoX509Data x509Data = entry.Verifier.Signature.KeyInfo[index] as SBXMLSec.TElXMLKeyInfoX509Data;
							if (x509Data.IssuerSerialCount > 0) {
                                ((gl)this).m = x509Data[0].SaveToDNString();
                                ((gl)this).O = SBBufferUtils.__Global.CloneArray(x509Data.get_SerialNumbers(0));
                            }
							if (x509Data.SKICount > 0)
                                e = SBBufferUtils.__Global.CloneArray(x509Data.get_SKIs(0));
							break;
                        }
						index++;
                	 } while (index != last);
				}
            }
            // Signing time and policy fields are filled only when the processor is a
            // TElXAdESVerifier; they stay as they were otherwise.
            if (entry.XAdESProcessor is SBXMLAdESIntf.TElXAdESVerifier) {
                epp = (entry.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier).SigningTime;
                if ((entry.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier).PolicyId != null) {
                    epx = SBBufferUtils.__Global.CloneArray((entry.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier).PolicyId.SigPolicyHash.DigestValue);
                    epy = (entry.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier).PolicyId.SigPolicyHash.DigestMethod;
                    ((gl)this).q = (entry.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier).PolicyId.SigPolicyId.Identifier;
                    k = (entry.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier).PolicyId.SigPolicyId.Description;
                }
            }
            ((gl)this).D = IIh.BX(entry.HashAlgorithm);
        }

		/// <summary>
		/// Timestamps go through the same d path as signatures, so their type, contents and file
		/// names are filled the same way.
		/// </summary>
		public void g(SBASiCContainer.TElASiCTimestamp timestamp, string fileName)
        {
            IkD self = this;
            self.d(timestamp, fileName);
			if (timestamp.TSPInfo != null) {
                ((gl)this).O = SBBufferUtils.__Global.CloneArray(timestamp.TSPInfo.SerialNumber);
                epp = timestamp.TSPInfo.Time;
                ((gl)this).D = IIh.BX(timestamp.TSPInfo.HashAlgorithm);
            }
        }

		#region Settings

		/// <summary>
		/// Recognises the option names this class handles itself, on top of any the base already
		/// knows.
		/// </summary>
		protected internal override bool De(string name)
		{
            return base.De(name) || Ol.E(name, "CmsOptInsertMessageDigests") || 
                    Ol.E(name, "CmsOptInsertSigningTime") || Ol.E(name, "CmsOptInsertContentType") || 
                    Ol.E(name, "CmsOptUseGeneralizedTimeFormat") || Ol.E(name, "CmsOptIncludeCertToMessage") || 
                    Ol.E(name, "CmsOptIncludeCertToAttributes") || Ol.E(name, "CmsOptImzagerMIMCompatibility") || 
                    Ol.E(name, "CmsOptForceSigningCertificateV2Usage") || Ol.E(name, "CmsOptAnnexKArchiveTimestampV2Mode") || 
                    Ol.E(name, "CmsOptDigitPADSSCompatibility") || Ol.E(name, "CmsOptCompareRDNAsStrings") || 
                    Ol.E(name, "CmsOptIgnoreDERReqInArchiveTimestamps") || Ol.E(name, "CmsOptSkipEnvContentInfoOnSigArchival") || 
                    Ol.E(name, "CmsOptUseGenericSigAlgorithmOIDs") || Ol.E(name, "CmsOptUsePlainContentForTimestampHashes") || 
                    Ol.E(name, "CmsOptUseATSHashIndexV1") || Ol.E(name, "CmsOptCheckATSHashIndexElements") || 
                    Ol.E(name, "CmsOptDEREncodeContentForATSv2") || Ol.E(name, "CmsOptUseATSHashIndexV3");
        }

		/// <summary>
		/// Each option name has its own bit, from 1 up to 262144 (bits 0 to 18), and its value is
		/// the result of U for that bit passed through Of.BM.P().aX; names not listed here go to
		/// the base.
		/// </summary>
		protected internal override string DQ(string name)
		{
            IkD self = this;

			if (Ol.E(name, "CmsOptInsertMessageDigests"))
            {
                return Of.BM.P().aX(self.U(1));
            }
            else if (Ol.E(name, "CmsOptInsertSigningTime"))
            {
                return Of.BM.P().aX(self.U(2));
            }
            else if (Ol.E(name, "CmsOptInsertContentType"))
            {
                return Of.BM.P().aX(self.U(4));
            }
            else if (Ol.E(name, "CmsOptUseGeneralizedTimeFormat"))
            {
                return Of.BM.P().aX(self.U(8));
            }
            else if (Ol.E(name, "CmsOptIncludeCertToMessage"))
            {
                return Of.BM.P().aX(self.U(16));
            }
            else if (Ol.E(name, "CmsOptIncludeCertToAttributes"))
            {
                return Of.BM.P().aX(self.U(32));
            }
            else if (Ol.E(name, "CmsOptImzagerMIMCompatibility"))
            {
                return Of.BM.P().aX(self.U(64));
            }
            else if (Ol.E(name, "CmsOptForceSigningCertificateV2Usage"))
            {
                return Of.BM.P().aX(self.U(128));
            }
            else if (Ol.E(name, "CmsOptAnnexKArchiveTimestampV2Mode"))
            {
                return Of.BM.P().aX(self.U(256));
            }
            else if (Ol.E(name, "CmsOptDigitPADSSCompatibility"))
            {
                return Of.BM.P().aX(self.U(512));
            }
            else if (Ol.E(name, "CmsOptCompareRDNAsStrings"))
            {
                return Of.BM.P().aX(self.U(1024));
            }
            else if (Ol.E(name, "CmsOptIgnoreDERReqInArchiveTimestamps"))
            {
                return Of.BM.P().aX(self.U(2048));
            }
            else if (Ol.E(name, "CmsOptSkipEnvContentInfoOnSigArchival"))
            {
                return Of.BM.P().aX(self.U(4096));
            }
            else if (Ol.E(name, "CmsOptUseGenericSigAlgorithmOIDs"))
            {
                return Of.BM.P().aX(self.U(8192));
            }
            else if (Ol.E(name, "CmsOptUsePlainContentForTimestampHashes"))
            {
                return Of.BM.P().aX(self.U(16384));
            }
            else if (Ol.E(name, "CmsOptUseATSHashIndexV1"))
            {
                return Of.BM.P().aX(self.U(32768));
            }
            else if (Ol.E(name, "CmsOptCheckATSHashIndexElements"))
            {
                return Of.BM.P().aX(self.U(65536));
            }
            else if (Ol.E(name, "CmsOptDEREncodeContentForATSv2"))
            {
                return Of.BM.P().aX(self.U(131072));
            }
            else if (Ol.E(name, "CmsOptUseATSHashIndexV3"))
            {
                return Of.BM.P().aX(self.U(262144));
            }
            else
                return base.DQ(name);
        }

		/// <summary>
		/// Mirror of DQ: the text value goes through Of.BM.P().aw to a bool, and C stores it under
		/// the same bit that DQ reads, so a value written here is read back there.
		/// </summary>
		protected internal override void v(string name, string value)
		{
            IkD self = this;
            if (Ol.E(name, "CmsOptInsertMessageDigests")) {
                self.C(1, Of.BM.P().aw(value));
            } else if (Ol.E(name, "CmsOptInsertSigningTime")) {
                self.C(2, Of.BM.P().aw(value));
            } else if (Ol.E(name, "CmsOptInsertContentType")) {
                self.C(4, Of.BM.P().aw(value));
            } else if (Ol.E(name, "CmsOptUseGeneralizedTimeFormat")) {
                self.C(8, Of.BM.P().aw(value));
            } else if (Ol.E(name, "CmsOptIncludeCertToMessage")) {
                self.C(16, Of.BM.P().aw(value));
            } else if (Ol.E(name, "CmsOptIncludeCertToAttributes")) {
                self.C(32, Of.BM.P().aw(value));
            } else if (Ol.E(name, "CmsOptImzagerMIMCompatibility")) {
                self.C(64, Of.BM.P().aw(value));
            } else if (Ol.E(name, "CmsOptForceSigningCertificateV2Usage")) {
                self.C(128, Of.BM.P().aw(value));
            } else if (Ol.E(name, "CmsOptAnnexKArchiveTimestampV2Mode")) {
                self.C(256, Of.BM.P().aw(value));
            } else if (Ol.E(name, "CmsOptDigitPADSSCompatibility")) {
                self.C(512, Of.BM.P().aw(value));
            } else if (Ol.E(name, "CmsOptCompareRDNAsStrings")) {
                self.C(1024, Of.BM.P().aw(value));
            } else if (Ol.E(name, "CmsOptIgnoreDERReqInArchiveTimestamps")) {
                self.C(2048, Of.BM.P().aw(value));
            } else if (Ol.E(name, "CmsOptSkipEnvContentInfoOnSigArchival")) {
                self.C(4096, Of.BM.P().aw(value));
            } else if (Ol.E(name, "CmsOptUseGenericSigAlgorithmOIDs")) {
                self.C(8192, Of.BM.P().aw(value));
            } else if (Ol.E(name, "CmsOptUsePlainContentForTimestampHashes")) {
                self.C(16384, Of.BM.P().aw(value));
            } else if (Ol.E(name, "CmsOptUseATSHashIndexV1")) {
                self.C(32768, Of.BM.P().aw(value));
            } else if (Ol.E(name, "CmsOptCheckATSHashIndexElements")) {
                self.C(65536, Of.BM.P().aw(value));
            } else if (Ol.E(name, "CmsOptDEREncodeContentForATSv2")) {
                self.C(131072, Of.BM.P().aw(value));
            } else if (Ol.E(name, "CmsOptUseATSHashIndexV3")) {
                self.C(262144, Of.BM.P().aw(value));
            } else
                base.v(name, value);
            return;
        }

        #endregion

		/// <summary>
		/// The base state is reset first, then the fields of this class are restored to the
		/// constructor's values, except that ghb is cleared rather than replaced.
		/// </summary>
		public override void ae()
		{
			base.ae();
            ghb.Clear();
            u = 0;
            gha = "";
            O = "";
            ghc = 0;
            ghd = 0;
        }

        public override OT aQ()
        {
            return new IkD();
        }

        /// <summary>
        /// The fields of this class are copied before the base state; ghb is filled through Assign,
        /// so this record keeps its own list instance.
        /// </summary>
        public override void Dv(OT source)
        {
			if (!(source is IkD))
				Ol.x();
            ghb.Assign((source as IkD).ghb);
            u = (source as IkD).u;
            gha = (source as IkD).gha;
            O = (source as IkD).O;
            ghc = (source as IkD).ghc;
            ghd = (source as IkD).ghd;
            base.Dv(source);
        }

		/// <summary>
		/// u is returned when it is 1, 2 or 3; anything else reads as 0.
		/// </summary>
		public int M()
		{
			switch (u) {
				case	1:
 					return 1;
				case	2:
 					return 2;
				case	3:
 					return 3;
				default:
 					return 0;
			}
		}
		
		/// <summary>
		/// Only 1, 2 and 3 are accepted, so 0 cannot be set through here even though d can produce
		/// it.
		/// </summary>
		public void K(int signatureType)
		{
			if (signatureType != 1 && signatureType != 2 && signatureType != 3)
				Ol.C(16777219, "Unsupported signature type");
			u = signatureType;
		}

		/// <summary>
		/// Levels 0 to 28 inclusive are stored in fdj; for example, 28 is accepted and 29 goes to
		/// Ol.C.
		/// </summary>
		public void q(int level)
		{
            if (level >= 0 && level <= 28) 
				fdj = level;
			else 
				Ol.C(16777217, "Unsupported level");
        }
		
		public string q()
		{
			return gha;
		}

		public void x(string value)
		{
			gha = value;
		}

		/// <summary>
		/// Returns the whole list in the form TElStringList.Text gives, not one name at a time.
		/// </summary>
		public string s()
		{
			return ghb.Text;
		}

		public string i()
		{
			return O;
		}

		public void i(string value)
		{
			O = value;
		}

		/// <summary>
		/// A flag is true only when every one of its bits is set in ghc. For example, with ghc = 5,
		/// flag 4 gives true and flag 6 gives false. The ghd branch also returns false, so it
		/// yields the same result as an unset bit, and flag 0 always gives true.
		/// </summary>
		public bool U(int flag)
		{
			if ((ghc & flag) == flag)
				return true;
			else if ((ghd & flag) == flag)
				return false;

			return false;
		}

		/// <summary>
		/// Sets the bits on one side and clears them on the other. For example, C(4, true) with ghc
		/// = 0 and ghd = 4 leaves ghc = 4 and ghd = 0.
		/// </summary>
		public void C(int flag, bool enabled)
		{
			if (enabled)
			{
				ghc |= flag;
				ghd &= ~flag;
			}
			else
			{
				ghd |= flag;
				ghc &= ~flag;
			}
		}

		public IkD() : base()
        {
            ghb = new SBStringList.TElStringList();
            u = 0;
            gha = "";
            O = "";
            ghc = 0;
            ghd = 0;
        }

		public override void av()
		{
			// A ref argument must match the parameter type exactly, so ghb goes through an object
			// local and is cast back after Ol.f.
			object list = ghb;
			Ol.f(ref list);
			ghb = (SBStringList.TElStringList)list;
            base.av();
        }
    }


	/// <summary>
	/// Typed list of IkD records; ay makes each new element, and P and B return an element as IkD.
	/// </summary>
	[Ob("ASiCSignatureList", "ASiCSignature")]
    public class IkR : IIs, System.Collections.IList
    {
        public override OW aI()
        {
            return new IkR();
        }

		public override OT ay()
		{
            return new IkD();
        }

		/// <summary>
		/// The cast throws InvalidCastException if the stored item is not an IkD.
		/// </summary>
		public IkD P(int index)
		{
			IkR self = this;
			return (IkD)self.j(index);
		}

        public IkR() : base()
        {
        }

        public override void av()
        {
            base.av();
        }

		/// <summary>
		/// The source is checked for type before the base copies its items.
		/// </summary>
		public override void DI(OW source)
		{
			if (!(source is IkR))
				Ol.x();
			base.DI(source);
        }

        /// <summary>
        /// Same element as P(index), kept under the attribute-marked name B.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public IkD B(int index)
        {
            IkR self = this;
            return self.P(index);
        }
    }

}
