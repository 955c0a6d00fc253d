/*
 * Builds an outgoing SAML 2.0 protocol message from settings held in fields and writes it out. The
 * output is either bare XML or the message wrapped in a redirect, POST, artifact or SOAP binding.
 * Callers set properties through the getter/setter pairs, then call nW with an output type. nW
 * creates fresh encryption and signature handlers, constructs the request or response object and
 * fills its header. Fh, dd and the removal methods then edit the assertions list nW exposed,
 * building each new assertion with CreateAssertion from the current assertion settings. nZ, da, Fy
 * and FE serialize the built message and throw until nW has produced one.
 */
#region Using directives

using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Security.Cryptography;

using SamlCore = SBXMLSAMLCore.__Global;
namespace sbx200N {
#endregion

/// <summary>
/// Most collection settings are held twice: an owned instance created in the constructor, and a
/// matching Ref field that points at it or is null after its setter received null. The build code
/// mostly reads the owned instances, so a null Ref still leaves an empty collection to iterate.
/// </summary>
public class vOT : vUO{
	 protected vUr owner;
	 /// <summary>
	 /// nW fills request for output types 1 to 10 and response for 11; CheckDocumentCreated treats
	 /// both being null as no document.
	 /// </summary>
	 protected SBXMLSAMLProtocol.TElSAMLRequestAbstractType request;
	 protected SBXMLSAMLProtocol.TElSAMLStatusResponseType response;
	 /// <summary>
	 /// Both handlers are created anew by each nW call. encryptionHandler is passed to the element
	 /// writers and becomes the handler of encrypted assertions; signatureHandler is attached to
	 /// signed messages and signed plain assertions.
	 /// </summary>
	 protected SBXMLSAMLCore.TElSAMLSecurityHandler encryptionHandler;
	 protected SBXMLSAMLCore.TElSAMLSecurityHandler signatureHandler;
	 /// <summary>
	 /// Taken from the built Response element or from the authz decision query's Evidence; it stays
	 /// null for other output types. While null, Fh, dd, dX and S throw, dn and FD return at once
	 /// and Cj returns 0.
	 /// </summary>
	 protected System.Collections.ArrayList assertions;
	 /// <summary>
	 /// Created by nW only when a signing chain has entries, and handed to the signature handler as
	 /// its certificate store.
	 /// </summary>
	 protected SBCustomCertStorage.TElMemoryCertStorage certStorage;
	 protected bool directSave;
	 protected string inResponseTo;
	 protected vUc conditions;
	 protected vUc conditionsRef;
	 protected vOE redirectBinding;
	 protected string destination;
	 protected vOU assertionSubject;
	 protected vOP statements;
	 protected vOP statementsRef;
	 protected vOZ subjectConfirmations;
	 protected vOZ subjectConfirmationsRef;
	 protected vOA idpList;
	 protected vOA idpListRef;
	 protected vOU issuer;
	 protected mA signingCertificate;
	 protected lX signingChain;
	 protected lX signingChainRef;
	 protected vNZ manageNameIdRequest;
	 protected vOZ assertionSubjectConfirmations;
	 protected vOZ assertionSubjectConfirmationsRef;
	 protected string issueInstant;
	 protected vOQ assertionIdRequest;
	 protected string consent;
	 protected string version;
	 protected vOl queryAttributes;
	 protected vOl queryAttributesRef;
	 protected vUc authnConditions;
	 protected vUc authnConditionsRef;
	 protected vOi logoutRequest;
	 protected string id;
	 protected vNA authnQuery;
	 protected string artifact;
	 protected vOU assertionIssuer;
	 /// <summary>
	 /// Set by nW: 1 to 10 select a request kind and 11 a status response; SaveBinding checks for
	 /// 11 to call SaveResponse instead of SaveRequest.
	 /// </summary>
	 protected int outputType;
	 /// <summary>
	 /// Set through nL: 0 writes plain XML, 1 SOAP, 3 redirect, 4 POST and 5 a redirect carrying an
	 /// artifact.
	 /// </summary>
	 protected int bindingType;
	 protected vON assertion;
	 protected vOv nameIdMappingRequest;
	 protected vOy authzDecisionQuery;
	 protected vND artifactSettings;
	 protected mA bindingCertificate;
	 protected vOc statusResponse;
	 protected vOO authnRequest;
	 protected bool signed;
	 protected vOg postBinding;
	 protected vOl assertionAttributes;
	 protected vOl assertionAttributesRef;
	 protected mA encryptionCertificate;
	 protected vOU querySubject;

	/// <summary>
	/// Guard for the output methods; only nW sets request or response, so calling nZ or da before
	/// it throws with code 30408711.
	/// </summary>
	protected void CheckDocumentCreated() {
		if (this.request == null && this.response == null)
			throw new DT(30408711, "New document is not created");
	}

	/// <summary>
	/// Copies the shared header fields into a request. An empty id gets a freshly generated ID and
	/// an empty issueInstant takes the current UTC time. The issuer element is always created here,
	/// even when issuer holds nothing, unlike FillAssertion, which throws on an unset assertion
	/// issuer.
	/// </summary>
	protected void FillRequest(SBXMLSAMLProtocol.TElSAMLRequestAbstractType message) {
		message.Consent = this.consent;
		message.Destination = this.destination;
		message.Version = this.version;

		if (Di.N(this.id))
			message.ID = SamlCore.GenerateID();
		else
			message.ID = this.id;

		if (Di.N(this.issueInstant))
			message.IssueInstant = SBUtils.__Global.UTCNow();
		else
			message.IssueInstant = Di.b(this.issueInstant);

		message.Issuer = new SBXMLSAMLCore.TElSAMLIssuerElement();
		// The encryption handler is passed along, so nW must already have created it before this
		// runs.
		this.issuer.S(message.Issuer, this.encryptionHandler);
		message.Signed = this.signed;

		// Only signed messages get the signature handler from here; the message's Signed flag
		// follows the signed field either way.
		if (this.signed)
			message.Handler = this.signatureHandler;
	}

	/// <summary>
	/// Same header filling as FillRequest plus InResponseTo, which is an empty string unless c()
	/// set it. A header field added to one method has to be added to the other as well.
	/// </summary>
	protected void FillResponse(SBXMLSAMLProtocol.TElSAMLStatusResponseType message) {
		message.Consent = this.consent;
		message.Destination = this.destination;
		message.Version = this.version;
		message.InResponseTo = this.inResponseTo;

		if (Di.N(this.id))
			message.ID = SamlCore.GenerateID();
		else
			message.ID = this.id;

		if (Di.N(this.issueInstant))
			message.IssueInstant = SBUtils.__Global.UTCNow();
		else
			message.IssueInstant = Di.b(this.issueInstant);

		message.Issuer = new SBXMLSAMLCore.TElSAMLIssuerElement();
		this.issuer.S(message.Issuer, this.encryptionHandler);
		message.Signed = this.signed;

		if (this.signed)
			message.Handler = this.signatureHandler;
	}

	/// <summary>
	/// Writes a NameID only when q() on nameId returns false, then appends one confirmation element
	/// per entry of confirmations, each filled by that entry's w(). Entries are cast to vOB, so the
	/// collection must hold only that type.
	/// </summary>
	protected void FillSubject(vOU nameId, DQ confirmations, SBXMLSAMLCore.TElSAMLSubjectElement subject) {
		if (!nameId.q()) {
			subject.ID = new SBXMLSAMLCore.TElSAMLNameIDElement();
			nameId.S(subject.ID, this.encryptionHandler);
		}

		// Count-driven do-while: with 3 entries last starts at 2 and is bumped to 3, and the body
		// runs for index 0, 1 and 2. With 0 entries last is -1 and the guard skips the body. The
		// other loops in this class use the same shape.
		int last = confirmations.get_Count() - 1;
		int index = 0;

		if (index <= last) {
			last++;
			do {
				// AddSubjectConfirmation returns the new slot's index, which is then used to fetch
				// the element to fill.
				int confirmationIndex = subject.AddSubjectConfirmation();
				SBXMLSAMLCore.TElSAMLSubjectConfirmationElement confirmation = subject[confirmationIndex];
				((vOB)(confirmations.O(index))).w(confirmation, this.encryptionHandler);
				index++;
			} while (index != last);
		}
	}

