/*
 * Converts between three kinds of SAML assertion statement and one flat set of string and int
 * fields, so a statement can be read, edited as text and rebuilt. b inspects the runtime type of a
 * statement, clears the fields through J and fills only those that belong to that kind. gH reads
 * statementType to choose which element to create and fills it from the same fields. Lists such as
 * authorities and actions are held as CRLF-separated text, and gH parses that text back, so values
 * written through the setters must keep the line formats that b produces.
 */
using System;

namespace sbx240K
{
	public class dGL : Qm
	{
		protected internal string sessionNotOnOrAfter;

		/// <summary>
		/// Authenticating authorities as one string, with CRLF between entries and none after the
		/// last.
		/// </summary>
		protected internal string authenticatingAuthorities;

		protected internal string authnInstant;

		protected internal string authnContextClassRef;

		protected internal string sessionIndex;

		protected internal string dnsName;

		protected internal string resource;

		protected internal string evidence;

		protected internal string authnContextDecl;

		/// <summary>
		/// Authorization decision as an int, mapped from the element by dtu.jx and back by dtu.jj.
		/// </summary>
		protected internal int decision;

		protected internal string address;

		/// <summary>
		/// One action per line in the form Namespace=...;Value=..., with lines joined by CRLF. gH
		/// rejects any line that does not split into exactly two key=value parts.
		/// </summary>
		protected internal string actions;

		/// <summary>
		/// 0 means an authentication statement, 1 an attribute statement and 2 an authorization
		/// decision. b sets it, and gH returns null for any other value.
		/// </summary>
		protected internal int statementType;

		/// <summary>
		/// Set to "v1" or "v2" by b. gH picks sacV2 only for a match with "v2" and sacV1 for
		/// anything else, including empty.
		/// </summary>
		protected internal string authnContextChoice;

		protected internal string authnContextDeclRef;

		public override Qm vS()
		{
			return new dGL();
		}

		/// <summary>
		/// Copies all fifteen fields from another dGL through its wrapper getters.
		/// </summary>
		public override void YB(Qm f)
		{
			if (!(f is dGL))
			{
				Qe.Q();
			}
			this.sessionNotOnOrAfter = (f as dGL).Ju();
			this.authenticatingAuthorities = (f as dGL).JO();
			this.authnInstant = (f as dGL).JS();
			this.authnContextClassRef = (f as dGL).Jk();
			this.sessionIndex = (f as dGL).JR();
			this.dnsName = (f as dGL).JD();
			this.resource = (f as dGL).Jp();
			this.evidence = (f as dGL).Jl();
			this.authnContextDecl = (f as dGL).JC();
			this.decision = (f as dGL).Jv();
			this.address = (f as dGL).JE();
			this.actions = (f as dGL).Jw();
			this.statementType = (f as dGL).Jn();
			this.authnContextChoice = (f as dGL).JH();
			this.authnContextDeclRef = (f as dGL).Jt();
		}

