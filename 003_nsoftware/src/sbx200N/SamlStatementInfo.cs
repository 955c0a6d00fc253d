/*
 * Holds one SAML statement as flat strings and integers and converts it to and from the SAML
 * statement elements. LoadFromStatement clears the strings with Reset, then recognises an
 * authentication, attribute or authorization-decision statement. It records that kind as
 * statementType 0, 1 or 2 together with the kind's fields, and SaveToStatement reads statementType
 * back to decide which element to build. Multi-entry data, the authenticating authorities and the
 * authorization actions, travels as CRLF-terminated text lines. The actions use a
 * "Namespace=...;Value=..." line format that SaveToStatement parses strictly. An attribute
 * statement carries only its type: attributeData is cleared on load and not read on save.
 */
using System;
using SBXMLSAMLCore;

namespace sbx200N
{
	public class SamlStatementInfo : Dy
	{
		protected internal string sessionNotOnOrAfter;
		/// <summary>
		/// CRLF-terminated lines, one per authenticating authority, e.g. "a\r\nb\r\n" for two
		/// entries.
		/// </summary>
		protected internal string authenticatingAuthorities;
		protected internal string authnInstant;
		protected internal string authnContextClassRef;
		protected internal string attributeData;
		protected internal string sessionIndex;
		protected internal string dnsName;
		protected internal string resource;
		protected internal string evidence;
		protected internal string authnContextDecl;
		/// <summary>
		/// Filled from vrf.sb on load and turned back with vrf.sg on save; Reset leaves it
		/// unchanged.
		/// </summary>
		protected internal int decision;
		protected internal string address;
		/// <summary>
		/// One "Namespace=...;Value=..." line per action, each ending in CRLF.
		/// </summary>
		protected internal string actions;
		/// <summary>
		/// 0 means an authentication statement, 1 an attribute statement and 2 an
		/// authorization-decision statement; SaveToStatement returns null for any other value.
		/// Reset leaves it unchanged, so a new instance starts at 0.
		/// </summary>
		protected internal int statementType;
		/// <summary>
		/// Either "v1" or "v2", mirroring AuthnContext.Choice. On save only "v2" selects sacV2;
		/// anything else, including the empty default, selects sacV1.
		/// </summary>
		protected internal string authnContextChoice;
		protected internal string authnContextDeclRef;
		
		public override Dy oG()
		{
			return new SamlStatementInfo();
		}
		
		public override void tG(Dy source)
		{
			// All sixteen fields are read through the source's accessors, so source is expected to
			// be a SamlStatementInfo; Di.D() is called when it is not.
			if (!(source is SamlStatementInfo))
				Di.D();
			sessionNotOnOrAfter = (source as SamlStatementInfo).SessionNotOnOrAfterProperty();
			authenticatingAuthorities = (source as SamlStatementInfo).AuthenticatingAuthoritiesProperty();
			authnInstant = (source as SamlStatementInfo).AuthnInstantProperty();
			authnContextClassRef = (source as SamlStatementInfo).AuthnContextClassRefProperty();
			attributeData = (source as SamlStatementInfo).AttributeDataProperty();
			sessionIndex = (source as SamlStatementInfo).SessionIndexProperty();
			dnsName = (source as SamlStatementInfo).DnsNameProperty();
			resource = (source as SamlStatementInfo).ResourceProperty();
			evidence = (source as SamlStatementInfo).EvidenceProperty();
			authnContextDecl = (source as SamlStatementInfo).AuthnContextDeclProperty();
			decision = (source as SamlStatementInfo).DecisionProperty();
			address = (source as SamlStatementInfo).AddressProperty();
			actions = (source as SamlStatementInfo).ActionsProperty();
			statementType = (source as SamlStatementInfo).StatementTypeProperty();
			authnContextChoice = (source as SamlStatementInfo).AuthnContextChoiceProperty();
			authnContextDeclRef = (source as SamlStatementInfo).AuthnContextDeclRefProperty();
		}
		