	/// <summary>
	/// Fills a plain or encrypted assertion from the assertion settings. ID and IssueInstant
	/// default as in FillRequest, but come from the assertion object. Then come conditions, the
	/// signed flag, the mandatory issuer, the optional subject and the statements.
	/// </summary>
	protected void FillAssertion(SBXMLSAMLCore.TElSAMLAssertionElement target) {
		vOT self = this;

		if (Di.N(this.assertion.YW()))
			target.ID = SamlCore.GenerateID();
		else
			target.ID = this.assertion.YW();

		if (Di.N(this.assertion.YR()))
			target.IssueInstant = SBUtils.__Global.UTCNow();
		else
			target.IssueInstant = Di.b(this.assertion.YR());
		
		// The conditions element is created when at least one condition exists or when NotBefore
		// or NotOnOrAfter is set.
		if (this.conditions.get_Count() > 0 || !Di.N(this.assertion.Yd()) || !Di.N(this.assertion.Ys())) {
			// Conditions are added first; NotBefore and NotOnOrAfter are set only when their
			// strings are non-empty.
			target.Conditions = new SBXMLSAMLCore.TElSAMLConditionsElement();
			self.FillConditions(this.conditions, target.Conditions);

			if (!Di.N(this.assertion.Yd()))
				target.Conditions.NotBefore = Di.b(this.assertion.Yd());

			if (!Di.N(this.assertion.Ys()))
				target.Conditions.NotOnOrAfter = Di.b(this.assertion.Ys());
		}

		target.Version = this.assertion.Yv();
		target.Signed = this.assertion.YY();

		// An encrypted assertion already had encryptionHandler attached by CreateAssertion; this
		// check keeps the signature handler from replacing it.
		if (target.Signed && !(target is SBXMLSAMLCore.TElSAMLEncryptedAssertionElement)) target.Handler = this.signatureHandler;

		// The assertion issuer is mandatory: when q() reports it unset, the build throws with
		// 30408708 after ID, time and conditions were already written to target.
		if (!this.assertionIssuer.q()) {
			target.Issuer = new SBXMLSAMLCore.TElSAMLIssuerElement();
			this.assertionIssuer.S(target.Issuer, this.encryptionHandler);
		} else
			throw new DT(30408708, "Assertion issuer is not set");

		// Unlike the query subjects in nW, the assertion subject is skipped entirely when q()
		// reports it unset, even if assertionSubjectConfirmations has entries.
		if (!this.assertionSubject.q()) {
			target.Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
			self.FillSubject(this.assertionSubject, this.assertionSubjectConfirmations, target.Subject);
		}

		int lastStatement = this.statements.get_Count() - 1;
		int statementIndex = 0;

		if (statementIndex <= lastStatement) {
			lastStatement++;
			do {
				vNf statementInfo = ((vNf)(this.statements.O(statementIndex)));
				// g() builds the statement element, and it is added to the assertion before any
				// attributes are placed in it.
				SBXMLSAMLCore.TElSAMLStatementAbstractType statement = statementInfo.g(this.encryptionHandler);
				target.AddStatement(statement);

				// attribute statement - copy attributes
				if (statementInfo.Cw() == 1) {
					((SBXMLSAMLCore.TElSAMLAttributeStatementElement)(statement)).Clear();
					// After Clear empties what g() put in the statement, attributes are joined to
					// statements by position: an attribute goes in when its P() equals
					// statementIndex. For statements [attribute, authn, attribute] and attributes
					// with P() 0, 2, 0, statement 0 gets attributes 0 and 2 and statement 2 gets
					// attribute 1. An attribute whose P() names no attribute statement is written
					// nowhere.
					int lastAttribute = this.assertionAttributes.get_Count() - 1;
					int attributeIndex = 0;

					if (attributeIndex <= lastAttribute) {
						lastAttribute++;
						do {
							vNW attributeInfo = ((vNW)(this.assertionAttributes.O(attributeIndex)));

							if (attributeInfo.P() == statementIndex) {
								SBXMLSAMLCore.TElSAMLAttributeElement attribute = new SBXMLSAMLCore.TElSAMLAttributeElement();
								attributeInfo.g(attribute, this.encryptionHandler);
								((SBXMLSAMLCore.TElSAMLAttributeStatementElement)(statement)).AddAttribute(attribute);
							}

							attributeIndex++;
						} while (attributeIndex != lastAttribute);
					}
				}

				statementIndex++;
			} while (statementIndex != lastStatement);
		}
	}

	/// <summary>
	/// Clears the target first so rebuilding an element does not repeat conditions, then adds A()
	/// of each vOX entry in list order.
	/// </summary>
	protected void FillConditions(vUc source, SBXMLSAMLCore.TElSAMLConditionsElement target) {
		target.Clear();
		int last = source.get_Count() - 1;
		int index = 0;

		if (index <= last) {
			last++;
			do {
				vOX condition = ((vOX)(source.O(index)));
				target.AddCondition(condition.A());
				index++;
			} while (index != last);
		}
	}

	/// <summary>
	/// Chooses the element kind from YB(): 0 gives an ID reference holding Ye(), 1 a URI reference
	/// holding Yf(), 2 a plain assertion and 3 an encrypted one. Kinds 2 and 3 are filled by
	/// FillAssertion, and any other value throws 30408708. The caller decides which list the result
	/// joins.
	/// </summary>
	protected SBXMLSAMLCore.TElSAMLAssertionType CreateAssertion() {
		vOT self = this;
		SBXMLSAMLCore.TElSAMLAssertionType result;

		if (this.assertion.YB() == 0) {
			result = new SBXMLSAMLCore.TElSAMLAssertionIDRefElement();
			((SBXMLSAMLCore.TElSAMLAssertionIDRefElement)(result)).Value = this.assertion.Ye();
		} else if (this.assertion.YB() == 1) {
			result = new SBXMLSAMLCore.TElSAMLAssertionURIRefElement();
			((SBXMLSAMLCore.TElSAMLAssertionURIRefElement)(result)).Value = this.assertion.Yf();
		} else if (this.assertion.YB() == 2) {
			result = new SBXMLSAMLCore.TElSAMLAssertionElement();
			self.FillAssertion((SBXMLSAMLCore.TElSAMLAssertionElement)(result));
		} else if (this.assertion.YB() == 3) {
			result = new SBXMLSAMLCore.TElSAMLEncryptedAssertionElement();
			// The encryption handler is attached before FillAssertion runs, so that method's
			// signed check leaves it in place.
			result.Handler = this.encryptionHandler;
			self.FillAssertion((SBXMLSAMLCore.TElSAMLEncryptedAssertionElement)(result));
		} else
			throw new DT(30408708, "Invalid assertion type");

		return result;
	}

	/// <summary>
	/// FileMode.Create truncates an existing file, and null or empty data leaves a zero-length
	/// file. The stream is closed in finally even when Write throws.
	/// </summary>
	protected void WriteFile(string fileName, byte[] data) {
		System.IO.Stream stream = new System.IO.FileStream(fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);

		try {
			if (data != null && !(((System.Array)(data)).Length == 0))
				stream.Write(data, 0, ((System.Array)(data)).Length);
		} finally {
			stream.Close();
		}
	}

