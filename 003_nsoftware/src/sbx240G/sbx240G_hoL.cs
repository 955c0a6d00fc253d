/*
 * Holds the details of one ASiC signature and provides the list type for such entries. hoT fills
 * its type, file name, referenced file names and content type from a container signature, CAdES
 * signature, XAdES signature or timestamp. From the same source it also copies signer, policy and
 * time data. CMS options are kept as two masks, one for bits set and one for bits cleared, and are
 * exposed as named CmsOpt properties through Ry, Ra and t. hoU is the list whose items are hoT,
 * with e and k as typed accessors.
 */
using System;

namespace sbx240G {
	[Yq("ASiCSignature", 8195, "")]
	public class hoT : hhV
	{
		/// <summary>
		/// Signature type: 0 means unknown, 1 to 3 are the mapped container types.
		/// </summary>
		public int x;
		public string Q;
		/// <summary>
		/// Distinct names of the files this signature references, in the order they were found.
		/// </summary>
		public SBStringList.TElStringList H;
		public string fvz;
		/// <summary>
		/// fwa holds option bits explicitly set and p holds bits explicitly cleared; c keeps the
		/// two disjoint.
		/// </summary>
		public int fwa;
		public int p;

		
		/// <summary>
		/// Fills the properties from an ASiC signature.
		/// </summary>
		public void k(SBASiCContainer.TElASiCSignature a, string l)
		{
			// Raw type 0 becomes 3, 1 and 2 keep their values, and any other value becomes 0.
			switch (((int)(a.SignatureType)))
			{
				case 1:
					this.x = 1;
					break;
				case 2:
					this.x = 2;
					break;
				case 0:
					this.x = 3;
					break;
				default:
					this.x = 0;
					break;
			}
			((FF)this).h = SBBufferUtils.__Global.CloneArray(a.Contents);
			Q = a.FileName;
			// A manifest, when present, decides the referenced files. Only without one is the
			// fallback name l added, and then only if it is not empty. H is not cleared here, so
			// names accumulate with what is already listed, and duplicates are skipped.
			if (a.Manifest != null)
			{
				for (int i = 0; i <= (a.Manifest.ReferenceCount - 1); i++)
				{
					if (!((a.Manifest[i].Entry == null) || (H.IndexOf(a.Manifest[i].Entry.FileName) >= 0)))
					{
						H.Add(a.Manifest[i].Entry.FileName);
					}
				}
			}
			else
			{
				if ((!SBStrUtils.__Global.StringIsEmpty(l)) && (H.IndexOf(l) < 0))
				{
					H.Add(l);
				}
			}
		}
		
		
		/// <summary>
		/// Fills the properties from an ASiC CAdES signature.
		/// </summary>
		public void c(SBASiCContainer.TElASiCCAdESSignature a, SBASiCContainer.TElASiCCAdESSignatureEntry l, string o)
		{
			// k runs first. Signer, policy and time fields are read only when both Signature and
			// Signer exist; otherwise they keep their previous values.
			this.k(a, o);
			if ((l.Signature != null) && (l.Signature.Signer != null))
			{
				((FF)this).N = l.Signature.Signer.Issuer.SaveToDNString();
				((FF)this).e = SBBufferUtils.__Global.CloneArray(l.Signature.Signer.SerialNumber);
				this.egl = SBBufferUtils.__Global.CloneArray(l.Signature.Signer.SubjectKeyIdentifier);
				base.x = l.Signature.SigningTime;
				this.fvz = SBStrUtils.__Global.OIDToStr(SBBufferUtils.__Global.CloneArray(l.Signature.ContentType));
				this.egt = hhS.AR(l.Signature.DigestAlgorithm);
				this.egw = SBBufferUtils.__Global.CloneArray(l.Signature.SignaturePolicy.PolicyHash.HashValue);
				this.egx = hhS.AR(l.Signature.SignaturePolicy.PolicyHash.HashAlgorithm);
				this.q = SBStrUtils.__Global.OIDToStr(l.Signature.SignaturePolicy.PolicyIdentifier);
				// Walks the policy qualifiers. A claimed URI sets R through the FF view, and a
				// user notice sets the explicit text, the notice numbers and the organization.
				// When a kind appears more than once, the last one wins.
				for (int i = 0; i <= (l.Signature.SignaturePolicy.QualifierCount - 1); i++)
				{
					if (l.Signature.SignaturePolicy[i].QualifierType == SBASiCContainer.TSBASiCSignSpecificationQualifierType.sgqClaimedURI)
					{
						((FF)this).R = l.Signature.SignaturePolicy[i].URI;
					}
					else
					{
						if (l.Signature.SignaturePolicy[i].QualifierType == SBASiCContainer.TSBASiCSignSpecificationQualifierType.sgqUserNotice)
						{
							this.egz = l.Signature.SignaturePolicy[i].ExplicitText;
							// YF.k is given eha and the notice count before the copy loop fills
							// entries 0 to count - 1.
							this.eha = YF.k(this.eha, l.Signature.SignaturePolicy[i].NoticeNumberCount);
							for (int j = 0; j <= (l.Signature.SignaturePolicy[i].NoticeNumberCount - 1); j++)
							{
								this.eha[j] = l.Signature.SignaturePolicy[i][j];
							}
							this.b = l.Signature.SignaturePolicy[i].Organization;
						}
					}
				}
				// egq records whether the signature carries at least one timestamp.
				this.egq = l.Signature.TimestampCount > 0;
			}
		}
		