		public void LoadFromStatement(SBXMLSAMLCore.TElSAMLStatementAbstractType statement, SBXMLSAMLCore.TElSAMLSecurityHandler handler)
		{
			SamlStatementInfo tthis = this;
			if (!(statement is SBXMLSAMLCore.TElSAMLStatementAbstractType))
				Di.D();
			// Reset runs first so that strings from an earlier load do not survive; loading an
			// authorization statement after an authentication one leaves authnInstant empty.
			// decision and statementType are not cleared, so a statement of none of the three
			// kinds keeps the previous statementType.
			tthis.Reset();
			if (statement is SBXMLSAMLCore.TElSAMLAuthnStatementElement)
			{
				tthis.statementType = 0;
				SBXMLSAMLCore.TElSAMLAuthnStatementElement authnStatement = statement as SBXMLSAMLCore.TElSAMLAuthnStatementElement;
				// Times are turned into strings with Di.g here and parsed back with Di.b in
				// SaveToStatement.
				tthis.authnInstant = Di.g(authnStatement.AuthnInstant);
				tthis.sessionIndex = authnStatement.SessionIndex;
				tthis.sessionNotOnOrAfter = Di.g(authnStatement.SessionNotOnOrAfter);
				// address and dnsName keep their empty Reset values when the statement has no
				// SubjectLocality.
				if (authnStatement.SubjectLocality != null)
				{
					tthis.address = authnStatement.SubjectLocality.Address;
					tthis.dnsName = authnStatement.SubjectLocality.DNSName;
				}
				// A Choice value of 0 maps to "v1" and every other value to "v2".
				if ((int) (authnStatement.AuthnContext.Choice) == 0)
					tthis.authnContextChoice = "v1";
				else 
					tthis.authnContextChoice = "v2";
				tthis.authnContextClassRef = authnStatement.AuthnContext.AuthnContextClassRef;
				tthis.authnContextDeclRef = authnStatement.AuthnContext.AuthnContextDeclRef;
				tthis.authenticatingAuthorities = "";
				if (authnStatement.AuthnContext.AuthnContextDecl != null)
					tthis.authnContextDecl = authnStatement.AuthnContext.AuthnContextDecl.TextValue;
				// Each authority is appended with a trailing CRLF. The do-while, with upper raised
				// by one, runs Count times and is skipped when Count is 0.
				int upper = authnStatement.AuthnContext.AuthenticatingAuthorities.Count - 1;
				int t = 0;
				if (t <= upper)
				{
					upper++;
					do
					{
						tthis.authenticatingAuthorities = tthis.authenticatingAuthorities + authnStatement.AuthnContext.AuthenticatingAuthorities[t] + "\r\n";
						t++;
					}
					while(t != upper);
				}
			}
			else if (statement is SBXMLSAMLCore.TElSAMLAttributeStatementElement)
			{
				tthis.statementType = 1;
				// An attribute statement stores nothing beyond its type; attributeData is set
				// empty.
				tthis.attributeData = "";
			}
			else if (statement is SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement)
			{
				tthis.statementType = 2;
				SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement authzDecisionStatement = statement as SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement;
				tthis.resource = authzDecisionStatement.Resource;
				tthis.decision = vrf.sb(authzDecisionStatement.Decision);
				// When no Evidence element is present, evidence stays empty from Reset.
				if (authzDecisionStatement.Evidence != null)
					tthis.evidence = authzDecisionStatement.Evidence.TextValue;
				tthis.actions = "";
				int upper = authzDecisionStatement.ActionCount - 1;
				int t = 0;
				if (t <= upper)
				{
					upper++;
					do
					{
						SBXMLSAMLCore.TElSAMLActionElement action = authzDecisionStatement[t];
						// Each action becomes "Namespace=<ns>;Value=<v>" plus CRLF, the format
						// SaveToStatement parses back.
						tthis.actions = tthis.actions + "Namespace=" + action._Namespace + ";Value=" + action.Value + "\r\n";
						t++;
					}
					while(t != upper);
				}
			}
		}
		