	/// <summary>
	/// Wraps an already built DOM document in the configured binding and returns the binding's text
	/// as UTF-8 bytes. Bindings 3 and 5 use the redirect settings, 4 the POST settings and 1 a SOAP
	/// binding with no settings. Binding 0 never reaches here, since nZ and da handle it
	/// themselves.
	/// </summary>
	protected byte[] SaveBinding(SBXMLCore.TElXMLDOMDocument document) {
		byte[] artifactData = null;
		SBXMLSAMLBind.TElSAMLArtifact artifactObject = null;
		SBXMLSAMLBind.TElSAMLBinding binding = null;

		try {
			if (this.bindingType == 3 || this.bindingType == 5) {
				binding = new SBXMLSAMLBind.TElSAMLRedirectBinding();
				((SBXMLSAMLBind.TElSAMLRedirectBinding)(binding)).URL = this.redirectBinding.g();
				((SBXMLSAMLBind.TElSAMLRedirectBinding)(binding)).RelayState = this.redirectBinding.M();
				((SBXMLSAMLBind.TElSAMLRedirectBinding)(binding)).ForceSign = this.redirectBinding.D();
				// SignatureAlg and Encoding are assigned only when non-empty; otherwise the
				// binding keeps its own values.
				string signatureAlg = this.redirectBinding.U();

				if (signatureAlg != null && signatureAlg.Length > 0)
					((SBXMLSAMLBind.TElSAMLRedirectBinding)(binding)).SignatureAlg = this.redirectBinding.U();

				string encoding = this.redirectBinding.x();

				if (encoding != null && encoding.Length > 0)
					((SBXMLSAMLBind.TElSAMLRedirectBinding)(binding)).Encoding = this.redirectBinding.x();

				// Key material is attached only when y() is true and a binding certificate has
				// been set through nG.
				if (this.redirectBinding.y() && this.bindingCertificate != null)
					((SBXMLSAMLBind.TElSAMLRedirectBinding)(binding)).KeyMaterial = this.bindingCertificate.at_.KeyMaterial;

				// Type 5 also builds an artifact from artifactSettings; U() is cast to a 16-bit
				// endpoint index, so an int above 65535 wraps in the default unchecked context.
				if (this.bindingType == 5) {
					artifactObject = new SBXMLSAMLBind.TElSAMLArtifact();
					artifactObject.Initialize(this.artifactSettings.g());
					artifactObject.EndPointIndex = (ushort)(this.artifactSettings.U());
					artifactObject.SourceID = this.artifactSettings.E();
					// SaveToBuffer runs twice. The first call, given an empty array, reports the
					// needed length in size. The array Di.M returns for that size is then passed
					// to the second call, which writes the artifact bytes.
					int size = 0;
					artifactData = SBUtils.__Global.EmptyArray();
					artifactObject.SaveToBuffer(ref artifactData, ref size);
					artifactData = Di.M(artifactData, size);
					artifactObject.SaveToBuffer(ref artifactData, ref size);  // should be called twice
				}
			} else if (this.bindingType == 4) { // HTTP-Post
				binding = new SBXMLSAMLBind.TElSAMLPOSTBinding();
				((SBXMLSAMLBind.TElSAMLPOSTBinding)(binding)).URL = this.postBinding.E();
				((SBXMLSAMLBind.TElSAMLPOSTBinding)(binding)).Mode = vrf.ss(this.postBinding.M());
				((SBXMLSAMLBind.TElSAMLPOSTBinding)(binding)).RelayState = this.postBinding.b();
				((SBXMLSAMLBind.TElSAMLPOSTBinding)(binding)).Body = this.postBinding.I();
				string formTemplate = this.postBinding.H();

				if (formTemplate != null && formTemplate.Length > 0)
					((SBXMLSAMLBind.TElSAMLPOSTBinding)(binding)).FormTemplate = this.postBinding.H();
			} else if (this.bindingType == 1) {
				binding = new SBXMLSAMLBind.TElSAMLSOAPBinding();
			} else
				Di.w(30408706, "Invalid SAML binding type: ");

			// Artifact bindings send the artifact instead of the document. Otherwise outputType 11
			// marks a status response, and every other type is sent as a request.
			if (this.bindingType == 5)
				return SBStrUtils.__Global.StrToUTF8(binding.SaveArtifact(artifactData));
			else if (this.outputType == 11)
				return SBStrUtils.__Global.StrToUTF8(binding.SaveResponse(document));
			else
				return SBStrUtils.__Global.StrToUTF8(binding.SaveRequest(document));
		} finally {
			// The artifact and binding are passed through Di.L whether or not saving succeeded;
			// the document stays with the caller, which handles it in its own finally.
			if (artifactObject != null) {
				object obj = artifactObject;
				Di.L(ref obj);
				artifactObject = ((SBXMLSAMLBind.TElSAMLArtifact)(obj));
			}

			if (binding != null) {
				object obj = binding;
				Di.L(ref obj);
				binding = ((SBXMLSAMLBind.TElSAMLBinding)(obj));
			}
		}
	}

	/// <summary>
	/// InResponseTo text, copied only into responses by FillResponse.
	/// </summary>
	public string A() { return this.inResponseTo; }

	public void c(string value) { this.inResponseTo = value; }

	public vUc y() { return this.conditionsRef; }

	/// <summary>
	/// Collection setters share one rule. A value other than the current Ref is handed to the owned
	/// collection's tW, and Ref is pointed back at the owned instance. Null clears the owned
	/// collection and nulls Ref. Passing back the object y() returned does nothing, because it
	/// already is the current Ref.
	/// </summary>
	public void L(vUc value) {
		if (value != this.conditionsRef) {
			if (value != null) {
				this.conditions.tW(value);
				this.conditionsRef = this.conditions;
			} else {
				this.conditions.Clear();
				this.conditionsRef = null;
			}
		}
	}

	public vOE E() { return this.redirectBinding; }

	public string N() { return this.destination; }

	public void V(string value) { this.destination = value; }
	/// <summary>
	/// Subject and issuer strings live in vOU holders: getters return the holder's ToString, and
	/// setters route the text through the meta-object's g().
	/// </summary>
	public string D() { return this.assertionSubject.ToString(); }

	/// <summary>
	/// oB() returns UV.Instance, which derives from vUO.Uy, so this cast holds; g receives the text
	/// and the holder to fill.
	/// </summary>
	public void F(string value) {
		((vUO.Uy)(this.oB())).g(value, this.assertionSubject);
	}

	public vOP r() { return this.statementsRef; }

	/// <summary>
	/// Same copy-or-clear rule as L, for the statements list that FillAssertion walks.
	/// </summary>
	public void H(vOP value) {
		if (value != this.statementsRef) {
			if (value != null) {
				this.statements.tW(value);
				this.statementsRef = this.statements;
			} else {
				this.statements.Clear();
				this.statementsRef = null;
			}
		}
	}

	public vOZ S() { return this.subjectConfirmationsRef; }

	/// <summary>
	/// Query subject confirmations; a non-empty list makes nW create a subject for output types 2
	/// to 6 even when the query subject is unset.
	/// </summary>
	public void P(vOZ value) {
		if (value != this.subjectConfirmationsRef) {
			if (value != null) {
				this.subjectConfirmations.tW(value);
				this.subjectConfirmationsRef = this.subjectConfirmations;
			} else {
				this.subjectConfirmations.Clear();
				this.subjectConfirmationsRef = null;
			}
		}
	}

	public vOA V() { return this.idpListRef; }

	/// <summary>
	/// IdP entries that nW writes into the AuthnRequest's Scoping IDPList for output type 6.
	/// </summary>
	public void Z(vOA value) {
		if (value != this.idpListRef) {
			if (value != null) {
				this.idpList.tW(value);
				this.idpListRef = this.idpList;
			} else {
				this.idpList.Clear();
				this.idpListRef = null;
			}
		}
	}

	public string w() { return this.issuer.ToString(); }
	public string P() { return this.querySubject.ToString(); }

	public void na(string value) {
		((vUO.Uy)(this.oB())).g(value, this.querySubject);
	}