		/// <summary>
		/// The handler g is not used while reading. A statement of any other type still gets
		/// cleared strings, but statementType and decision keep their earlier values, because J
		/// does not reset ints.
		/// </summary>
		public void b(SBXMLSAMLCore.TElSAMLStatementAbstractType f, SBXMLSAMLCore.TElSAMLSecurityHandler g)
		{
			dGL self = this;
			if (!(f is SBXMLSAMLCore.TElSAMLStatementAbstractType))
			{
				Qe.Q();
			}
			// Clearing first keeps fields of a different statement kind, read earlier into this
			// instance, from carrying over.
			self.J();
			if (f is SBXMLSAMLCore.TElSAMLAuthnStatementElement)
			{
				this.statementType = 0;
				SBXMLSAMLCore.TElSAMLAuthnStatementElement tElSAMLAuthnStatementElement = f as SBXMLSAMLCore.TElSAMLAuthnStatementElement;
				this.authnInstant = Qe.M(tElSAMLAuthnStatementElement.AuthnInstant);
				this.sessionIndex = tElSAMLAuthnStatementElement.SessionIndex;
				this.sessionNotOnOrAfter = Qe.M(tElSAMLAuthnStatementElement.SessionNotOnOrAfter);
				if (tElSAMLAuthnStatementElement.SubjectLocality != null)
				{
					this.address = tElSAMLAuthnStatementElement.SubjectLocality.Address;
					this.dnsName = tElSAMLAuthnStatementElement.SubjectLocality.DNSName;
				}
				// Any choice other than sacV1 is recorded as "v2".
				if (tElSAMLAuthnStatementElement.AuthnContext.Choice == SBXMLSAMLCore.TSBSAMLAuthnContextChoice.sacV1)
				{
					this.authnContextChoice = "v1";
				}
				else
				{
					this.authnContextChoice = "v2";
				}
				this.authnContextClassRef = tElSAMLAuthnStatementElement.AuthnContext.AuthnContextClassRef;
				this.authnContextDeclRef = tElSAMLAuthnStatementElement.AuthnContext.AuthnContextDeclRef;
				this.authenticatingAuthorities = "";
				// When no AuthnContextDecl is present, authnContextDecl stays empty from J().
				if (tElSAMLAuthnStatementElement.AuthnContext.AuthnContextDecl != null)
				{
					this.authnContextDecl = tElSAMLAuthnStatementElement.AuthnContext.AuthnContextDecl.TextValue;
				}
				// Joins the authorities with CRLF separators. For example, "idp1" and "idp2"
				// become "idp1\r\nidp2".
				for (int i = 0; i < tElSAMLAuthnStatementElement.AuthnContext.AuthenticatingAuthorities.Count; i++)
				{
					this.authenticatingAuthorities += tElSAMLAuthnStatementElement.AuthnContext.AuthenticatingAuthorities[i];
					if (i < tElSAMLAuthnStatementElement.AuthnContext.AuthenticatingAuthorities.Count - 1)
					{
						this.authenticatingAuthorities += "\r\n";
					}
				}
			}
			else
			{
				// For attribute statements only the kind is recorded. None of their content is
				// copied into the fields.
				if (f is SBXMLSAMLCore.TElSAMLAttributeStatementElement)
				{
					this.statementType = 1;
				}
				else
				{
					if (f is SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement)
					{
						this.statementType = 2;
						SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement tElSAMLAuthzDecisionStatementElement = f as SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement;
						this.resource = tElSAMLAuthzDecisionStatementElement.Resource;
						this.decision = dtu.jx(tElSAMLAuthzDecisionStatementElement.Decision);
						// When no Evidence element is present, evidence stays empty from J().
						if (tElSAMLAuthzDecisionStatementElement.Evidence != null)
							this.evidence = tElSAMLAuthzDecisionStatementElement.Evidence.TextValue;
						this.actions = "";
						// Each action adds a line. An action with namespace "ns" and value "read"
						// becomes "Namespace=ns;Value=read", and a second action follows after
						// CRLF.
						for (int i = 0; i < tElSAMLAuthzDecisionStatementElement.ActionCount; i++)
						{
							SBXMLSAMLCore.TElSAMLActionElement tElSAMLActionElement = tElSAMLAuthzDecisionStatementElement[i];
							this.actions = string.Concat(new string[]
							{
								this.actions,
								"Namespace=",
								tElSAMLActionElement._Namespace,
								";Value=",
								tElSAMLActionElement.Value
							});
							if (i < tElSAMLAuthzDecisionStatementElement.ActionCount - 1)
							{
								this.actions += "\r\n";
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds a new statement element from the fields, chosen by statementType. The handler f
		/// is not used.
		/// </summary>
		public SBXMLSAMLCore.TElSAMLStatementAbstractType gH(SBXMLSAMLCore.TElSAMLSecurityHandler f)
		{
			SBXMLSAMLCore.TElSAMLStatementAbstractType tElSAMLStatementAbstractType = null;
			if (this.statementType == 0)
			{
				SBXMLSAMLCore.TElSAMLAuthnStatementElement tElSAMLAuthnStatementElement = new SBXMLSAMLCore.TElSAMLAuthnStatementElement();
				tElSAMLStatementAbstractType = tElSAMLAuthnStatementElement;
				// When Qe.W holds for the stored text, the instant becomes the current UTC time,
				// and the session end becomes that time plus one hour.
				if (Qe.W(this.authnInstant))
				{
					tElSAMLAuthnStatementElement.AuthnInstant = SBDateUtils.__Global.DateTimeUtcNow();
				}
				else
				{
					tElSAMLAuthnStatementElement.AuthnInstant = Qe.N(this.authnInstant);
				}
				if (Qe.W(this.sessionNotOnOrAfter))
				{
					tElSAMLAuthnStatementElement.SessionNotOnOrAfter = SBDateUtils.__Global.DateTimeAddHours(SBDateUtils.__Global.DateTimeUtcNow(), 1);
				}
				else
				{
					tElSAMLAuthnStatementElement.SessionNotOnOrAfter = Qe.N(this.sessionNotOnOrAfter);
				}
				tElSAMLAuthnStatementElement.SessionIndex = this.sessionIndex;
				// A SubjectLocality is created only if an address or a DNS name is present, and
				// both are then copied even if one is empty.
				if (!Qe.W(this.address) || !Qe.W(this.dnsName))
				{
					tElSAMLAuthnStatementElement.SubjectLocality = new SBXMLSAMLCore.TElSAMLSubjectLocalityElement();
					tElSAMLAuthnStatementElement.SubjectLocality.Address = this.address;
					tElSAMLAuthnStatementElement.SubjectLocality.DNSName = this.dnsName;
				}
				if (SBStrUtils.__Global.StringEquals(this.authnContextChoice, "v2", true))
				{
					tElSAMLAuthnStatementElement.AuthnContext.Choice = SBXMLSAMLCore.TSBSAMLAuthnContextChoice.sacV2;
				}
				else
				{
					tElSAMLAuthnStatementElement.AuthnContext.Choice = SBXMLSAMLCore.TSBSAMLAuthnContextChoice.sacV1;
				}
				tElSAMLAuthnStatementElement.AuthnContext.AuthnContextClassRef = this.authnContextClassRef;
				tElSAMLAuthnStatementElement.AuthnContext.AuthnContextDeclRef = this.authnContextDeclRef;
				if (!Qe.W(this.authnContextDecl))
				{
					tElSAMLAuthnStatementElement.AuthnContext.AuthnContextDecl = new SBXMLSAMLCore.TElSAMLElement();
					tElSAMLAuthnStatementElement.AuthnContext.AuthnContextDecl.TextValue = this.authnContextDecl;
				}
				// The authority list is cleared before entries are added, so the result holds only
				// the lines read back from the text.
				tElSAMLAuthnStatementElement.AuthnContext.AuthenticatingAuthorities.Clear();
				string[] authorities = dtu.jv(this.authenticatingAuthorities);
				for (int i = 0; i < ((authorities != null) ? authorities.Length : 0); i++)
				{
					tElSAMLAuthnStatementElement.AuthnContext.AuthenticatingAuthorities.Add(authorities[i]);
				}
			}
			else
			{
				if (this.statementType == 1)
				{
					tElSAMLStatementAbstractType = new SBXMLSAMLCore.TElSAMLAttributeStatementElement();
				}
				else
				{
					if (this.statementType == 2)
					{
						SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement tElSAMLAuthzDecisionStatementElement = new SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement();
						tElSAMLStatementAbstractType = tElSAMLAuthzDecisionStatementElement;
						tElSAMLAuthzDecisionStatementElement.Resource = this.resource;
						tElSAMLAuthzDecisionStatementElement.Decision = dtu.jj(this.decision);
						// An Evidence element is created only for non-empty evidence text. Null
						// and "" both leave it unset.
						if (((this.evidence != null) ? this.evidence.Length : 0) > 0)
						{
							tElSAMLAuthzDecisionStatementElement.Evidence = new SBXMLSAMLCore.TElSAMLEvidenceElement();
							tElSAMLAuthzDecisionStatementElement.Evidence.TextValue = this.evidence;
						}
						string[] lines = dtu.jv(this.actions);
						for (int i = 0; i < ((lines != null) ? lines.Length : 0); i++)
						{
							// The action is added before its line is parsed, so the catch below
							// knows which index to remove if the line is bad.
							int actionIndex = tElSAMLAuthzDecisionStatementElement.AddAction();
							try
							{
								// "Namespace=ns;Value=read" splits into two halves. Each half must
								// split into exactly two pieces at '=', or Qr 1048580 is thrown.
								string[] parts = Qe.f(lines[i], ';', true);
								int partCount;
								if (parts != null)
								{
									partCount = parts.Length;
								}
								else
								{
									partCount = 0;
								}
								if (partCount != 2)
								{
									throw new Qr(1048580, "Invalid value");
								}
								string[] pair = Qe.f(parts[0], '=', true);
								int firstPairCount;
								if (pair != null)
								{
									firstPairCount = pair.Length;
								}
								else
								{
									firstPairCount = 0;
								}
								if (firstPairCount != 2)
								{
									throw new Qr(1048580, "Invalid value");
								}
								// Keys are compared after lowercasing, so "NAMESPACE" and "Value"
								// are accepted, and the two halves may come in either order.
								if (SBStrUtils.__Global.StringEquals("namespace", SBStrUtils.__Global.StringToLower(pair[0])))
								{
									tElSAMLAuthzDecisionStatementElement[actionIndex]._Namespace = pair[1];
								}
								else
								{
									if (SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(pair[0])))
									{
										tElSAMLAuthzDecisionStatementElement[actionIndex].Value = pair[1];
									}
									else
									{
										throw new Qr(1048580, "Invalid value");
									}
								}
								pair = Qe.f(parts[1], '=', true);
								int secondPairCount;
								if (pair != null)
								{
									secondPairCount = pair.Length;
								}
								else
								{
									secondPairCount = 0;
								}
								if (secondPairCount != 2)
								{
									throw new Qr(1048580, "Invalid value");
								}
								if (SBStrUtils.__Global.StringEquals("namespace", SBStrUtils.__Global.StringToLower(pair[0])))
								{
									tElSAMLAuthzDecisionStatementElement[actionIndex]._Namespace = pair[1];
								}
								else
								{
									if (SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(pair[0])))
									{
										tElSAMLAuthzDecisionStatementElement[actionIndex].Value = pair[1];
									}
									else
									{
										throw new Qr(1048580, "Invalid value");
									}
								}
							}
							catch (Exception)
							{
								// Only the action for the failing line is removed. Actions from
								// earlier lines stay on the element, and the exception still
								// propagates to the caller.
								tElSAMLAuthzDecisionStatementElement.RemoveAction(actionIndex);
								throw;
							}
						}
					}
				}
			}
			return tElSAMLStatementAbstractType;
		}

		/// <summary>
		/// Sets every string field to "". statementType and decision are left unchanged.
		/// </summary>
		public void J()
		{
			this.sessionNotOnOrAfter = "";
			this.authenticatingAuthorities = "";
			this.authnInstant = "";
			this.authnContextClassRef = "";
			this.sessionIndex = "";
			this.dnsName = "";
			this.resource = "";
			this.evidence = "";
			this.authnContextDecl = "";
			this.address = "";
			this.actions = "";
			this.authnContextChoice = "";
			this.authnContextDeclRef = "";
		}

		public string b()
		{
			return this.sessionNotOnOrAfter;
		}

		public void gS(string f)
		{
			this.sessionNotOnOrAfter = f;
		}

		public string M()
		{
			return this.authenticatingAuthorities;
		}

		public void go(string f)
		{
			this.authenticatingAuthorities = f;
		}

		public string u()
		{
			return this.authnInstant;
		}

		public void gn(string f)
		{
			this.authnInstant = f;
		}

		public string O()
		{
			return this.authnContextClassRef;
		}

		public void gU(string f)
		{
			this.authnContextClassRef = f;
		}

		public string k()
		{
			return this.sessionIndex;
		}

		public void gm(string f)
		{
			this.sessionIndex = f;
		}

		public string R()
		{
			return this.dnsName;
		}

		public void ge(string f)
		{
			this.dnsName = f;
		}

		public string E()
		{
			return this.resource;
		}

		public void gl(string f)
		{
			this.resource = f;
		}

		public string Jq()
		{
			return this.evidence;
		}

		public void gf(string f)
		{
			this.evidence = f;
		}

		public string JJ()
		{
			return this.authnContextDecl;
		}

		public void gr(string f)
		{
			this.authnContextDecl = f;
		}

		public int Jx()
		{
			return this.decision;
		}

		public void gq(int f)
		{
			this.decision = f;
		}

		public string Jb()
		{
			return this.address;
		}

		public void gw(string f)
		{
			this.address = f;
		}

		public string Jg()
		{
			return this.actions;
		}

		public void gB(string f)
		{
			this.actions = f;
		}

		public int Ja()
		{
			return this.statementType;
		}

		public void ga(int f)
		{
			this.statementType = f;
		}

		public string JM()
		{
			return this.authnContextChoice;
		}

		public void gj(string f)
		{
			this.authnContextChoice = f;
		}

		public string JY()
		{
			return this.authnContextDeclRef;
		}

		public void gi(string f)
		{
			this.authnContextDeclRef = f;
		}

		public dGL()
		{
			dGL self = this;
			self.J();
		}

		public override void vo()
		{
			base.vo();
		}

		/// <summary>
		/// These wrappers forward to the plain getters and setters above, and YB reads other
		/// instances through them.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public string Ju()
		{
			dGL self = this;
			return self.b();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void gx(string f)
		{
			dGL self = this;
			self.gS(f);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string JO()
		{
			dGL self = this;
			return self.M();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string JS()
		{
			dGL self = this;
			return self.u();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void gt(string f)
		{
			dGL self = this;
			self.gn(f);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Jk()
		{
			dGL self = this;
			return self.O();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void gz(string f)
		{
			dGL self = this;
			self.gU(f);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string JR()
		{
			dGL self = this;
			return self.k();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void pC(string f)
		{
			dGL self = this;
			self.gm(f);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string JD()
		{
			dGL self = this;
			return self.R();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Jp()
		{
			dGL self = this;
			return self.E();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void pY(string f)
		{
			dGL self = this;
			self.gl(f);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Jl()
		{
			dGL self = this;
			return self.Jq();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void pv(string f)
		{
			dGL self = this;
			self.gf(f);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string JC()
		{
			dGL self = this;
			return self.JJ();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int Jv()
		{
			dGL self = this;
			return self.Jx();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void pg(int f)
		{
			dGL self = this;
			self.gq(f);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string JE()
		{
			dGL self = this;
			return self.Jb();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Jw()
		{
			dGL self = this;
			return self.Jg();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void pp(string f)
		{
			dGL self = this;
			self.gB(f);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int Jn()
		{
			dGL self = this;
			return self.Ja();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void pD(int f)
		{
			dGL self = this;
			self.ga(f);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string JH()
		{
			dGL self = this;
			return self.JM();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string Jt()
		{
			dGL self = this;
			return self.JY();
		}
	}
}