		public SBXMLSAMLCore.TElSAMLStatementAbstractType SaveToStatement(SBXMLSAMLCore.TElSAMLSecurityHandler handler)
		{
			// Stays null when statementType is not 0, 1 or 2.
			SBXMLSAMLCore.TElSAMLStatementAbstractType result = null;
			if (statementType == 0)
			{
				SBXMLSAMLCore.TElSAMLAuthnStatementElement authnStatement = new SBXMLSAMLCore.TElSAMLAuthnStatementElement();
				result = authnStatement;
				// When Di.N(authnInstant) is true, the current UTC time is used; otherwise the
				// string is parsed with Di.b.
				if (Di.N(authnInstant))
					authnStatement.AuthnInstant = SBUtils.__Global.UTCNow();
				else 
					authnStatement.AuthnInstant = Di.b(authnInstant);
				// The session end follows the same rule but defaults to one hour after the current
				// UTC time; e.g. 10:00 UTC now gives 11:00 UTC.
				if (Di.N(sessionNotOnOrAfter))
					authnStatement.SessionNotOnOrAfter = SBUtils.__Global.DateTimeAddHours(SBUtils.__Global.UTCNow(), 1);
				else 
					authnStatement.SessionNotOnOrAfter = Di.b(sessionNotOnOrAfter);
				authnStatement.SessionIndex = sessionIndex;
				// A SubjectLocality element is created as soon as either address or dnsName fails
				// the Di.N test, and both values are then copied into it.
				if ((!(Di.N(address))) || (!(Di.N(dnsName))))
				{
					authnStatement.SubjectLocality = new SBXMLSAMLCore.TElSAMLSubjectLocalityElement();
					authnStatement.SubjectLocality.Address = address;
					authnStatement.SubjectLocality.DNSName = dnsName;
				}
				if (SBStrUtils.__Global.StringEquals(authnContextChoice, "v2", true))
					authnStatement.AuthnContext.Choice = SBXMLSAMLCore.TSBSAMLAuthnContextChoice.sacV2;
				else 
					authnStatement.AuthnContext.Choice = SBXMLSAMLCore.TSBSAMLAuthnContextChoice.sacV1;
				authnStatement.AuthnContext.AuthnContextClassRef = authnContextClassRef;
				authnStatement.AuthnContext.AuthnContextDeclRef = authnContextDeclRef;
				// AuthnContextDecl is only created when authnContextDecl fails the Di.N test; it
				// holds the text in a plain TElSAMLElement.
				if (!Di.N(authnContextDecl))
				{
					authnStatement.AuthnContext.AuthnContextDecl = new SBXMLSAMLCore.TElSAMLElement();
					authnStatement.AuthnContext.AuthnContextDecl.TextValue = authnContextDecl;
				}
				// The list is cleared first, then each element of
				// vrf.sQ(authenticatingAuthorities) is added once; a null array adds nothing.
				authnStatement.AuthnContext.AuthenticatingAuthorities.Clear();
				string[] lines = vrf.sQ(authenticatingAuthorities);
				int upper = ((lines == null ? 0 : lines.Length)) - 1;
				int t = 0;
				if (t <= upper)
				{
					upper++;
					do
					{
						authnStatement.AuthnContext.AuthenticatingAuthorities.Add(lines[t]);
						t++;
					}
					while(t != upper);
				}
			}
			else if (statementType == 1)
			{
				// Built empty; no stored field feeds an attribute statement.
				result = new SBXMLSAMLCore.TElSAMLAttributeStatementElement();
			}
			else if (statementType == 2)
			{
				SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement authzDecisionStatement = new SBXMLSAMLCore.TElSAMLAuthzDecisionStatementElement();
				result = authzDecisionStatement;
				authzDecisionStatement.Resource = resource;
				authzDecisionStatement.Decision = vrf.sg(decision);
				// A null or zero-length evidence string creates no Evidence element.
				int evidenceLength = (evidence == null ? 0 : evidence.Length);
				if (evidenceLength > 0)
				{
					authzDecisionStatement.Evidence = new SBXMLSAMLCore.TElSAMLEvidenceElement();
					authzDecisionStatement.Evidence.TextValue = evidence;
				}
				string[] lines = vrf.sQ(actions);
				int upper = ((lines == null ? 0 : lines.Length)) - 1;
				int t = 0;
				if (t <= upper)
				{
					upper++;
					do
					{
						// Each line adds one action before parsing so its fields can be set by
						// index.
						int actionIndex = authzDecisionStatement.AddAction();
						try
						{
							// Lines follow the same strict rule as attribute values: two ';'
							// parts, each with two '=' parts, and keys lowercased and matched to
							// "namespace" or "value" in either order. Anything else throws DT
							// 1048580 "Invalid value". A line that names the same key twice sets
							// that field twice and leaves the other one unset.
							string[] parts = Di.V(lines[t], ';', true);
							if ((parts == null ? 0 : parts.Length) != 2)
								throw new DT(1048580, "Invalid value");
							string[] pair = Di.V(parts[0], '=', true);
							if ((pair == null ? 0 : pair.Length) != 2)
								throw new DT(1048580, "Invalid value");
							if (SBStrUtils.__Global.StringEquals("namespace", SBStrUtils.__Global.StringToLower(pair[0])))
								authzDecisionStatement[actionIndex]._Namespace = pair[1];
							else if (SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(pair[0])))
								authzDecisionStatement[actionIndex].Value = pair[1];
							else
								throw new DT(1048580, "Invalid value");
							pair = Di.V(parts[1], '=', true);
							if ((pair == null ? 0 : pair.Length) != 2)
								throw new DT(1048580, "Invalid value");
							if (SBStrUtils.__Global.StringEquals("namespace", SBStrUtils.__Global.StringToLower(pair[0])))
								authzDecisionStatement[actionIndex]._Namespace = pair[1];
							else if (SBStrUtils.__Global.StringEquals("value", SBStrUtils.__Global.StringToLower(pair[0])))
								authzDecisionStatement[actionIndex].Value = pair[1];
							else
								throw new DT(1048580, "Invalid value");
						}
						catch (Exception)
						{
							// Only the action for the failing line is removed before rethrowing;
							// actions from earlier lines stay on the element, which is not
							// returned because the exception propagates.
							authzDecisionStatement.RemoveAction(actionIndex);
							throw;
						}
						t++;
					}
					while(t != upper);
				}
			}
			return result;
		}
		