	public void nn(string value) {
		((vUO.Uy)(this.oB())).g(value, this.issuer);
	}

	public mA j() { return this.signingCertificate; }

	/// <summary>
	/// The current certificate is passed through Di.L first. A non-null value is then stored as a
	/// new mA filled by tG, not as the caller's object. nW reads it only when building, so a change
	/// made after nW does not reach the current signature handler.
	/// </summary>
	public void nd(mA value) {
		object obj = this.signingCertificate;

		Di.L(ref obj);
		this.signingCertificate = ((mA)(obj));

		if (value != null) {
			this.signingCertificate = new mA();
			this.signingCertificate.tG(value);
		}
	}

	public vNZ O() { return this.manageNameIdRequest; }

	public vOZ Z() { return this.assertionSubjectConfirmationsRef; }

	/// <summary>
	/// Confirmations for the assertion subject, written by FillAssertion only when the assertion
	/// subject's q() returns false.
	/// </summary>
	public void nX(vOZ value) {
		if (value != this.assertionSubjectConfirmationsRef) {
			if (value != null) {
				this.assertionSubjectConfirmations.tW(value);
				this.assertionSubjectConfirmationsRef = this.assertionSubjectConfirmations;
			} else {
				this.assertionSubjectConfirmations.Clear();
				this.assertionSubjectConfirmationsRef = null;
			}
		}
	}

	public string Cg() { return this.issueInstant; }

	public void nJ(string value) { this.issueInstant = value; }

	public vOQ CC() { return this.assertionIdRequest; }
	public string CF() { return this.consent; }

	public void nM(string value) { this.consent = value; }

	public string CA() { return this.version; }

	public void nq(string value) { this.version = value; }

	public vOl Ct() { return this.queryAttributesRef; }

	/// <summary>
	/// Attributes for attribute queries, written by nW for output type 4 in list order.
	/// </summary>
	public void ne(vOl value) {
		if (value != this.queryAttributesRef) {
			if (value != null) {
				this.queryAttributes.tW(value);
				this.queryAttributesRef = this.queryAttributes;
			} else {
				this.queryAttributes.Clear();
				this.queryAttributesRef = null;
			}
		}
	}

	public vUc Cy() { return this.authnConditionsRef; }

	/// <summary>
	/// Conditions for AuthnRequest; nW passes them to authnRequest.A and then adds each one to the
	/// request's Conditions.
	/// </summary>
	public void nK(vUc value) {
		if (value != this.authnConditionsRef) {
			if (value != null) {
				this.authnConditions.tW(value);
				this.authnConditionsRef = this.authnConditions;
			} else {
				this.authnConditions.Clear();
				this.authnConditionsRef = null;
			}
		}
	}

	public vOi CE() { return this.logoutRequest; }

	public string Ch() { return this.id; }

	public void nT(string value) { this.id = value; }

	public vNA CN() { return this.authnQuery; }

	public string CD() { return this.artifact; }

	public void nc(string value) { this.artifact = value; }

	public string Cm() { return this.assertionIssuer.ToString(); }

	public void no(string value) {
		((vUO.Uy)(this.oB())).g(value, this.assertionIssuer);
	}

	/// <summary>
	/// Output type of the last nW call, 0 before any call.
	/// </summary>
	public int Cr() { return this.outputType; }

	public int CS() { return this.bindingType; }

	public void nL(int value) { this.bindingType = value; }

	public vON CV() { return this.assertion; }

	public vOv CQ() { return this.nameIdMappingRequest; }

	public vOy Cw() { return this.authzDecisionQuery; }

	public vND Ci() { return this.artifactSettings; }

	/// <summary>
	/// Same replace pattern as nd, for the artifact settings SaveBinding reads when the binding
	/// type is 5.
	/// </summary>
	public void nY(vND value) {
		object obj = this.artifactSettings;

		Di.L(ref obj);
		this.artifactSettings = ((vND)(obj));

		if (value != null) {
			this.artifactSettings = new vND();
			this.artifactSettings.tG(value);
		}
	}

	public mA CB() { return this.bindingCertificate; }

	/// <summary>
	/// Binding certificate whose at_.KeyMaterial SaveBinding hands to the redirect binding when y()
	/// is true.
	/// </summary>
	public void nG(mA value) {
		object obj = this.bindingCertificate;

		Di.L(ref obj);
		this.bindingCertificate = ((mA)(obj));

		if (value != null) {
			this.bindingCertificate = new mA();
			this.bindingCertificate.tG(value);
		}
	}

	public vOc Cu() { return this.statusResponse; }

	public vOO Cl() { return this.authnRequest; }

	/// <summary>
	/// Controls whether FillRequest and FillResponse mark the message signed and attach the
	/// signature handler; assertions use their own YY() flag instead.
	/// </summary>
	public bool CX() { return this.signed; }

	public void ns(bool value) { this.signed = value; }

	public vOg CP() { return this.postBinding; }

	public vOl Ck() { return this.assertionAttributesRef; }

	/// <summary>
	/// Attributes for assertions; each entry's P() names the statement index it joins in
	/// FillAssertion.
	/// </summary>
	public void nR(vOl value) {
		if (value != this.assertionAttributesRef) {
			if (value != null) {
				this.assertionAttributes.tW(value);
				this.assertionAttributesRef = this.assertionAttributes;
			} else {
				this.assertionAttributes.Clear();
				this.assertionAttributesRef = null;
			}
		}
	}

	/// <summary>
	/// Number of assertions in the current list; 0 before nW and for output types that expose no
	/// list.
	/// </summary>
	public int Cj() {
		if (this.assertions != null)
			return this.assertions.Count;
		else return 0;
	}

	public mA CO() { return this.encryptionCertificate; }

	/// <summary>
	/// Encryption certificate applied to the encryption handler when nW runs.
	/// </summary>
	public void ni(mA value) {
		object obj = this.encryptionCertificate;

		Di.L(ref obj);
		this.encryptionCertificate = ((mA)(obj));

		if (value != null) {
			this.encryptionCertificate = new mA();
			this.encryptionCertificate.tG(value);
		}
	}

	/// <summary>
	/// Only matters for binding 0, where it makes nZ and da use the document's own save routines
	/// instead of the UTF-8 text paths.
	/// </summary>
	public bool CZ() { return this.directSave; }

	public void nB(bool value) { this.directSave = value; }

	public lX Fg() { return this.signingChainRef; }

	/// <summary>
	/// nW copies the chain into certStorage only while signingChainRef is non-null and the chain
	/// has entries, so setting null turns the copy off.
	/// </summary>
	public void nu(lX value) {
		if (value != this.signingChainRef) {
			if (value != null) {
				this.signingChain.tW(value);
				this.signingChainRef = this.signingChain;
			} else {
				this.signingChain.Clear();
				this.signingChainRef = null;
			}
		}
	}

	/// <summary>
	/// Signature settings live on the handler, not in fields. Before nW the handler is null, so the
	/// getters return an empty string (or true for FF) and the setters do nothing. Each nW creates
	/// a new handler, so these settings take effect only when made after nW.
	/// </summary>
	public string FC() {
		if (this.signatureHandler is SBXMLSAMLCore.TElSAMLSignatureHandler)
			return SBXMLUtils.__Global.CanonicalizationMethodToURI(((SBXMLSAMLCore.TElSAMLSignatureHandler)(this.signatureHandler)).CanonicalizationMethod);
		else return "";
	}

	public void nV(string value) {
		// Null or empty values are ignored, leaving the handler's current method in place.
		bool apply = ((object)(this.signatureHandler) is SBXMLSAMLCore.TElSAMLSignatureHandler) && (value != null && value.Length > 0);

		if (apply)
			((SBXMLSAMLCore.TElSAMLSignatureHandler)(this.signatureHandler)).CanonicalizationMethod = SBXMLUtils.__Global.URIToCanonicalizationMethod(value);
	}

