/*
 * Holds the settings for certificate chain validation and applies them to a
 * TElX509CertificateValidator through Y, or to an HTTPS client through g. Certificates, CRLs and
 * OCSP responses arrive through five owned lists. Q pairs each list with a memory storage through
 * hhr: epl with epu, epn with epv, epo with p, epq with epw and eps with epx. Those storages are
 * what Y hands to the validator. FE, FO and Rp read and write the options by configuration name, f
 * restores defaults, and Ft tears everything down.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using sbms = sbx240G.hhS;
using SBBaseClasses;
using SBX509;
using SBCustomCertStorage;
using SBPKCS7;
using SBPKCS7Utils;
using SBCRL;
using SBCRLStorage;
using SBOCSPStorage;
using SBOCSPClient;
using SBCertValidator;
namespace sbx240G
{
	public class hdL : Yn
	{
		/// <summary>
		/// Owned certificate list. epm points at it while a list is set and becomes null after
		/// L(null). The same owned-and-current pairing holds for epn with O, epo with epp, epq with
		/// epr, and eps with ept.
		/// </summary>
		protected hdJ epl;
		protected hdJ epm;
		protected hdJ epn;
		protected hdJ O;
		protected hdJ epo;
		protected hdJ epp;
		protected hdK epq;
		protected hdK epr;
		protected hdU eps;
		protected hdU ept;
		protected TElMemoryCertStorage epu;
		protected TElMemoryCertStorage epv;
		protected TElMemoryCertStorage p;
		protected TElMemoryCRLStorage epw;
		protected TElOCSPResponseStorage epx;
		/// <summary>
		/// GracePeriod option, 0 by default; FO widens it to long when formatting.
		/// </summary>
		protected int epy;
		/// <summary>
		/// Passed to sbms.q right after the validator; f sets it to 1, and it is exposed through h
		/// and VV.
		/// </summary>
		protected int s;
		/// <summary>
		/// epz and eqb have no configuration name and are set only through VC and Vr. The other
		/// flags map to names as follows: q ForceCompleteChainValidation, eqa
		/// TolerateMinorChainIssues, eqc UseSystemCertificates, eqd IgnoreSystemTrust, eqe
		/// UseMicrosoftCTL, G UseEnvStorages, eqf ImplicitlyTrustSelfSignedCertificates, a
		/// IgnoreOCSPNoCheckExtension, eqg PromoteLongOCSPResponses, I
		/// CheckValidityPeriodForTrusted, t ForceCompleteChainValidationForTrusted, y
		/// UseValidationCache, u IgnoreChainLoops, eqh DislikeOpenEndedOCSPs.
		/// </summary>
		protected bool epz;
		protected bool q;
		protected bool eqa;
		protected bool eqb;
		protected bool eqc;
		protected bool eqd;
		protected bool eqe;
		protected bool G;
		protected bool eqf;
		protected bool a;
		protected bool eqg;
		protected bool I;
		protected bool t;
		protected bool y;
		protected bool u;
		protected bool eqh;
		/// <summary>
		/// Shared objects: f passes eqj, eqi and eqk to each new hdY it stores in eql, and g hands
		/// the same three to nc.f.
		/// </summary>
		protected cn eqi;
		protected Lp eqj;
		protected cz eqk;
		protected hdY eql;
		/// <summary>
		/// eqm, eqn and eqo have no configuration name; A and f reset them to 3, 0 and an empty
		/// string.
		/// </summary>
		protected int eqm;
		protected int eqn;
		protected string eqo;
		/// <summary>
		/// Fills the owned epn from list with Rx and points O at epn, never at list itself; null
		/// clears epn and leaves O null. Passing the list O already refers to does nothing, for
		/// example writing back what k() returned.
		/// </summary>
		protected void S(hdJ list)
		{
			if (!object.ReferenceEquals(list, O))
			{
				if (list != null)
				{
					epn.Rx(list);
					O = epn;
				}
				else
				{
					epn.Clear();
					O = null;
				}
			}
		}
		/// <summary>
		/// Same pattern as S, for epo and epp.
		/// </summary>
		protected void r(hdJ list)
		{
			if (!object.ReferenceEquals(list, epp))
			{
				if (list != null)
				{
					epo.Rx(list);
					epp = epo;
				}
				else
				{
					epo.Clear();
					epp = null;
				}
			}
		}
		/// <summary>
		/// Same pattern as S, for the CRL pair epq and epr.
		/// </summary>
		protected void M(hdK list)
		{
			if (!object.ReferenceEquals(list, epr))
			{
				if (list != null)
				{
					epq.Rx(list);
					epr = epq;
				}
				else
				{
					epq.Clear();
					epr = null;
				}
			}
		}
		/// <summary>
		/// Same pattern as S, for the OCSP pair eps and ept.
		/// </summary>
		protected void h(hdU list)
		{
			if (!object.ReferenceEquals(list, ept))
			{
				if (list != null)
				{
					eps.Rx(list);
					ept = eps;
				}
				else
				{
					eps.Clear();
					ept = null;
				}
			}
		}
		/// <summary>
		/// Same pattern as S, for epl and epm.
		/// </summary>
		protected void L(hdJ list)
		{
			if (!object.ReferenceEquals(list, epm))
			{
				if (list != null)
				{
					epl.Rx(list);
					epm = epl;
				}
				else
				{
					epl.Clear();
					epm = null;
				}
			}
		}
		/// <summary>
		/// Each current reference starts at its owned list. eql starts null, which f's null check
		/// skips, before f builds it and sets the defaults.
		/// </summary>
		public hdL() : base()
		{
			epl = new hdJ();
			epn = new hdJ();
			epo = new hdJ();
			epq = new hdK();
			eps = new hdU();
			this.epm = epl;
			this.O = epn;
			this.epp = epo;
			this.epr = epq;
			this.ept = eps;
			this.epu = new TElMemoryCertStorage((TSBComponentBase)null);
			this.epv = new TElMemoryCertStorage((TSBComponentBase)null);
			this.p = new TElMemoryCertStorage((TSBComponentBase)null);
			this.epw = new TElMemoryCRLStorage();
			this.epx = new TElOCSPResponseStorage();
			this.eqi = new cn();
			this.eqj = new Lp();
			this.eqk = new cz();
			this.eql = null;
			f();
		}
		/// <summary>
		/// Passes every owned object to YF.Y by ref, storing back the result, and nulls the five
		/// current references before base.Ft. eql is handled first, ahead of eqi, eqj and eqk,
		/// which were given to its constructor.
		/// </summary>
		override public void Ft()
		{
			object item = eql;
			YF.Y(ref item);
			eql = (hdY)item;
			item = epu;
			YF.Y(ref item);
			epu = (TElMemoryCertStorage)item;
			item = epv;
			YF.Y(ref item);
			epv = (TElMemoryCertStorage)item;
			item = p;
			YF.Y(ref item);
			p = (TElMemoryCertStorage)item;
			item = epw;
			YF.Y(ref item);
			epw = (TElMemoryCRLStorage)item;
			item = epx;
			YF.Y(ref item);
			epx = (TElOCSPResponseStorage)item;
			item = epl;
			YF.Y(ref item);
			epl = (hdJ)item;
			item = epn;
			YF.Y(ref item);
			epn = (hdJ)item;
			item = epo;
			YF.Y(ref item);
			epo = (hdJ)item;
			item = epq;
			YF.Y(ref item);
			epq = (hdK)item;
			item = eps;
			YF.Y(ref item);
			eps = (hdU)item;
			this.epm = null;
			this.O = null;
			this.epp = null;
			this.epr = null;
			this.ept = null;
			item = eqi;
			YF.Y(ref item);
			eqi = (cn)item;
			item = eqj;
			YF.Y(ref item);
			eqj = (Lp)item;
			item = eqk;
			YF.Y(ref item);
			eqk = (cz)item;
			base.Ft();
		}
		/// <summary>
		/// Resets to defaults without replacing the lists or storages: their contents are cleared,
		/// eqi, eqj and eqk are reset through their own methods, and eql is rebuilt over them. The
		/// current references epm, O, epp, epr and ept are left alone, so one that was set to null
		/// stays null.
		/// </summary>
		public void f()
		{
			epl.Clear();
			epn.Clear();
			epo.Clear();
			this.epq.Clear();
			this.eps.Clear();
			this.epu.Clear();
			this.epv.Clear();
			this.p.Clear();
			this.epw.Clear();
			this.epx.Clear();
			this.eqi.P();
			this.eqj.P();
			this.eqk.vv();
			if (eql != null)
			{
				object item = eql;
				YF.Y(ref item);
				eql = (hdY)item;
			}
			this.eql = new hdY(this.eqj, this.eqi, this.eqk, this);
			// Defaults: GracePeriod 0, s 1, and true for ForceCompleteChainValidation,
			// UseSystemCertificates, CheckValidityPeriodForTrusted,
			// ForceCompleteChainValidationForTrusted and UseValidationCache; every other flag is
			// false.
			this.epy = 0;
			this.s = 1;
			this.epz = false;
			this.q = true;
			this.eqa = false;
			this.eqb = false;
			this.eqc = true;
			this.eqd = false;
			this.eqe = false;
			this.G = false;
			this.eqf = false;
			this.a = false;
			this.eqg = false;
			this.I = true;
			this.t = true;
			this.u = false;
			this.eqh = false;
			this.eqm = 3;
			this.eqn = 0;
			this.eqo = "";
			this.y = true;
		}
		/// <summary>
		/// Passes the storages in the order epu, p, epw, epx, epv, which differs from declaration
		/// order, so this argument list must follow sbms.q's parameters. TolerateMinorChainIssues
		/// (eqa) forces the fourth argument to true; otherwise eqb is passed. For example, eqa
		/// false with eqb true gives true.
		/// </summary>
		public void Y(SBCertValidator.TElX509CertificateValidator validator)
		{
			sbms.q(validator, s, epz, !eqa ? eqb : true, epy, eqc, eqd, eqe, epu, p, epw, epx, epv, eqk.vf(), eqk.vs(), eqk.vO());
			validator.ImplicitlyTrustSelfSignedCertificates = this.eqf;
			validator.IgnoreOCSPNoCheckExtension = this.a;
			validator.PromoteLongOCSPResponses = eqg;
			validator.CheckValidityPeriodForTrusted = I;
			validator.ForceCompleteChainValidationForTrusted = t;
			validator.CacheValidationResults = y;
			validator.IgnoreChainLoops = u;
			validator.DislikeOpenEndedOCSPs = eqh;
			validator.UseEnvStorages = G;
		}
		/// <summary>
		/// Hands nc.f the client together with the same eqj, eqi and eqk that eql was built with.
		/// Not the parameterless g, which passes epq and epw to hhr.J.
		/// </summary>
		public void g(SBHTTPSClient.TElHTTPSClient client)
		{
			nc.f(client, eqj, eqi, eqk);
		}
		/// <summary>
		/// Recognizes 15 option names at all times, and the eight Chain* names only while Y() is
		/// non-null; FO must accept the same set.
		/// </summary>
		virtual public bool FE(string name)
		{
			bool known = YF.g(name, "GracePeriod") || YF.g(name, "ForceCompleteChainValidation") || YF.g(name, "TolerateMinorChainIssues") || YF.g(name, "UseSystemCertificates") || YF.g(name, "IgnoreSystemTrust") || YF.g(name, "UseMicrosoftCTL") || YF.g(name, "UseEnvStorages") || YF.g(name, "ImplicitlyTrustSelfSignedCertificates") || YF.g(name, "IgnoreOCSPNoCheckExtension") || YF.g(name, "PromoteLongOCSPResponses") || YF.g(name, "CheckValidityPeriodForTrusted") || YF.g(name, "ForceCompleteChainValidationForTrusted") || YF.g(name, "UseValidationCache") || YF.g(name, "IgnoreChainLoops") || YF.g(name, "DislikeOpenEndedOCSPs");
			if ((!known) && Y() != null)
			{
				known = YF.g(name, "ChainInterimResult") || YF.g(name, "ChainInterimDetails") || YF.g(name, "ChainCurrentCert") || YF.g(name, "ChainCurrentCACert") || YF.g(name, "ChainCurrentCRLSize") || YF.g(name, "ChainCurrentCRL") || YF.g(name, "ChainCurrentOCSP") || YF.g(name, "ChainCurrentOCSPSigner");
			}
			return known;
		}
		/// <summary>
		/// Formats each option through Yx.Ah.X().Fp, widening GracePeriod and the integer Chain
		/// values to long. Chain* names read eql's current state: ChainCurrentCert,
		/// ChainCurrentCACert and ChainCurrentOCSPSigner go through sbms.AP, ChainCurrentCRL
		/// through sbms.Aj, and ChainCurrentOCSP through sbms.As.
		/// </summary>
		virtual public string FO(string name)
		{
			string result = default(string);
			if (YF.g(name, "GracePeriod"))
			{
				result = Yx.Ah.X().Fp((long)epy);
			}
			else
			{
				if (YF.g(name, "ForceCompleteChainValidation"))
				{
					result = Yx.Ah.X().Fp(q);
				}
				else
				{
					if (YF.g(name, "TolerateMinorChainIssues"))
					{
						result = Yx.Ah.X().Fp(eqa);
					}
					else
					{
						if (YF.g(name, "UseSystemCertificates"))
						{
							result = Yx.Ah.X().Fp(eqc);
						}
						else
						{
							if (YF.g(name, "IgnoreSystemTrust"))
							{
								result = Yx.Ah.X().Fp(eqd);
							}
							else
							{
								if (YF.g(name, "UseMicrosoftCTL"))
								{
									result = Yx.Ah.X().Fp(eqe);
								}
								else
								{
									if (YF.g(name, "UseEnvStorages"))
									{
										result = Yx.Ah.X().Fp(G);
									}
									else
									{
										if (YF.g(name, "ImplicitlyTrustSelfSignedCertificates"))
										{
											result = Yx.Ah.X().Fp(eqf);
										}
										else
										{
											if (YF.g(name, "IgnoreOCSPNoCheckExtension"))
											{
												result = Yx.Ah.X().Fp(a);
											}
											else
											{
												if (YF.g(name, "PromoteLongOCSPResponses"))
												{
													result = Yx.Ah.X().Fp(eqg);
												}
												else
												{
													if (YF.g(name, "CheckValidityPeriodForTrusted"))
													{
														result = Yx.Ah.X().Fp(I);
													}
													else
													{
														if (YF.g(name, "ForceCompleteChainValidationForTrusted"))
														{
															result = Yx.Ah.X().Fp(t);
														}
														else
														{
															if (YF.g(name, "UseValidationCache"))
															{
																result = Yx.Ah.X().Fp(y);
															}
															else
															{
																if (YF.g(name, "IgnoreChainLoops"))
																{
																	result = Yx.Ah.X().Fp(u);
																}
																else
																{
																	if (YF.g(name, "DislikeOpenEndedOCSPs"))
																	{
																		result = Yx.Ah.X().Fp(eqh);
																	}
																	else
																	{
																		if (Y() != null)
																		{
																			if (YF.g(name, "ChainInterimResult"))
																			{
																				result = Yx.Ah.X().Fp((long)Y().S());
																			}
																			else
																			{
																				if (YF.g(name, "ChainInterimDetails"))
																				{
																					result = Yx.Ah.X().Fp((long)Y().k());
																				}
																				else
																				{
																					if (YF.g(name, "ChainCurrentCert"))
																					{
																						result = Yx.Ah.X().Fp(sbms.AP(Y().f()));
																					}
																					else
																					{
																						if (YF.g(name, "ChainCurrentCACert"))
																						{
																							result = Yx.Ah.X().Fp(sbms.AP(Y().A()));
																						}
																						else
																						{
																							if (YF.g(name, "ChainCurrentCRLSize"))
																							{
																								result = Yx.Ah.X().Fp((long)Y().Q().CRLSize);
																							}
																							else
																							{
																								if (YF.g(name, "ChainCurrentCRL"))
																								{
																									result = Yx.Ah.X().Fp(sbms.Aj(Y().Q()));
																								}
																								else
																								{
																									if (YF.g(name, "ChainCurrentOCSP"))
																									{
																										result = Yx.Ah.X().Fp(sbms.As(Y().X()));
																									}
																									else
																									{
																										if (YF.g(name, "ChainCurrentOCSPSigner"))
																										{
																											result = Yx.Ah.X().Fp(sbms.AP(Y().g()));
																										}
																										else
																										{
																											YF.Q("Unknown config property name: " + name);
																										}
																									}
																								}
																							}
																						}
																					}
																				}
																			}
																		}
																		else
																		{
																			YF.Q("Unknown config property name: " + name);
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
			return result;
		}
		/// <summary>
		/// Parses GracePeriod and the two writable Chain values with Yx.Ah.X().j and the flags with
		/// Yx.Ah.X().g, then stores each through its setter method. The exceptions are
		/// IgnoreChainLoops and DislikeOpenEndedOCSPs, which go straight into u and eqh.
		/// </summary>
		virtual public void Rp(string name, string value)
		{
			if (YF.g(name, "GracePeriod"))
			{
				VM(Yx.Ah.X().j(value));
			}
			else
			{
				if (YF.g(name, "ForceCompleteChainValidation"))
				{
					Vh(Yx.Ah.X().g(value));
				}
				else
				{
					if (YF.g(name, "TolerateMinorChainIssues"))
					{
						VN(Yx.Ah.X().g(value));
					}
					else
					{
						if (YF.g(name, "UseSystemCertificates"))
						{
							VI(Yx.Ah.X().g(value));
						}
						else
						{
							if (YF.g(name, "IgnoreSystemTrust"))
							{
								VL(Yx.Ah.X().g(value));
							}
							else
							{
								if (YF.g(name, "UseMicrosoftCTL"))
								{
									VK(Yx.Ah.X().g(value));
								}
								else
								{
									if (YF.g(name, "UseEnvStorages"))
									{
										VY(Yx.Ah.X().g(value));
									}
									else
									{
										if (YF.g(name, "ImplicitlyTrustSelfSignedCertificates"))
										{
											Vg(Yx.Ah.X().g(value));
										}
										else
										{
											if (YF.g(name, "IgnoreOCSPNoCheckExtension"))
											{
												VA(Yx.Ah.X().g(value));
											}
											else
											{
												if (YF.g(name, "PromoteLongOCSPResponses"))
												{
													VO(Yx.Ah.X().g(value));
												}
												else
												{
													if (YF.g(name, "CheckValidityPeriodForTrusted"))
													{
														Vj(Yx.Ah.X().g(value));
													}
													else
													{
														if (YF.g(name, "ForceCompleteChainValidationForTrusted"))
														{
															VD(Yx.Ah.X().g(value));
														}
														else
														{
															if (YF.g(name, "UseValidationCache"))
															{
																VU(Yx.Ah.X().g(value));
															}
															else
															{
																if (YF.g(name, "IgnoreChainLoops"))
																{
																	u = Yx.Ah.X().g(value);
																}
																else
																{
																	if (YF.g(name, "DislikeOpenEndedOCSPs"))
																	{
																		eqh = Yx.Ah.X().g(value);
																	}
																	else
																	{
																		if (Y() != null)
																		{
																			if (YF.g(name, "ChainInterimResult"))
																			{
																				Y().f(Yx.Ah.X().j(value));
																			}
																			else
																			{
																				if (YF.g(name, "ChainInterimDetails"))
																				{
																					Y().T(Yx.Ah.X().j(value));
																				}
																				else
																				{
																					// Only ChainInterimResult and ChainInterimDetails
																					// are writable. The six other Chain* names end here
																					// even though FE reports them as known.
																					YF.Q("Unknown config property name: " + name);
																				}
																			}
																		}
																		else
																		{
																			YF.Q("Unknown config property name: " + name);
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
		/// <summary>
		/// Resets only eqo, eqm and eqn, to the values f gives them; not to be confused with the
		/// A(hdJ) setter.
		/// </summary>
		public void A()
		{
			eqo = "";
			eqm = 3;
			eqn = 0;
		}
		/// <summary>
		/// Empties the five storages but leaves the lists and their entries untouched.
		/// </summary>
		virtual public void bu()
		{
			this.epu.Clear();
			this.epv.Clear();
			this.p.Clear();
			this.epw.Clear();
			this.epx.Clear();
		}
		/// <summary>
		/// Pairs every list with its storage through hhr, always passing true: the three
		/// certificate lists go through hhr.Y, the CRL list through hhr.J and the OCSP list through
		/// hhr.W. X and g do the same for just epo with p and epq with epw.
		/// </summary>
		public void Q()
		{
			hhr.Y(epl, epu, true);
			hhr.Y(this.epn, epv, true);
			hhr.Y(this.epo, p, true);
			hhr.J(epq, epw, true);
			hhr.W(eps, epx, true);
		}
		public void X()
		{
			hhr.Y(this.epo, this.p, true);
		}
		public void g()
		{
			hhr.J(epq, this.epw, true);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public hdY Y()
		{
			return eql;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public hdJ S()
		{
			return epm;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void A(hdJ value)
		{
			L(value);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public hdJ k()
		{
			return O;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void j(hdJ value)
		{
			S(value);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public hdJ i()
		{
			return epp;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void U(hdJ value)
		{
			r(value);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public hdK M()
		{
			return epr;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void Q(hdK value)
		{
			M(value);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public hdU j()
		{
			return ept;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void VS(hdU value)
		{
			h(value);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int h()
		{
			return s;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void VV(int value)
		{
			this.s = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool L()
		{
			return epz;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void VC(bool value)
		{
			this.epz = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool B()
		{
			return eqb;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void Vr(bool value)
		{
			this.eqb = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public cn v()
		{
			return this.eqi;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public Lp n()
		{
			return this.eqj;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public cz Cf()
		{
			return this.eqk;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int CC()
		{
			return this.eqm;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void Vw(int value)
		{
			this.eqm = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int CE()
		{
			return this.eqn;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void Vb(int value)
		{
			this.eqn = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public string CO()
		{
			return eqo;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void VE(string value)
		{
			this.eqo = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public int CA()
		{
			return epy;
		}
		/// <summary>
		/// Stores the value as given, with no range check; Rp reaches it for GracePeriod.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void VM(int value)
		{
			this.epy = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool CQ()
		{
			return this.q;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void Vh(bool value)
		{
			this.q = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool CX()
		{
			return eqa;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void VN(bool value)
		{
			this.eqa = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool CD()
		{
			return eqc;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void VI(bool value)
		{
			this.eqc = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool Cg()
		{
			return eqd;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void VL(bool value)
		{
			this.eqd = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool CY()
		{
			return eqe;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void VK(bool value)
		{
			this.eqe = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool Cw()
		{
			return G;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void VY(bool value)
		{
			this.G = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool CS()
		{
			return this.eqf;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void Vg(bool value)
		{
			this.eqf = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool Ck()
		{
			return this.a;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void VA(bool value)
		{
			this.a = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool Ci()
		{
			return eqg;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void VO(bool value)
		{
			this.eqg = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool Ct()
		{
			return this.I;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void Vj(bool value)
		{
			this.I = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool Cp()
		{
			return this.t;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void VD(bool value)
		{
			this.t = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool CM()
		{
			return y;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void VU(bool value)
		{
			this.y = value;
		}
	}
}