		/// <summary>
		/// Clears the fourteen string fields to empty; decision and statementType keep their
		/// values.
		/// </summary>
		public void Reset()
		{
			sessionNotOnOrAfter = "";
			authenticatingAuthorities = "";
			authnInstant = "";
			authnContextClassRef = "";
			attributeData = "";
			sessionIndex = "";
			dnsName = "";
			resource = "";
			evidence = "";
			authnContextDecl = "";
			address = "";
			actions = "";
			authnContextChoice = "";
			authnContextDeclRef = "";
		}
		
		public string GetSessionNotOnOrAfter()
		{
			return sessionNotOnOrAfter;
		}
		
		public void SetSessionNotOnOrAfter(string value)
		{
			sessionNotOnOrAfter = value;
		}
		
		public string GetAuthenticatingAuthorities()
		{
			return authenticatingAuthorities;
		}
		
		public void SetAuthenticatingAuthorities(string value)
		{
			authenticatingAuthorities = value;
		}
		
		public string GetAuthnInstant()
		{
			return authnInstant;
		}
		
		public void SetAuthnInstant(string value)
		{
			authnInstant = value;
		}
		
		public string GetAuthnContextClassRef()
		{
			return authnContextClassRef;
		}
		
		public void SetAuthnContextClassRef(string value)
		{
			authnContextClassRef = value;
		}
		
		public string GetAttributeData()
		{
			return attributeData;
		}
		
		public void SetAttributeData(string value)
		{
			attributeData = value;
		}
		