	public bool FF() {
		if (this.signatureHandler is SBXMLSAMLCore.TElSAMLSignatureHandler)
			return ((SBXMLSAMLCore.TElSAMLSignatureHandler)(this.signatureHandler)).SignatureAfterIssuer;
		else return true;
	}

	public void nF(bool value) {
		if (this.signatureHandler is SBXMLSAMLCore.TElSAMLSignatureHandler)
			((SBXMLSAMLCore.TElSAMLSignatureHandler)(this.signatureHandler)).SignatureAfterIssuer = value;
	}

	public string FA() {
		if (this.signatureHandler is SBXMLSAMLCore.TElSAMLSignatureHandler)
			return SBXMLSec.__Global.SignatureMethodToURI(((SBXMLSAMLCore.TElSAMLSignatureHandler)(this.signatureHandler)).SignatureMethod);
		else return "";
	}

	public void nH(string value) {
		bool apply = ((object)(this.signatureHandler) is SBXMLSAMLCore.TElSAMLSignatureHandler) && (value != null && value.Length > 0);

		if (apply)
			((SBXMLSAMLCore.TElSAMLSignatureHandler)(this.signatureHandler)).SignatureMethod = SBXMLSec.__Global.URIToSignatureMethod(value);
	}

	public string Ft() {
		if (this.signatureHandler is SBXMLSAMLCore.TElSAMLSignatureHandler)
			return SBXMLSec.__Global.DigestMethodToURI(((SBXMLSAMLCore.TElSAMLSignatureHandler)(this.signatureHandler)).DigestMethod);
		else return "";
	}

	public void nP(string value) {
		bool apply = ((object)(this.signatureHandler) is SBXMLSAMLCore.TElSAMLSignatureHandler) && (value != null && value.Length > 0);

		if (apply)
			((SBXMLSAMLCore.TElSAMLSignatureHandler)(this.signatureHandler)).DigestMethod = SBXMLSec.__Global.URIToDigestMethod(value);
	}

	/// <summary>
	/// Named-property lookup: the four signature names map to the getters above, with the result
	/// converted through oB().oi; every other name goes to the base class.
	/// </summary>
	protected override string td(string name) {
		vOT self = this;

		if (SBStrUtils.__Global.StringEquals(name, "SigCanonicalizationMethod", true))
			return this.oB().oi(self.FC());
		else if (SBStrUtils.__Global.StringEquals(name, "SigAfterIssuer", true))
			return this.oB().oi(self.FF());
		else if (SBStrUtils.__Global.StringEquals(name, "SigMethod", true))
			return this.oB().oi(self.FA());
		else if (SBStrUtils.__Global.StringEquals(name, "SigDigestMethod", true))
			return this.oB().oi(self.Ft());
		else return base.td(name);
	}

	/// <summary>
	/// Setter counterpart of td. Text is converted through oB() and passed to nV, nF, nH or nP, so
	/// it has no effect while no signature handler exists.
	/// </summary>
	protected override void s(string name, string value) {
		vOT self = this;

		if (SBStrUtils.__Global.StringEquals(name, "SigCanonicalizationMethod", true))
			self.nV(this.oB().A(value));
		else if (SBStrUtils.__Global.StringEquals(name, "SigAfterIssuer", true))
			self.nF(this.oB().b(value, true));
		else if (SBStrUtils.__Global.StringEquals(name, "SigMethod", true))
			self.nH(this.oB().A(value));
		else if (SBStrUtils.__Global.StringEquals(name, "SigDigestMethod", true))
			self.nP(this.oB().A(value));
		else base.s(name, value);
	}

	/// <summary>
	/// The owner is kept only when ownerObject is a vUr. Strings start empty and version at 2.0,
	/// and every collection is owned with its Ref pointing at it. Certificates, handlers, request
	/// and response start null, so nothing can be saved before nW.
	/// </summary>
	public vOT(object ownerObject, object state) : base(ownerObject, state) {
		if (ownerObject is vUr)
			this.owner = ((vUr)(ownerObject));

		this.inResponseTo = "";
		this.conditions = new vUc();
		this.conditionsRef = this.conditions;
		this.redirectBinding = new vOE();
		this.destination = "";
		this.assertionSubject = new vOU();
		this.statements = new vOP();
		this.statementsRef = this.statements;
		this.subjectConfirmations = new vOZ();
		this.subjectConfirmationsRef = this.subjectConfirmations;
		this.idpList = new vOA();
		this.idpListRef = this.idpList;
		this.issuer = new vOU();
		this.signingCertificate = null;
		this.manageNameIdRequest = new vNZ();
		this.assertionSubjectConfirmations = new vOZ();
		this.assertionSubjectConfirmationsRef = this.assertionSubjectConfirmations;
		this.issueInstant = "";
		this.querySubject = new vOU();
		this.assertionIdRequest = new vOQ();
		this.consent = "";
		this.version = "2.0";
		this.queryAttributes = new vOl();
		this.queryAttributesRef = this.queryAttributes;
		this.authnConditions = new vUc();
		this.authnConditionsRef = this.authnConditions;
		this.logoutRequest = new vOi();
		this.id = "";
		this.authnQuery = new vNA();
		this.artifact = "";
		this.assertionIssuer = new vOU();
		this.outputType = 0;
		this.assertion = new vON();
		this.nameIdMappingRequest = new vOv();
		this.authzDecisionQuery = new vOy();
		this.subjectConfirmations = new vOZ();
		this.subjectConfirmationsRef = this.subjectConfirmations;
		this.artifactSettings = new vND();
		this.bindingCertificate = null;
		this.statusResponse = new vOc();
		this.authnRequest = new vOO();
		this.signed = false;
		this.postBinding = new vOg();
		this.assertionAttributes = new vOl();
		this.assertionAttributesRef = this.assertionAttributes;
		this.encryptionCertificate = null;
		this.directSave = false;
		this.ekq = "";
		this.certStorage = null;
		this.signingChain = new lX();
		this.signingChainRef = this.signingChain;
		this.encryptionHandler = null;
		this.signatureHandler = null;
		this.request = null;
		this.response = null;
	}