		/// <summary>
		/// Fills the properties from an ASiC XAdES signature.
		/// </summary>
		public void v(SBASiCContainer.TElASiCXAdESSignature a, SBASiCContainer.TElASiCXAdESSignatureEntry l, string o)
		{
			// After k, the XAdES references add their file names as well, skipping null entries
			// and names already in H. So H ends up as the union of manifest and signature
			// references.
			this.k(a, o);
			for (int i = 0; i <= (l.ReferenceCount - 1); i++)
			{
				if ((l[i].Entry != null) && (H.IndexOf(l[i].Entry.FileName) < 0))
				{
					H.Add(l[i].Entry.FileName);
				}
			}
			if ((l.Verifier != null) && (l.Verifier.Signature != null) && (l.Verifier.Signature.KeyInfo != null))
			{
				// Only the first X509Data element found in KeyInfo is used. From it, only the
				// first issuer and serial pair and the first subject key identifier are taken.
				for (int i = 0; i <= (l.Verifier.Signature.KeyInfo.Count - 1); i++)
				{
					if (l.Verifier.Signature.KeyInfo[i] is SBXMLSec.TElXMLKeyInfoX509Data)
					{
						SBXMLSec.TElXMLKeyInfoX509Data x509data = l.Verifier.Signature.KeyInfo[i] as SBXMLSec.TElXMLKeyInfoX509Data;
						if (x509data.IssuerSerialCount > 0)
						{
							((FF)this).N = x509data[0].SaveToDNString();
							((FF)this).e = SBBufferUtils.__Global.CloneArray(x509data.get_SerialNumbers(0));
						}
						if (x509data.SKICount > 0)
						{
							this.egl = SBBufferUtils.__Global.CloneArray(x509data.get_SKIs(0));
						}
						break;
					}
				}
			}
			// Signing time and policy are read only when the processor is a TElXAdESVerifier. The
			// policy fields are read only when PolicyId exists.
			if (l.XAdESProcessor is SBXMLAdESIntf.TElXAdESVerifier)
			{
				base.x = (l.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier).SigningTime;
				if ((l.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier).PolicyId != null)
				{
					this.egw = SBBufferUtils.__Global.CloneArray((l.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier).PolicyId.SigPolicyHash.DigestValue);
					this.egx = (l.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier).PolicyId.SigPolicyHash.DigestMethod;
					this.q = (l.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier).PolicyId.SigPolicyId.Identifier;
					this.egy = (l.XAdESProcessor as SBXMLAdESIntf.TElXAdESVerifier).PolicyId.SigPolicyId.Description;
				}
			}
			// The hash algorithm is set whatever kind of processor is present.
			this.egt = hhS.AR(l.HashAlgorithm);
		}
		