		public string GetSessionIndex()
		{
			return sessionIndex;
		}
		
		public void SetSessionIndex(string value)
		{
			sessionIndex = value;
		}
		
		public string GetDnsName()
		{
			return dnsName;
		}
		
		public void SetDnsName(string value)
		{
			dnsName = value;
		}
		
		public string GetResource()
		{
			return resource;
		}
		
		public void SetResource(string value)
		{
			resource = value;
		}
		
		public string GetEvidence()
		{
			return evidence;
		}
		
		public void SetEvidence(string value)
		{
			evidence = value;
		}
		
		public string GetAuthnContextDecl()
		{
			return authnContextDecl;
		}
		
		public void SetAuthnContextDecl(string value)
		{
			authnContextDecl = value;
		}
		
		public int GetDecision()
		{
			return this.decision;
		}
		
		public void SetDecision(int value)
		{
			decision = value;
		}
		
		public string GetAddress()
		{
			return address;
		}
		
		public void SetAddress(string value)
		{
			address = value;
		}
		
		public string GetActions()
		{
			return actions;
		}
		
		public void SetActions(string value)
		{
			actions = value;
		}
		
		public int GetStatementType()
		{
			return this.statementType;
		}
		
		public void SetStatementType(int value)
		{
			statementType = value;
		}
		
		public string GetAuthnContextChoice()
		{
			return authnContextChoice;
		}
		
		public void SetAuthnContextChoice(string value)
		{
			authnContextChoice = value;
		}
		
		public string GetAuthnContextDeclRef()
		{
			return authnContextDeclRef;
		}
		
		public void SetAuthnContextDeclRef(string value)
		{
			authnContextDeclRef = value;
		}
		
		/// <summary>
		/// Reset gives empty strings, while decision and statementType keep the int default 0, so a
		/// fresh instance saves as an authentication statement.
		/// </summary>
		public SamlStatementInfo()
		{
			SamlStatementInfo self = this;
			self.Reset();
		}
		
		public override void oh()
		{
			base.oh();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string SessionNotOnOrAfterProperty()
		{
			SamlStatementInfo self = this;
			return self.GetSessionNotOnOrAfter();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string AuthenticatingAuthoritiesProperty()
		{
			SamlStatementInfo self = this;
			return self.GetAuthenticatingAuthorities();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string AuthnInstantProperty()
		{
			SamlStatementInfo self = this;
			return self.GetAuthnInstant();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string AuthnContextClassRefProperty()
		{
			SamlStatementInfo self = this;
			return self.GetAuthnContextClassRef();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string AttributeDataProperty()
		{
			SamlStatementInfo self = this;
			return self.GetAttributeData();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void SetAttributeDataProperty(string value)
		{
			SamlStatementInfo tthis = this;
			tthis.SetAttributeData(value);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string SessionIndexProperty()
		{
			SamlStatementInfo self = this;
			return self.GetSessionIndex();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string DnsNameProperty()
		{
			SamlStatementInfo self = this;
			return self.GetDnsName();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string ResourceProperty()
		{
			SamlStatementInfo self = this;
			return self.GetResource();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string EvidenceProperty()
		{
			SamlStatementInfo self = this;
			return self.GetEvidence();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string AuthnContextDeclProperty()
		{
			SamlStatementInfo self = this;
			return self.GetAuthnContextDecl();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public int DecisionProperty()
		{
			SamlStatementInfo self = this;
			return self.GetDecision();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string AddressProperty()
		{
			SamlStatementInfo self = this;
			return self.GetAddress();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string ActionsProperty()
		{
			SamlStatementInfo self = this;
			return self.GetActions();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public int StatementTypeProperty()
		{
			SamlStatementInfo self = this;
			return self.GetStatementType();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string AuthnContextChoiceProperty()
		{
			SamlStatementInfo self = this;
			return self.GetAuthnContextChoice();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string AuthnContextDeclRefProperty()
		{
			SamlStatementInfo self = this;
			return self.GetAuthnContextDeclRef();
		}
	}
}