	/// <summary>
	/// Passes each owned object, certificate, handler, store and built message through Di.L,
	/// storing the result back, before calling base.oh().
	/// </summary>
	public override void oh() {
		object obj = this.conditions;

		Di.L(ref obj);
		this.conditions = ((vUc)(obj));
		obj = this.redirectBinding;

		Di.L(ref obj);
		this.redirectBinding = ((vOE)(obj));
		obj = this.assertionSubject;

		Di.L(ref obj);
		this.assertionSubject = ((vOU)(obj));
		obj = this.statements;

		Di.L(ref obj);
		this.statements = ((vOP)(obj));
		obj = this.subjectConfirmations;

		Di.L(ref obj);
		this.subjectConfirmations = ((vOZ)(obj));
		obj = this.idpList;

		Di.L(ref obj);
		this.idpList = ((vOA)(obj));
		obj = this.issuer;

		Di.L(ref obj);
		this.issuer = ((vOU)(obj));
		obj = this.signingCertificate;

		Di.L(ref obj);
		this.signingCertificate = ((mA)(obj));
		obj = this.manageNameIdRequest;

		Di.L(ref obj);
		this.manageNameIdRequest = ((vNZ)(obj));
		obj = this.assertionSubjectConfirmations;

		Di.L(ref obj);
		this.assertionSubjectConfirmations = ((vOZ)(obj));
		obj = this.querySubject;

		Di.L(ref obj);
		this.querySubject = ((vOU)(obj));
		obj = this.assertionIdRequest;

		Di.L(ref obj);
		this.assertionIdRequest = ((vOQ)(obj));
		obj = this.queryAttributes;

		Di.L(ref obj);
		this.queryAttributes = ((vOl)(obj));
		obj = this.authnConditions;

		Di.L(ref obj);
		this.authnConditions = ((vUc)(obj));
		obj = this.logoutRequest;

		Di.L(ref obj);
		this.logoutRequest = ((vOi)(obj));
		obj = this.authnQuery;

		Di.L(ref obj);
		this.authnQuery = ((vNA)(obj));
		obj = this.assertionIssuer;

		Di.L(ref obj);
		this.assertionIssuer = ((vOU)(obj));
		obj = this.assertion;

		Di.L(ref obj);
		this.assertion = ((vON)(obj));
		obj = this.nameIdMappingRequest;

		Di.L(ref obj);
		this.nameIdMappingRequest = ((vOv)(obj));
		obj = this.authzDecisionQuery;

		Di.L(ref obj);
		this.authzDecisionQuery = ((vOy)(obj));
		obj = this.artifactSettings;

		Di.L(ref obj);
		this.artifactSettings = ((vND)(obj));
		obj = this.bindingCertificate;

		Di.L(ref obj);
		this.bindingCertificate = ((mA)(obj));
		obj = this.statusResponse;

		Di.L(ref obj);
		this.statusResponse = ((vOc)(obj));
		obj = this.authnRequest;

		Di.L(ref obj);
		this.authnRequest = ((vOO)(obj));
		obj = this.postBinding;

		Di.L(ref obj);
		this.postBinding = ((vOg)(obj));
		obj = this.assertionAttributes;

		Di.L(ref obj);
		this.assertionAttributes = ((vOl)(obj));
		obj = this.encryptionCertificate;

		Di.L(ref obj);
		this.encryptionCertificate = ((mA)(obj));
		obj = this.signingChain;

		Di.L(ref obj);
		this.signingChain = ((lX)(obj));
		obj = this.certStorage;

		Di.L(ref obj);
		this.certStorage = ((SBCustomCertStorage.TElMemoryCertStorage)(obj));
		obj = this.encryptionHandler;

		Di.L(ref obj);
		this.encryptionHandler = ((SBXMLSAMLCore.TElSAMLSecurityHandler)(obj));
		obj = this.signatureHandler;

		Di.L(ref obj);
		this.signatureHandler = ((SBXMLSAMLCore.TElSAMLSecurityHandler)(obj));
		obj = this.request;

		Di.L(ref obj);
		this.request = ((SBXMLSAMLProtocol.TElSAMLRequestAbstractType)(obj));
		obj = this.response;

		Di.L(ref obj);
		this.response = ((SBXMLSAMLProtocol.TElSAMLStatusResponseType)(obj));
		base.oh();
	}

	/// <summary>
	/// Builds the message for contentType 1 to 11. It releases the previous handlers, message and
	/// store, creates new handlers from the current certificates and constructs the typed request
	/// or response. It then fills the header through FillRequest or FillResponse and exposes the
	/// assertions list where one exists. assertions is nulled first, so indexes from an earlier
	/// build no longer apply.
	/// </summary>
	public void nW(int contentType) {
		vOT self = this;

		if (contentType == 0)
			throw new DT(30408708, "Invalid output content type");

		// outputType is stored before the type is checked, so an unknown nonzero value throws at
		// the final else with outputType and both handlers already replaced.
		this.outputType = contentType;
		this.assertions = null;

		object obj = this.encryptionHandler;
		Di.L(ref obj);
		this.encryptionHandler = ((SBXMLSAMLCore.TElSAMLSecurityHandler)(obj));
		obj = this.signatureHandler;
		Di.L(ref obj);
		this.signatureHandler = ((SBXMLSAMLCore.TElSAMLSecurityHandler)(obj));
		obj = this.request;
		Di.L(ref obj);
		this.request = ((SBXMLSAMLProtocol.TElSAMLRequestAbstractType)(obj));
		obj = this.response;
		Di.L(ref obj);
		this.response = ((SBXMLSAMLProtocol.TElSAMLStatusResponseType)(obj));
		obj = this.certStorage;
		Di.L(ref obj);
		this.certStorage = ((SBCustomCertStorage.TElMemoryCertStorage)(obj));

		// Each build gets a fresh encryption handler; its certificate is set only when ni supplied
		// one.
		this.encryptionHandler = new SBXMLSAMLCore.TElSAMLEncryptionHandler();

		if (this.encryptionCertificate != null)
			((SBXMLSAMLCore.TElSAMLEncryptionHandler)(this.encryptionHandler)).Certificate = this.encryptionCertificate.at_;

		// create signature handler
		this.signatureHandler = new SBXMLSAMLCore.TElSAMLSignatureHandler();
		((SBXMLSAMLCore.TElSAMLSignatureHandler)(this.signatureHandler)).ValidateReferences = true;

		if (this.signingCertificate != null)
			((SBXMLSAMLCore.TElSAMLSignatureHandler)(this.signatureHandler)).Certificate = this.signingCertificate.at_;

		// The memory store is created here and passed through Di.L by the next nW or by oh.
		if (this.signingChainRef != null && this.signingChain.get_Count() > 0) {
			// copy the chain to a memory certificate storage
			this.certStorage = new SBCustomCertStorage.TElMemoryCertStorage((System.ComponentModel.Component)(null));
			lm.m(this.signingChain, this.certStorage, true);
			((SBXMLSAMLCore.TElSAMLSignatureHandler)(this.signatureHandler)).CertStorage = this.certStorage;
		}

		if (this.outputType == 1) {	// assertion ID request
			this.request = new SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement();
			this.assertionIdRequest.S((SBXMLSAMLProtocol.TElSAMLAssertionIDRequestElement)(this.request));
		} else if (this.outputType == 2) {	// subject query
			this.request = new SBXMLSAMLProtocol.TElSAMLSubjectQueryElement();

			// A subject is added when the query subject is set or confirmations exist, and
			// FillSubject writes whichever parts are present. The same test repeats for types 3 to
			// 6.
			if (!this.querySubject.q() || this.subjectConfirmations.get_Count() > 0) {
				((SBXMLSAMLProtocol.TElSAMLSubjectQueryElement)(this.request)).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
				self.FillSubject(this.querySubject, this.subjectConfirmations, ((SBXMLSAMLProtocol.TElSAMLSubjectQueryElement)(this.request)).Subject);
			}
		} else if (this.outputType == 3) {	// authentication query
			this.request = new SBXMLSAMLProtocol.TElSAMLAuthnQueryElement();

			if (!this.querySubject.q() || this.subjectConfirmations.get_Count() > 0) {
				((SBXMLSAMLProtocol.TElSAMLAuthnQueryElement)(this.request)).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
				self.FillSubject(this.querySubject, this.subjectConfirmations, ((SBXMLSAMLProtocol.TElSAMLAuthnQueryElement)(this.request)).Subject);
			}

			// authnQuery then writes its own fields into the query that already holds the subject.
			this.authnQuery.b((SBXMLSAMLProtocol.TElSAMLAuthnQueryElement)(this.request));
		} else if (this.outputType == 4) {	// attribute query
			this.request = new SBXMLSAMLProtocol.TElSAMLAttributeQueryElement();

			if (!this.querySubject.q() || this.subjectConfirmations.get_Count() > 0) {
				((SBXMLSAMLProtocol.TElSAMLAttributeQueryElement)(this.request)).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
				self.FillSubject(this.querySubject, this.subjectConfirmations, ((SBXMLSAMLProtocol.TElSAMLAttributeQueryElement)(this.request)).Subject);
			}

			// add attributes
			int last = this.queryAttributes.get_Count() - 1;
			int index = 0;

			if (index <= last) {
				last++;
				do {
					// AddAttribute returns the index of the new attribute slot, which the matching
					// vNW entry then fills.
					int attributeIndex = ((SBXMLSAMLProtocol.TElSAMLAttributeQueryElement)(this.request)).AddAttribute();
					((vNW)(this.queryAttributes.O(index))).g(((SBXMLSAMLProtocol.TElSAMLAttributeQueryElement)(this.request))[attributeIndex], this.encryptionHandler);
					index++;
				} while (index != last);
			}
		} else if (this.outputType == 5) {	// authorization decision query
			this.request = new SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement();

			if (!this.querySubject.q() || this.subjectConfirmations.get_Count() > 0) {
				((SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)(this.request)).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
				self.FillSubject(this.querySubject, this.subjectConfirmations, ((SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)(this.request)).Subject);
			}

			this.authzDecisionQuery.b((SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)(this.request));
		} else if (this.outputType == 6) {	// authentication request
			this.request = new SBXMLSAMLProtocol.TElSAMLAuthnRequestElement();

			if (!this.querySubject.q() || this.subjectConfirmations.get_Count() > 0) {
				((SBXMLSAMLProtocol.TElSAMLAuthnRequestElement)(this.request)).Subject = new SBXMLSAMLCore.TElSAMLSubjectElement();
				self.FillSubject(this.querySubject, this.subjectConfirmations, ((SBXMLSAMLProtocol.TElSAMLAuthnRequestElement)(this.request)).Subject);
			}
			
			// fill IDPList
			int last = this.idpList.get_Count() - 1;
			int index = 0;

			if (index <= last) {
				last++;
				do {
					// Each IdP entry is appended to Scoping.IDPList and filled by the vOH entry at
					// the same position, keeping list order.
					int entryIndex = ((SBXMLSAMLProtocol.TElSAMLAuthnRequestElement)(this.request)).Scoping.IDPList.AddIDPEntry();
					((vOH)(this.idpList.O(index))).N(((SBXMLSAMLProtocol.TElSAMLAuthnRequestElement)(this.request))
						.Scoping.IDPList[entryIndex]);

					index++;
				} while (index != last);
			}

			// authnRequest fills its fields with access to authnConditions; the loop below then
			// appends each condition to the request's Conditions.
			this.authnRequest.A(this.authnConditions, (SBXMLSAMLProtocol.TElSAMLAuthnRequestElement)(this.request));
			
			// write authn conditions
			last = this.authnConditions.get_Count() - 1;
			index = 0;

			if (index <= last) {
				last++;
				do {
					((SBXMLSAMLProtocol.TElSAMLAuthnRequestElement)(this.request)).Conditions
						.AddCondition(((vOX)(this.authnConditions.O(index))).A());

					index++;
				} while (index != last);
			}
		} else if (this.outputType == 7) {	// manage name ID request
			this.request = new SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement();
			this.manageNameIdRequest.E((SBXMLSAMLProtocol.TElSAMLManageNameIDRequestElement)(this.request), this.encryptionHandler);
		} else if (this.outputType == 8) {	// logout request
			this.request = new SBXMLSAMLProtocol.TElSAMLLogoutRequestElement();
			this.logoutRequest.F((SBXMLSAMLProtocol.TElSAMLLogoutRequestElement)(this.request), this.encryptionHandler);
		} else if (this.outputType == 9) {	// name ID mapping request
			this.request = new SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement();
			this.nameIdMappingRequest.U((SBXMLSAMLProtocol.TElSAMLNameIDMappingRequestElement)(this.request), this.encryptionHandler);
		} else if (this.outputType == 10) {	// artifact resolve
			this.request = new SBXMLSAMLProtocol.TElSAMLArtifactResolveElement();
			((SBXMLSAMLProtocol.TElSAMLArtifactResolveElement)(this.request)).Artifact = this.artifact;
		} else if (this.outputType == 11) {	// status response
			// K() picks the response kind: 0 a plain Response, 1 an ArtifactResponse and 2 a
			// ManageNameIDResponse.
			if (this.statusResponse.K() == 0)
				this.response = new SBXMLSAMLProtocol.TElSAMLResponseElement();
			else if (this.statusResponse.K() == 1)
				this.response = new SBXMLSAMLProtocol.TElSAMLArtifactResponseElement();
			else if (this.statusResponse.K() == 2)
				this.response = new SBXMLSAMLProtocol.TElSAMLManageNameIDResponseElement();

			this.statusResponse.F(this.response, this.encryptionHandler);
		} else
			throw new DT(30408708, "Invalid output content type");

		// set values
		if (this.request != null) {
			// Header fields are filled after the type-specific parts. Only a Response element, or
			// an authz decision query whose Evidence is already set, yields an assertions list;
			// every other type leaves it null.
			self.FillRequest(this.request);

			if (this.request is SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)
				if (((SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)(this.request)).Evidence != null)
					this.assertions = ((SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)(this.request)).Evidence.GetAssertions();
		} else if (this.response != null) {
			self.FillResponse(this.response);

			if (this.response is SBXMLSAMLProtocol.TElSAMLResponseElement)
				this.assertions = ((SBXMLSAMLProtocol.TElSAMLResponseElement)(this.response)).GetAssertions();
		} else
			throw new DT(30408706, "Invalid output content type");
	}