		/// <summary>
		/// Fills the properties from an ASiC timestamp.
		/// </summary>
		public void g(SBASiCContainer.TElASiCTimestamp a, string l)
		{
			// For a timestamp, serial number, time and hash algorithm come from TSPInfo when it
			// exists; no issuer name is set here.
			this.k(a, l);
			if (a.TSPInfo != null)
			{
				((FF)this).e = SBBufferUtils.__Global.CloneArray(a.TSPInfo.SerialNumber);
				base.x = a.TSPInfo.Time;
				this.egt = hhS.AR(a.TSPInfo.HashAlgorithm);
			}
		}

		
		protected internal override bool Ry(string a)
		{
			// True when the base knows the name, or when it is one of the CmsOpt names that Ra and
			// t map to a power-of-two bit between 1 and 262144.
			return (((((((((((((((((((base.Ry(a) || YF.g(a, "CmsOptInsertMessageDigests")) || YF.g(a, "CmsOptInsertSigningTime")) || YF.g(a, "CmsOptInsertContentType")) || YF.g(a, "CmsOptUseGeneralizedTimeFormat")) || YF.g(a, "CmsOptIncludeCertToMessage")) || YF.g(a, "CmsOptIncludeCertToAttributes")) || YF.g(a, "CmsOptImzagerMIMCompatibility")) || YF.g(a, "CmsOptForceSigningCertificateV2Usage")) || YF.g(a, "CmsOptAnnexKArchiveTimestampV2Mode")) || YF.g(a, "CmsOptDigitPADSSCompatibility")) || YF.g(a, "CmsOptCompareRDNAsStrings")) || YF.g(a, "CmsOptIgnoreDERReqInArchiveTimestamps")) || YF.g(a, "CmsOptSkipEnvContentInfoOnSigArchival")) || YF.g(a, "CmsOptUseGenericSigAlgorithmOIDs")) || YF.g(a, "CmsOptUsePlainContentForTimestampHashes")) || YF.g(a, "CmsOptUseATSHashIndexV1")) || YF.g(a, "CmsOptCheckATSHashIndexElements")) || YF.g(a, "CmsOptDEREncodeContentForATSv2")) || YF.g(a, "CmsOptUseATSHashIndexV3"));
		}
		
		
		protected internal override string Ra(string a)
		{
			// Each option reads its bit through B and formats the boolean. Names not listed fall
			// through to the base. Example: CmsOptCompareRDNAsStrings tests bit 1024.
			if (YF.g(a, "CmsOptInsertMessageDigests"))
			{
				return Yx.Ah.X().Fp(this.B(1));
			}
			else if (YF.g(a, "CmsOptInsertSigningTime"))
			{
				return Yx.Ah.X().Fp(this.B(2));
			}
			else if (YF.g(a, "CmsOptInsertContentType"))
			{
				return Yx.Ah.X().Fp(this.B(4));
			}
			else if (YF.g(a, "CmsOptUseGeneralizedTimeFormat"))
			{
				return Yx.Ah.X().Fp(this.B(8));
			}
			else if (YF.g(a, "CmsOptIncludeCertToMessage"))
			{
				return Yx.Ah.X().Fp(this.B(16));
			}
			else if (YF.g(a, "CmsOptIncludeCertToAttributes"))
			{
				return Yx.Ah.X().Fp(this.B(32));
			}
			else if (YF.g(a, "CmsOptImzagerMIMCompatibility"))
			{
				return Yx.Ah.X().Fp(this.B(64));
			}
			else if (YF.g(a, "CmsOptForceSigningCertificateV2Usage"))
			{
				return Yx.Ah.X().Fp(this.B(128));
			}
			else if (YF.g(a, "CmsOptAnnexKArchiveTimestampV2Mode"))
			{
				return Yx.Ah.X().Fp(this.B(256));
			}
			else if (YF.g(a, "CmsOptDigitPADSSCompatibility"))
			{
				return Yx.Ah.X().Fp(this.B(512));
			}
			else if (YF.g(a, "CmsOptCompareRDNAsStrings"))
			{
				return Yx.Ah.X().Fp(this.B(1024));
			}
			else if (YF.g(a, "CmsOptIgnoreDERReqInArchiveTimestamps"))
			{
				return Yx.Ah.X().Fp(this.B(2048));
			}
			else if (YF.g(a, "CmsOptSkipEnvContentInfoOnSigArchival"))
			{
				return Yx.Ah.X().Fp(this.B(4096));
			}
			else if (YF.g(a, "CmsOptUseGenericSigAlgorithmOIDs"))
			{
				return Yx.Ah.X().Fp(this.B(8192));
			}
			else if (YF.g(a, "CmsOptUsePlainContentForTimestampHashes"))
			{
				return Yx.Ah.X().Fp(this.B(16384));
			}
			else if (YF.g(a, "CmsOptUseATSHashIndexV1"))
			{
				return Yx.Ah.X().Fp(this.B(32768));
			}
			else if (YF.g(a, "CmsOptCheckATSHashIndexElements"))
			{
				return Yx.Ah.X().Fp(this.B(65536));
			}
			else if (YF.g(a, "CmsOptDEREncodeContentForATSv2"))
			{
				return Yx.Ah.X().Fp(this.B(131072));
			}
			else if (YF.g(a, "CmsOptUseATSHashIndexV3"))
			{
				return Yx.Ah.X().Fp(this.B(262144));
			}
			else
			{
				return base.Ra(a);
			}
		}
		
		
		protected internal override void t(string a, string l)
		{
			// The value is parsed by Yx.Ah.X().g and stored through c, so true puts the bit in fwa
			// and false puts it in p. Unmatched names go to the base setter.
			if (YF.g(a, "CmsOptInsertMessageDigests"))
			{
				this.c(1, Yx.Ah.X().g(l));
			}
			else
			{
				if (YF.g(a, "CmsOptInsertSigningTime"))
				{
					this.c(2, Yx.Ah.X().g(l));
				}
				else
				{
					if (YF.g(a, "CmsOptInsertContentType"))
					{
						this.c(4, Yx.Ah.X().g(l));
					}
					else
					{
						if (YF.g(a, "CmsOptUseGeneralizedTimeFormat"))
						{
							this.c(8, Yx.Ah.X().g(l));
						}
						else
						{
							if (YF.g(a, "CmsOptIncludeCertToMessage"))
							{
								this.c(16, Yx.Ah.X().g(l));
							}
							else
							{
								if (YF.g(a, "CmsOptIncludeCertToAttributes"))
								{
									this.c(32, Yx.Ah.X().g(l));
								}
								else
								{
									if (YF.g(a, "CmsOptImzagerMIMCompatibility"))
									{
										this.c(64, Yx.Ah.X().g(l));
									}
									else
									{
										if (YF.g(a, "CmsOptForceSigningCertificateV2Usage"))
										{
											this.c(128, Yx.Ah.X().g(l));
										}
										else
										{
											if (YF.g(a, "CmsOptAnnexKArchiveTimestampV2Mode"))
											{
												this.c(256, Yx.Ah.X().g(l));
											}
											else
											{
												if (YF.g(a, "CmsOptDigitPADSSCompatibility"))
												{
													this.c(512, Yx.Ah.X().g(l));
												}
												else
												{
													if (YF.g(a, "CmsOptCompareRDNAsStrings"))
													{
														this.c(1024, Yx.Ah.X().g(l));
													}
													else
													{
														if (YF.g(a, "CmsOptIgnoreDERReqInArchiveTimestamps"))
														{
															this.c(2048, Yx.Ah.X().g(l));
														}
														else
														{
															if (YF.g(a, "CmsOptSkipEnvContentInfoOnSigArchival"))
															{
																this.c(4096, Yx.Ah.X().g(l));
															}
															else
															{
																if (YF.g(a, "CmsOptUseGenericSigAlgorithmOIDs"))
																{
																	this.c(8192, Yx.Ah.X().g(l));
																}
																else
																{
																	if (YF.g(a, "CmsOptUsePlainContentForTimestampHashes"))
																	{
																		this.c(16384, Yx.Ah.X().g(l));
																	}
																	else
																	{
																		if (YF.g(a, "CmsOptUseATSHashIndexV1"))
																		{
																			this.c(32768, Yx.Ah.X().g(l));
																		}
																		else
																		{
																			if (YF.g(a, "CmsOptCheckATSHashIndexElements"))
																			{
																				this.c(65536, Yx.Ah.X().g(l));
																			}
																			else
																			{
																				if (YF.g(a, "CmsOptDEREncodeContentForATSv2"))
																				{
																					this.c(131072, Yx.Ah.X().g(l));
																				}
																				else
																				{
																					if (YF.g(a, "CmsOptUseATSHashIndexV3"))
																					{
																						this.c(262144, Yx.Ah.X().g(l));
																					}
																					else
																					{
																						base.t(a, l);
																					}
																				}
																			}
																		}
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		
		
		public override void Fy()
		{
			// The base reset runs first. H is emptied in place rather than replaced.
			base.Fy();
			this.H.Clear();
			this.x = 0;
			this.Q = "";
			this.fvz = "";
			this.fwa = 0;
			this.p = 0;
		}
		
		
		public override Yb Fa()
		{
			return new hoT();
		}
		
		
		public override void Rt(Yb a)
		{
			// Accepts only another hoT; any other type goes to YF.i first. H takes the other
			// list's content through Assign, and the base copy runs last.
			if (!(a is hoT))
			{
				YF.i();
			}
			this.H.Assign((a as hoT).H);
			this.x = (a as hoT).x;
			this.Q = (a as hoT).Q;
			this.fvz = (a as hoT).fvz;
			this.fwa = (a as hoT).fwa;
			this.p = (a as hoT).p;
			base.Rt(a);
		}
		
		
		public int A()
		{
			// Values outside 1 to 3 read as 0.
			switch (this.x)
			{
				case 1:
					return 1;
				case 2:
					return 2;
				case 3:
					return 3;
				default:
					return 0;
			}
		}
		
		
		public void n(int a)
		{
			// Only 1 to 3 pass without reaching YF.A, although Fy and k can store 0.
			if ((a != 1) && ((a != 2) && (a != 3)))
			{
				YF.A(16777219, "Unsupported signature type");
			}
			this.x = a;
		}
		
		
		public void A(int a)
		{
			// Level setter for R that accepts 0 to 28 inclusive; any other value goes to YF.A.
			if ((a >= 0) && (a <= 28))
			{
				this.R = a;
			}
			else
			{
				YF.A(16777217, "Unsupported level");
			}
		}
		
		
		public string d()
		{
			return this.Q;
		}
		
		
		public void P(string a)
		{
			this.Q = a;
		}
		
		
		public string L()
		{
			// Referenced file names in the list's Text form.
			return this.H.Text;
		}
		
		
		public string j()
		{
			return this.fvz;
		}
		
		
		public void k(string a)
		{
			this.fvz = a;
		}
		
		
		public bool B(int a)
		{
			// True only when every bit of a is set in fwa. Both remaining branches return false,
			// so p doesn't change the result, and an option that was never set also reads false.
			// Example: with fwa 3, a 2 gives true and a 4 gives false.
			if ((this.fwa & a) == a)
			{
				return true;
			}
			else
			{
				if ((this.p & a) == a)
				{
					return false;
				}
				else
				{
					return false;
				}
			}
		}
		
		
		public void c(int a, bool l)
		{
			// Moves the bits of a into one mask and out of the other. Example: fwa 5, p 0 and c(4,
			// false) leave fwa 1 and p 4.
			if (l)
			{
				this.fwa |= a;
				this.p &= ~a;
			}
			else
			{
				this.p |= a;
				this.fwa &= ~a;
			}
		}
		
		
		public hoT()
		{
			this.H = new SBStringList.TElStringList();
			this.x = 0;
			this.Q = "";
			this.fvz = "";
			this.fwa = 0;
			this.p = 0;
		}
		
		
		public override void Ft()
		{
			// H is freed through YF.Y, which takes an object by reference, before the base
			// cleanup.
			object list = this.H;
			YF.Y(ref list);
			this.H = (SBStringList.TElStringList)list;
			base.Ft();
		}
	}
	
	
	/// <summary>
	/// List of hoT items. Fx creates new lists and Fs creates new items.
	/// </summary>
	[YG("ASiCSignatureList", "ASiCSignature")]
	public class hoU : hhc, System.Collections.IList
	{
		public override YE Fx()
		{
			return new hoU();
		}
		
		
		public override Yb Fs()
		{
			return new hoT();
		}
		
		
		public hoT e(int a)
		{
			// Casts the item at index a to hoT; k forwards here and is what hoF uses.
			return (hoT)(this.Q(a));
		}
		

		public override void Ft()
		{
			base.Ft();
		}
		
		
		public override void Rx(YE a)
		{
			// Accepts only another hoU; any other type goes to YF.i before the base copy.
			if (!(a is hoU))
			{
				YF.i();
			}
			base.Rx(a);
		}


		public hoT k(int a)
		{
			// Same result as e.
			return this.e(a);
		}
	}
}