	/// <summary>
	/// Writes the built message to stream. The request or response is saved into a fresh DOM
	/// document on each call. With binding 0 the XML goes out through the document's SaveToStream
	/// when directSave is set, or otherwise as UTF-8 OuterXML text. Other bindings go through
	/// SaveBinding, and the document is passed through Di.L in finally.
	/// </summary>
	public void nZ(System.IO.Stream stream) {
		vOT self = this;
		byte[] data = null;
		self.CheckDocumentCreated();

		SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();

		try {
			SBXMLCore.TElXMLDOMElement root;

			if (this.request != null)
				root = this.request.SaveToXML(document);
			else if (this.response != null)
				root = this.response.SaveToXML(document);
			else
				root = null;

			// CheckDocumentCreated has already run, so one of the two branches above produced the
			// root.
			document.AppendChild(root);

			if (this.bindingType == 0) {
				if (!this.directSave) {
					// save document manually
					string xml = document.DocumentElement.OuterXML;
					data = SBStrUtils.__Global.StrToUTF8(xml);
				}

				if (this.directSave)
					document.SaveToStream(stream);
				else
					SBStreams.__Global.StreamWrite(stream, data);
			} else {
				data = self.SaveBinding(document);
				SBStreams.__Global.StreamWrite(stream, data);
			}
		} finally {
			object obj = document;
			Di.L(ref obj);
			document = ((SBXMLCore.TElXMLDOMDocument)(obj));
		}
	}

	/// <summary>
	/// File counterpart of nZ. With binding 0 and no directSave it writes the canonical outer XML
	/// (GetOuterXMLCanonical with 1) instead of plain OuterXML, so file and stream output can
	/// differ byte for byte.
	/// </summary>
	public void da(string fileName) {
		vOT self = this;
		self.CheckDocumentCreated();

		SBXMLCore.TElXMLDOMDocument document = new SBXMLCore.TElXMLDOMDocument();

		try {
			SBXMLCore.TElXMLDOMElement root;

			if (this.request != null)
				root = this.request.SaveToXML(document);
			else if (this.response != null)
				root = this.response.SaveToXML(document);
			else
				root = null;

			document.AppendChild(root);
			string xml;
			byte[] data;

			if (this.bindingType == 0)
				if (!this.directSave) {
					xml = document.DocumentElement.GetOuterXMLCanonical((short)(1));
					data = SBStrUtils.__Global.StrToUTF8(xml);
					self.WriteFile(fileName, data);
				} else
					document.SaveToFile(fileName);
			else {
				data = self.SaveBinding(document);
				self.WriteFile(fileName, data);
			}
		} finally {
			object obj = document;
			Di.L(ref obj);
			document = ((SBXMLCore.TElXMLDOMDocument)(obj));
		}
	}

	/// <summary>
	/// Runs nZ into a memory stream, rewinds to position 0 and reads everything back, so the bytes
	/// match what nZ writes.
	/// </summary>
	public byte[] Fy() {
		vOT self = this;
		System.IO.MemoryStream stream = new System.IO.MemoryStream();

		try {
			self.nZ(stream);
			SBStreams.__Global.StreamSetPosition(stream, 0);
			return SBStreams.__Global.StreamReadAll(stream);
		} finally {
			object obj = stream;
			Di.L(ref obj);
			stream = ((System.IO.MemoryStream)(obj));
		}
	}

	/// <summary>
	/// Decodes the UTF-8 bytes from Fy into a string.
	/// </summary>
	public string FE() {
		vOT self = this;
		return SBStrUtils.__Global.UTF8ToStr(self.Fy());
	}

	/// <summary>
	/// Adds one assertion built from the current assertion settings and returns the index
	/// ArrayList.Add reports. For an authz decision query without Evidence, it first creates the
	/// Evidence and takes that Evidence's list. For output types without a list it throws 30408711.
	/// </summary>
	public int Fh() {
		vOT self = this;

		if (this.request != null && this.request is SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement
			&& ((SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)(this.request)).Evidence == null) {
			((SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)(this.request)).Evidence = new SBXMLSAMLCore.TElSAMLEvidenceElement();
			this.assertions = ((SBXMLSAMLProtocol.TElSAMLAuthzDecisionQueryElement)(this.request)).Evidence.GetAssertions();
		}

		if (this.assertions == null)
			throw new DT(30408711, "Document not created or assertions are not supported for selected output type");

		return this.assertions.Add(self.CreateAssertion());
	}

	/// <summary>
	/// Resets only the settings used to build the next assertion; assertions already added through
	/// Fh stay in the list.
	/// </summary>
	public void FN() {
		this.assertion.uJ();
		this.assertionIssuer.M();
		this.assertionSubject.M();
		this.assertionSubjectConfirmations.Clear();
		this.conditions.Clear();
		this.statements.Clear();
		this.assertionAttributes.Clear();
	}

	/// <summary>
	/// Returns at once while assertions is null. Otherwise it checks the index, passes the item
	/// through Di.L and removes it, which shifts later indexes down by one.
	/// </summary>
	public void dn(int index) {
		if (this.assertions == null)
			return;

		if (index < 0 || index >= this.assertions.Count)
			Di.N(index, "Assertion index is out of bounds");

		SBXMLSAMLCore.TElSAMLAssertionType item = this.assertions[index] as SBXMLSAMLCore.TElSAMLAssertionType;
		object obj = item;

		Di.L(ref obj);
		item = ((SBXMLSAMLCore.TElSAMLAssertionType)(obj));
		this.assertions.RemoveAt(index);
	}

	/// <summary>
	/// Passes every assertion through Di.L, then empties the list; indexes returned by Fh no longer
	/// apply afterwards.
	/// </summary>
	public void FD() {
		if (this.assertions == null || this.assertions.Count == 0)
			return;

		int last = this.assertions.Count - 1;
		int index = 0;

		if (index <= last) {
			last++;
			do {
				SBXMLSAMLCore.TElSAMLAssertionType item = this.assertions[index] as SBXMLSAMLCore.TElSAMLAssertionType;
				object obj = item;

				Di.L(ref obj);
				item = ((SBXMLSAMLCore.TElSAMLAssertionType)(obj));
				index++;
			} while (index != last);
		}

		this.assertions.Clear();
	}

	/// <summary>
	/// Adds a new assertion, built from the current settings as Fh does, to the Advice of the
	/// assertion at index and returns its position inside that Advice. The Advice is created on
	/// first use. ID and URI references are not TElSAMLAssertionElement, so nothing is added for
	/// them and -1 is returned.
	/// </summary>
	public int dd(int index) {
		vOT self = this;
		int result = -1;

		if (this.assertions == null) throw new DT(30408711, "Document not created or assertions are not supported for selected output type");

		if (index < 0 || index >= this.assertions.Count)
			Di.N(index, "Assertion index is out of bounds");

		SBXMLSAMLCore.TElSAMLAssertionType item = this.assertions[index] as SBXMLSAMLCore.TElSAMLAssertionType;

		// only SAML 2.0 standard assertion may have an advice
		if (item is SBXMLSAMLCore.TElSAMLAssertionElement) {
			if (((SBXMLSAMLCore.TElSAMLAssertionElement)(item)).Advice == null)
				((SBXMLSAMLCore.TElSAMLAssertionElement)(item)).Advice = new SBXMLSAMLCore.TElSAMLAdviceElement();

			result = ((SBXMLSAMLCore.TElSAMLAssertionElement)(item)).Advice.AddAssertion(self.CreateAssertion());
		}

		return result;
	}

	/// <summary>
	/// Drops the whole Advice of the assertion at index after passing it through Di.L; ID and URI
	/// references are left unchanged.
	/// </summary>
	public void dX(int index) {
		if (this.assertions == null) throw new DT(30408711, "Document not created or assertions are not supported for selected output type");

		if (index < 0 || index >= this.assertions.Count)
			Di.N(index, "Assertion index is out of bounds");

		SBXMLSAMLCore.TElSAMLAssertionType item = this.assertions[index] as SBXMLSAMLCore.TElSAMLAssertionType;

		if (item is SBXMLSAMLCore.TElSAMLAssertionElement) {
			SBXMLSAMLCore.TElSAMLAdviceElement advice = ((SBXMLSAMLCore.TElSAMLAssertionElement)(item)).Advice;
			object obj = advice;

			Di.L(ref obj);
			advice = ((SBXMLSAMLCore.TElSAMLAdviceElement)(obj));
			((SBXMLSAMLCore.TElSAMLAssertionElement)(item)).Advice = null;
		}
	}

	/// <summary>
	/// Removes one advice assertion. When that leaves the Advice empty, it is passed through Di.L
	/// and set to null, so the next dd call creates a new one.
	/// </summary>
	public void S(int assertionIndex, int adviceIndex) {
		if (this.assertions == null) throw new DT(30408711, "Document not created or assertions are not supported for selected output type");

		if (assertionIndex < 0 || assertionIndex >= this.assertions.Count)
			Di.N(assertionIndex, "Assertion index is out of bounds");

		SBXMLSAMLCore.TElSAMLAssertionType item = this.assertions[assertionIndex] as SBXMLSAMLCore.TElSAMLAssertionType;

		if (item is SBXMLSAMLCore.TElSAMLAssertionElement) {
			if (adviceIndex < 0 || adviceIndex >= ((SBXMLSAMLCore.TElSAMLAssertionElement)(item)).Advice.AssertionCount)
				Di.N(adviceIndex, "Advice assertion index is out of bounds");

			SBXMLSAMLCore.TElSAMLAdviceElement advice = ((SBXMLSAMLCore.TElSAMLAssertionElement)(item)).Advice;
			advice.RemoveAssertion(adviceIndex);

			if (advice.AssertionCount == 0) {
				object obj = advice;

				Di.L(ref obj);
				advice = ((SBXMLSAMLCore.TElSAMLAdviceElement)(obj));
				((SBXMLSAMLCore.TElSAMLAssertionElement)(item)).Advice = null;
			}
		}
	}

	/// <summary>
	/// Returns the single shared UV meta-object, which the string setters cast to vUO.Uy.
	/// </summary>
	public override Dr.Az oB() { return vOT.UV.Instance; }

	/// <summary>
	/// Meta-object for vOT: oR reports the type, C constructs a new vOT with the given owner and
	/// state, and Instance is the one object oB hands out.
	/// </summary>
	public class UV : vUO.Uy {
		internal static readonly vOT.UV Instance = new vOT.UV();

		public UV() {
		}

		public override System.Type oR() { return typeof(vOT); }
		public override object C(object ownerObject, object state) { return new vOT(ownerObject, state); }
	}
}

}
